/*
 * Tests the scanning side: the MainForm scan dialog on its own STA thread, the JSON answers of
 * ScanProcessing.GetDataScanned and SelnoTraCommon.GetResult, and Scanner's handling of documents
 * kept in DocumentHandle.TEMP_FOLDER. The document tests point that static folder and PATH at a
 * fresh temp directory, so opening a document runs a script that records its argument. Both
 * settings are process-wide, so each document test sets them again before use.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using iTextSharp.text.pdf;
using DocumentScanner;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SelnoTra;
using WebSocketsCmd.Server;
using Xunit;

namespace Security.Tests
{
    public class ScanTests
    {
        public ScanTests()
        {
            // xUnit makes a new instance per test, so this check runs before each one.
            Assert.NotNull(ScanHome.Dir);
        }

        // Shows the scan dialog on its own STA thread, as ScanProcessing.Scan does, and runs
        // what the user does once it is on screen.
        private static MainForm RunDialog(Action<MainForm> user)
        {
            // form is assigned on the worker thread and read after Join, which orders the write
            // before the read.
            MainForm form = null;
            Thread thread = new Thread(delegate ()
            {
                form = new MainForm();
                // The user action runs from Shown, once the dialog is on screen and its message
                // loop runs.
                form.Shown += delegate { user(form); };
                form.ShowDialog();
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            // Waits up to 60 seconds for the dialog to close; a dialog left open fails here.
            Assert.True(thread.Join(60000));
            return form;
        }

        [Fact]
        public void MainFormScansTheFeederIntoOnePdf()
        {
            MainForm form = RunDialog(delegate (MainForm f)
            {
                ((CheckBox)f.Controls["checkBoxADF"]).Checked = true;
                ((Button)f.Controls["buttonScan"]).PerformClick();
            });
            // A feeder scan must finish as complete and produce one PDF of two pages.
            Assert.True(form.init);
            Assert.Equal(SCAN_RESULT.scScanComplete, form.scResult);
            PdfReader reader = new PdfReader(form.scanFileSave);
            Assert.Equal(2, reader.NumberOfPages);
            reader.Close();

            // Given the saved path, GetDataScanned answers the complete code with the file's bytes
            // as base64.
            JObject data = JObject.Parse(new ScanProcessing().GetDataScanned(new JArray(form.scanFileSave)));
            Assert.Equal((int)SCAN_RESULT.scScanComplete, (int)data["code"]);
            Assert.Equal(File.ReadAllBytes(form.scanFileSave), Convert.FromBase64String((string)data["data"]));
            File.Delete(form.scanFileSave);
            // Once the file is gone the same call answers scFileNull with null data.
            data = JObject.Parse(new ScanProcessing().GetDataScanned(new JArray(form.scanFileSave)));
            Assert.Equal((int)SCAN_RESULT.scFileNull, (int)data["code"]);
            Assert.Null((string)data["data"]);
        }

        [Fact]
        public void MainFormClosedWithoutScanningIsACancel()
        {
            // Closing before any scan counts as a user cancel and leaves no saved path.
            MainForm form = RunDialog(delegate (MainForm f) { f.Close(); });
            Assert.Equal(SCAN_RESULT.scUserCancel, form.scResult);
            Assert.Null(form.scanFileSave);
        }

        [Fact]
        public void GetResultGivesThePageItsFields()
        {
            // Arguments in order: result, null, type, path; the complete result answers code 1,
            // echoes path and type, and its error begins with H000.
            JObject done = JObject.Parse(SelnoTraCommon.GetResult(SCAN_RESULT.scScanComplete, null, "ALL_OK", "/tmp/a.pdf"));
            Assert.Equal(1, (int)done["code"]);
            Assert.Equal("/tmp/a.pdf", (string)done["path"]);
            Assert.Equal("ALL_OK", (string)done["type"]);
            Assert.StartsWith("H000", (string)done["error"]);

            // A failed scan answers code 3 and an error beginning with H003.
            JObject failed = JObject.Parse(SelnoTraCommon.GetResult(SCAN_RESULT.scScanFailed, null, "ALL_OK", null));
            Assert.Equal(3, (int)failed["code"]);
            Assert.StartsWith("H003", (string)failed["error"]);
        }
    
        private static string Data(string result)
        {
            // The data field of a JSON answer, or null when absent.
            return (string)JObject.Parse(result)["data"];
        }

        // Points the documents' folder at a temp one and puts a stand-in xdg-open first in PATH,
        // the program the shell opens a document with here.
        private static string DocumentFolder()
        {
            // A GUID in the name gives each call its own folder.
            string dir = Path.Combine(Path.GetTempPath(), "scandocs-" + Guid.NewGuid().ToString("N"));
            string bin = Path.Combine(dir, "bin");
            Directory.CreateDirectory(bin);
            // The script writes its first argument into a file named opened beside it, showing
            // which path was opened.
            File.WriteAllText(Path.Combine(bin, "xdg-open"), "#!/bin/sh\necho \"$1\" > \"$(dirname \"$0\")/opened\"\n");
            // The script must be executable before the shell can run it; WaitForExit makes sure
            // chmod has finished.
            System.Diagnostics.Process.Start("chmod", "+x " + Path.Combine(bin, "xdg-open")).WaitForExit();
            // Prepending puts this bin first in the search; PATH grows by one entry per call.
            Environment.SetEnvironmentVariable("PATH", bin + ":" + Environment.GetEnvironmentVariable("PATH"));
            // TEMP_FOLDER is static, so every later Scanner and DocumentHandle call uses this
            // folder.
            DocumentHandle.TEMP_FOLDER = Path.Combine(dir, "documents");
            return dir;
        }

        [Fact]
        public void ScannerKeepsOpensFindsListsPreviewsAndDeletesADocument()
        {
            string dir = DocumentFolder();
            Scanner scanner = new Scanner();
            // OpenDocument takes a name and base64 content, answers the name, writes the bytes
            // under TEMP_FOLDER and opens the file.
            Assert.Equal("a.docx", Data(scanner.OpenDocument(new JArray("a.docx", Convert.ToBase64String(new byte[] { 1, 2, 3 })))));
            string path = Path.Combine(DocumentHandle.TEMP_FOLDER, "a.docx");
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(path));
            // Opening finishes on its own, so the marker file is polled up to 50 times at 100 ms,
            // five seconds in all.
            for (int i = 0; i < 50 && !File.Exists(Path.Combine(dir, "bin", "opened")); i++)
            {
                Thread.Sleep(100);
            }
            Assert.Contains("a.docx", File.ReadAllText(Path.Combine(dir, "bin", "opened")));
            // Right after opening, HandleFile(null) lists no changed files.
            Assert.Equal("[]", Data(scanner.HandleFile(null)));

            File.WriteAllBytes(path, new byte[] { 4, 5 });
            // New bytes and a write time one minute ahead make the file count as changed, even for
            // a new Scanner.
            File.SetLastWriteTimeUtc(path, DateTime.UtcNow.AddMinutes(1));
            Assert.Equal("[\"a.docx\"]", Data(new Scanner().HandleFile(null)));
            // With a.docx in the list the answer is empty even though that file changed.
            Assert.Equal("[]", Data(new Scanner().HandleFile(new List<string> { "a.docx" })));
            Assert.Equal("[\"a.docx\"]", Data(new Scanner().GetAllFiles(new JArray())));
            // The preview is the file's current bytes as base64, here the rewritten 4, 5.
            Assert.Equal(Convert.ToBase64String(new byte[] { 4, 5 }), Data(new Scanner().GetFilePreview(new JArray("a.docx"))));

            // DeleteFile answers true once, then false when the file is already gone.
            Assert.True(new Scanner().DeleteFile(new JArray("a.docx")));
            Assert.False(File.Exists(path));
            Assert.False(new Scanner().DeleteFile(new JArray("a.docx")));
            Assert.Equal("[]", Data(new Scanner().GetAllFiles(new JArray())));
        }

        [Fact]
        public void DeleteTempFilesEmptiesTheFolder()
        {
            DocumentFolder();
            new Scanner().OpenDocument(new JArray("b.pdf", Convert.ToBase64String(new byte[] { 1 })));
            File.WriteAllText(Path.Combine(DocumentHandle.TEMP_FOLDER, "left.txt"), "x");
            // Must remove everything in the folder, both the opened document and a file Scanner
            // never wrote.
            DocumentHandle.deleteTempFiles();
            // Only that no files remain is checked; the folder itself may stay.
            Assert.Empty(Directory.GetFiles(DocumentHandle.TEMP_FOLDER));
        }
    }
}
