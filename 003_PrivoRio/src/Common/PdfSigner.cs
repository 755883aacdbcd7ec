/*
 * Carries the settings one PDF signing job needs, as a set of mutable properties on a DataSigner
 * subclass, and has no signing logic of its own. Both constructors load the same default layout
 * and display flags. The parameterised one then overwrites the page, the main signature rectangle,
 * the _SoVB and _NgayVB rectangles and the description with its arguments. Callers adjust
 * properties after construction and can copy a configured instance with Clone, whose copy shares
 * every reference-typed value with the source.
 */
using iTextSharp.text;
using iTextSharp.text.pdf;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using PrivoRio.Common;
using PrivoRio.Signatures;

namespace PrivoRio.Common
{
    /// <summary>
    /// Adds PDF layout, display and document-metadata properties on top of DataSigner; every member
    /// declared here is an auto-property, so nothing is validated or derived when a value is set.
    /// </summary>
    public class PdfSigner : DataSigner
    {
        /// <summary>
        /// Leaves llx, lly, urx and ury at 0, so an instance built this way has an all-zero main
        /// signature rectangle until those four are assigned; listComment, PagesArray and most
        /// strings also stay null.
        /// </summary>
        public PdfSigner()
        {
            listSignature = new List<SignatureBox>();
            page = 1;
            // The _SoVB defaults span x 102 to 222 and y 118 to 146, a 120 by 28 box; the _NgayVB
            // defaults share the same y band and run from x 310 to 530, so the two boxes sit on
            // one row without overlapping.
            llx_SoVB = 102;
            lly_SoVB = 118;
            urx_SoVB = 222;
            ury_SoVB = 146;
            llx_NgayVB = 310;
            lly_NgayVB = 118;
            urx_NgayVB = 530;
            ury_NgayVB = 146;
            ValidationOption = false;
            SigTextSize = 10;
            AdvancedWithoutDisplay = false;
            SigType = PDF_SIG_TYPE.ImgAndDesc;
            SigVisible = true;
            SigSignerVisible  = true;
            SigEmailVisible  = true;
            SigPositionVisible = true;
            SigSigningTimeVisible  = true;
            SigCompanyVisible = true;
            SetImageBackground = false;
            isUseDocumentNumber = false;
            isUseDocSendDate = false;
            font = null;
            DocNumberSize = 13;
            isDateComment = false;
            isDocNumberComment = false;
            labelDescription = true;
            sigUpperCase = false;
            sigBold = false;
            overideSigInfo = false;
            overideSigFormat = false;
            // overideSigCoordinate is the only one of the three overide flags that starts true;
            // overideSigInfo and overideSigFormat start false.
            overideSigCoordinate = true;
            commentBold = false;
            commentItalic = false;
            commentFontSize = 14;
            commentTextAlign = 0;
            docNumberItalic = false;
            docDateItalic = false;
            sigAllPages = false;
            sigCombineCNAndOU = false;
            textAlignBottom = false;
            // sigOULabel defaults to the prefix "OU=", the only string property given a non-null
            // default here.
            sigOULabel = "OU=";
            IsEncyptFile = false;
        }

        /// <summary>
        /// Every property not passed as an argument gets the same default as in the parameterless
        /// constructor, except IsEncyptFile, which is not assigned and so keeps the bool default of
        /// false.
        /// </summary>
        public PdfSigner(int page, int llx, int lly, int urx, int ury, int llx_SoVB, int lly_SoVB, int urx_SoVB, int ury_SoVB, int llx_NgayVB, int lly_NgayVB, int urx_NgayVB, int ury_NgayVB, string Description, bool OnlyDescription)
        {
            listSignature = new List<SignatureBox>();
            // The defaults for page and the _SoVB/_NgayVB boxes are written first and replaced by
            // the arguments further down, so the arguments always win: passing page 3 leaves page
            // at 3, not 1. Moving the argument block above the defaults would reset these values.
            this.page = 1;
            this.llx_SoVB = 102;
            this.lly_SoVB = 118;
            this.urx_SoVB = 222;
            this.ury_SoVB = 146;
            this.llx_NgayVB = 310;
            this.lly_NgayVB = 118;
            this.urx_NgayVB = 530;
            this.ury_NgayVB = 146;
            ValidationOption = false;
            SigTextSize = 10;
            AdvancedWithoutDisplay = false;
            SigType = PDF_SIG_TYPE.ImgAndDesc;
            SigVisible = true;
            SigSignerVisible  = true;
            SigEmailVisible  = true;
            SigPositionVisible = true;
            SigSigningTimeVisible  = true;
            SigCompanyVisible = true;
            SetImageBackground = false;
            isUseDocumentNumber = false;
            isUseDocSendDate = false;
            font = null;
            DocNumberSize = 13;
            isDateComment = false;
            isDocNumberComment = false;
            labelDescription = true;
            sigUpperCase = false;
            sigBold = false;
            overideSigInfo = false;
            overideSigFormat = false;
            overideSigCoordinate = true;
            commentBold = false;
            commentItalic = false;
            commentFontSize = 14;
            commentTextAlign = 0;
            docNumberItalic = false;
            docDateItalic = false;
            sigAllPages = false;
            sigCombineCNAndOU = false;
            textAlignBottom = false;
            sigOULabel = "OU=";
            this.page = page;
            this.llx = llx;
            this.lly = lly;
            this.urx = urx;
            this.ury = ury;
            this.llx_SoVB = llx_SoVB;
            this.lly_SoVB = lly_SoVB;
            this.urx_SoVB = urx_SoVB;
            this.ury_SoVB = ury_SoVB;
            this.llx_NgayVB = llx_NgayVB;
            this.lly_NgayVB = lly_NgayVB;
            this.urx_NgayVB = urx_NgayVB;
            this.ury_NgayVB = ury_NgayVB;
            // Description and OnlyDescription are set only by this constructor; the parameterless
            // one leaves Description null and OnlyDescription false.
            this.Description = Description;
            this.OnlyDescription = OnlyDescription;
        }

