using System;
using System.Globalization;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.X509;
using PrivoRio.Common;

namespace PrivoRio.Signatures
{
    /// <summary>
    /// Certificates of the current user's personal store, their validity time, issuer and OCSP status.
    /// </summary>
    public class CertificateHandle
    {
        /// <summary>
        /// When false, LoadCertificateFromWindowsStore takes the first certificate with a private key
        /// instead of asking with the selection dialog.
        /// </summary>
        public static bool ShowCertListDialog = true;

        /// <summary>
        /// Lets the user choose a certificate of CurrentUser\My. code is an ERROR value.
        /// validOnly keeps only certificates valid now (time and chain).
        /// </summary>
        public X509Certificate2 LoadCertificateFromWindowsStore(out int code, bool validOnly)
        {
            code = (int)ERROR.GENERAL;
            try
            {
                X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
                store.Open(OpenFlags.ReadOnly);
                X509Certificate2Collection certs = validOnly ? store.Certificates.Find(X509FindType.FindByTimeValid, DateTime.Now, true) : new X509Certificate2Collection(store.Certificates);
                store.Close();
                X509Certificate2 cert = null;
                if (ShowCertListDialog)
                {
                    var chosen = X509Certificate2UI.SelectFromCollection(certs, "Certificate", "Select a certificate to sign with", X509SelectionFlag.SingleSelection);
                    if (chosen.Count == 0)
                    {
                        code = (int)ERROR.CANCEL_SIGN;
                        return null;
                    }
                    cert = chosen[0];
                }
                else
                {
                    foreach (X509Certificate2 c in certs)
                    {
                        if (c.HasPrivateKey) { cert = c; break; }
                    }
                }
                code = cert == null ? (int)ERROR.CERT_NOT_FOUND : (int)ERROR.SUCCESS;
                return cert;
            }
            catch (Exception ex)
            {
                Utils.LOG("CertificateHandle", ex.Message);
            }
            return null;
        }

        /// <summary>
        /// The certificate of CurrentUser\My with this serial number (hex). code is an ERROR value.
        /// </summary>
        public X509Certificate2 GetCertificate(string serial, out int code, bool validOnly)
        {
            code = (int)ERROR.CERT_NOT_FOUND;
            if (string.IsNullOrEmpty(serial)) return null;
            try
            {
                X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
                store.Open(OpenFlags.ReadOnly);
                var found = store.Certificates.Find(X509FindType.FindBySerialNumber, serial.Replace(" ", ""), validOnly);
                store.Close();
                if (found.Count == 0) return null;
                code = (int)ERROR.SUCCESS;
                return found[0];
            }
            catch (Exception ex)
            {
                code = (int)ERROR.GENERAL;
                Utils.LOG("CertificateHandle", ex.Message);
            }
            return null;
        }

        /// <summary>
        /// OCSP status of a base64 (DER) certificate, as the int of a ValidateStatus (UNKNOW, GOOD,
        /// REVOKED). The issuer (base64) is looked up when null; timeCheck (dd/MM/yyyy HH:mm:ss)
        /// counts a revocation after it as good.
        /// </summary>
        public int CheckOCSPBase64(string base64Cert, string base64Issuer, string timeCheck)
        {
            try
            {
                var cert = new X509Certificate2(Convert.FromBase64String(base64Cert));
                var issuer = string.IsNullOrEmpty(base64Issuer) ? GetIssuerCert(cert) : new X509Certificate2(Convert.FromBase64String(base64Issuer));
                if (issuer == null) return (int)ValidateStatus.UNKNOW;
                return (int)QueryOcsp(cert, issuer, timeCheck);
            }
            catch (Exception ex)
            {
                Utils.LOG("CheckOCSP", ex.Message);
            }
            return (int)ValidateStatus.UNKNOW;
        }

