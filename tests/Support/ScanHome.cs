using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace Security.Tests
{
    // Points Mono's ApplicationData (XDG_CONFIG_HOME) at a temp folder while SelnoTra's classes
    // take their folders from it, so the language files and logs of 002 stay out of the user's.
    public static class ScanHome
    {
        public static readonly string Dir = Path.Combine(Path.GetTempPath(), "scanhome-" + Guid.NewGuid().ToString("N"));
        public static readonly string LanguageFolder = Path.Combine(Dir, "NORVOVAN", "Scanner", "language");

        static ScanHome()
        {
            _ = Support.TestPki.StoreHome;
            string old = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Dir);
            RuntimeHelpers.RunClassConstructor(typeof(SelnoTra.LanguageOption).TypeHandle);
            RuntimeHelpers.RunClassConstructor(typeof(SelnoTra.SelnoTraCommon).TypeHandle);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", old);
            Directory.CreateDirectory(LanguageFolder);
        }
    }
}
