using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using Newtonsoft.Json.Linq;
using WebSocketsCmd.Server;
using Xunit;

namespace Security.Tests
{
    public class DocumentSignerTests
    {
        private static JObject Call(Func<DocumentSigner, JArray, string> function, params object[] args)
        {
            return JObject.Parse(function(new DocumentSigner(null), new JArray(args)));
        }

        private static byte[] SmallDocx()
        {
            using (var ms = new MemoryStream())
            {
                using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
                {
                    void Add(string name, string text)
                    {
                        using (var w = new StreamWriter(zip.CreateEntry(name).Open(), new UTF8Encoding(false))) w.Write(text);
                    }
                    Add("[Content_Types].xml", "<?xml version=\"1.0\" encoding=\"UTF-8\"?><Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\"><Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/><Default Extension=\"xml\" ContentType=\"application/xml\"/><Override PartName=\"/word/document.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.wordprocessingml.document.main+xml\"/></Types>");
                    Add("_rels/.rels", "<?xml version=\"1.0\" encoding=\"UTF-8\"?><Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument\" Target=\"word/document.xml\"/></Relationships>");
                    Add("word/document.xml", "<?xml version=\"1.0\" encoding=\"UTF-8\"?><w:document xmlns:w=\"http://schemas.openxmlformats.org/wordprocessingml/2006/main\"><w:body><w:p><w:r><w:t>Hello</w:t></w:r></w:p></w:body></w:document>");
                }
                return ms.ToArray();
            }
        }

        [Fact]
        public void SetLicenseKeyRefusesEveryKey()
        {
            Assert.NotEqual(0, (int)Call((s, a) => s.SetLicenseKey(a), "ANY-KEY-1234")["code"]);
        }

        [Fact]
        public void ConvertOfficeToPdfGivesAPdf()
        {
            var result = Call((s, a) => s.ConvertOfficeToPdf(a), Convert.ToBase64String(SmallDocx()), "docx");
            Assert.Equal(0, (int)result["code"]);
            var reader = new iTextSharp.text.pdf.PdfReader(Convert.FromBase64String((string)result["data"]));
            Assert.True(reader.NumberOfPages >= 1);
        }
    }
}
