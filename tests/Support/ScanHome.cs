using System.IO;

namespace Security.Tests
{
    // SelnoTra's classes take their folders from Mono's ApplicationData (XDG_CONFIG_HOME), which
    // TestPki.StoreHome points at the one temp home, so the language files and logs of 002 stay
    // out of the user's.
    public static class ScanHome
    {
        public static readonly string Dir = Support.TestPki.StoreHome;
        public static readonly string LanguageFolder = Path.Combine(Dir, "NORVOVAN", "Scanner", "language");

        static ScanHome()
        {
            Directory.CreateDirectory(LanguageFolder);
        }
    }
}
