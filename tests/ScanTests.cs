using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using iTextSharp.text.pdf;
using Newtonsoft.Json.Linq;
using SelnoTra;
using Xunit;

namespace Security.Tests
{
    public class ScanTests
    {
        // Shows the scan dialog on its own STA thread, as ScanProcessing.Scan does, and runs
        // what the user does once it is on screen.
        private static MainForm RunDialog(Action<MainForm> user)
        {
            Assert.NotNull(ScanHome.Dir);
            MainForm form = null;
            Thread thread = new Thread(delegate ()
            {
                form = new MainForm();
                form.Shown += delegate { user(form); };
                form.ShowDialog();
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            Assert.True(thread.Join(60000));
            return form;
        }

        [Fact]
        public void MainFormScansTheFeederIntoOnePdf()
        {
            Environment.SetEnvironmentVariable("TWAIN_FEEDER_PAGES", "2");
            MainForm form = RunDialog(delegate (MainForm f)
            {
                ((CheckBox)f.Controls["checkBoxADF"]).Checked = true;
                ((Button)f.Controls["buttonScan"]).PerformClick();
            });
            Assert.True(form.init);
            Assert.Equal(SCAN_RESULT.scScanComplete, form.scResult);
            PdfReader reader = new PdfReader(form.scanFileSave);
            Assert.Equal(2, reader.NumberOfPages);
            reader.Close();
            File.Delete(form.scanFileSave);
        }

        [Fact]
        public void MainFormClosedWithoutScanningIsACancel()
        {
            MainForm form = RunDialog(delegate (MainForm f) { f.Close(); });
            Assert.Equal(SCAN_RESULT.scUserCancel, form.scResult);
            Assert.Null(form.scanFileSave);
        }

        [Fact]
        public void GetResultGivesThePageItsFields()
        {
            JObject done = JObject.Parse(SelnoTraCommon.GetResult(SCAN_RESULT.scScanComplete, null, "ALL_OK", "/tmp/a.pdf"));
            Assert.Equal(1, (int)done["code"]);
            Assert.Equal("/tmp/a.pdf", (string)done["path"]);
            Assert.Equal("ALL_OK", (string)done["type"]);
            Assert.StartsWith("H000", (string)done["error"]);

            JObject failed = JObject.Parse(SelnoTraCommon.GetResult(SCAN_RESULT.scScanFailed, null, "ALL_OK", null));
            Assert.Equal(3, (int)failed["code"]);
            Assert.StartsWith("H003", (string)failed["error"]);
        }
    }
}
