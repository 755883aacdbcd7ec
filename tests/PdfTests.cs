using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using iTextSharp.text.pdf;
using iTextSharp.text.pdf.parser;
using Newtonsoft.Json;
using PrivoRio;
using PrivoRio.Common;
using PrivoRio.Signatures;
using Security.Tests.Support;
using Xunit;
using Timer = System.Windows.Forms.Timer;

namespace Security.Tests
{
    public class PdfTests : IDisposable
    {
        readonly TestPki pki = new TestPki();
        readonly X509Certificate2 cert;

        public PdfTests()
        {
            cert = pki.Issue("Pdf Signer");
        }

        public void Dispose() => pki.Dispose();

        static byte[] MakePdf(int pages)
        {
            var ms = new MemoryStream();
            var doc = new iTextSharp.text.Document(iTextSharp.text.PageSize.A4);
            PdfWriter.GetInstance(doc, ms);
            doc.Open();
            for (int i = 1; i <= pages; i++)
            {
                if (i > 1) doc.NewPage();
                doc.Add(new iTextSharp.text.Paragraph("Page " + i));
            }
            doc.Close();
            return ms.ToArray();
        }

        /// <summary>The signer the page hands over: PdfSigJSOption JSON through PdfCommon.BuildPdfSigOption.</summary>
        static PdfSigner SignerFromJson(string extra)
        {
            var json = "{\"SigVisible\":\"true\",\"SigSignerVisible\":\"true\",\"page\":\"1\",\"llx\":\"100\",\"lly\":\"100\","
                + "\"urx\":\"300\",\"ury\":\"180\",\"SigType\":\"0\",\"DigestAlgorithm\":\"SHA256\"" + extra + "}";
            return PdfCommon.BuildPdfSigOption(JsonConvert.DeserializeObject<PdfSigJSOption>(json), false);
        }

        static int Sign(byte[] pdf, X509Certificate2 certificate, PdfSigner signer, out byte[] output)
        {
            return new Pdf(pdf).Sign(out output, certificate, signer);
        }

        /// <summary>The widget appearance of each signature: its page, box and the text and images drawn in it.</summary>
        static List<(int page, iTextSharp.text.Rectangle box, string text, int images)> Appearances(byte[] pdf)
        {
            var reader = new PdfReader(pdf);
            var list = new List<(int, iTextSharp.text.Rectangle, string, int)>();
            foreach (var name in reader.AcroFields.GetSignatureNames())
            {
                var item = reader.AcroFields.GetFieldItem(name);
                var widget = item.GetWidget(0);
                var stream = (PrStream)PdfReader.GetPdfObject(widget.GetAsDict(PdfName.Ap).Get(PdfName.N));
                var listener = new Listener();
                new PdfContentStreamProcessor(listener).ProcessContent(PdfReader.GetStreamBytes(stream), stream.GetAsDict(PdfName.Resources));
                var pos = reader.AcroFields.GetFieldPositions(name)[0];
                list.Add((pos.Page, pos.Position, listener.Text.ToString(), listener.Images));
            }
            return list;
        }

        class Listener : IRenderListener
        {
            public readonly StringBuilder Text = new StringBuilder();
            public int Images;
            public void BeginTextBlock() { }
            public void EndTextBlock() { }
            public void RenderText(TextRenderInfo renderInfo) => Text.Append(renderInfo.GetText());
            public void RenderImage(ImageRenderInfo renderInfo) => Images++;
        }

        [Fact]
        public void SignsWithSignerBuiltFromJsonAndVerifies()
        {
            var signer = SignerFromJson("");
            Assert.True(signer.SigVisible);
            Assert.Equal(300, signer.urx);

            Assert.Equal((int)ERROR.SUCCESS, Sign(MakePdf(1), cert, signer, out var output));

            var results = new PdfValidator().Verify(output, false);
            Assert.Single(results);
            Assert.True(results[0].signatureStatus);
            Assert.Equal(VERIFY_RESULT.vefSigSucess, results[0].code);
            var box = Appearances(output)[0].box;
            Assert.Equal(new[] { 100f, 100f, 300f, 180f }, new[] { box.Left, box.Bottom, box.Right, box.Top });
        }

        [Fact]
        public void SignMultiplePagesPutsOneSignatureOnEachPageAsked()
        {
            var signer = SignerFromJson(",\"PagesArray\":[1,2,3]");
            var pdf = new Pdf(MakePdf(3));

            Assert.Equal((int)ERROR.SUCCESS, pdf.SignMultiplePages(out var output, cert, signer));

            Assert.Equal(new[] { 1, 2, 3 }, Appearances(output).Select(a => a.page).OrderBy(p => p));
            Assert.All(new PdfValidator().Verify(output, false), r => Assert.True(r.signatureStatus));
            Assert.Equal((int)ERROR.MULTILPE_PAGES_NOT_SET, new Pdf(MakePdf(1)).SignMultiplePages(out _, cert, SignerFromJson("")));
        }

