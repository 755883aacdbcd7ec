/*
 * Exercises the PrivoRio.Signatures signers and validators for CMS, XML, Office packages and PDF,
 * plus the OCSP, CRL and validity checks, against one TestPki CA shared through SignaturesFixture.
 * xUnit builds the fixture once for the class. It issues a good signer and a revoked one, puts the
 * good one with its key into the test store, trusts the CA with its CRL, and starts the loopback
 * OCSP, CRL and CA-certificate server named in every certificate it issues. Tests that need an
 * untrusted signer make a second TestPki and dispose it afterwards, which deletes its files.
 */
using System;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using iTextSharp.text;
using iTextSharp.text.pdf;
using iTextSharp.text.pdf.security;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Ocsp;
using Org.BouncyCastle.Security;
using PrivoRio.Signatures;
using Security.Tests.Support;
using Xunit;

namespace Security.Tests
{
    /// <summary>
    /// One CA for the class: a good signer, a revoked one, and its OCSP / CRL servers on loopback.
    /// </summary>
    public class SignaturesFixture : IDisposable
    {
        public TestPki Pki = new TestPki();
        public X509Certificate2 Good, Revoked;

        public SignaturesFixture()
        {
            Good = Pki.Issue("Good Signer");
            Revoked = Pki.Issue("Revoked Signer");
            // Revoke must come before TrustCa, because the CRL put into the store is made at that
            // call and lists only certificates already revoked.
            Pki.Revoke(Revoked);
            Pki.ImportToStore(Good);
            Pki.TrustCa();
            // This is started last; until then nothing listens at the URLs written into the
            // certificates.
            Pki.StartServers();
        }

        public void Dispose() => Pki.Dispose();
    }

    public class SignaturesTests : IClassFixture<SignaturesFixture>
    {
        readonly SignaturesFixture f;

        public SignaturesTests(SignaturesFixture f) { this.f = f; }

        [Fact]
        public void Cms_SignByStoreSerial_ThenVerify()
        {
            var cms = new Cms(Encoding.UTF8.GetBytes("hello")) { DigestAlgorithm = "SHA256" };
            Assert.Equal(0, cms.Sign(out byte[] signed, f.Good.SerialNumber));
            Assert.True(cms.Verify(signed, DateTime.Now));
            // A serial number that matches no certificate in the store makes Sign return 2.
            Assert.Equal(2, cms.Sign(out _, "0102030405"));
        }

        [Fact]
        public void Cms_SignWithStoreCertificate_ListDialogOff()
        {
            // The flag is static, so finally restores it to keep the change from reaching other
            // tests.
            CertificateHandle.ShowCertListDialog = false;
            try
            {
                var cert = new CertificateHandle().LoadCertificateFromWindowsStore(out int code, false);
                Assert.Equal((int)ERROR.SUCCESS, code);
                Assert.True(cert.HasPrivateKey);
                // The store is shared by every test class: the first certificate with a key may be another class's.
                var cms = new Cms(Encoding.UTF8.GetBytes("hello"));
                // The thumbprint check below expects Sign without a serial to use the same
                // certificate that LoadCertificateFromWindowsStore returned.
                Assert.Equal(0, cms.Sign(out byte[] signed));
                var signedCms = new SignedCms();
                signedCms.Decode(signed);
                // Passing true checks only the signature value, without building the certificate
                // chain.
                signedCms.CheckSignature(true);
                Assert.Equal(cert.Thumbprint, signedCms.SignerInfos[0].Certificate.Thumbprint);
            }
            finally
            {
                CertificateHandle.ShowCertListDialog = true;
            }
        }

        [Fact]
        public void Xml_SignThenVerify_TamperedFails()
        {
            var xml = new Xml(Encoding.UTF8.GetBytes("<Invoice><Amount>100</Amount></Invoice>"));
            Assert.Equal(0, xml.Sign(out byte[] signed, f.Good, new XmlSigner { SignatureMethod = "sha256", DigestMethod = "sha256" }));
            Assert.True(Xml.Verify(signed));
            // Changes the signed amount from 100 to 900 and leaves the signature untouched.
            var tampered = Encoding.UTF8.GetBytes(Encoding.UTF8.GetString(signed).Replace(">100<", ">900<"));
            Assert.False(Xml.Verify(tampered));
            // With ValidateBefore set, signing the altered document returns 10 instead of 0.
            Assert.Equal(10, new Xml(tampered).Sign(out _, f.Good, new XmlSigner { ValidateBefore = true }));
        }

        [Fact]
        public void Xml_SignedByUntrustedCertificate_DoesNotVerify()
        {
            using (var other = new TestPki())
            {
                var xml = new Xml(Encoding.UTF8.GetBytes("<Invoice><Amount>100</Amount></Invoice>"));
                Assert.Equal(0, xml.Sign(out byte[] signed, other.Issue("Stranger"), new XmlSigner { SignatureMethod = "sha256", DigestMethod = "sha256" }));
                // The stranger's CA is not trusted: Verify is false, while VerifySignature returns
                // 1.
                Assert.False(Xml.Verify(signed));
                Assert.Equal(1, Xml.VerifySignature(signed));
            }
        }

