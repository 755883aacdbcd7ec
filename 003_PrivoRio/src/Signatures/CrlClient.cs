/*
 * Decides whether a certificate is revoked by checking it against a CRL that is parsed and
 * verified with BouncyCastle. The URL overload picks an explicit URL or the certificate's first
 * CRL distribution point, downloads it and hands the bytes to the buffer overload. Every failure,
 * from the download to a bad CRL signature, is logged and reported as UNKNOW.
 */
using Org.BouncyCastle.X509;
using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;

namespace PrivoRio.Signatures
{
    public class CrlClient
    {
        public ValidateStatus CheckCRL(X509Certificate2 x509Cert, X509Certificate2 issuerCert, string timeCheck, string crlUrl)
        {
            try
            {
                string crlString = null;
                if (!string.IsNullOrEmpty(crlUrl))
                {
                    crlString = crlUrl;
                }
                else
                {
                    // Only the first listed distribution point is tried; if it is unreachable the
                    // result is UNKNOW, with no fallback to the others.
                    var crlUrls = CertExtention.GetCRLDistributionPoint(x509Cert);
                    if (crlUrls.Count == 0)
                    {
                        Common.Utils.LOG("CrlClient", "can't read crl URL from X509Certificate");
                        return ValidateStatus.UNKNOW;
                    }
                    crlString = crlUrls[0];
                }
                var client = new System.Net.WebClient();
                var crlBytes = client.DownloadData(new Uri(crlString));
                return CheckCRL(x509Cert, issuerCert, timeCheck, crlBytes);
            }
            catch (Exception ex)
            {
                Common.Utils.LOG("CrlClient", ex.Message);
            }
            return ValidateStatus.UNKNOW;
        }
        public ValidateStatus CheckCRL(X509Certificate2 x509Cert, X509Certificate2 issuerCert, string timeCheck, byte[] crlBuffer)
        {
            try
            {
                if (x509Cert != null && issuerCert != null)
                {
                    X509CertificateParser parser = new X509CertificateParser();
                    if (crlBuffer == null)
                    {
                        Common.Utils.LOG("CrlClient", "crlbuffer null");
                        return ValidateStatus.UNKNOW;
                    }
                    var cert = parser.ReadCertificate(x509Cert.GetRawCertData());
                    var issuer = parser.ReadCertificate(issuerCert.GetRawCertData());
                    X509CrlParser crlParser = new X509CrlParser();
                    var crl = crlParser.ReadCrl(crlBuffer);
                    // Throws when the issuer's key did not sign this CRL; the catch turns that
                    // into UNKNOW instead of trusting the CRL's contents.
                    crl.Verify(issuer.GetPublicKey());
                    if (crl.IsRevoked(cert))
                    {
                        // With a check time, a revocation that happened later still counts as
                        // GOOD: revoked two days after timeCheck gives GOOD, while revoked before
                        // or at it gives REVOKED. Without timeCheck, any listed entry means
                        // REVOKED.
                        if (!string.IsNullOrEmpty(timeCheck))
                        {
                            var timeCheckDate = CertificateHandle.ConvertStringToDate(timeCheck);
                            var revoked = crl.GetRevokedCertificate(cert.SerialNumber);

                            var revokedDate = revoked.RevocationDate;
                            if (revokedDate > timeCheckDate)
                            {
                                return ValidateStatus.GOOD;
                            }
                        }
                        return ValidateStatus.REVOKED;
                    }

                    return ValidateStatus.GOOD;
                }
                // Reached only when either certificate is null.
                Common.Utils.LOG("CrlClient", "can't read cret for validate");
            }
            catch (Exception ex)
            {
                Common.Utils.LOG("CrlClient", ex.Message);
            }
            return ValidateStatus.UNKNOW;
        }
    }
}
