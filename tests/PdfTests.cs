/*
 * Tests PDF signing through the Pdf class and the WinForms dialogs that set it up. Signer settings
 * come from the same JSON the page sends (SignerFromJson), documents from
 * DocumentSignerTests.MakePdf. Results are checked two ways: PdfValidator for validity and
 * certificate, and a walk of each signature widget's appearance stream for its page, box, drawn
 * text and image count. Dialog tests run the signing code on an STA thread while a timer on that
 * thread finds the open forms and fills or clicks their named controls, since ShowDialog blocks
 * its caller. The fixture issues one certificate from a test CA and trusts that CA for the whole
 * class.
 */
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
using Newtonsoft.Json;
using Security.Tests.Support;
using PrivoRio;
using PrivoRio.Common;
using PrivoRio.Signatures;
using Xunit;
using Timer = System.Windows.Forms.Timer;
using PdfSigner = PrivoRio.Common.PdfSigner;

namespace Security.Tests
{
    /// <summary>One trusted test CA and signing certificate for all the PDF tests.</summary>
    public sealed class PdfCertificate : IDisposable
    {
        public readonly TestPki Pki = new TestPki();
        public readonly X509Certificate2 Cert;

        public PdfCertificate()
        {
            // Issued before TrustCa; Verify checks thumbprints against this certificate, and the
            // image tests look for its name 'Pdf Signer' in the drawn text.
            Cert = Pki.Issue("Pdf Signer");
            Pki.TrustCa();
        }

        /// <summary>
        /// xUnit calls this after the class's last test, handing all cleanup to the TestPki.
        /// </summary>
        public void Dispose() => Pki.Dispose();
    }

    public class PdfTests : IClassFixture<PdfCertificate>
    {
        readonly X509Certificate2 cert;

        public PdfTests(PdfCertificate certificate)
        {
            cert = certificate.Cert;
        }

        /// <summary>
        /// The same one-paragraph-per-page PDFs as the DocumentSigner tests, so page numbers match
        /// PagesArray values.
        /// </summary>
        static byte[] MakePdf(int pages) => DocumentSignerTests.MakePdf(pages);

        /// <summary>The signer the page hands over: PdfSigJSOption JSON through PdfCommon.BuildPdfSigOption.</summary>
        static PdfSigner SignerFromJson(string extra)
        {
            // Every value is a string, as the page sends it; extra comes after the defaults, and a
            // repeated key overrides them when read into the object, e.g. SigVisible false or page
            // 2.
            var json = "{\"SigVisible\":\"true\",\"SigSignerVisible\":\"true\",\"page\":\"1\",\"llx\":\"100\",\"lly\":\"100\","
                + "\"urx\":\"300\",\"ury\":\"180\",\"SigType\":\"0\",\"DigestAlgorithm\":\"SHA256\"" + extra + "}";
            return PdfCommon.BuildPdfSigOption(JsonConvert.DeserializeObject<PdfSigJSOption>(json), false);
        }

        static int Sign(byte[] pdf, X509Certificate2 certificate, PdfSigner signer, out byte[] output)
        {
            // Returns the ERROR value as int; output only matters on SUCCESS, and the missing-key
            // case leaves it null.
            return new Pdf(pdf).Sign(out output, certificate, signer);
        }

        /// <summary>Each signature's page, box (llx, lly, urx, ury), the text bytes its appearance shows and the images it draws.</summary>
        static List<(int page, float[] box, byte[] text, int images)> Appearances(byte[] pdf)
        {
            var reader = new PdfReader(pdf);
            var list = new List<(int, float[], byte[], int)>();
            foreach (var name in reader.AcroFields.GetSignatureNames())
            {
                // The first widget's normal appearance (AP /N) is what the page draws for the
                // signature; its stream and nested form XObjects are walked for text and images.
                var widget = reader.AcroFields.GetFieldItem(name).GetWidget(0);
                var text = new MemoryStream();
                int images = 0;
                Walk((PrStream)PdfReader.GetPdfObject(widget.GetAsDict(PdfName.Ap).Get(PdfName.N)), text, ref images);
                var pos = reader.AcroFields.GetFieldPositions(name);
                // GetFieldPositions gives page, llx, lly, urx, ury for each widget; only the first
                // widget's five values are taken.
                list.Add(((int)pos[0], pos.Skip(1).Take(4).ToArray(), text.ToArray(), images));
            }
            return list;
        }

