using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using Newtonsoft.Json.Linq;
using PrivoRio.Common;
using PrivoRio.Signatures;
using Security.Tests.Support;
using WebSocketsCmd.Server;
using Xunit;
using static Security.Tests.DocumentSignerTests;

namespace Security.Tests
{
    /// <summary>DocumentSigner's certificate checks, PDF verification, language, licence and Office-to-PDF functions.</summary>
    public class DocumentSignerChecksTests : IClassFixture<DocumentSignerFixture>
    {
        readonly DocumentSignerFixture f;

        public DocumentSignerChecksTests(DocumentSignerFixture f) { this.f = f; }

        /// <summary>
        /// Each call gets a fresh DocumentSigner with a null argument, and the arguments are packed
        /// into a JArray. The int answer is compared with ValidateStatus cast to int.
        /// </summary>
        static int Code(Func<DocumentSigner, JArray, int> function, params object[] args) => function(new DocumentSigner(null), new JArray(args));

        [Fact]
        public void OcspAndCrl_GoodAndRevoked()
        {
            string good = B64(f.Good.RawData), revoked = B64(f.Revoked.RawData);
            Assert.Equal((int)ValidateStatus.GOOD, Code((s, a) => s.CheckOCSP(a), f.Good.SerialNumber));
            Assert.Equal((int)ValidateStatus.REVOKED, Code((s, a) => s.CheckOCSPBase64(a), revoked));
            Assert.Equal((int)ValidateStatus.GOOD, Code((s, a) => s.CheckCRLBase64(a), good));
            // Only the revoked case names the CRL URL, as the third argument after an empty second
            // one; the good case passes the certificate alone.
            Assert.Equal((int)ValidateStatus.REVOKED, Code((s, a) => s.CheckCRLBase64(a), revoked, "", f.Pki.CrlUrl));
            Assert.Equal((int)ValidateStatus.GOOD, Code((s, a) => s.ValidateCertificateBase64(a), good));
            Assert.Equal((int)ValidateStatus.REVOKED, Code((s, a) => s.ValidateCertificateBase64(a), revoked));
        }

        [Fact]
        public void CertificateOutsideItsValidity()
        {
            var expired = B64(f.Pki.Issue("Expired", DateTime.UtcNow.AddYears(-2), DateTime.UtcNow.AddYears(-1)).RawData);
            Assert.Equal((int)ValidateStatus.EXPIRED, Code((s, a) => s.CheckValidTimeBase64(a), expired));
            // The second argument is a check time in dd/MM/yyyy HH:mm:ss. One and a half years ago
            // falls inside the validity window, which runs from two years ago to one year ago, so
            // the answer is SUCCESS. The six months of margin absorb the gap between local time
            // here and UTC at issue.
            Assert.Equal((int)ValidateStatus.SUCCESS, Code((s, a) => s.CheckValidTimeBase64(a), expired, DateTime.Now.AddYears(-1).AddMonths(-6).ToString("dd/MM/yyyy HH:mm:ss")));
            Assert.Equal((int)ValidateStatus.EXPIRED, Code((s, a) => s.ValidateCertificateBase64(a), expired));
        }

        [Fact]
        public void VerifyPdf_SignedAndChanged()
        {
            byte[] signed = Signed(Call((s, a) => s.SignPDF(a), B64(MakePdf(1)), "{\"CertificateSerial\":\"" + f.Good.SerialNumber + "\"}"));
            Assert.True(new DocumentSigner(null).VerifyPdf(new JArray(B64(signed))));
            var detail = JObject.Parse(new DocumentSigner(null).VerifyPdfAdvanced(new JArray(B64(signed), "true")));
            Assert.Equal(0, (int)detail["code"]);
            Assert.Equal(f.Good.Thumbprint, (string)detail["data"][0]["thumbprint"]);
            Assert.Equal((int)ValidateStatus.GOOD, (int)detail["data"][0]["certStatus"]);

            signed[11] ^= 0x01; // inside the header's binary comment, covered by the signature
            Assert.False(new DocumentSigner(null).VerifyPdf(new JArray(B64(signed))));
        }

        [Fact]
        public void SetLanguage_ChangesTheSetting()
        {
            Directory.CreateDirectory(LanguageOption.PATH_LANGUAGE_FOLDER); // made by the installation with the language files
            Assert.Equal(DocumentSigner.ERR_NONE, new DocumentSigner(null).SetLanguage(new JArray("la_lao")));
            Assert.Equal("lao", LanguageOption.GetCurrentLanguageSetting());
            File.Delete(Path.Combine(LanguageOption.PATH_LANGUAGE_FOLDER, LanguageOption.LANGUAGE_DEFAULT_FILE)); // back to the default
        }