        [Fact]
        public void Office_SignThenVerify()
        {
            var docx = new MemoryStream();
            // Builds an in-memory package with one main document part and a package relationship
            // of type officeDocument pointing at it.
            using (var package = Package.Open(docx, FileMode.Create))
            {
                var part = package.CreatePart(new Uri("/word/document.xml", UriKind.Relative), "application/vnd.openxmlformats-officedocument.wordprocessingml.document.main+xml");
                using (var w = new StreamWriter(part.GetStream()))
                    w.Write("<w:document xmlns:w=\"http://schemas.openxmlformats.org/wordprocessingml/2006/main\"><w:body/></w:document>");
                package.CreateRelationship(part.Uri, TargetMode.Internal, "http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument");
            }
            // A package without a signature does not verify.
            Assert.False(Office.Verify(docx.ToArray()));
            Assert.Equal(0, new Office(docx.ToArray()).Sign(out byte[] signed, f.Good));
            Assert.True(Office.Verify(signed));
            // signing again also signs the first signature, through the origin's relationships
            Assert.Equal(0, new Office(signed) { DigestAlgorithm = "SHA1" }.Sign(out byte[] twice, f.Good));
            Assert.True(Office.Verify(twice));
        }

        [Fact]
        public void PdfValidator_GoodChangedAndRevokedSigner()
        {
            // Single requires exactly one signature in the PDF.
            var good = new PdfValidator().Verify(SignPdf(f.Good), true).Single();
            Assert.True(good.signatureStatus);
            Assert.Equal(ValidateStatus.GOOD, good.certStatus);
            Assert.Equal(VERIFY_RESULT.vefSigSucess, good.code);
            Assert.Equal(f.Good.Thumbprint, good.thumbprint);
            // the signing time is written as yyyyMMddHHmmss+0700
            var signedAt = DateTime.ParseExact(good.signingTime.Substring(0, 14), "yyyyMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture);
            // For example, if the PDF is signed at 03:00 UTC, the text holds that day's 100000
            // followed by +0700. The parsed time is compared with UTC plus seven hours and must
            // fall within five minutes either way.
            Assert.InRange((signedAt - DateTime.UtcNow.AddHours(7)).TotalMinutes, -5, 5);
            Assert.EndsWith("+0700", good.signingTime);

            var changed = SignPdf(f.Good);
            changed[11] ^= 0x01; // inside the binary comment of the header, covered by the signature
            // Flipping one covered byte leaves the signature readable but makes it invalid.
            Assert.Equal(VERIFY_RESULT.vefSigInValid, new PdfValidator().Verify(changed).Single().code);

            var revoked = new PdfValidator().Verify(SignPdf(f.Revoked), true).Single();
            Assert.Equal(ValidateStatus.REVOKED, revoked.certStatus);
            // The revoked signer's PDF still carries a well-formed signature, but the certificate
            // status is REVOKED and the code is vefCertNotGood.
            Assert.Equal(VERIFY_RESULT.vefCertNotGood, revoked.code);
        }

        [Fact]
        public void PdfValidator_UntrustedSigner_CertNotGood()
        {
            using (var other = new TestPki())
            {
                var result = new PdfValidator().Verify(SignPdf(other.Issue("Stranger"))).Single();
                // The signature itself checks out, and only the unknown issuer makes the code
                // vefCertNotGood.
                Assert.True(result.signatureStatus);
                Assert.Equal(VERIFY_RESULT.vefCertNotGood, result.code);
            }
        }

        [Fact]
        public void PdfValidator_SignerCertificateMarkedAsCa()
        {
            // The certificate is issued with the CA flag in BasicConstraints, yet the validator
            // still reports it as the signer and accepts the signature.
            var signer = f.Pki.Issue("CA Marked Signer", ca: true);
            var result = new PdfValidator().Verify(SignPdf(signer)).Single();
            Assert.Equal(signer.Thumbprint, result.thumbprint);
            Assert.Equal(VERIFY_RESULT.vefSigSucess, result.code);
        }

        [Fact]
        public void Ocsp_GoodAndRevoked()
        {
            var handle = new CertificateHandle();
            // The certificate goes in as base64 of its DER bytes.
            Assert.Equal((int)ValidateStatus.GOOD, handle.CheckOCSPBase64(Convert.ToBase64String(f.Good.RawData), null, null));
            Assert.Equal((int)ValidateStatus.REVOKED, handle.CheckOCSPBase64(Convert.ToBase64String(f.Revoked.RawData), null, null));
            // revoked an hour ago: still good at a time before that
            string before = DateTime.Now.AddHours(-2).ToString("dd/MM/yyyy HH:mm:ss");
            // The check time is passed as local time in dd/MM/yyyy HH:mm:ss text.
            Assert.Equal((int)ValidateStatus.GOOD, handle.CheckOCSPBase64(Convert.ToBase64String(f.Revoked.RawData), null, before));
            var issuer = CertificateHandle.GetIssuerCert(f.Good);
            // The issuer found for the good signer must be the fixture's CA.
            Assert.Equal(f.Pki.CaCert.Thumbprint, issuer.Thumbprint);
            Assert.Equal(OcspCertStatus.SUCCESS, CertificateHandle.OcspVerifyCert(f.Good, issuer));
            Assert.Equal(OcspCertStatus.REVOKED, CertificateHandle.OcspVerifyCert(f.Revoked, issuer));
        }

        [Fact]
        public void Ocsp_AnswerNotSignedForTheIssuer_Refused()
        {
            var parser = new Org.BouncyCastle.X509.X509CertificateParser();
            var ee = parser.ReadCertificate(f.Good.RawData);
            var ca = parser.ReadCertificate(f.Pki.CaCert.RawData);
            var keys = new RsaKeyPairGenerator();
            keys.Init(new KeyGenerationParameters(new SecureRandom(), 2048));
            var key = keys.GenerateKeyPair();
            // The response is signed with a fresh key unrelated to the CA, even though it reports
            // the good certificate as Good.
            var basic = new BasicOcspRespGenerator(key.Public);
            basic.AddResponse(new CertificateID(OcspClient.HashSha256, ca, ee.SerialNumber), CertificateStatus.Good);
            var answer = new OCSPRespGenerator().Generate(OCSPRespGenerator.Successful,
                basic.Generate(new Asn1SignatureFactory("SHA256WithRSA", key.Private), null, DateTime.UtcNow)).GetEncoded();
            // Assert.Throws needs the thrown type to be exactly Exception, not a subclass.
            Assert.Throws<Exception>(() => OcspClient.ProcessOcspResponse(ee, ca, answer, null));
        }

        [Fact]
        public void Crl_GoodAndRevoked()
        {
            var crl = new CrlClient();
            // The (string)null cast picks the overload that takes the CRL as text; other.Crl()
            // further down is a byte array and uses the other overload.
            Assert.Equal(ValidateStatus.GOOD, crl.CheckCRL(f.Good, f.Pki.CaCert, null, (string)null));
            Assert.Equal(ValidateStatus.REVOKED, crl.CheckCRL(f.Revoked, f.Pki.CaCert, null, (string)null));
            string before = DateTime.Now.AddHours(-2).ToString("dd/MM/yyyy HH:mm:ss");
            // The check is made two hours back, before the revocation one hour ago, so the answer
            // is GOOD.
            Assert.Equal(ValidateStatus.GOOD, crl.CheckCRL(f.Revoked, f.Pki.CaCert, before, (string)null));
            // a CRL signed by another CA is refused
            using (var other = new TestPki())
                Assert.Equal(ValidateStatus.UNKNOW, crl.CheckCRL(f.Revoked, f.Pki.CaCert, null, other.Crl()));
        }

        [Fact]
        public void CheckValidTime_OutsideValidity()
        {
            var expired = f.Pki.Issue("Expired", DateTime.UtcNow.AddYears(-2), DateTime.UtcNow.AddYears(-1));
            var future = f.Pki.Issue("Future", DateTime.UtcNow.AddYears(1), DateTime.UtcNow.AddYears(2));
            Assert.Equal(ValidateStatus.EXPIRED, CertificateHandle.CheckValidTime(expired, DateTime.Now));
            Assert.Equal(ValidateStatus.NOT_YET_VALID, CertificateHandle.CheckValidTime(future, DateTime.Now));
            // For example, the expired certificate is valid from two years ago until one year ago,
            // so checking at now minus 18 months falls inside that window and gives SUCCESS.
            Assert.Equal(ValidateStatus.SUCCESS, CertificateHandle.CheckValidTime(expired, DateTime.Now.AddYears(-1).AddMonths(-6)));
        }

        /// <summary>A one-page PDF signed with iTextSharp's MakeSignature (Pdf.cs is tested elsewhere).</summary>
        static byte[] SignPdf(X509Certificate2 cert)
        {
            var output = new MemoryStream();
            var reader = new PdfReader(DocumentSignerTests.MakePdf(1));
            // The '\0' argument keeps the PDF version of the source document.
            var stamper = PdfStamper.CreateSignature(reader, output, '\0');
            var appearance = stamper.SignatureAppearance;
            // The chain holds only the signer's certificate, not the CA.
            var chain = new[] { new Org.BouncyCastle.X509.X509CertificateParser().ReadCertificate(cert.RawData) };
            // No CRL, OCSP or timestamp clients are passed, and 0 lets iTextSharp estimate the
            // space for the signature.
            MakeSignature.SignDetached(appearance, new X509Certificate2Signature(cert, "SHA-256"), chain, null, null, null, 0, CryptoStandard.Cms);
            return output.ToArray();
        }
    }
}