        static void Walk(PrStream stream, MemoryStream text, ref int images)
        {
            // xobjects stays null when the stream has no resources; it is only read when a Do
            // operator names an XObject.
            var xobjects = stream.GetAsDict(PdfName.Resources)?.GetAsDict(PdfName.Xobject);
            var parser = new PdfContentParser(new PrTokeniser(PdfReader.GetStreamBytes(stream)));
            var operands = new List<PdfObject>();
            // Each Parse fills operands with one operation's operands followed by its operator,
            // and returns an empty list at the end of the stream.
            while (parser.Parse(operands).Count > 0)
            {
                var op = operands[operands.Count - 1].ToString();
                // Tj takes a single string; TJ takes an array mixing strings and kerning numbers,
                // and OfType keeps only the strings, so the text is the raw string bytes joined
                // without spacing.
                var strings = op == "Tj" ? operands.Take(1) : op == "TJ" ? ((PdfArray)operands[0]).ArrayList : Enumerable.Empty<PdfObject>();
                foreach (var str in strings.OfType<PdfString>())
                    text.Write(str.GetBytes(), 0, str.GetBytes().Length);
                if (op == "Do")
                {
                    var x = (PrStream)PdfReader.GetPdfObject(xobjects.Get((PdfName)operands[0]));
                    // Image XObjects are counted; any other XObject, such as a nested form holding
                    // the layer text, is walked with the same text buffer and counter.
                    if (PdfName.Image.Equals(x.GetAsName(PdfName.Subtype))) images++;
                    else Walk(x, text, ref images);
                }
            }
        }

        /// <summary>Whether the shown bytes hold the text, in one-byte codes or as glyphs of the embedded font.</summary>
        static bool Shows(byte[] shown, string text)
        {
            // Bytes become hyphenated hex so sequences can be found with string Contains; e.g.
            // bytes 41 42 become "41-42", and the hyphens keep matches on byte boundaries.
            var hex = BitConverter.ToString(shown);
            // The first candidate is the plain ASCII bytes of the text.
            var codes = new List<byte[]> { Encoding.ASCII.GetBytes(text) };
            // Only when the font file exists is a second candidate built; elsewhere the check
            // relies on one-byte codes alone.
            if (File.Exists(SerifFont))
            {
                // The glyph codes iText writes for the text in that font, read back from a page that shows it.
                var doc = new iTextSharp.text.Document();
                var writer = PdfWriter.GetInstance(doc, new MemoryStream());
                doc.Open();
                var cb = writer.DirectContent;
                cb.BeginText();
                // IDENTITY_H writes each character as a two-byte glyph id of this embedded font,
                // so the expected bytes depend on the font's glyph numbering and are produced by
                // iText.
                cb.SetFontAndSize(BaseFont.CreateFont(SerifFont, BaseFont.IDENTITY_H, true), 10);
                cb.ShowText(text);
                cb.EndText();
                var glyphs = new MemoryStream();
                var operands = new List<PdfObject>();
                // The direct content buffer is parsed without closing the document; every string
                // operand is appended, giving the glyph bytes for the whole text.
                var parser = new PdfContentParser(new PrTokeniser(cb.InternalBuffer.ToByteArray()));
                while (parser.Parse(operands).Count > 0)
                    foreach (var str in operands.OfType<PdfString>())
                        glyphs.Write(str.GetBytes(), 0, str.GetBytes().Length);
                codes.Add(glyphs.ToArray());
            }
            // True when either encoding of the text appears anywhere in the shown bytes.
            return codes.Any(c => hex.Contains(BitConverter.ToString(c)));
        }

        const string SerifFont = "/usr/share/fonts/truetype/dejavu/DejaVuSerif.ttf";

