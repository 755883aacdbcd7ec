using Microsoft.Win32;
using PluginUpdater.common;
using SydeDex;
using SydeDex.dialog;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using Xunit;

namespace Security.Tests
{
    /// <summary>
    /// The tray updater (001) against the update-server stand-in on loopback. The settings go to a
    /// temporary folder; the installed version is set in the (emulated) registry and put back after.
    /// </summary>
    public class TrayTests : IDisposable
    {
        private const string RegParent = @"SOFTWARE\NORVOVAN Software";
        private const string RegPath = RegParent + @"\NORVOVAN-CA Plugin";
        private readonly string dir = Path.Combine(Path.GetTempPath(), "tray-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Captured at construction, before the constructor and StartServer overwrite them, so
        /// Dispose can restore them.
        /// </summary>
        private readonly string oldConfigFile = UpdaterConstant.CONFIG_FILE;
        private readonly string oldUrl = UpdaterConstant.ENPOINT_URL;
        private readonly object oldVersion;
        private readonly bool keyExisted, parentExisted;
        private Stubs.UpdateServer server;

        public TrayTests()
        {
            Directory.CreateDirectory(dir);
            _ = Support.TestPki.StoreHome;
            UpdaterConstant.CONFIG_FILE = Path.Combine(dir, "autoupdate.dat");
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(RegParent))
            {
                parentExisted = key != null;
            }
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(RegPath))
            {
                keyExisted = key != null;
                // oldVersion stays null when the key or its value is missing. Dispose then deletes
                // the value instead of restoring it.
                oldVersion = key?.GetValue("Version");
            }
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RegPath))
            {
                key.SetValue("Version", "2.0.0.0");
            }
        }

        public void Dispose()
        {
            server?.Dispose();
            // The configuration test leaves PROXY true, so it is reset here before the next test.
            UpdaterConstant.PROXY = false;
            UpdaterConstant.CONFIG_FILE = oldConfigFile;
            UpdaterConstant.ENPOINT_URL = oldUrl;
            if (!keyExisted)
            {
                // If the parent key existed, only the plugin key is removed. Otherwise the whole
                // parent tree made by CreateSubKey goes. false means a missing key does not throw.
                Registry.CurrentUser.DeleteSubKeyTree(parentExisted ? RegPath : RegParent, false);
            }
            else using (RegistryKey key = Registry.CurrentUser.OpenSubKey(RegPath, true))
            {
                if (oldVersion == null) key.DeleteValue("Version", false); else key.SetValue("Version", oldVersion);
            }
            Directory.Delete(dir, true);
        }

        private byte[] StartServer(string version)
        {
            // Port 0 asks the OS for a free port. The listener is stopped right away so the update
            // server can bind that port.
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            byte[] installer = new byte[300000];
            // Seed 7 gives the same 300000 bytes on every run. They are compared against both the
            // reported size and the downloaded file.
            new Random(7).NextBytes(installer);
            File.WriteAllBytes(Path.Combine(dir, "setup.exe"), installer);
            server = new Stubs.UpdateServer(port, version, Path.Combine(dir, "setup.exe"));
            server.Start();
            UpdaterConstant.ENPOINT_URL = "http://127.0.0.1:" + port + "/";
            return installer;
        }

        [Fact]
        public void ConfigurationSaveThenLoadConfigGivesBackTheProxyValues()
        {
            UpdaterConstant.UpdateConfig("PROXY", true);
            UpdaterConstant.UpdateConfig("PROXY_HOST", "proxy.test");
            UpdaterConstant.UpdateConfig("PROXY_PORT", "3128");
            UpdaterConstant.UpdateConfig("PROXY_USER", "user");
            UpdaterConstant.UpdateConfig("PROXY_PASS", "secret");
            // The in-memory fields are blanked so the values checked after LoadConfig can only
            // have come from the saved file.
            UpdaterConstant.PROXY_HOST = UpdaterConstant.PROXY_PORT = UpdaterConstant.PROXY_USER = UpdaterConstant.PROXY_PASS = "";

            UpdaterConstant.LoadConfig();

            Assert.True(UpdaterConstant.PROXY);
            Assert.Equal(new[] { "proxy.test", "3128", "user", "secret" },
                new[] { UpdaterConstant.PROXY_HOST, UpdaterConstant.PROXY_PORT, UpdaterConstant.PROXY_USER, UpdaterConstant.PROXY_PASS });
        }

        [Fact]
        public void NewerVersionOnTheServerIsOfferedAndItsInstallerDownloaded()
        {
            byte[] installer = StartServer("2.1.0.0");

            Assert.True(Updater.CheckForUpdate());
            Assert.Equal("2.1.0.0", MainDialog.UpdateInfo.version);
            Assert.Equal(installer.Length, MainDialog.UpdateInfo.size);

            // Starting at -1 shows that the progress callback actually ran and that its last
            // report was 100.
            int last = -1;
            string path = Updater.DownloadInstaller(p => last = p);
            Assert.Equal(100, last);
            Assert.Equal(installer, File.ReadAllBytes(path));
        }

        [Fact]
        public void SameVersionOnTheServerGivesItsMessage()
        {
            StartServer("2.0.0.0");

            // An equal version returns false and sets an info-type message, not an error.
            Assert.False(Updater.CheckForUpdate());
            Assert.Equal("Version 2.0.0.0 is the newest version.", Updater.GetErrorMsg());
            Assert.Equal(MessageDialog.INFO_MESSAGE, Updater.GetMsgType());
        }

        [Fact]
        public void TrayMenuHoldsAboutCheckForUpdateAndConfig()
        {
            // Both the icon and the menu are disposed at the end of the using blocks.
            using (var pi = new ProcessIcon())
            using (ContextMenuStrip menu = new ContextMenus().Create(pi))
            {
                Assert.Equal(new[] { "About", "Check for update", "Config" },
                    menu.Items.OfType<ToolStripMenuItem>().Select(i => i.Text).ToArray());
            }
        }
    }
}
