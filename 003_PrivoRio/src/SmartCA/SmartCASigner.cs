/*
 * Holds the request data for signing a file: its name, type, size and content, plus a SignOptions.
 * SignOptions sets the look of the visible signature and lists Comment and Signature placements,
 * each given by page and rectangle. SslHelper supplies a certificate validation callback for TLS
 * connections.
 */
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using Newtonsoft.Json;
using PrivoRio.Signatures;

namespace PrivoRio.SmartCA
{
    public class SmartCASigner : PrivoRio.Signatures.DataSigner
    {
        public string fileName { get; set; }
        public string fileContentType { get; set; }
        public string fileSize { get; set; }
        public string fileContent { get; set; }
        public SignOptions options { get; set; }
    }

    public class SignOptions
    {
        public string fontColor { get; set; }
        public string fontName { get; set; }
        public int fontSize { get; set; }
        public int fontStyle { get; set; }
        public string imageSrc { get; set; }
        public int visibleType { get; set; }
        public string signatureText { get; set; }
        /// <summary>
        /// Each Comment and Signature entry names its own page, so placements can be spread across
        /// several pages.
        /// </summary>
        public List<Comment> comment { get; set; }
        public List<Signature> signatures { get; set; }
    }

    public class Comment
    {
        public string fontColor { get; set; }
        public string fontName { get; set; }
        public int fontSize { get; set; }
        public int fontStyle { get; set; }
        public int page { get; set; }
        public string rectangle { get; set; }
        public string text { get; set; }
        public int type { get; set; }
        public string background { get; set; }
    }

    public class Signature
    {
        public int page { get; set; }
        public string rectangle { get; set; }
    }

    public class SslHelper
    {
        /// <summary>
        /// Fits the RemoteCertificateValidationCallback signature. It accepts the server
        /// certificate only when the platform reports no policy errors, so a name mismatch, chain
        /// error or missing certificate rejects the connection.
        /// </summary>
        public static bool ValidateRemoteCertificate(object sender, X509Certificate cert, X509Chain chain, System.Net.Security.SslPolicyErrors policyErrors)
        {
            return policyErrors == System.Net.Security.SslPolicyErrors.None;
        }
    }

}
