/*
 * A Windows Forms dialog for advanced PDF signing options, built around a large page preview
 * control. Both constructors replace the shared static comment and signature lists with empty ones
 * before building controls. The full constructor then applies localized text, and, when a signer
 * is given, previews the page and runs the loading steps in a fixed order inside one try block.
 * AddComment copies the signer's stored comments, document number and send date into the preview
 * control and the matching checkboxes. The static lists, counters and alert strings are shared by
 * every instance, so the most recently constructed dialog's values win.
 */
using System;
using System.IO;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using PrivoRio.Common;

using Path = System.IO.Path;

using PDFLibNet;
using iTextSharp.text.pdf;

namespace PrivoRio
{
    public partial class PdfAdvancedOption : Form
    {
        /// <summary>
        /// Signer whose stored settings are loaded; AddComment both reads its fields and writes
        /// parsed values back into it (DocNumberText, DocNumberRec, DocSendDateText,
        /// DocSendDateRec).
        /// </summary>
        private PdfSigner _pdfSigner;
        /// <summary>
        /// Static, so all dialog instances share it; each constructor replaces it with a new empty
        /// list, discarding boxes from any earlier dialog. AddComment appends one CommentBox per
        /// stored comment.
        /// </summary>
        public static List<CommentBox> _listCommentBox = new List<CommentBox>();
        public static List<SignatureBox> _listSignatureBox = new List<SignatureBox>();

        public string _serial { get; set; }
        public string _password { get; set; }

        private PDFWrapper _pdfWrapper = null;
        public bool IsApplyConfig { get; set; } = false;
        /// <summary>
        /// One-based page number passed to PreviewPage when the dialog opens.
        /// </summary>
        private int _currentPage = 1;
        private string ImageBase64Default = LabelKeys.BackgroundImage;
        private Bitmap ImageSig = null;

        private float _originalW = 0;
        private float _originalH = 0;
        private float _scaleX = 0;
        private float _scaleY = 0;

        public SizeF _docNumberSizeF { get; set; }
        public SizeF _docSendDateSizeF { get; set; }


        #region comment to table
        /// <summary>
        /// Static counters are shared across instances, and unlike the lists the shown constructors
        /// do not reset them.
        /// </summary>
        private static int _tableRow = 0;
        private static int _currentCmtIndex = 0;

        #endregion

        #region sig to table
        /// <summary>
        /// Static signature-table counters, likewise left untouched by the shown constructors.
        /// </summary>
        private static int _tableSigRow = 0;
        private static int _currentSigIndex = 0;
        private static int _currentSigIndexEditing = 0;
        #endregion

        /// <summary>
        /// Never null after the full constructor, which substitutes a default LanguageOption when
        /// none is passed.
        /// </summary>
        public LanguageOption _languageOption = null;
        /// <summary>
        /// Empty until UpdateLanguage fills them from the language dictionary; being static, they
        /// hold the last applied language for every instance.
        /// </summary>
        public static string SIGN_NAME_ON_LIST = "";
        public static string COMMENT_ITALIC_ON_LIST = "";
        public static string COMMENT_BOLD_ON_LIST = "";
        public static string ALERT_FORM = "";
        public static string ALERT_SIG_CONFIRM = "";
        public static string ALERT_NOTE_CONFIRM = "";
        public static string ALERT_DOC_SENDDATE_CONFIRM = "";
        public static string ALERT_DOC_NUMBER_CONFIRM = "";
        public static string SIG_ALERT_CANT_DELETE = "";
        /// <summary>
        /// Per-instance flags with fixed starting values: both apply flags begin true and both
        /// click flags begin false.
        /// </summary>
        private bool btDoNumberApplyDocNumber = true;
        private bool btDoNumberApplySendDate = true;
        private bool clickCheckDocNumber = false;
        private bool clickCheckDocSendDate = false;

