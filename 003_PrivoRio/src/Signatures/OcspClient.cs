/*
 * Builds OCSP requests, posts them over HTTP and interprets the answers with BouncyCastle. The
 * methods fit together as request, transport and answer: GenerateOcspRequest produces a
 * single-entry request for an issuer and serial, PostData sends encoded bytes and returns the
 * reply, and ProcessOcspResponse takes those bytes with the end-entity and issuer certificates. It
 * accepts only a successful answer signed by the issuer or a delegated responder, matches its
 * single entry to the certificate, and maps the status to OcspCertStatus, optionally judged at a
 * given time. Transport, signature and identity failures surface as exceptions.
 */
using System;
using System.IO;
using System.Net;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Ocsp;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Ocsp;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.Security.Certificates;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography;

namespace PrivoRio.Signatures
{
    public class OcspClient
    {
        private static readonly int BufferSize = 1024 * 32;
        public const string HashSha256 = "2.16.840.1.101.3.4.2.1";


        public static byte[] PostData(string url, byte[] data, string contentType, string accept)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "POST";
            request.ContentType = contentType;
            // ContentLength must be set before the request stream is opened. HTTP errors from
            // GetResponse and a null data array are not caught here and reach the caller.
            request.ContentLength = data.Length;
            request.Accept = accept;

            var outp = request.GetRequestStream();
            outp.Write(data, 0, data.Length);
            outp.Close();

            var response = (HttpWebResponse)request.GetResponse();

            var stream = response.GetResponseStream();
            var outps = ToByteArray(stream);
            stream.Close();
            return outps;
        }

        /// <summary>
        /// Copies the stream in 32 KB chunks until Read returns 0, so an empty stream yields an
        /// empty array; the stream is not closed here.
        /// </summary>
        public static byte[] ToByteArray(Stream stream)
        {
            var buffout = new byte[BufferSize];
            var outstm = new MemoryStream();
            int len;
            while ((len = stream.Read(buffout, 0, buffout.Length)) > 0)
            {
                outstm.Write(buffout, 0, len);
            }
            return outstm.ToArray();
        }

        public static OcspCertStatus ProcessOcspResponse(Org.BouncyCastle.X509.X509Certificate eeCert, Org.BouncyCastle.X509.X509Certificate issuerCert, byte[] binaryResp, string dateTime)
        {
            var ocspResp = new OcspResp(binaryResp);
            var respStatus = ocspResp.Status;
            OcspCertStatus certStatus = OcspCertStatus.UNKNOWN;
            if (respStatus == OcspRespStatus.Successful)
            {
                var basicResp = (BasicOcspResp)ocspResp.GetResponseObject();
                // The signature is checked before any status is read, so an answer signed by any
                // other key is rejected with an exception rather than returned.
                if (!IsSignedForIssuer(basicResp, issuerCert))
                {
                    throw new Exception("Ocsp response is not signed by the issuer or its responder");
                }
                // Only an answer with exactly one entry is evaluated; zero or several entries
                // return UNKNOWN.
                if (basicResp.Responses.Length == 1)
                {
                    var resp = basicResp.Responses[0];

                    // Throws when the entry describes another certificate, so a status for a
                    // different serial is never applied to eeCert.
                    ValidateCertificateId(issuerCert, eeCert, resp.GetCertID());

                    var status = resp.GetCertStatus();
                    if (status == Org.BouncyCastle.Ocsp.CertificateStatus.Good)
                    {
                        certStatus = OcspCertStatus.GOOD;
                    }
                    else if (status is RevokedStatus)
                    {
                        // With a check time, a revocation after that time still counts as GOOD:
                        // revoked a day after dateTime gives GOOD, while revoked earlier or at the
                        // same instant gives REVOKED. A null dateTime always gives REVOKED.
                        if (dateTime != null)
                        {
                            var revoked = (RevokedStatus)status;
                            var date = revoked.RevocationTime;
                            var timecheck = CertificateHandle.ConvertStringToDate(dateTime);
                            if (date > timecheck) // Kiểm tra ngày hủy và ngày cần kiểm tra xem ngày nào nhỏ hơn.
                            {
                                certStatus = OcspCertStatus.GOOD;
                            }
                            else
                            {
                                certStatus = OcspCertStatus.REVOKED;
                            }
                        }
                        else
                        {
                            certStatus = OcspCertStatus.REVOKED;
                        }
                    }
                    else if (status is UnknownStatus)
                    {
                        certStatus = OcspCertStatus.UNKNOWN;
                    }
                }
                return certStatus;
            }
            else throw new Exception("Ocsp returned non-successful response: " + ocspResp.Status + ")");
        }