        /// <summary>
        /// Reads the dates the page sends: "dd/MM/yyyy HH:mm:ss" or "HH:mm:ss dd/MM/yyyy",
        /// local time, given back in UTC as the revocation times it is compared with.
        /// </summary>
        public static DateTime ConvertStringToDate(string date)
        {
            return DateTime.ParseExact(date.Trim(), new[] { "dd/MM/yyyy HH:mm:ss", "HH:mm:ss dd/MM/yyyy" },
                CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal | DateTimeStyles.AdjustToUniversal);
        }

        public static ValidateStatus CheckValidTime(X509Certificate2 cert, DateTime time)
        {
            if (cert == null) return ValidateStatus.GENERAL;
            // compared in UTC: the time may be local (the callers' clock) or UTC (ConvertStringToDate)
            if (time.ToUniversalTime() < cert.NotBefore.ToUniversalTime()) return ValidateStatus.NOT_YET_VALID;
            if (time.ToUniversalTime() > cert.NotAfter.ToUniversalTime()) return ValidateStatus.EXPIRED;
            return ValidateStatus.SUCCESS;
        }

        /// <summary>
        /// The issuer from the certificate stores, else from the certificate's AIA "CA issuers" URL;
        /// null when neither has it.
        /// </summary>
        public static X509Certificate2 GetIssuerCert(X509Certificate2 cert)
        {
            if (cert == null) return null;
            var locations = new[] { StoreLocation.CurrentUser, StoreLocation.LocalMachine };
            var names = new[] { StoreName.CertificateAuthority, StoreName.Root, StoreName.My };
            foreach (var location in locations)
            {
                foreach (var name in names)
                {
                    try
                    {
                        X509Store store = new X509Store(name, location);
                        store.Open(OpenFlags.ReadOnly);
                        foreach (X509Certificate2 c in store.Certificates)
                        {
                            if (c.Subject == cert.Issuer && IsIssuer(c, cert)) return c;
                        }
                        store.Close();
                    }
                    catch (Exception ex)
                    {
                        Utils.LOG("GetIssuerCert", ex.Message);
                    }
                }
            }
            foreach (string url in CertExtention.GetAuthorityInfoAccess(cert, AccessDescription.IdADCAIssuers))
            {
                try
                {
                    var c = new X509Certificate2(new WebClient().DownloadData(url));
                    if (IsIssuer(c, cert)) return c;
                }
                catch (Exception ex)
                {
                    Utils.LOG("GetIssuerCert", ex.Message);
                }
            }
            return null;
        }

        /// <summary>
        /// Asks the OCSP responder the certificate names: SUCCESS when it answers good, REVOKED, or
        /// UNKNOWN (no answer, no URL, unknown).
        /// </summary>
        public static OcspCertStatus OcspVerifyCert(X509Certificate2 cert, X509Certificate2 issuer)
        {
            try
            {
                var status = QueryOcsp(cert, issuer, null);
                return status == OcspCertStatus.GOOD ? OcspCertStatus.SUCCESS : status;
            }
            catch (Exception ex)
            {
                Utils.LOG("OcspVerifyCert", ex.Message);
            }
            return OcspCertStatus.UNKNOWN;
        }

        private static OcspCertStatus QueryOcsp(X509Certificate2 cert, X509Certificate2 issuer, string timeCheck)
        {
            var urls = CertExtention.GetAuthorityInfoAccess(cert, AccessDescription.IdADOcsp);
            if (urls.Count == 0) return OcspCertStatus.UNKNOWN;
            var parser = new X509CertificateParser();
            var ee = parser.ReadCertificate(cert.RawData);
            var ca = parser.ReadCertificate(issuer.RawData);
            var request = OcspClient.GenerateOcspRequest(ca, ee.SerialNumber);
            var response = OcspClient.PostData(urls[0], request.GetEncoded(), "application/ocsp-request", "application/ocsp-response");
            return OcspClient.ProcessOcspResponse(ee, ca, response, timeCheck);
        }

        private static bool IsIssuer(X509Certificate2 issuer, X509Certificate2 cert)
        {
            try
            {
                var parser = new X509CertificateParser();
                parser.ReadCertificate(cert.RawData).Verify(parser.ReadCertificate(issuer.RawData).GetPublicKey());
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