        #region controls
        private System.ComponentModel.IContainer components = null;
        private Button btApply;
        private TableLayoutPanel tableLayoutPanel1;
        private TableLayoutPanel tableLayoutPanel2;
        private GroupBox groupBox2;
        private TableLayoutPanel tableLayoutPanel3;
        private GroupBox groupInterface;
        private TableLayoutPanel tableLayoutPanel16;
        private TableLayoutPanel tableLayoutImage;
        private Button btClearIm;
        private Button btFileAnh;
        private Label labelSigImage;
        private TableLayoutPanel tableLayoutPanel7;
        private Panel panel3;
        private TableLayoutPanel tableLayoutPanel10;
        private Label lbMota;
        private PictureBox SignaturePic;
        private TableLayoutPanel tableLayoutPanel4;
        private ComboBox comboSig;
        private Label labelSigType;
        private GroupBox groupBoxSignAdvanced;
        private TableLayoutPanel tableLayoutPanel6;
        private CheckBox ckVisibleSig;
        private CheckBox ckEncrypt;
        private CheckBox checkBoxCompany;
        private CheckBox checkBoxSigner;
        private CheckBox checkBoxSigningTime;
        private CheckBox checkboxEmail;
        private CheckBox ckTsa;
        private TableLayoutPanel tableTsa;
        private TextBox txtPass;
        private TextBox txtUser;
        private TextBox txtTsa;
        private Label labelTsaUrl;
        private Label labelTsaUsername;
        private Label labelTsaPass;
        private GroupBox groupSigCoornidate;
        private TableLayoutPanel tableLayoutPanel14;
        private TableLayoutPanel tableLayoutPanel5;
        private NumericUpDown numPage;
        private TableLayoutPanel tableLayoutPanel11;
        private Button btCancel;
        private TableLayoutPanel tableLayoutPanel8;
        private TableLayoutPanel tableLayoutPanel13;
        private Button btPrev;
        private Button btNext;
        private Button btRotate;
        private TableLayoutPanel tableLayoutPanel15;
        private Label labelSigTextSize;
        private TextBox txtBoxSigSize;
        private Panel previewPanel;
        private MyCustomPictureBox pdfPictureReview;
        private GroupBox groupBoxDocumentEdit;
        private TableLayoutPanel tableLayoutPanel18;
        private TableLayoutPanel tbPanelDocumentSendDate;
        private TableLayoutPanel tbPanelDocumentNumber;
        private CheckBox checkBoxDocNumber;
        private CheckBox checkBoxDocSendDate;
        private TableLayoutPanel tableLayoutPanel19;
        private Label labelCommentSize;
        private TableLayoutPanel tableLayoutPanel17;
        private CheckBox ckSigValidOption;
        private Panel panel1;
        private Label labelPosition;
        private FlowLayoutPanel flowLayoutPanel1;
        private TextBox textBoxDocSendDate;
        private TextBox cbChucVu;
        private CheckBox checkBoxLabelSig;
        private CheckBox checkBoxTextBold;
        private CheckBox checkBoxUpperCase;
        private NumericUpDown numericDocNumSize;
        private Button btDocNumber;
        private CheckBox checkBoxDocNumberItalic;
        private TableLayoutPanel tableLayoutPanel9;
        private TableLayoutPanel tableLayoutPanel20;
        private TextBox textBoxDocumentNumber;
        private TableLayoutPanel tableLayoutPanel21;
        private Button btDocSendDate;
        private TableLayoutPanel tableLayoutPanel22;
        private CheckBox checkBoxDocDateItalic;
        private Button buttonAddCmt;
        private GroupBox groupBoxDocNote;
        private TextBox textBoxAddCmt;
        private TableLayoutPanel tableLayoutPanel12;
        private TableLayoutPanel tableLayoutPanel23;
        private TableLayoutPanel tableLayoutPanelComment;
        private GroupBox groupBoxListNote;
        private Label labelCurrentPage;
        private GroupBox groupSignatureList;
        private TableLayoutPanel tabPanelSignature;
        private CheckBox checkBoxSigAllPages;
        private TableLayoutPanel tableLayoutPanel25;
        private Button btAddNewSignature;
        private TableLayoutPanel tableLayoutPanel26;
        private TableLayoutPanel tableLayoutPanel24;
        private ComboBox comboxLanguage;
        private TableLayoutPanel tableLayoutPanel27;
        private Label lblCmtSize;
        private NumericUpDown numericCmtSize;
        private CheckBox checkBoxSignerPossition;
        #endregion

        /// <summary>
        /// Builds the controls and clears the shared lists only: no language text is applied and
        /// nothing is previewed, so controls keep their designer text.
        /// </summary>
        public PdfAdvancedOption()
        {
            _listCommentBox = new List<CommentBox>();
            _listSignatureBox = new List<SignatureBox>();
            InitializeComponent();
        }

