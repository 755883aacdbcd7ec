/*
 * Tests for Pkcs11CryptoToken against a SoftHSM2 token, an OpenSC module, and a CSP provider entry
 * written to the registry. Each test gets its own temporary directory, and a softhsm2.conf there
 * is pointed to by SOFTHSM2_CONF, so the command-line tools run through Run and the loaded library
 * share one token store. Libraries are copied into that directory as name + ".dll", and the class
 * is given the path without the extension. Dispose removes the directory afterwards.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Microsoft.Win32;
using PrivoRio.Token;
using Xunit;

namespace Security.Tests
{
    /// <summary>
    /// A SoftHSM2 token of its own (temporary SOFTHSM2_CONF) with a certificate written by
    /// pkcs11-tool. The code loads "name" + ".dll", so each library is copied in under that name.
    /// </summary>
    public class TokenTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets a fresh, unique directory
        /// and token store.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "token-" + Guid.NewGuid().ToString("N"));

        public TokenTests()
        {
            Directory.CreateDirectory(Path.Combine(dir, "tokens"));
            File.WriteAllText(Path.Combine(dir, "softhsm2.conf"), $"directories.tokendir = {dir}/tokens\nobjectstore.backend = file\n");
            // Environment variables are process-wide and are inherited by child processes, so the
            // softhsm2-util and pkcs11-tool runs below see this token directory too.
            Environment.SetEnvironmentVariable("SOFTHSM2_CONF", Path.Combine(dir, "softhsm2.conf"));
            // config.cfg of Pkcs11CryptoToken lives under ApplicationData (the tests' temp home): a fresh one per test.
            _ = Support.TestPki.StoreHome;
            // Deletes any config.cfg left by an earlier test, so each token check starts without
            // saved state.
            File.Delete(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "SignCoreData", "config.cfg"));
        }

        public void Dispose()
        {
            // Cleanup errors are swallowed so that a file still held open does not fail an
            // otherwise passing test.
            try { Directory.Delete(dir, true); } catch (Exception) { }
        }

        static void Run(string file, string args)
        {
            var p = Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
            // Standard output is read to the end before standard error. Both are joined into the
            // assertion message, so a failing tool shows what it printed.
            string output = p.StandardOutput.ReadToEnd() + p.StandardError.ReadToEnd();
            p.WaitForExit();
            Assert.True(p.ExitCode == 0, file + " " + args + ": " + output);
        }

        string CopyLibrary(string path, string name)
        {
            File.Copy(path, Path.Combine(dir, name + ".dll"));
            // Returns the path without ".dll". The test below checks that curDllName equals this
            // path and appends ".dll" itself when listing certificates.
            return Path.Combine(dir, name);
        }

        [Fact]
        public void FindsTokenAndListsItsCertificate()
        {
            const string module = "/usr/lib/softhsm/libsofthsm2.so";
            // --free takes the first free slot. The user PIN 1234 set here is the one pkcs11-tool
            // logs in with below.
            Run("softhsm2-util", "--init-token --free --label test --pin 1234 --so-pin 5678");
            // -nodes leaves the private key unencrypted, so no passphrase prompt can block the
            // run.
            Run("openssl", $"req -x509 -newkey rsa:2048 -nodes -keyout {dir}/key.pem -out {dir}/cert.pem -days 30 -subj /CN=TokenTest");
            // The certificate is converted to DER, the form given to pkcs11-tool --write-object.
            Run("openssl", $"x509 -in {dir}/cert.pem -outform DER -out {dir}/cert.der");
            Run("pkcs11-tool", $"--module {module} --login --pin 1234 --write-object {dir}/cert.der --type cert --id 01 --label cert");

            var token = new Pkcs11CryptoToken(CopyLibrary(module, "softhsm"));
            Assert.Equal(1, token.CheckToken());
            Assert.Equal(Path.Combine(dir, "softhsm"), token.curDllName);

            // Assert.Single requires exactly one certificate object in the slot. Comparing
            // thumbprints shows it is the one written above.
            var cert = Assert.Single(token.GetObjectCerts(token.curDllName + ".dll", token.curSlotID));
            Assert.Equal(new X509Certificate2(Path.Combine(dir, "cert.der")).Thumbprint, cert.Thumbprint);
        }

        [Fact]
        public void ReportsNoTokenForLibraryWithNone()
        {
            // OpenSC's module with no card reader: a PKCS#11 library with no token.
            string module = Directory.GetDirectories("/usr/lib").Select(d => Path.Combine(d, "opensc-pkcs11.so")).First(File.Exists);

            var token = new Pkcs11CryptoToken(CopyLibrary(module, "opensc"));
            Assert.NotEqual(1, token.CheckToken());
            // curDllName stays null when no token is found.
            Assert.Null(token.curDllName);
        }

        [Fact]
        public void ListsTheCspProviderThatHasOnlyAnImagePath()
        {
            // Mono's LocalMachine hive: the outermost key made here is deleted again.
            const string key = @"SOFTWARE\Microsoft\Cryptography\Defaults\Provider\Token Test CSP";
            // Walks up to the outermost level that does not exist yet. For example, if Defaults
            // exists but Provider does not, first ends as ...\Defaults\Provider. If Provider
            // already exists, first stays the full key.
            string first = key;
            while (first.IndexOf('\\') > 0 && Registry.LocalMachine.OpenSubKey(first.Remove(first.LastIndexOf('\\'))) == null)
                first = first.Remove(first.LastIndexOf('\\'));
            // CreateSubKey creates every missing level in one call.
            using (var csp = Registry.LocalMachine.CreateSubKey(key))
                csp.SetValue("Image Path", @"C:\Windows\system32\vendorp11.dll");
            try
            {
                // Only the Image Path value is set, yet the provider's name must still come back
                // in the list.
                Assert.Contains("vendorp11", Pkcs11CryptoToken.GetCspDriverList(null));
            }
            finally
            {
                // Deleting the outermost created key removes every level this test added and
                // nothing that was there before.
                Registry.LocalMachine.DeleteSubKeyTree(first);
            }
        }
    }
}
