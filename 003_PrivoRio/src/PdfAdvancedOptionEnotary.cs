using PrivoRio.Common;

namespace PrivoRio
{
    /// <summary>
    /// The placement dialog as Pdf.SignEnotary opens it: the same form, without a certificate serial
    /// (so the general saved config is read), previewing the signer's page.
    /// </summary>
    public class PdfAdvancedOptionEnotary : PdfAdvancedOption
    {
        private readonly PdfSigner _signer;

        public PdfAdvancedOptionEnotary(PdfSigner pdfSigner, LanguageOption languageOption)
            : base(pdfSigner, languageOption, null)
        {
            _signer = pdfSigner;
        }

        /// <summary>True when _bytePdfNewPage holds the document with a page added for the notary text.</summary>
        public bool IsUseNewPage { get; set; }

        public byte[] _bytePdfNewPage { get; set; }

        public void PreviewPage()
        {
            PreviewPage(_signer, _signer.page);
        }
    }
}
