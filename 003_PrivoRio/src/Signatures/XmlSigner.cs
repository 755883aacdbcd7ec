/*
 * Holds settings for an XML signing step as plain read-write properties with no logic of its own;
 * nothing is checked or derived here, and every string stays null until a caller assigns it.
 */
namespace PrivoRio.Signatures
{

    public class XmlSigner
    {
        public string ParrentTagSigning { get; set; }
        public string TagSigning { get; set; }
        public string NodeToSign { get; set; }
        public string TagSaveResult { get; set; }
        public string NameXPathFilter { get; set; }
        public string NameIDTimeSignature { get; set; }
        public bool RSAPSS { get; set; }
        public bool DsSignature { get; set; }

        public string sigID { set; get; }
        public string SigningType { set; get; }
        public string SigningTime { set; get; }
        public string CertificateSerial { set; get; }
        public string DigestMethod { set; get; }
        public string SignatureMethod { set; get; }
        public bool ValidateBefore { get; set; }

        public XmlSigner()
        {
            // RSAPSS is set to false, which a bool property already holds by default, so a new
            // instance starts with every flag off.
            RSAPSS = false;
        }
    }
}