        /// <summary>
        /// Neither constructor creates this list, so it is null on a new instance and must be
        /// assigned before items are added; listSignature, by contrast, starts as an empty list.
        /// </summary>
        public List<Comment> listComment { get; set; }
        public List<SignatureBox> listSignature { get; set; }
        public int page { get; set; }
        public int llx { get; set; }

        public int lly { get; set; }

        public int urx { get; set; }

        public int ury { get; set; }

        public int llx_SoVB { get; set; }

        public int lly_SoVB { get; set; }

        public int urx_SoVB { get; set; }

        public int ury_SoVB { get; set; }

        public int llx_NgayVB { get; set; }

        public int lly_NgayVB { get; set; }

        public int urx_NgayVB { get; set; }

        public int ury_NgayVB { get; set; }

        public string Signer { get; set; }

        public string SignerPosition { get; set; }

        public string SignerCompany { get; set; }
        public string SigningTime { get; set; }
        public string Description { get; set; }
        public string ImageBase64 { get; set; }
        public string ImageResizeBase64 { get; set; }
        public bool OnlyDescription { get; set; }
        public bool ValidationOption { get; set; }
        public bool SetImageBackground { get; set; }
        public string SigColorRGB { get; set; }
        public int SigTextSize { get; set; }
        /// <summary>
        /// Neither constructor fills PagesArray, so it starts null; sigAllPages is a separate flag
        /// that defaults to false.
        /// </summary>
        public int[] PagesArray { get; set; }
        public string CertificateSerial { get; set; }
        public string TsaUrl { get; set; }
        public string TsaUsername { get; set; }
        public string TsaPassword { get; set; }
        public bool AdvancedCustom { get; set; }
        public bool AdvancedWithoutDisplay { get; set; }
        public PDF_SIG_TYPE SigType { get; set; }
        public bool IsEncyptFile { get; set; }
        public string EncryptPassword { get; set; }
        public bool SigVisible { get; set; }
        public bool SigSignerVisible { get; set; }
        public bool SigEmailVisible { get; set; }
        public bool SigPositionVisible { get; set; }
        public bool SigSigningTimeVisible { get; set; }
        public bool SigCompanyVisible { get; set; }
        public string ChucVu { get; set; }
        /// <summary>
        /// PdfReader, InputStream and pdfBytes start null and are shared, not duplicated, by Clone,
        /// so disposing the reader or stream through one copy affects every copy.
        /// </summary>
        public iTextSharp.text.pdf.PdfReader PdfReader { get; set; }
        public MemoryStream InputStream { get; set; }
        public byte[] pdfBytes { get; set; }

        /// <summary>
        /// MemberwiseClone makes a shallow copy. Value-type settings such as coordinates, sizes and
        /// flags are copied, but listSignature, listComment, PagesArray, pdfBytes, PdfReader,
        /// InputStream and font refer to the same objects. For example, adding a SignatureBox to
        /// the clone's listSignature also adds it to the original's.
        /// </summary>
        public PdfSigner Clone()
        {
            return (PdfSigner)MemberwiseClone();
        }

        public bool isUseDocumentNumber { get; set; }
        public string DocNumberText { get; set; }
        public RectangleCustom DocNumberRec { get; set; }
        public string DocumentNumber { get; set; }
        public string DocumentNumberRec { get; set; }
        public int DocumentNumberPage { get; set; }

        public bool isUseDocSendDate { get; set; }
        public string DocSendDateText { get; set; }
        public RectangleCustom DocSendDateRec { get; set; }
        public string DocumentDate { get; set; }
        public string DocumentDateRec { get; set; }
        public int DocumentDatePage { get; set; }

        public float DocSendDateHeight { get; set; }
        public float _docSendDate_DateWidth { get; set; }
        public float DocSendDateWidth { get; set; }
        public BaseFont font { get; set; }

        public string signedBy { get; set; }
        public string signedOn { get; set; }
        public string signedCompany { get; set; }
        public string signedEmail { get; set; }
        public int DocNumberSize { get; set; }
        public bool isDateComment { get; set; }
        public bool isDocNumberComment { get; set; }
        public bool labelDescription { get; set; }
        public bool sigUpperCase { get; set; }
        public bool sigBold { get; set; }
        public string sigText { get; set; }
        public bool overideSigInfo { get; set; }
        public bool overideSigFormat { get; set; }
        public bool overideSigCoordinate { get; set; }
        public bool commentBold { get; set; }
        public bool commentItalic { get; set; }
        public int commentFontSize { get; set; }
        public int commentTextAlign { get; set; }
        public bool docNumberItalic { get; set; }
        public bool docDateItalic { get; set; }
        public bool sigAllPages { get; set; }
        public bool sigCombineCNAndOU { get; set; }
        public bool textAlignBottom { get; set; }
        public string sigOULabel { get; set; }
        public string SoChungThuc { get; set; }
        public string QuyenSo { get; set; }
        public string NgayChungThuc { get; set; }
        public string LoiChung { get; set; }
        /// <summary>
        /// NotaryStep is not assigned by either constructor, so it starts at 0, as do
        /// DocumentNumberPage and DocumentDatePage.
        /// </summary>
        public int NotaryStep { get; set; }
    }
}
