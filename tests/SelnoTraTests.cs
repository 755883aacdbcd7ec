/*
 * Checks that LanguageOption finds language files in ScanHome.LanguageFolder, names each one by
 * the description line inside it, and reads its texts once SetDefault has chosen it. Each test
 * writes its files, builds fresh LanguageOption objects to see what they load, and in finally
 * deletes those files and idx.ini so the next test starts from an empty folder.
 */
using System.IO;
using SelnoTra;
using Xunit;

namespace Security.Tests
{
    public class SelnoTraTests
    {
        public SelnoTraTests()
        {
            // Reading ScanHome.Dir runs ScanHome's static constructor. That creates the language
            // folder and points XDG_CONFIG_HOME at the temp home before any LanguageOption is
            // built.
            Assert.NotNull(ScanHome.Dir);
        }

        [Fact]
        public void LanguageFilesAreListedLoadedAndMadeDefault()
        {
            File.WriteAllLines(Path.Combine(ScanHome.LanguageFolder, "en.props"), new[] { "# scanner texts", "LANGUAGE_DESC=English", "", "# dialog", "FORM_SCAN_NAME=Scan documents", "", "FORM_SCAN_ADF=Feeder" });
            // The two files differ in extension and in the key that names the language,
            // LANGUAGE_DESC against LANGUAGE.NAME; the blank and # lines must be skipped.
            File.WriteAllLines(Path.Combine(ScanHome.LanguageFolder, "vi.lang"), new[] { "", "LANGUAGE.NAME=Tieng Viet", "FORM_SCAN_ADF=Khay nap giay" });
            try
            {
                LanguageOption language = new LanguageOption();
                Assert.EndsWith("en.props", language.LANGUAGE_LIST["English"]);
                Assert.EndsWith("vi.lang", language.LANGUAGE_LIST["Tieng Viet"]);

                Assert.True(language.SetDefault("en"));
                // A new object must still report en, so the choice outlives the instance that made
                // it.
                language = new LanguageOption();
                Assert.Equal("en", language.GetCurrent());
                Assert.Equal("Scan documents", language.LANGUAGE_DICT[LanguageOption.FORM_SCAN_NAME]);
                Assert.Equal("Feeder", language.LANGUAGE_DICT[LanguageOption.FORM_SCAN_ADF]);

                language.SetDefault("vi");
                Assert.Equal("Khay nap giay", new LanguageOption().LANGUAGE_DICT[LanguageOption.FORM_SCAN_ADF]);
            }
            finally
            {
                File.Delete(Path.Combine(ScanHome.LanguageFolder, "idx.ini"));
                File.Delete(Path.Combine(ScanHome.LanguageFolder, "en.props"));
                File.Delete(Path.Combine(ScanHome.LanguageFolder, "vi.lang"));
            }
        }

        [Fact]
        public void TextsAfterARepeatedKeyAreLoaded()
        {
            // FORM_SCAN_NAME appears twice, and the ADF text after the duplicate must still load.
            File.WriteAllLines(Path.Combine(ScanHome.LanguageFolder, "en.props"), new[] { "LANGUAGE_DESC=English", "FORM_SCAN_NAME=Scan", "FORM_SCAN_NAME=Scan documents", "FORM_SCAN_ADF=Feeder" });
            try
            {
                Assert.True(new LanguageOption().SetDefault("en"));
                Assert.Equal("Feeder", new LanguageOption().LANGUAGE_DICT[LanguageOption.FORM_SCAN_ADF]);
            }
            finally
            {
                File.Delete(Path.Combine(ScanHome.LanguageFolder, "idx.ini"));
                File.Delete(Path.Combine(ScanHome.LanguageFolder, "en.props"));
            }
        }
    }
}
