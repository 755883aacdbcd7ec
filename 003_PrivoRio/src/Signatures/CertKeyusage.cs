/*
 * Holds one boolean flag per key usage bit of an X.509 certificate, so callers can record which
 * usages a certificate allows.
 */
namespace PrivoRio.Signatures
{
    public class CertKeyusage
    {
        public bool EncipherOnly { get; set; }

        public bool CrlSign { get; set; }

        public bool KeyCertSign { get; set; }

        public bool KeyAgreement { get; set; }

        public bool DataEncipherment { get; set; }

        public bool KeyEncipherment { get; set; }

        public bool NonRepudiation { get; set; }

        public bool DigitalSignature { get; set; }

        public bool DecipherOnly { get; set; }

        /// <summary>
        /// Sets every flag to false explicitly, so a new instance allows no usage until the caller
        /// turns flags on.
        /// </summary>
        public CertKeyusage()
        {
            EncipherOnly = false;
            CrlSign = false;
            KeyCertSign = false;
            KeyAgreement = false;
            DataEncipherment = false;
            KeyEncipherment = false;
            NonRepudiation = false;
            DigitalSignature = false;
            DecipherOnly = false;
        }
    }
}