        /// <summary>Each signature checked by PdfValidator: valid and its certificate the one signed with.</summary>
        bool[] Verify(byte[] pdf)
        {
            // One bool per signature in the validator's order: signatureStatus true, the success
            // code and this class's certificate thumbprint.
            return new PdfValidator().Verify(pdf, false)
                .Select(r => r.signatureStatus && r.code == VERIFY_RESULT.vefSigSucess && r.thumbprint == cert.Thumbprint).ToArray();
        }

        [Fact]
        public void SignsWithSignerBuiltFromJsonAndVerifies()
        {
            var signer = SignerFromJson("");
            // With no extra the defaults apply: visible, box 100,100 to 300,180.
            Assert.True(signer.SigVisible);
            Assert.Equal(300, signer.urx);
            Assert.False(SignerFromJson(",\"SigVisible\":\"false\"").SigVisible);

            Assert.Equal((int)ERROR.SUCCESS, Sign(MakePdf(1), cert, signer, out var output));

            Assert.Equal(new[] { true }, Verify(output));
            // The box read back from the field equals the JSON box, so those numbers land as PDF
            // units with no scaling.
            Assert.Equal(new[] { 100f, 100f, 300f, 180f }, Appearances(output)[0].box);
        }

        [Fact]
        public void SignMultiplePagesPutsOneSignatureOnEachPageAsked()
        {
            // PagesArray lists one-based pages; all three pages of a three-page PDF are asked for.
            var signer = SignerFromJson(",\"PagesArray\":[1,2,3]");
            var pdf = new Pdf(MakePdf(3));

            Assert.Equal((int)ERROR.SUCCESS, pdf.SignMultiplePages(out var output, cert, signer));

            // Pages are sorted because the order of signature names need not follow page order.
            Assert.Equal(new[] { 1, 2, 3 }, Appearances(output).Select(a => a.page).OrderBy(p => p));
            Assert.Equal(new[] { true, true, true }, Verify(output));
            // Without PagesArray, SignMultiplePages answers MULTILPE_PAGES_NOT_SET instead of
            // signing.
            Assert.Equal((int)ERROR.MULTILPE_PAGES_NOT_SET, new Pdf(MakePdf(1)).SignMultiplePages(out _, cert, SignerFromJson("")));

            // "Sign every page" without the dialog.
            Assert.Equal((int)ERROR.SUCCESS, Sign(MakePdf(3), cert, SignerFromJson(",\"sigAllPages\":\"true\""), out var everyPage));
            // sigAllPages on a plain Sign gives one signature on each of the three pages, the same
            // as listing them.
            Assert.Equal(new[] { 1, 2, 3 }, Appearances(everyPage).Select(a => a.page).OrderBy(p => p));
        }

        [Fact]
        public void DrawsDescriptionTextAndImageInTheSignatureBox()
        {
            // OnlyDescription with the default SigType 0 must draw the description text and no
            // image.
            var described = SignerFromJson(",\"Description\":\"Approved by test\",\"OnlyDescription\":\"true\"");
            Assert.Equal((int)ERROR.SUCCESS, Sign(MakePdf(1), cert, described, out var withText));
            var text = Appearances(withText)[0];
            Assert.True(Shows(text.text, "Approved by test"));
            Assert.Equal(0, text.images);

            var png = new MemoryStream();
            // A 40 by 20 red PNG made in memory serves as the signature image.
            using (var bitmap = new Bitmap(40, 20))
            {
                using (var g = Graphics.FromImage(bitmap)) g.Clear(Color.Red);
                bitmap.Save(png, System.Drawing.Imaging.ImageFormat.Png);
            }
            // Each image type must draw exactly one image; the types with a description must also
            // show the certificate name, and ImgOnly must not.
            foreach (var type in new[] { PDF_SIG_TYPE.ImgOnly, PDF_SIG_TYPE.ImgAndDesc, PDF_SIG_TYPE.ImgAndDescBottom })
            {
                // SigType goes as the enum's integer value in a string, the image as base64 PNG.
                var imaged = SignerFromJson(",\"SigType\":\"" + (int)type + "\",\"ImageBase64\":\"" + Convert.ToBase64String(png.ToArray()) + "\"");
                Assert.Equal((int)ERROR.SUCCESS, Sign(MakePdf(1), cert, imaged, out var withImage));
                var appearance = Appearances(withImage)[0];
                Assert.Equal(1, appearance.images);
                Assert.Equal(type != PDF_SIG_TYPE.ImgOnly, Shows(appearance.text, "Pdf Signer"));
            }
        }

