using System.IO;
using SelnoTra;
using Xunit;

namespace Security.Tests
{
    public class SelnoTraTests
    {
        public SelnoTraTests()
        {
            Assert.NotNull(ScanHome.Dir);
        }

        [Fact]
        public void ScanDialogTakesItsTextsFromTheDefaultLanguageFile()
        {
            File.WriteAllLines(Path.Combine(ScanHome.LanguageFolder, "en.props"), new[] { "# scanner texts", "LANGUAGE_DESC=English", "FORM_SCAN_NAME=Scan documents", "FORM_SCAN_ADF=Feeder" });
            try
            {
                Assert.True(new LanguageOption().SetDefault("en"));
                using (MainForm form = new MainForm())
                {
                    Assert.Equal("Scan documents", form.Text);
                    Assert.Equal("Feeder", form.Controls["checkBoxADF"].Text);
                }
            }
            finally
            {
                File.Delete(Path.Combine(ScanHome.LanguageFolder, "idx.ini"));
                File.Delete(Path.Combine(ScanHome.LanguageFolder, "en.props"));
            }
        }
    }
}
