/*
 * Extends the base certificate record with key size, signature algorithm and key usage. The
 * constructor leaves these three unset, so callers must assign them separately.
 */
using System.Windows.Forms;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Numerics;

namespace PrivoRio.Signatures
{
    public class CertificateInfoAdvanced : CertificateInfo
    {
        /// <summary>
        /// Stores the six string values in fields inherited from CertificateInfo, with no parsing
        /// or validation.
        /// </summary>
        public CertificateInfoAdvanced(string serial, string base64, string subjectCN, string issuerCN, string notBefore, string notAfter)
        {
            this.serial = serial;
            this.base64 = base64;
            this.subjectCN = subjectCN;
            this.issuerCN = issuerCN;
            this.notBefore = notBefore;
            this.notAfter = notAfter;
        }
        public int KeySize { get; set; }
        public string SignatureAlgorithm { get; set; }
        public CertKeyusage KeyUsage { get; set; }
    }
}