        public PdfAdvancedOption(PdfSigner pdfSigner, LanguageOption languageOption, String serial)
        {
            _listCommentBox = new List<CommentBox>();
            _listSignatureBox = new List<SignatureBox>();
            InitializeComponent();
            _languageOption = languageOption;
            // The fallback gives UpdateLanguage an object to read even when the caller passes
            // null.
            if (_languageOption == null)
            {
                _languageOption = new LanguageOption();
            }
            UpdateLanguage(_languageOption.LANGUAGE_DICT);

            // Both numeric controls share one mouse-wheel handler.
            numericDocNumSize.MouseWheel += comboBox1_MouseWheel;
            numPage.MouseWheel += comboBox1_MouseWheel;
            this.WindowState = FormWindowState.Maximized; // mo form o trang thai phong to
            previewPanel.AutoScroll = true;// khi zoom to hon thi co thanh scroll
            _pdfSigner = pdfSigner;
            _serial = serial;
            IsApplyConfig = false;
            // The enum value is cast straight to an index, so the combo's item order must match
            // the PDF_SIG_TYPE order.
            comboSig.SelectedIndex = (int)Signatures.PDF_SIG_TYPE.ImgAndDesc; // default is visible signature
            // With a null signer the form opens with controls and language text only.
            if (pdfSigner != null)
            {
                // The steps below run in order, and the first one that throws skips all later
                // ones; for example, if AddComment throws, LoadConfig, ShowSigInfo and
                // InitSignatureBox never run. The exception is logged and not rethrown, so the
                // dialog still opens.
                try
                {
                    pdfPictureReview.CurrentPage = pdfSigner.page;
                    PreviewPage(pdfSigner, _currentPage);
                    AddComment();
                    LoadConfig();
                    ShowSigInfo();
                    ShowSigCoordinate();
                    ShowSigFormat();
                    InitSignatureBox();
                }
                catch (Exception ex)
                {
                    Utils.LOG("PdfAdvancedOption():==>", ex.Message);
                    // An out-of-range value, such as a stored page past the document's last page,
                    // is reported to the user.
                    if (ex is ArgumentOutOfRangeException)
                    {
                        string message = "File đã xử dụng hết trang ký";
                        string title = "Chú ý";
                        MessageBoxButtons buttons = MessageBoxButtons.OK;
                        DialogResult result = MessageBox.Show(message, title, buttons);
                    }
                }
            }

        }