        [Fact]
        public void ReturnsErrorCodesForEmptyFileMissingCertificateAndMissingKey()
        {
            var signer = SignerFromJson("");
            Assert.Equal((int)ERROR.NULL_OR_EMPTY_FILE, Sign(new byte[0], cert, signer, out _));
            Assert.Equal((int)ERROR.CERT_NOT_FOUND, Sign(MakePdf(1), null, signer, out _));
            // A certificate rebuilt from RawData alone has the public part but no private key,
            // which gives NOT_HAVE_PRIVATE_KEY.
            Assert.Equal((int)ERROR.NOT_HAVE_PRIVATE_KEY, Sign(MakePdf(1), new X509Certificate2(cert.RawData), signer, out var output));
            // On that failure output stays null rather than holding partial bytes.
            Assert.Null(output);
        }

        /// <summary>Runs on an STA thread with a timer that acts on the open dialogs through their named controls.</summary>
        static void RunWithDialogs(Action body, Action<Form> act)
        {
            // error carries an exception out of the worker thread to the test thread, where it is
            // rethrown.
            Exception error = null;
            var thread = new Thread(() =>
            {
                // A WinForms Timer ticks on the thread that made it and only while that thread
                // pumps messages, i.e. while a modal loop runs inside body; every 300 ms it hands
                // each visible form to act.
                var timer = new Timer { Interval = 300 };
                timer.Tick += (s, e) =>
                {
                    // The list is copied because act may close forms and change OpenForms during
                    // the loop.
                    foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                        if (form.Visible) act(form);
                };
                timer.Start();
                try { body(); } catch (Exception e) { error = e; }
                timer.Stop();
            });
            // WinForms dialogs need a single-threaded apartment.
            thread.SetApartmentState(ApartmentState.STA);
            // A background thread won't keep the process alive if a dialog is never closed.
            thread.IsBackground = true;
            thread.Start();
            // Two minutes bounds a dialog nothing closes; the message names that case.
            Assert.True(thread.Join(TimeSpan.FromMinutes(2)), "dialog left open");
            // The thread's exception is kept as the inner exception.
            if (error != null) throw new Exception("in dialog thread", error);
        }

        /// <summary>
        /// Controls.Find searches nested containers too; a missing name throws
        /// IndexOutOfRangeException here.
        /// </summary>
        static void Click(Form form, string button) => ((Button)form.Controls.Find(button, true)[0]).PerformClick();

        [Fact]
        public void EncryptedOutputOpensWithThePasswordGivenInTheDialog()
        {
            // The handler below expects both the placement dialog and a PdfEncryptForm to appear
            // during this signing.
            var signer = SignerFromJson(",\"AdvancedCustom\":true,\"IsEncyptFile\":\"true\"");
            byte[] output = null;
            int result = -1;
            RunWithDialogs(() => result = Sign(MakePdf(1), cert, signer, out output), form =>
            {
                if (form is PdfEncryptForm)
                {
                    // Password and confirmation match, then Apply.
                    form.Controls.Find("txtPassword", true)[0].Text = "secret";
                    form.Controls.Find("txtConfirm", true)[0].Text = "secret";
                    Click(form, "btApply");
                }
                else if (form is PdfAdvancedOption && !Application.OpenForms.OfType<PdfEncryptForm>().Any())
                {
                    // The placement dialog is only applied while no encrypt form is open, so Apply
                    // isn't clicked on it while the password dialog sits above.
                    Click(form, "btApply");
                }
            });

            Assert.Equal((int)ERROR.SUCCESS, result);
            // Opening without the password must fail, which shows the output is encrypted.
            Assert.ThrowsAny<Exception>(() => new PdfReader(output));
            var reader = new PdfReader(output, Encoding.Default.GetBytes("secret"));
            Assert.True(reader.IsEncrypted());
            // Encryption must keep the one signature readable.
            Assert.Single(reader.AcroFields.GetSignatureNames());
        }