        [Fact]
        public void DrawsDescriptionTextAndImageInTheSignatureBox()
        {
            var described = SignerFromJson(",\"Description\":\"Approved by test\",\"OnlyDescription\":\"true\"");
            Assert.Equal((int)ERROR.SUCCESS, Sign(MakePdf(1), cert, described, out var withText));
            var text = Appearances(withText)[0];
            Assert.Contains("Approved by test", text.text);
            Assert.Equal(0, text.images);

            var png = new MemoryStream();
            using (var bitmap = new Bitmap(40, 20))
            {
                using (var g = Graphics.FromImage(bitmap)) g.Clear(Color.Red);
                bitmap.Save(png, System.Drawing.Imaging.ImageFormat.Png);
            }
            foreach (var type in new[] { PDF_SIG_TYPE.ImgOnly, PDF_SIG_TYPE.ImgAndDesc, PDF_SIG_TYPE.ImgAndDescBottom })
            {
                var imaged = SignerFromJson(",\"SigType\":\"" + (int)type + "\",\"ImageBase64\":\"" + Convert.ToBase64String(png.ToArray()) + "\"");
                Assert.Equal((int)ERROR.SUCCESS, Sign(MakePdf(1), cert, imaged, out var withImage));
                var appearance = Appearances(withImage)[0];
                Assert.Equal(1, appearance.images);
                Assert.Equal(type != PDF_SIG_TYPE.ImgOnly, appearance.text.Contains("Pdf Signer"));
            }
        }

        [Fact]
        public void ReturnsErrorCodesForEmptyFileMissingCertificateAndMissingKey()
        {
            var signer = SignerFromJson("");
            Assert.Equal((int)ERROR.NULL_OR_EMPTY_FILE, Sign(new byte[0], cert, signer, out _));
            Assert.Equal((int)ERROR.CERT_NOT_FOUND, Sign(MakePdf(1), null, signer, out _));
            Assert.Equal((int)ERROR.NOT_HAVE_PRIVATE_KEY, Sign(MakePdf(1), new X509Certificate2(cert.RawData), signer, out var output));
            Assert.Null(output);
        }

        /// <summary>Runs on an STA thread with a timer that acts on the open dialogs through their named controls.</summary>
        static void RunWithDialogs(Action body, Action<Form> act)
        {
            Exception error = null;
            var thread = new Thread(() =>
            {
                var timer = new Timer { Interval = 300 };
                timer.Tick += (s, e) =>
                {
                    foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                        if (form.Visible) act(form);
                };
                timer.Start();
                try { body(); } catch (Exception e) { error = e; }
                timer.Stop();
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            Assert.True(thread.Join(TimeSpan.FromMinutes(2)), "dialog left open");
            if (error != null) throw new Exception("in dialog thread", error);
        }

        static void Click(Form form, string button) => ((Button)form.Controls.Find(button, true)[0]).PerformClick();

        [Fact]
        public void EncryptedOutputOpensWithThePasswordGivenInTheDialog()
        {
            var signer = SignerFromJson(",\"AdvancedCustom\":true,\"IsEncyptFile\":\"true\"");
            byte[] output = null;
            int result = -1;
            RunWithDialogs(() => result = Sign(MakePdf(1), cert, signer, out output), form =>
            {
                if (form is PdfEncryptForm)
                {
                    form.Controls.Find("txtPassword", true)[0].Text = "secret";
                    form.Controls.Find("txtConfirm", true)[0].Text = "secret";
                    Click(form, "btApply");
                }
                else if (form is PdfAdvancedOption && !Application.OpenForms.OfType<PdfEncryptForm>().Any())
                {
                    Click(form, "btApply");
                }
            });

            Assert.Equal((int)ERROR.SUCCESS, result);
            Assert.ThrowsAny<Exception>(() => new PdfReader(output));
            var reader = new PdfReader(output, Encoding.Default.GetBytes("secret"));
            Assert.True(reader.IsEncrypted());
            Assert.Single(reader.AcroFields.GetSignatureNames());
        }

        [Fact]
        public void PlacementDialogAppliesTheBoxInPdfUnitsAndSavesItForTheCertificate()
        {
            var pdf = MakePdf(2);
            var signer = SignerFromJson(",\"page\":\"2\"");
            signer.PdfReader = new PdfReader(pdf);
            signer.pdfBytes = pdf;
            PdfSigner applied = null;
            bool isApplied = false;
            RunWithDialogs(() =>
            {
                var dialog = new PdfAdvancedOption(signer, null, cert.SerialNumber);
                dialog.ShowDialog();
                isApplied = dialog.IsApplyConfig;
                applied = dialog.GetSignatureConfig();
            }, form => Click(form, "btApply"));

            Assert.True(isApplied);
            Assert.Equal(new[] { 2, 100, 100, 300, 180 }, new[] { applied.page, applied.llx, applied.lly, applied.urx, applied.ury });
            var box = applied.listSignature.Single();
            Assert.Equal(2, box.page);
            Assert.True(box.urx > box.llx && box.ury > box.lly && box.ury <= 842);
            Assert.NotNull(PdfCommon.GetConfigFromFile(cert.SerialNumber));
        }
    }
}