        /// <summary>
        /// Each dictionary lookup throws KeyNotFoundException when its key is missing, and the
        /// outer catch then logs and stops. Every control and static string after the missing key
        /// keeps its previous text; for example, a missing lbSigFormat key leaves labelSigType and
        /// everything after it unchanged.
        /// </summary>
        private void UpdateLanguage(Dictionary<string, string> dicLanguage)
        {
            try
            {
                this.Text = dicLanguage[LabelKeys.lbAdvancedCAOption];
                groupBoxSignAdvanced.Text = dicLanguage[LabelKeys.lbAdvanceSignOption];
                ckVisibleSig.Text = dicLanguage[LabelKeys.lbSigVisible];
                ckEncrypt.Text = dicLanguage[LabelKeys.lbSigEncrypt];
                checkBoxSigner.Text = dicLanguage[LabelKeys.lbSigner];
                checkBoxSigningTime.Text = dicLanguage[LabelKeys.lbSigTime];
                checkBoxCompany.Text = dicLanguage[LabelKeys.lbSigOrg];
                checkboxEmail.Text = dicLanguage[LabelKeys.lbSigeMail];
                labelPosition.Text = dicLanguage[LabelKeys.lbSigTextPosition];
                ckTsa.Text = dicLanguage[LabelKeys.lbSigTSA];
                labelTsaUrl.Text = dicLanguage[LabelKeys.lbSigTSAUrl];
                labelTsaUsername.Text = dicLanguage[LabelKeys.lbSigTSAUsername];
                labelTsaPass.Text = dicLanguage[LabelKeys.lbSigTSAPassword];
                groupSigCoornidate.Text = dicLanguage[LabelKeys.lbSigCoordinates];
                labelCurrentPage.Text = dicLanguage[LabelKeys.lbCurrentSigPage];
                checkBoxSigAllPages.Text = dicLanguage[LabelKeys.lbSigEveryPages];
                btAddNewSignature.Text = dicLanguage[LabelKeys.lbSigAddSignature];
                groupSignatureList.Text = dicLanguage[LabelKeys.lbSigAddSignature];
                groupInterface.Text = dicLanguage[LabelKeys.lbSigImgaeFormat];
                labelSigType.Text = dicLanguage[LabelKeys.lbSigFormat];
                // The combo text is set by position and needs four items plus all four keys; any
                // failure here is swallowed, so the remaining labels are still applied.
                try
                {
                    comboSig.Items[0] = dicLanguage[LabelKeys.lbValidOnlySig];
                    comboSig.Items[1] = dicLanguage[LabelKeys.lbVisibleAboveSig];
                    comboSig.Items[2] = dicLanguage[LabelKeys.lbSingDataOnly];
                    comboSig.Items[3] = dicLanguage[LabelKeys.lbSigDataAndGraphic];
                }
                catch
                {

                }

                labelSigImage.Text = dicLanguage[LabelKeys.lbSigImage];
                labelSigTextSize.Text = dicLanguage[LabelKeys.lbSigTextSize];
                checkBoxUpperCase.Text = dicLanguage[LabelKeys.lbSigUpperCaseName];
                checkBoxTextBold.Text = dicLanguage[LabelKeys.lbSigTextBold];
                checkBoxLabelSig.Text = dicLanguage[LabelKeys.lbDisplayLabelSig];
                ckSigValidOption.Text = dicLanguage[LabelKeys.lbValidSigConfig];
                groupBoxDocumentEdit.Text = dicLanguage[LabelKeys.lbDocumentEdit];
                labelCommentSize.Text = dicLanguage[LabelKeys.lbTextSize];
                checkBoxDocNumber.Text = dicLanguage[LabelKeys.lbDocNum];
                checkBoxDocNumberItalic.Text = dicLanguage[LabelKeys.lbItalic];
                checkBoxDocSendDate.Text = dicLanguage[LabelKeys.lbDocSendDate];
                checkBoxDocDateItalic.Text = dicLanguage[LabelKeys.lbSigItalic];
                groupBoxDocNote.Text = dicLanguage[LabelKeys.lbDocNote];
                buttonAddCmt.Text = dicLanguage[LabelKeys.lbAddDocNote];
                groupBoxListNote.Text = dicLanguage[LabelKeys.lbNoteList];
                btApply.Text = dicLanguage[LabelKeys.lbApply];
                btCancel.Text = dicLanguage[LabelKeys.lbCancel];



                comboxLanguage.Text = dicLanguage[LabelKeys.lbLanguage];
                try
                {
                    // Each language key is added only once, so repeated calls do not duplicate
                    // entries; a failure here is swallowed and does not stop the alert strings
                    // below.
                    foreach (var item in _languageOption.LANGUAGE_LIST.Keys)
                    {
                        if (comboxLanguage.Items.Contains(item))
                            continue;
                        else
                            comboxLanguage.Items.Add(item);
                    }
                }
                catch { }

                // These static strings are set last, so any missing key above leaves all of them
                // unchanged, and empty on a first run.
                SIGN_NAME_ON_LIST = dicLanguage[LabelKeys.lbSigName];
                COMMENT_ITALIC_ON_LIST = dicLanguage[LabelKeys.lbSigItalic];
                ALERT_FORM = dicLanguage[LabelKeys.lbAlertForm];
                ALERT_SIG_CONFIRM = dicLanguage[LabelKeys.lbAlertSigConfirm];
                ALERT_NOTE_CONFIRM = dicLanguage[LabelKeys.lbAlertNoteConfirm];
                ALERT_DOC_SENDDATE_CONFIRM = dicLanguage[LabelKeys.lbAlertDocSendDateConfirm];
                ALERT_DOC_NUMBER_CONFIRM = dicLanguage[LabelKeys.lbAlertDocNumberConfim];
                SIG_ALERT_CANT_DELETE = dicLanguage[LanguageOption.SIG_ALERT_CANT_DELETE];

                this.Text = dicLanguage[LabelKeys.lbAdvancedCAOption];
            }
            catch (Exception e)
            {
                Utils.LOG("AdvancedOption() UpdateLanguage():==>", e.Message);
            }
        }

