/*
 * Holds the settings for one PDF signing job: target page and rectangle, signature text and image,
 * visibility flags, time-stamp server credentials, optional encryption and the loaded document as
 * reader, stream and bytes. The constructor fills in a default box, and Clone copies every setting
 * at once, so one configured instance can be reused for another document.
 */
using iTextSharp.text;
using iTextSharp.text.pdf;
using System.IO;

namespace PrivoRio.Signatures
{
    public enum TEXT_ALIGNED
    {
        Left,
        Center,
        Right,
        None
    }
    public enum VALIDATE_CERT_OPTION
    {
        USE_OCSP,
        USE_CRL,
        USE_CRL_IF_OCSP_FAILED,
        NOT_USE
    }
    public class PdfSigner : DataSigner
    {
        //config signature
        public int page { get; set; }
        /// <summary>
        /// Coordinates of the signature box, with llx and lly as the lower-left corner and urx and
        /// ury as the upper-right; the defaults 0,0 and 150,75 give a box 150 wide and 75 high.
        /// </summary>
        public int llx { get; set; } //left
        public int lly { get; set; } //down
        public int urx { get; set; } //right
        public int ury { get; set; } //up

        public string Signer { get; set; }
        public string SignerPosition { get; set; }
        public string SigningTime { get; set; }
        public string Description { get; set; }
        public string ImageBase64 { get; set; }
        public string ImageResizeBase64 { get; set; }
        public bool OnlyDescription { get; set; }
        public bool ValidationOption { get; set; }
        public bool SetImageBackground { get; set; }
        public string SigColorRGB { get; set; }
        public int SigTextSize { get; set; }
        public int[] PagesArray { get; set; }
        public string CertificateSerial { get; set; }
        public string TsaUrl { get; set; }
        public string TsaUsername { get; set; }
        public string TsaPassword { get; set; }
        public bool AdvancedCustom { get; set; }
        public PDF_SIG_TYPE SigType { get; set; }
        public TEXT_ALIGNED TextAlign { get; set; } = TEXT_ALIGNED.None;
        public bool IsEncyptFile { get; set; } = false;
        public string EncryptPassword { get; set; }
        public bool SigVisible { get; set; } = true;
        public bool SigSignerVisible { get; set; } = true;
        public bool SigEmailVisible { get; set; }
        public bool SigPositionVisible { get; set; }
        public bool SigSigningTimeVisible { get; set; } = true;
        public PdfReader PdfReader { get; set; }
        public MemoryStream InputStream { get; set; }
        public byte[] pdfBytes { get; set; }

        public PdfSigner()
        {
            page = 1; llx = 0; lly = 0;
            urx = 150; ury = 75;

            // These two assignments repeat the property initializers, so the default is encryption
            // off and signature visible.
            IsEncyptFile = false;
            SigVisible = true;
        }
        public PdfSigner Clone()
        {
            // MemberwiseClone makes a shallow copy, so the clone shares the same PdfReader,
            // InputStream, pdfBytes and PagesArray objects with the original.
            return (PdfSigner)this.MemberwiseClone();
        }
        public bool isUseDocumentComment { get; set; } = false;
        public string CommentTex { get; set; }
        public RectangleCustom CommentRec { get; set; }
        public BaseFont font { get; set; } = null;
        public string signedBy { get; set; }
        public string signedOn { get; set; }
        public string signedCompany { get; set; }
        public string signedEmail { get; set; }
        public int DocNumberSize { get; set; }
    }
}
