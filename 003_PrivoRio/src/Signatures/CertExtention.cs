/*
 * Parses a Windows certificate's raw DER with BouncyCastle and pulls URI entries out of two
 * extensions: CRL distribution points and Authority Information Access. Both public methods share
 * Read for parsing and AddUrls for keeping only URI-type general names. Both return an empty list
 * when the extension is absent, so callers can iterate without null checks.
 */
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.X509.Extension;

namespace PrivoRio.Signatures
{
    /// <summary>
    /// Reads the URLs a certificate names in its extensions.
    /// </summary>
    public class CertExtention
    {
        /// <summary>
        /// URLs of the CRL distribution points; empty when there are none.
        /// </summary>
        public static List<string> GetCRLDistributionPoint(X509Certificate2 cert)
        {
            var urls = new List<string>();
            var ext = Read(cert).GetExtensionValue(X509Extensions.CrlDistributionPoints);
            if (ext == null) return urls;
            var points = CrlDistPoint.GetInstance(X509ExtensionUtilities.FromExtensionValue(ext));
            foreach (DistributionPoint point in points.GetDistributionPoints())
            {
                var name = point.DistributionPointName;
                // Distribution points with no name, or named relative to the CRL issuer, are
                // skipped; only full names yield URLs.
                if (name == null || name.Type != DistributionPointName.FullName) continue;
                AddUrls(GeneralNames.GetInstance(name.Name), urls);
            }
            return urls;
        }

        /// <summary>
        /// URLs of the Authority Information Access entries of the given method (OCSP or CA issuers).
        /// </summary>
        internal static List<string> GetAuthorityInfoAccess(X509Certificate2 cert, DerObjectIdentifier method)
        {
            var urls = new List<string>();
            var ext = Read(cert).GetExtensionValue(X509Extensions.AuthorityInfoAccess);
            if (ext == null) return urls;
            var aia = AuthorityInformationAccess.GetInstance(X509ExtensionUtilities.FromExtensionValue(ext));
            foreach (AccessDescription desc in aia.GetAccessDescriptions())
            {
                // AccessMethod is compared by OID value, so passing IdADOcsp keeps only OCSP
                // entries and IdADCAIssuers keeps only issuer entries.
                if (desc.AccessMethod.Equals(method))
                    AddUrls(new GeneralNames(desc.AccessLocation), urls);
            }
            return urls;
        }

        private static Org.BouncyCastle.X509.X509Certificate Read(X509Certificate2 cert)
        {
            return new X509CertificateParser().ReadCertificate(cert.RawData);
        }

        private static void AddUrls(GeneralNames names, List<string> urls)
        {
            foreach (GeneralName name in names.GetNames())
            {
                // Other name kinds, such as directory names or email addresses, are dropped; a URI
                // is stored as an IA5 string.
                if (name.TagNo == GeneralName.UniformResourceIdentifier)
                    urls.Add(DerIA5String.GetInstance(name.Name).GetString());
            }
        }
    }
}
