using System.Collections.Generic;

namespace PrivoRio.SmartCA
{
    /// <summary>
    /// Request and response bodies of the cloud signing service (SmartCAAPI). Field names are the
    /// JSON names on the wire.
    /// </summary>
    public class SmartCAModel
    {
        public class ReqGetCert
        {
            public string sp_id { get; set; }
            public string sp_password { get; set; }
            public string user_id { get; set; }
            public string serial_number { get; set; }
            public string transaction_id { get; set; }
        }

        public class ResGetCert
        {
            public int status_code { get; set; }
            public string message { get; set; }
            public CertData data { get; set; }
        }

        public class CertData
        {
            public List<UserCertificate> user_certificates { get; set; }
        }

        public class UserCertificate
        {
            public string serial_number { get; set; }
            public string cert_subject { get; set; }
            public string cert_valid_from { get; set; }
            public string cert_valid_to { get; set; }
            /// <summary>
            /// The certificate, DER in base64.
            /// </summary>
            public string cert_data { get; set; }
        }

        public class ReqSign
        {
            public string sp_id { get; set; }
            public string sp_password { get; set; }
            public string user_id { get; set; }
            public string transaction_id { get; set; }
            public string transaction_desc { get; set; }
            public List<SignFile> sign_files { get; set; }
            public string serial_number { get; set; }
        }

        public class SignFile
        {
            /// <summary>
            /// The hash to sign, in base64; its length names the digest (20 SHA-1, 32 SHA-256,
            /// 48 SHA-384, 64 SHA-512).
            /// </summary>
            public string data_to_be_signed { get; set; }
            public string doc_id { get; set; }
        }

        public class ResSign
        {
            public int status_code { get; set; }
            public string message { get; set; }
            public DataSign data { get; set; }
        }

        public class ResStatus
        {
            public int status_code { get; set; }
            public string message { get; set; }
            public DataSign data { get; set; }
        }

        public class DataSign
        {
            public string transaction_id { get; set; }
            /// <summary>
            /// One RSA PKCS#1 v1.5 signature (base64) per sign_files entry, in the same order.
            /// </summary>
            public List<string> signatures { get; set; }
        }
    }
}