        /// <summary>
        /// True when the answer is signed by the issuer itself, or by a responder certificate the issuer
        /// signed for OCSP signing (RFC 6960, 4.2.2.2) that the answer carries.
        /// </summary>
        private static bool IsSignedForIssuer(BasicOcspResp basicResp, Org.BouncyCastle.X509.X509Certificate issuerCert)
        {
            if (basicResp.Verify(issuerCert.GetPublicKey()))
            {
                return true;
            }
            foreach (var responder in basicResp.GetCerts())
            {
                try
                {
                    // Throws when the issuer did not sign this embedded certificate, and such
                    // certificates are skipped.
                    responder.Verify(issuerCert.GetPublicKey());
                }
                catch (Exception)
                {
                    continue;
                }
                var usages = responder.GetExtendedKeyUsage();
                // The responder must be currently valid, carry the OCSP-signing extended key
                // usage, and be the key that actually signed the answer. The first embedded
                // certificate that meets all of these is enough.
                if (responder.IsValidNow && usages != null && usages.Contains(KeyPurposeID.id_kp_OCSPSigning) && basicResp.Verify(responder.GetPublicKey()))
                {
                    return true;
                }
            }
            return false;
        }

        public static void ValidateCertificateId(Org.BouncyCastle.X509.X509Certificate issuerCert, Org.BouncyCastle.X509.X509Certificate eeCert, CertificateID certificateId)
        {
            // Rebuilds the ID with the answer's own hash algorithm so the issuer name hash is
            // comparable. Only the serial and the issuer name hash are compared, and either
            // mismatch throws.
            var calculatedCid = new CertificateID(certificateId.HashAlgOid, issuerCert, eeCert.SerialNumber);
            if (!calculatedCid.SerialNumber.Equals(certificateId.SerialNumber))
            {
                throw new Exception("RSA-CHECK Calculated serial number doesn't match");
            }
            if (!Org.BouncyCastle.Utilities.Arrays.AreEqual(calculatedCid.GetIssuerNameHash(), certificateId.GetIssuerNameHash()))
            {
                throw new Exception("RSA-CHECK Calculated issuer name doesn't match");
            }
        }

        public static OcspReq GenerateOcspRequest(Org.BouncyCastle.X509.X509Certificate issuerCert, Org.BouncyCastle.Math.BigInteger serialNumber)
        {
            // Defaults to the HashSha256 constant as the algorithm used to hash the issuer name
            // and key in the ID.
            return GenerateOcspRequest(issuerCert, serialNumber, HashSha256);
        }

        public static OcspReq GenerateOcspRequest(Org.BouncyCastle.X509.X509Certificate issuerCert, Org.BouncyCastle.Math.BigInteger serialNumber, string hashAlgorithmOid)
        {
            var id = new CertificateID(hashAlgorithmOid, issuerCert, serialNumber);
            return GenerateOcspRequest(id);
        }

        public static OcspReq GenerateOcspRequest(CertificateID id)
        {
            var ocspRequestGenerator = new OcspReqGenerator();
            // The request holds a single certificate ID and sets no extensions.
            ocspRequestGenerator.AddRequest(id);
            return ocspRequestGenerator.Generate();
        }
    }
}
