namespace PrivoRio.Signatures
{
    /// <summary>
    /// Base of the document kinds that can be signed (Cms, Xml, Office, Pdf).
    /// </summary>
    public class Data
    {
        /// <summary>
        /// Log category of the signing classes.
        /// </summary>
        protected static string Name = "Signatures";

        /// <summary>
        /// Signs the held data with the certificate chosen from the store; null when nothing was signed.
        /// </summary>
        public virtual byte[] Sign()
        {
            return null;
        }
    }

    /// <summary>
    /// Base of the signing settings (both PdfSigner classes, SmartCASigner).
    /// </summary>
    public class DataSigner
    {
        public string DigestAlgorithm { get; set; } = "SHA256";
    }
}