        [Fact]
        public void SignatureViewerShowsTheTextsOfTheShippedLanguageFile()
        {
            Assert.Equal((int)ERROR.SUCCESS, Sign(MakePdf(1), cert, SignerFromJson(""), out var signed));
            Directory.CreateDirectory(LanguageOption.PATH_LANGUAGE_FOLDER); // the README's install step
            // The shipped en.txt beside the test binaries overwrites any copy there, and the
            // finally removes it again.
            var installed = Path.Combine(LanguageOption.PATH_LANGUAGE_FOLDER, "en.txt");
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Language", "en.txt"), installed, true);
            string[] texts = null;
            try
            {
                RunWithDialogs(() =>
                {
                    // The view is built and read without being shown, so act has nothing to do; it
                    // still runs on the STA thread as a WinForms control.
                    using (var view = new PdfAdvancedView(Convert.ToBase64String(signed)))
                    {
                        // Root node heads the list, its first child is the signature, that node's
                        // first child is the status, and below it the validity text.
                        var root = ((TreeView)view.Controls.Find("tvSignatures", true)[0]).Nodes[0];
                        var status = root.Nodes[0].Nodes[0];
                        texts = new[] { root.Text, status.Text, status.Nodes[0].Text };
                    }
                }, form => { });
            }
            finally
            {
                File.Delete(installed);
            }

            Assert.Equal(new[] { "Signatures in this document", "Status", "The signature is valid" }, texts);
        }

        [Fact]
        public void PlacementDialogAppliesTheBoxInPdfUnitsAndSavesItForTheCertificate()
        {
            var pdf = MakePdf(2);
            var signer = SignerFromJson(",\"page\":\"2\"");
            // The dialog works on the chosen page, so it gets the reader and raw bytes of the
            // two-page PDF with page 2 selected.
            signer.PdfReader = new PdfReader(pdf);
            signer.pdfBytes = pdf;
            PdfSigner applied = null;
            bool isApplied = false;
            RunWithDialogs(() =>
            {
                // The serial is also the key under which applied settings are saved, read back
                // below.
                var dialog = new PdfAdvancedOption(signer, null, cert.SerialNumber);
                // Blocks until the timer clicks btApply.
                dialog.ShowDialog();
                isApplied = dialog.IsApplyConfig;
                applied = dialog.GetSignatureConfig();
            }, form => Click(form, "btApply"));

            Assert.True(isApplied);
            // The config keeps the JSON box as sent, while listSignature holds the box the dialog
            // worked out for page 2.
            Assert.Equal(new[] { 2, 100, 100, 300, 180 }, new[] { applied.page, applied.llx, applied.lly, applied.urx, applied.ury });
            var box = applied.listSignature.Single();
            Assert.Equal(2, box.page);
            // Only bounds are checked for that box: positive width and height and a top within
            // 842, the A4 page height in points that iText's default Document uses.
            Assert.True(box.urx > box.llx && box.ury > box.lly && box.ury <= 842);
            // Applying must leave a config that can be read back by the certificate serial.
            Assert.NotNull(PdfCommon.GetConfigFromFile(cert.SerialNumber));
        }

        /// <summary>Opens the placement dialog on a two-page PDF, acts on it once when it shows, then cancels it.</summary>
        static PdfSigner InPlacementDialog(Action<PdfAdvancedOption> act)
        {
            var pdf = MakePdf(2);
            var signer = SignerFromJson("");
            signer.PdfReader = new PdfReader(pdf);
            signer.pdfBytes = pdf;
            Exception error = null;
            // The dialog gets serial "1" here; act runs from the timer while ShowDialog blocks.
            RunWithDialogs(() => new PdfAdvancedOption(signer, null, "1").ShowDialog(), form =>
            {
                // Tag marks the dialog as handled so later ticks leave it alone; after an error
                // nothing more is done.
                if (error != null || !(form is PdfAdvancedOption dialog) || dialog.Tag != null) return;
                dialog.Tag = "acted";
                // Any failure is stored and rethrown after the thread ends.
                try { act(dialog); } catch (Exception e) { error = e; }
                // Cancel is clicked whether act succeeded or not, so ShowDialog returns and the
                // thread finishes.
                Click(form, "btCancel");
            });
            if (error != null) throw new Exception("acting on the dialog", error);
            // Returned so tests can read what the dialog wrote into the signer, even after
            // cancelling.
            return signer;
        }