        /// <summary>
        /// Rebuilds the preview state from the signer: first its stored comments, then the italic
        /// and size settings, then the document number and send date when each is present. Each
        /// comment is marked confirmed and keeps both its PDF-space rectangle and the rectangle
        /// converted for the preview.
        /// </summary>
        private void AddComment()
        {
            if (_pdfSigner.listComment != null && _pdfSigner.listComment.Count > 0)
            {
                // The index is incremented before use, so the first comment gets 1, the second 2,
                // and so on.
                int index = 0;
                foreach (Comment item in _pdfSigner.listComment)
                {
                    index++;
                    CommentBox commentBox = new CommentBox()
                    {
                        index = index,
                        text = item.Description,
                        isConfirm = true,
                        commentItalic = item.commentItalic,
                        commentBold = item.commentBold,
                        commentFontSize = item.commentFontSize,
                        page = item.page,
                        rectangleCustom = new RectangleCustom(item.llx, item.lly, item.urx, item.ury),
                        rectangle = ConvertCusResToRecCmtBox(new RectangleCustom(item.llx, item.lly, item.urx, item.ury)),
                    };

                    // Comments are appended after anything already in the shared list, which the
                    // calling constructor has just emptied.
                    _listCommentBox.Add(commentBox);
                }
                // The table is repainted once, after the whole list is filled, and the same list
                // is then handed to the preview.
                TableLayoutRepaint();
                pdfPictureReview.AddCommentBox(_listCommentBox, -1, false);
            }

            // Italic flags are applied whether or not any comments exist.
            checkBoxDocNumberItalic.Checked = _pdfSigner.docNumberItalic;
            checkBoxDocDateItalic.Checked = _pdfSigner.docDateItalic;

            // A stored size below 1, such as an unset 0, falls back to 14, while 12 stays 12.
            // NumericUpDown.Value throws ArgumentOutOfRangeException for a value outside the
            // control's Minimum and Maximum; the constructor's catch then handles it and skips the
            // remaining steps.
            numericDocNumSize.Value = _pdfSigner.commentFontSize < 1 ? 14 : _pdfSigner.commentFontSize;
            pdfPictureReview.DocNumTextSize = (int)numericDocNumSize.Value;
            pdfPictureReview.commentItalic = _pdfSigner.commentItalic;
            pdfPictureReview.commentBold = _pdfSigner.commentBold;

            // The document number is restored only when a non-empty number was stored.
            if (!string.IsNullOrEmpty(_pdfSigner.DocumentNumber))
            {
                _pdfSigner.DocNumberText = _pdfSigner.DocumentNumber;
                textBoxDocumentNumber.Text = _pdfSigner.DocumentNumber;
                try
                {
                    // The stored rectangle is four comma-separated integers in llx,lly,urx,ury
                    // order; for example, "100,700,250,720" becomes RectangleCustom(100, 700, 250,
                    // 720). Fewer than four parts or a non-integer part throws, which is logged,
                    // and DocNumberRec and its page keep their previous values.
                    string[] arr = _pdfSigner.DocumentNumberRec.Split(',');
                    _pdfSigner.DocNumberRec = new RectangleCustom(int.Parse(arr[0]), int.Parse(arr[1]), int.Parse(arr[2]), int.Parse(arr[3]));
                    _pdfSigner.DocNumberRec.page = _pdfSigner.DocumentNumberPage;
                }
                catch (Exception ex)
                {
                    Utils.LOG("AddComment() Load DocumentNumber():==>", ex.Message);
                }

                pdfPictureReview.SetDocNumber(_pdfSigner.DocNumberText);
                // Uses whatever DocNumberRec holds, either the rectangle just parsed or the
                // previous one if parsing failed.
                pdfPictureReview.DocNumberPage = _pdfSigner.DocNumberRec.page;
                var rec = ConvertCusResToWinRec(_pdfSigner.DocNumberRec);
                // Default and current rectangles start out equal, both taken from the stored
                // position.
                pdfPictureReview._recDocNumberDefault = rec;
                pdfPictureReview._recCurrentDocNumber = rec;
                // The box is checked before the click handler is called directly with null sender
                // and arguments, so that handler must not rely on either argument.
                checkBoxDocNumber.Checked = true;
                btDocNumber_Click(null, null);
            }
            // Restores the send date the same way as the number: the date text, its parsed
            // rectangle and page, its preview rectangles, and the checkbox, followed by a direct
            // call to the click handler.
            if (!string.IsNullOrEmpty(_pdfSigner.DocumentDate))
            {
                _pdfSigner.DocSendDateText = _pdfSigner.DocumentDate;
                textBoxDocSendDate.Text = _pdfSigner.DocumentDate;
                try
                {
                    // Same llx,lly,urx,ury format; malformed input is logged and DocSendDateRec
                    // keeps its previous value.
                    string[] arr = _pdfSigner.DocumentDateRec.Split(',');
                    _pdfSigner.DocSendDateRec = new RectangleCustom(int.Parse(arr[0]), int.Parse(arr[1]), int.Parse(arr[2]), int.Parse(arr[3]));
                    _pdfSigner.DocSendDateRec.page = _pdfSigner.DocumentDatePage;
                }
                catch (Exception ex)
                {
                    Utils.LOG("AddComment() Load DocumentNumber():==>", ex.Message);
                }

                pdfPictureReview.SetDocSendDate(_pdfSigner.DocSendDateText);
                pdfPictureReview.DocSendDatePage = _pdfSigner.DocSendDateRec.page;

                var rec = ConvertCusResToWinRec(_pdfSigner.DocSendDateRec);
                pdfPictureReview._recDocSendDateDefault = rec;
                pdfPictureReview._recCurrentDocSendDate = rec;
                checkBoxDocSendDate.Checked = true;
                btDocSendDate_Click(null, null);
            }
        }

    }
}
