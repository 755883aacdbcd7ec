/*
 * Signs an in-memory byte payload with an RSA certificate and checks CMS signatures. Callers set
 * data through the constructor or property, optionally set DigestAlgorithm and rsa_pss, then call
 * one sign method. The CMS paths wrap data in an attached SignedCms, while SignHash and SignData
 * return a bare RSA signature. Certificates come either from the caller or from CertificateHandle.
 * The int-returning methods report failure as ERROR codes instead of throwing, whereas the
 * overridden Sign() throws.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;

namespace PrivoRio.Signatures
{
    public class Cms : Data
    {
        public byte[] data { get; set; }

        /// <summary>
        /// Read by every sign method except the parameterless Sign(). SignHash and SignData switch
        /// to SHA256 only on the exact string "SHA256" and use SHA1 otherwise, while the CMS Sign
        /// that takes a certificate also accepts any casing.
        /// </summary>
        public string DigestAlgorithm { get; set; }

        /// <summary>
        /// Read only by SignHash, which pads with PSS when true and PKCS#1 v1.5 when false;
        /// SignData always uses PKCS#1 v1.5.
        /// </summary>
        public bool rsa_pss;

        public Cms()
        {
            DigestAlgorithm = "SHA1";
            rsa_pss = false;
        }
        public Cms(byte[] data)
        {
            DigestAlgorithm = "SHA1";
            rsa_pss = false;
            this.data = data;
        }
        public override byte[] Sign()
        {
            CertificateHandle certHandle = new CertificateHandle();
            int code;
            // The certificate is loaded before data is checked and the out code is ignored, so a
            // missing certificate shows up only as the null check below.
            var currentCert = certHandle.LoadCertificateFromWindowsStore(out code, false);
            if (data == null) throw new ArgumentNullException("Data");
            if (currentCert == null) throw new ArgumentNullException("Certificate");

            ContentInfo contentInfo = new ContentInfo(data);
            // Passing false embeds data in the encoded message, so the output carries the signed
            // content as well as the signature.
            var signedCms = new SignedCms(contentInfo, false);
            CmsSigner signer = new CmsSigner(SubjectIdentifierType.IssuerAndSerialNumber, currentCert);

            signedCms.ComputeSignature(signer);
            return signedCms.Encode();
        }

        public int Sign(out byte[] output)
        {
            CertificateHandle certHandle = new CertificateHandle();
            int code;
            var currentCert = certHandle.LoadCertificateFromWindowsStore(out code, false);
            // The store's own code is dropped; a null certificate is turned into CERT_NOT_FOUND by
            // the certificate overload.
            return Sign(out output, currentCert);

        }
        public int Sign(out byte[] output, string serial)
        {
            CertificateHandle certHandle = new CertificateHandle();
            int code;
            var currentCert = certHandle.GetCertificate(serial, out code, false);
            return Sign(out output, currentCert);
        }

        public int SignHash(out byte[] output, X509Certificate2 cert)
        {
            output = null;
            try
            {
                if (data == null || data.Length == 0) return (int)ERROR.NULL_OR_EMPTY_FILE;
                if (cert == null) return (int)ERROR.CERT_NOT_FOUND;
                if (!cert.HasPrivateKey) return (int)ERROR.NOT_HAVE_PRIVATE_KEY;
                RSA rsa = cert.GetRSAPrivateKey();
                var hashName = HashAlgorithmName.SHA1;
                if (DigestAlgorithm == "SHA256")
                {
                    hashName = HashAlgorithmName.SHA256;
                }
                byte[] signature;
                if (!rsa_pss)
                {
                    // RSA.SignHash does not hash, so data must already be a digest that matches
                    // hashName, for example 32 bytes when DigestAlgorithm is "SHA256".
                    signature = rsa.SignHash(data, hashName, RSASignaturePadding.Pkcs1);
                }
                else
                {
                    Common.Utils.LOG("Cms", "Use Pss Signature");
                    signature = rsa.SignHash(data, hashName, RSASignaturePadding.Pss);
                }
                output = signature;
                return (int)ERROR.SUCCESS;
            }
            catch (Exception ex)
            {
                // User cancellation is recognised only by message text, so a cancelled PIN prompt
                // returns CANCEL_SIGN without logging. Any other failure, including a certificate
                // without an RSA key (rsa is then null), is logged and ends at GENERAL.
                if (ex.Message.Contains("Cancel") || ex.Message.Contains("Do not enter password"))
                {
                    return (int)ERROR.CANCEL_SIGN;
                }
                Common.Utils.LOG("Cms", ex.Message);
            }
            return (int)ERROR.GENERAL;
        }

        public int SignData(out byte[] output, X509Certificate2 cert)
        {
            output = null;
            try
            {
                if (data == null || data.Length == 0) return (int)ERROR.NULL_OR_EMPTY_FILE;
                if (cert == null) return (int)ERROR.CERT_NOT_FOUND;
                if (!cert.HasPrivateKey) return (int)ERROR.NOT_HAVE_PRIVATE_KEY;
                RSA rsa = cert.GetRSAPrivateKey();
                var hashName = HashAlgorithmName.SHA1;
                if (DigestAlgorithm == "SHA256")
                {
                    hashName = HashAlgorithmName.SHA256;
                }
                // Unlike SignHash, this hashes data itself, so data is the full message rather
                // than a digest.
                output = rsa.SignData(data, hashName, RSASignaturePadding.Pkcs1);
                return (int)ERROR.SUCCESS;
            }
            catch (Exception ex)
            {
                Common.Utils.LOG("Cms", ex.Message);
            }
            return (int)ERROR.GENERAL;
        }

        public int Sign(out byte[] output, X509Certificate2 certificate)
        {
            output = null;
            if (data == null || data.Length == 0) return (int)ERROR.NULL_OR_EMPTY_FILE;
            if (certificate == null) { Common.Utils.LOG("Cms", "empty_cert"); return (int)ERROR.CERT_NOT_FOUND; }
            if (certificate.PrivateKey == null) { Common.Utils.LOG("Cms", "empty_prvkey"); return (int)ERROR.NOT_HAVE_PRIVATE_KEY; }
            try
            {
                ContentInfo contentInfo = new ContentInfo(data);
                SignedCms signedCms = new SignedCms(contentInfo, false);
                CmsSigner signer = new CmsSigner(SubjectIdentifierType.IssuerAndSerialNumber, certificate);
                // Only the signer's certificate is embedded, not its chain.
                signer.IncludeOption = X509IncludeOption.EndCertOnly;
                if (DigestAlgorithm != null && DigestAlgorithm.ToUpper().Equals("SHA256"))
                {
                    Common.Utils.LOG("Digest alghorithm", "SHA256");
                    signer.DigestAlgorithm = new Oid("SHA256");
                }
                signer.SignedAttributes.Add(new Pkcs9SigningTime());
                // Because silent is false, the key provider may show a PIN or confirmation prompt;
                // a declined prompt ends in the catch below.
                signedCms.ComputeSignature(signer, false);
                output = signedCms.Encode();
            }
            catch (Exception ex)
            {
                Common.Utils.LOG("Cms", ex.Message);
                if (ex.Message.Contains("Cancel") || ex.Message.Contains("Do not enter password"))
                {
                    return (int)ERROR.CANCEL_SIGN;
                }
                return (int)ERROR.GENERAL;
            }
            return (int)ERROR.SUCCESS;
        }

        public bool Verify(byte[] input, DateTime validateTime)
        {
            if (input == null) throw new ArgumentNullException("signature");
            SignedCms signedCms = new SignedCms();
            try
            {
                signedCms.Decode(input);
                // Checks the signature against the certificates carried inside the message.
                // Because verifySignatureOnly is false, it also validates those certificates, so
                // an untrusted or expired signer makes this return false. Exceptions other than
                // CryptographicException propagate.
                signedCms.CheckSignature(new X509Certificate2Collection(signedCms.Certificates), false);
                return true;
            }
            catch (CryptographicException ex)
            {
                Common.Utils.LOG("Cms", ex.Message);
                return false;
            }
        }
        private bool Verify(byte[] signature, X509Certificate2 certificate)
        {
            if (signature == null) throw new ArgumentNullException("signature");
            if (certificate == null) throw new ArgumentNullException("certificate");
            SignedCms signedCms = new SignedCms();
            try
            {
                signedCms.Decode(signature);
                // Uses the given certificate as an extra store, instead of relying only on the
                // certificates embedded in the message.
                signedCms.CheckSignature(new X509Certificate2Collection(certificate), false);
                return true;
            }
            catch (CryptographicException)
            {
                return false;
            }
        }
    }
}
