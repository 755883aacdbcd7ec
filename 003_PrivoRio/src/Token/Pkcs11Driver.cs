using System.Collections.Generic;

namespace PrivoRio.Token
{
    /// <summary>
    /// Driver state of Pkcs11CryptoToken, saved as JSON in SignCoreData\config.cfg.
    /// </summary>
    public class Pkcs11Driver
    {
        /// <summary>
        /// Comma-separated dll names to try.
        /// </summary>
        public string dllList { get; set; }

        /// <summary>
        /// Dll names a token was found with.
        /// </summary>
        public List<string> dllFound { get; set; }

        /// <summary>
        /// Dll names found not to be PKCS#11 libraries.
        /// </summary>
        public List<string> dllListNotPkcs11 { get; set; }
    }
}
