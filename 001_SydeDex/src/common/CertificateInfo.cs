/*
 * Holds a certificate's serial, Base64 text, subject and issuer common names and validity bounds
 * as plain strings, with one constructor that sets nothing and one that sets all six.
 */
namespace SydeDex.common
{
    public class CertificateInfo
    {
        /// <summary>
        /// Leaves every property null until it is set.
        /// </summary>
        public CertificateInfo() { }
        
        /// <summary>
        /// Stores each argument as given, without parsing or checking it.
        /// </summary>
        public CertificateInfo(string serial, string base64, string subjectCN, string issuerCN, string notBefore, string notAfter) {
            this.serial = serial;
            this.base64 = base64;
            this.subjectCN = subjectCN;
            this.issuerCN = issuerCN;
            this.notBefore = notBefore;
            this.notAfter = notAfter;
        }
        public string serial { get; set; }
        public string base64 { get; set; }
        public string subjectCN { get; set; }
        public string issuerCN { get; set; }
        /// <summary>
        /// Validity bounds stay strings, so nothing here compares them as dates.
        /// </summary>
        public string notBefore { get; set; }
        public string notAfter { get; set; }
    }
}
