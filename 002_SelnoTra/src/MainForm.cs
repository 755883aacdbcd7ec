using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using iTextSharp.text;
using iTextSharp.text.pdf;
using TwainDotNet;
using TwainDotNet.WinFroms;

namespace SelnoTra
{
    /// <summary>
    /// The scan dialog: the options of OptionSelected as check boxes, Scan drives the TWAIN source,
    /// and the pages it hands over become one PDF. scResult tells how the dialog ended and
    /// scanFileSave holds the PDF's full path.
    /// </summary>
    public partial class MainForm : Form
    {
        public bool init;
        public bool saveFileAfterScan;
        public SCAN_RESULT scResult;
        public string scanFileSave;

        private Twain twain;
        private List<Bitmap> pages = new List<Bitmap>();

        public MainForm()
        {
            scResult = SCAN_RESULT.scUserCancel;
            try
            {
                InitializeComponent();
                LanguageOption language = new LanguageOption();
                Text = GetText(language, LanguageOption.FORM_SCAN_NAME, Text);
                checkBoxADF.Text = GetText(language, LanguageOption.FORM_SCAN_ADF, checkBoxADF.Text);
                checkBoxBlackWhite.Text = GetText(language, LanguageOption.FORM_SCAN_GRAYSCALE, checkBoxBlackWhite.Text);
                checkBoxDuplex.Text = GetText(language, LanguageOption.FORM_SCAN_TWO_FACE, checkBoxDuplex.Text);
                checkBoxShowUI.Text = GetText(language, LanguageOption.FORM_SCAN_UI, checkBoxShowUI.Text);

                twain = new Twain(new WinFormsWindowMessageHook(this));
                twain.TransferImage += twain_TransferImage;
                twain.ScanningComplete += twain_ScanningComplete;
                init = true;
            }
            catch (Exception ex)
            {
                scResult = SCAN_RESULT.scNoScannerAvailable;
                SelnoTraCommon.LOG("MainForm", ex.Message);
            }
        }

        // A key missing from the language file keeps the designer's text.
        private static string GetText(LanguageOption language, string key, string text)
        {
            string value;
            return language.LANGUAGE_DICT.TryGetValue(key, out value) ? value : text;
        }

        private void buttonScan_Click(object sender, EventArgs e)
        {
            OptionSelected option = new OptionSelected(checkBoxADF.Checked, false, checkBoxBlackWhite.Checked, checkBoxShowUI.Checked, true, false, false, checkBoxDuplex.Checked);
            ScanSettings settings = new ScanSettings
            {
                UseDocumentFeeder = option.useADF,
                BlackAndWhite = option.blackWhite,
                ShowTwainUI = option.showUI,
                ShowProgressIndicator = option.showProgress,
                UseDuplex = option.useDuplex
            };
            pages.Clear();
            buttonScan.Enabled = false;
            try
            {
                twain.StartScanning(settings);
            }
            catch (Exception ex)
            {
                SelnoTraCommon.LOG("StartScanning", ex.Message);
                scResult = SCAN_RESULT.scNoScannerAvailable;
                Close();
            }
        }

        private void twain_TransferImage(object sender, TransferImageEventArgs e)
        {
            if (e.Image != null)
            {
                pages.Add(e.Image);
            }
        }

        private void twain_ScanningComplete(object sender, ScanningCompleteEventArgs e)
        {
            if (e.Exception != null)
            {
                SelnoTraCommon.LOG("ScanningComplete", e.Exception.Message);
                scResult = SCAN_RESULT.scScanFailed;
            }
            else if (pages.Count == 0)
            {
                scResult = SCAN_RESULT.scFileNull;
            }
            else
            {
                scResult = SavePdf();
            }
            Close();
        }

        // saveFileAfterScan lets the user choose where the PDF is kept; otherwise it goes to the
        // temporary folder, from where the page reads it back.
        private SCAN_RESULT SavePdf()
        {
            string path = Path.Combine(Path.GetTempPath(), "Scan_" + DateTime.Now.ToString("yyyyMMddHHmmssfff") + ".pdf");
            if (saveFileAfterScan)
            {
                using (SaveFileDialog dialog = new SaveFileDialog { Filter = "PDF|*.pdf", FileName = Path.GetFileName(path) })
                {
                    if (dialog.ShowDialog(this) != DialogResult.OK)
                    {
                        return SCAN_RESULT.scUserCancel;
                    }
                    path = dialog.FileName;
                }
            }
            try
            {
                using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write))
                {
                    Document document = new Document(PageSize.A4, 0, 0, 0, 0);
                    PdfWriter.GetInstance(document, fs);
                    document.Open();
                    foreach (Bitmap page in pages)
                    {
                        using (MemoryStream ms = new MemoryStream())
                        {
                            page.Save(ms, ImageFormat.Png);
                            iTextSharp.text.Image image = iTextSharp.text.Image.GetInstance(ms.ToArray());
                            image.ScaleToFit(PageSize.A4.Width, PageSize.A4.Height);
                            image.SetAbsolutePosition(0, PageSize.A4.Height - image.ScaledHeight);
                            document.NewPage();
                            document.Add(image);
                        }
                    }
                    document.Close();
                }
                scanFileSave = path;
                SelnoTraCommon.LOG("SavePdf", path);
                return SCAN_RESULT.scScanComplete;
            }
            catch (Exception ex)
            {
                SelnoTraCommon.LOG("SavePdf", ex.Message);
                return SCAN_RESULT.scScanFailed;
            }
        }
    }
}