        [Fact]
        public void PreviewMeasuresTextAfterItHasPainted()
        {
            object size = null;
            InPlacementDialog(dialog =>
            {
                var preview = dialog.Controls.Find("pdfPictureReview", true)[0];
                // Refresh paints the control first, since the test expects the measurement to work
                // only after painting.
                preview.Refresh();
                // GetStringSize is found by reflection on the control's own type and returns a
                // SizeF.
                size = preview.GetType().GetMethod("GetStringSize").Invoke(preview, new object[] { "No. 12" });
            });
            Assert.True(((SizeF)size).Width > 0);
        }

        [Fact]
        public void UntickedPositionLeavesTheDescriptionWithoutLabels()
        {
            string ticked = null;
            var signer = InPlacementDialog(dialog =>
            {
                ((CheckBox)dialog.Controls.Find("checkBoxLabelSig", true)[0]).Checked = false;
                // Labels are off, then the position box is ticked so the typed title reaches the
                // description label; unticking must take it back out of the signer's text.
                var position = (CheckBox)dialog.Controls.Find("checkBoxSignerPossition", true)[0];
                position.Checked = true;
                dialog.Controls.Find("cbChucVu", true)[0].Text = "Director";
                ticked = dialog.Controls.Find("lbMota", true)[0].Text;
                position.Checked = false;
            });
            // The title shows while ticked, but sigText in the shared signer must not keep it.
            Assert.Contains("Director", ticked);
            Assert.DoesNotContain("Director", signer.sigText);
        }

        static void Drag(Control preview, int x, int y, int dx)
        {
            // Calls Control's protected mouse handlers by reflection in down, move, up order along
            // a fixed y; e.g. x 100 and dx 30 press at 100 and release at 130.
            foreach (var (method, to) in new[] { ("OnMouseDown", x), ("OnMouseMove", x + dx), ("OnMouseUp", x + dx) })
                typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(preview, new object[] { new MouseEventArgs(MouseButtons.Left, 1, to, y, 0) });
        }

        [Fact]
        public void DragStartedOutsideTheBoxLeavesItWhereItIs()
        {
            Rectangle start = default, moved = default, after = default;
            InPlacementDialog(dialog =>
            {
                var preview = dialog.Controls.Find("pdfPictureReview", true)[0];
                preview.Refresh();
                // The box in preview pixels before any drag.
                start = dialog.GetCurrentRectangle();
                // Dragging from the box's centre moves it 30 pixels right.
                Drag(preview, start.X + start.Width / 2, start.Y + start.Height / 2, 30);
                moved = dialog.GetCurrentRectangle();
                // The second drag starts 50 pixels left of and above the box's corner, outside it,
                // and must leave it in place.
                Drag(preview, moved.X - 50, moved.Y - 50, 10);
                after = dialog.GetCurrentRectangle();
            });
            Assert.Equal(start.X + 30, moved.X);
            Assert.Equal(moved, after);
        }

        [Fact]
        public void NoteAddedAfterTheLastNoteIsDeletedCanBeConfirmed()
        {
            bool confirmable = false;
            InPlacementDialog(dialog =>
            {
                // Local helpers find controls by name anywhere in the dialog.
                Control Find(string name) => dialog.Controls.Find(name, true)[0];
                void Press(string button) => ((Button)Find(button)).PerformClick();
                void Add(string note) { Find("textBoxAddCmt").Text = note; Press("buttonAddCmt"); }
                Add("first");
                Press("buttonEditComment1"); // confirm it
                // The second note goes to slot 2 and is deleted, so the third note takes slot 2
                // again.
                Add("second");
                Press("buttonDelComment2");
                Add("third");
                // The confirm button of that reused slot must be enabled for the new note.
                confirmable = Find("buttonEditComment2").Enabled;
            });
            Assert.True(confirmable);
        }
    }
}
