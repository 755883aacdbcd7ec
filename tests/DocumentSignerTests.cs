/*
 * Exercises DocumentSigner end to end. Each test builds a document: a PDF made with iText, a
 * minimal docx zip, XML or raw bytes. It passes the document base64-encoded, with its options,
 * inside a JArray, parses the JSON answer, and checks the result with a separate verifier:
 * PdfValidator, Xml.Verify, Office.Verify, SignedCms or the certificate's RSA public key. The
 * shared fixture supplies the Good certificate, whose serial picks the signing key and whose
 * thumbprint every check compares against. Ok and Signed unwrap answers and fail on any nonzero
 * code, so later assertions only run on a successful signing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PrivoRio.Signatures;
using Security.Tests.Support;
using WebSocketsCmd.Server;
using Xunit;

namespace Security.Tests
{
    /// <summary>SignaturesFixture's CA (signer Good in the temp store, a revoked one, OCSP and CRL on loopback), with no certificate list dialog.</summary>
    public class DocumentSignerFixture : SignaturesFixture
    {
        public DocumentSignerFixture()
        {
            // The signer is discarded at once, so the setting has to live beyond that instance for
            // the fresh signers the tests create to see it.
            new DocumentSigner(null).SetShowCertListDialog(new JArray("false"));
        }
    }

    public class DocumentSignerTests : IClassFixture<DocumentSignerFixture>
    {
        /// <summary>
        /// Shared by xUnit across all tests of the class; its Good certificate gives the serial to
        /// sign with and the thumbprint to check.
        /// </summary>
        readonly DocumentSignerFixture f;

        public DocumentSignerTests(DocumentSignerFixture f) { this.f = f; }

        internal static JObject Call(Func<DocumentSigner, JArray, string> function, params object[] args)
        {
            // Each call gets a fresh DocumentSigner built with null and the arguments in order, so
            // args[0] is usually the base64 document and args[1] the options or serial;
            // JObject.Parse throws if the answer isn't a JSON object.
            return JObject.Parse(function(new DocumentSigner(null), new JArray(args)));
        }

        /// <summary>The answer's data, after checking its code is 0.</summary>
        internal static string Ok(JToken answer)
        {
            // The whole answer is the failure message, so a failing test shows the returned code
            // and everything else the answer held.
            Assert.True((int)answer["code"] == 0, answer.ToString());
            return (string)answer["data"];
        }

        /// <summary>
        /// Signing methods put the signed file or signature in data as base64; a zero code with
        /// null data would make FromBase64String throw.
        /// </summary>
        internal static byte[] Signed(JToken answer) => Convert.FromBase64String(Ok(answer));

        internal static string B64(byte[] bytes) => Convert.ToBase64String(bytes);

        /// <summary>
        /// One 'Page n' paragraph per page; iText ignores NewPage while the page is still empty, so
        /// MakePdf(2) has exactly two pages, which the page counts below rely on.
        /// </summary>
        internal static byte[] MakePdf(int pages)
        {
            var ms = new MemoryStream();
            var document = new Document();
            PdfWriter.GetInstance(document, ms);
            document.Open();
            for (int i = 0; i < pages; i++)
            {
                document.NewPage();
                document.Add(new Paragraph("Page " + (i + 1)));
            }
            document.Close();
            // MemoryStream.ToArray still returns the bytes after the writer has closed the stream
            // on Close.
            return ms.ToArray();
        }

        /// <summary>
        /// A minimal Open XML word-processing package: content types, the root relationship to the
        /// main part, and a body with one 'Hello' run that the Office test rewrites.
        /// </summary>
        internal static byte[] SmallDocx()
        {
            using (var ms = new MemoryStream())
            {
                // leaveOpen true keeps ms usable after the archive is disposed; the central
                // directory is only written on that dispose, so ToArray must come after this using
                // ends.
                using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
                {
                    void Add(string name, string text)
                    {
                        // UTF8Encoding(false) writes no byte order mark, so each part starts with
                        // its XML declaration.
                        using (var w = new StreamWriter(zip.CreateEntry(name).Open(), new UTF8Encoding(false))) w.Write(text);
                    }
                    Add("[Content_Types].xml", "<?xml version=\"1.0\" encoding=\"UTF-8\"?><Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\"><Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/><Default Extension=\"xml\" ContentType=\"application/xml\"/><Override PartName=\"/word/document.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.wordprocessingml.document.main+xml\"/></Types>");
                    Add("_rels/.rels", "<?xml version=\"1.0\" encoding=\"UTF-8\"?><Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument\" Target=\"word/document.xml\"/></Relationships>");
                    Add("word/document.xml", "<?xml version=\"1.0\" encoding=\"UTF-8\"?><w:document xmlns:w=\"http://schemas.openxmlformats.org/wordprocessingml/2006/main\"><w:body><w:p><w:r><w:t>Hello</w:t></w:r></w:p></w:body></w:document>");
                }
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Serial plus a visible signature on page 1 in the box 20,20 to 220,100; extra is pasted
        /// just before the closing brace, so it must start with a comma, e.g. ,"PagesArray":[1,2].
        /// </summary>
        string PdfOptions(string extra = "") => "{\"CertificateSerial\":\"" + f.Good.SerialNumber + "\",\"SigVisible\":\"true\",\"page\":\"1\",\"llx\":\"20\",\"lly\":\"20\",\"urx\":\"220\",\"ury\":\"100\"" + extra + "}";

        void AssertPdfSignedBy(byte[] pdf, int count)
        {
            // The count is checked first so a missing signature fails plainly, then each signature
            // must verify and belong to the Good certificate by thumbprint.
            var results = new PdfValidator().Verify(pdf);
            Assert.Equal(count, results.Count);
            Assert.All(results, r => Assert.Equal(VERIFY_RESULT.vefSigSucess, r.code));
            Assert.All(results, r => Assert.Equal(f.Good.Thumbprint, r.thumbprint));
        }

        [Fact]
        public void SignPDF_VerifiedByPdfValidator()
        {
            var answer = Call((s, a) => s.SignPDF(a), B64(MakePdf(1)), PdfOptions());
            AssertPdfSignedBy(Signed(answer), 1);
            // The answer also echoes the serial and the signature box, compared here with what
            // PdfOptions sent.
            Assert.Equal(f.Good.SerialNumber, (string)answer["serial"]);
            Assert.Equal(1, (int)answer["signature"]["page"]);
            Assert.Equal(220, (int)answer["signature"]["urx"]);
        }

        [Fact]
        public void SignPDFMutilplePages_OneSignaturePerPage()
        {
            // Two pages with PagesArray [1,2] must give two signatures, each verified on its own.
            var answer = Call((s, a) => s.SignPDFMutilplePages(a), B64(MakePdf(2)), PdfOptions(",\"PagesArray\":[1,2]"));
            AssertPdfSignedBy(Signed(answer), 2);
        }

        [Fact]
        public void SignXML_Verifies()
        {
            var xml = Encoding.UTF8.GetBytes("<Invoice><Amount>100</Amount></Invoice>");
            // The options are the serialized XmlSigner, so its property names are the JSON keys
            // sent.
            var options = JsonConvert.SerializeObject(new XmlSigner { CertificateSerial = f.Good.SerialNumber, SignatureMethod = "sha256" });
            Assert.True(Xml.Verify(Signed(Call((s, a) => s.SignXML(a), B64(xml), options))));
        }

        [Fact]
        public void SignOffice_Verifies_UntilAPartChanges()
        {
            // For Office documents the second argument is the bare serial, not a JSON options
            // object.
            var signed = Signed(Call((s, a) => s.SignOffice(a), B64(SmallDocx()), f.Good.SerialNumber));
            Assert.True(Office.Verify(signed));
            // The signed bytes go into an expandable MemoryStream, because ZipArchive in Update
            // mode needs a stream it can read, write and resize.
            var changed = new MemoryStream();
            changed.Write(signed, 0, signed.Length);
            using (var zip = new ZipArchive(changed, ZipArchiveMode.Update, true))
            {
                var entry = zip.GetEntry("word/document.xml");
                string text;
                using (var r = new StreamReader(entry.Open())) text = r.ReadToEnd();
                // Deleting and recreating the entry replaces its content; only one letter changes,
                // so the package stays well formed and only that part's content differs.
                entry.Delete();
                using (var w = new StreamWriter(zip.CreateEntry("word/document.xml").Open(), new UTF8Encoding(false))) w.Write(text.Replace("Hello", "Hullo"));
            }
            // ToArray comes after the update archive is disposed, since its changes are written
            // then.
            Assert.False(Office.Verify(changed.ToArray()));
        }

        [Fact]
        public void SignCMS_And_SignHash_VerifyWithTheCertificate()
        {
            var data = Encoding.UTF8.GetBytes("hello");
            var cms = new SignedCms();
            // The CMS message carries the content, so decoding gives back the signed bytes
            // compared below.
            cms.Decode(Signed(Call((s, a) => s.SignCMS(a), B64(data), f.Good.SerialNumber, "SHA256")));
            // true checks the signature alone, without building the certificate chain.
            cms.CheckSignature(true);
            Assert.Equal(data, cms.ContentInfo.Content);
            Assert.Equal(f.Good.Thumbprint, cms.SignerInfos[0].Certificate.Thumbprint);

            // SignHash takes a ready SHA-256 digest; its answer is checked as a raw RSA PKCS#1
            // v1.5 signature over that same digest.
            byte[] hash = SHA256.Create().ComputeHash(data);
            byte[] signature = Signed(Call((s, a) => s.SignHash(a), B64(hash), f.Good.SerialNumber, "SHA256"));
            Assert.True(f.Good.GetRSAPublicKey().VerifyHash(hash, signature, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
        }

        [Fact]
        public void SinArrData_TwoItems()
        {
            var items = new[] { "one", "two" }.Select(t => Encoding.UTF8.GetBytes(t)).ToList();
            // Items travel as a JSON array of base64 strings in jsArr, and the whole
            // SignerParameters is serialized again into one string argument.
            var parameters = new SignerParameters { jsArr = JsonConvert.SerializeObject(items.Select(B64)), type = "data", serial = f.Good.SerialNumber, sigOptions = "SHA256" };
            // The answer's data is itself a JSON array of base64 signatures, one per item in item
            // order.
            var signatures = JsonConvert.DeserializeObject<List<string>>(Ok(Call((s, a) => s.SinArrData(a), JsonConvert.SerializeObject(parameters))));
            Assert.Equal(2, signatures.Count);
            for (int i = 0; i < 2; i++)
                Assert.True(f.Good.GetRSAPublicKey().VerifyData(items[i], Convert.FromBase64String(signatures[i]), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
        }

        [Fact]
        public void SinArrDataAdvanced_PdfAndXml()
        {
            // Each item carries its own type and options: the PDF reuses PdfOptions, the XML item
            // has none, and the serial is given once for all.
            var items = new[]
            {
                new ObjData { data = B64(MakePdf(1)), type = "pdf", sigOptions = PdfOptions() },
                new ObjData { data = B64(Encoding.UTF8.GetBytes("<Doc><A>1</A></Doc>")), type = "xml" }
            };
            // This method answers with a JSON array of per-item answers rather than one object, so
            // Call can't parse it; each element has its own code and data.
            var answers = JArray.Parse(new DocumentSigner(null).SinArrDataAdvanced(new JArray(JsonConvert.SerializeObject(items), f.Good.SerialNumber)));
            AssertPdfSignedBy(Signed(answers[0]), 1);
            Assert.True(Xml.Verify(Signed(answers[1])));
        }

        [Fact]
        public void CertificateLists_NameTheStoreCertificate()
        {
            // The list holds each certificate's DER bytes as base64, so the Good certificate is
            // matched through its RawData.
            var list = JsonConvert.DeserializeObject<List<string>>(Ok(JObject.Parse(new DocumentSigner(null).GetAllCertificatesBase64())));
            Assert.Contains(B64(f.Good.RawData), list);

            // no serial and no list dialog: the first certificate with a key
            var info = JObject.Parse(Ok(JObject.Parse(new DocumentSigner(null).GetCertInfoAdvanced())));
            // The info must describe a 2048-bit key allowed for digital signatures but not for
            // signing certificates.
            Assert.Equal(2048, (int)info["KeySize"]);
            Assert.True((bool)info["KeyUsage"]["DigitalSignature"]);
            Assert.False((bool)info["KeyUsage"]["KeyCertSign"]);
        }

        [Fact]
        public void EmptyDocument_AnswersTheErrorCode()
        {
            // An empty string decodes to zero bytes, which both the PDF and CMS paths answer with
            // the NULL_OR_EMPTY_FILE code.
            Assert.Equal((int)ERROR.NULL_OR_EMPTY_FILE, (int)Call((s, a) => s.SignPDF(a), "", PdfOptions())["code"]);
            Assert.Equal((int)ERROR.NULL_OR_EMPTY_FILE, (int)Call((s, a) => s.SignCMS(a), "", f.Good.SerialNumber)["code"]);
        }
    }
}
