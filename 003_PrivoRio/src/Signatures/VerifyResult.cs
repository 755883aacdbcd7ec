/*
 * DocumentSigner serializes lists of these results as the answer to VERIFY_PDF_DETAIL, and reads
 * only their code for VERIFY_PDF.
 */
namespace PrivoRio.Signatures
{
    /// <summary>
    /// Result of checking one signature of a PDF (PdfValidator.Verify).
    /// </summary>
    public class VerifyResult
    {
        public int signatureIndex { get; set; }

        public ValidateStatus certStatus { get; set; }

        public string signingTime { get; set; }

        public bool signatureStatus { get; set; }

        public string certificate { get; set; }

        public string serialNumber { get; set; }

        public string validTo { get; set; }

        public string validFrom { get; set; }

        public string thumbprint { get; set; }

        /// <summary>
        /// VerifyPdf counts a signature as passing only when this equals vefSigSucess; certStatus
        /// plays no part in that test.
        /// </summary>
        public VERIFY_RESULT code { get; set; }
    }
}