        [Fact]
        public void LanguageFile_LinesAfterABlankLineOrALineWithoutEqualsAreRead()
        {
            Directory.CreateDirectory(LanguageOption.PATH_LANGUAGE_FOLDER);
            var file = Path.Combine(LanguageOption.PATH_LANGUAGE_FOLDER, "en.txt");
            // The file opens with a blank line and has a "Labels" line with no '='. Both entries
            // after them must still be read. LANGUAGE_LIST maps the LANGUAGE_NAME value "English"
            // to the file name without its extension, "en".
            File.WriteAllText(file, "\nLANGUAGE_NAME=English\nFORM_MAIN=Signature placement\nLabels\nLABEL_NOTE=Note\n");
            try
            {
                var language = new LanguageOption();
                Assert.Equal("en", language.LANGUAGE_LIST["English"]);
                Assert.Equal("Signature placement", language.LANGUAGE_DICT[LanguageOption.FORM_MAIN]);
                Assert.Equal("Note", language.LANGUAGE_DICT[LanguageOption.LABEL_NOTE]);
            }
            finally
            {
                // Removed even on failure, so later tests that read the folder never see this
                // file.
                File.Delete(file);
            }
        }

        [Fact]
        public void CheckToken_WithoutAndWithASoftHsmToken()
        {
            string dir = Path.Combine(f.Pki.Dir, "token");
            Directory.CreateDirectory(Path.Combine(dir, "tokens"));
            // SOFTHSM2_CONF points SoftHSM at this config, so tokens live under the fixture's
            // directory and not the system token store.
            File.WriteAllText(Path.Combine(dir, "softhsm2.conf"), "directories.tokendir = " + dir + "/tokens\nobjectstore.backend = file\n");
            Environment.SetEnvironmentVariable("SOFTHSM2_CONF", Path.Combine(dir, "softhsm2.conf"));
            // --free takes the first free slot. WaitForExit makes sure the token exists before the
            // SoftHSM library is loaded.
            Process.Start(new ProcessStartInfo("softhsm2-util", "--init-token --free --label signer --pin 1234 --so-pin 5678") { UseShellExecute = false, RedirectStandardOutput = true }).WaitForExit();
            // the token code loads name + ".dll": each library is copied in under such a name
            string Library(string path, string name)
            {
                File.Copy(path, Path.Combine(dir, name + ".dll"));
                return Path.Combine(dir, name);
            }
            // Takes the first /usr/lib subdirectory that holds opensc-pkcs11.so. First throws if
            // none has it.
            string opensc = Directory.GetDirectories("/usr/lib").Select(d => Path.Combine(d, "opensc-pkcs11.so")).First(File.Exists);

            var signer = new DocumentSigner(null);
            Assert.Equal(DocumentSigner.ERR_NONE, signer.SetGetCertByPkcs11(new JArray(Library(opensc, "opensc"))));
            // With no card present, the OpenSC module must not answer 1.
            Assert.NotEqual(1, signer.CheckToken());
            signer.SetGetCertByPkcs11(new JArray(Library("/usr/lib/softhsm/libsofthsm2.so", "softhsm")));
            Assert.Equal(1, signer.CheckToken());
        }

        [Fact]
        public void SmartCA_CertificatesAndSignature()
        {
            SmartCAStandIn.Start();
            var certs = JArray.Parse(Ok(Call((s, a) => s.GetCertsSmartCA(a), SmartCAStandIn.User)));
            string serial = (string)certs[0]["serial_number"];
            var cert = new X509Certificate2(Convert.FromBase64String((string)certs[0]["cert_data"]));

            // The hash itself goes out as data_to_be_signed. The answer must verify as a PKCS#1
            // v1.5 SHA-256 signature over that hash.
            byte[] hash = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes("document"));
            string files = new JArray(new JObject { ["data_to_be_signed"] = B64(hash), ["doc_id"] = "1" }).ToString();
            var signed = JObject.Parse(Ok(Call((s, a) => s.SignArrDataSmartCA(a), SmartCAStandIn.User, serial, files)));
            byte[] signature = Convert.FromBase64String((string)signed["signatures"][0]);
            Assert.True(cert.GetRSAPublicKey().VerifyHash(hash, signature, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));

            // With an extra "01" argument, GetCertsSmartCA answers code -1 instead of a
            // certificate list.
            Assert.Equal(-1, (int)Call((s, a) => s.GetCertsSmartCA(a), SmartCAStandIn.User, "01")["code"]);
        }

        [Fact]
        public void ConvertOfficeToPdf_GivesAPdf()
        {
            var pdf = Signed(Call((s, a) => s.ConvertOfficeToPdf(a), B64(SmallDocx()), "docx"));
            // Only checks that some page came out, not what it shows.
            Assert.True(new iTextSharp.text.pdf.PdfReader(pdf).NumberOfPages >= 1);
        }
    }
}
