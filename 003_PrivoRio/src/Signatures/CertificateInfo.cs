/*
 * Holds a certificate's details as plain strings with no parsing or checking: serial, base64 body,
 * subject and issuer names, validity bounds and identity numbers.
 */
namespace PrivoRio.Signatures
{
    public class CertificateInfo
    {
        public string serial { get; set; }

        public string base64 { get; set; }

        public string subjectCN { get; set; }

        public string subjectO { get; set; }

        public string subjectOU { get; set; }

        public string email { get; set; }

        public string issuerCN { get; set; }

        /// <summary>
        /// Validity bounds are strings, so comparing dates requires parsing them first.
        /// </summary>
        public string notBefore { get; set; }

        public string notAfter { get; set; }

        public string taxNumber { get; set; }

        public string personalId { get; set; }

        public string passport { get; set; }

        public CertificateInfo()
        {
        }

        /// <summary>
        /// Sets only six properties; subjectO, subjectOU, email, taxNumber, personalId and passport
        /// stay null until assigned.
        /// </summary>
        public CertificateInfo(string serial, string base64, string subjectCN, string issuerCN, string notBefore, string notAfter)
        {
            this.serial = serial;
            this.base64 = base64;
            this.subjectCN = subjectCN;
            this.issuerCN = issuerCN;
            this.notBefore = notBefore;
            this.notAfter = notAfter;
        }
    }
}
