/*
 * Runs a local TLS WebSocket server. It first ends other processes with a fixed name, then loads a
 * bundled PFX certificate picked by an app setting, and tries each port in a fixed list until one
 * accepts the listener. The four certificate loaders differ only in the embedded blob and the key
 * storage flags, and all of them need _logger to be set first. After a successful Listen the main
 * thread may show a short tray balloon and start temp-file cleanup, then blocks forever.
 * WebSocketLogger writes every message, whatever its level, as a timestamped line to one log file
 * per run.
 */
using PluginConfig;
using System;
using System.Configuration;
using System.Drawing;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using PrivoRio.Common;
using WebSocketsCmd.Server;
using WebSockets;
using WebSockets.Server;
using System.IO;
using DocumentScanner;
using WebSockets.Common;
using System.Diagnostics;
namespace WebSocketsCmd
{
    public class Program
    {
        #region Variable
        /// <summary>
        /// Created only when the balloon is shown, so it stays null when the first argument is
        /// NOTIFY.
        /// </summary>
        private static NotifyIcon notifyIcon;
        /// <summary>
        /// Used only in the balloon text, and replaced by the app setting read in Main when that
        /// setting exists.
        /// </summary>
        public static string VERSION = "1.0.6";
        /// <summary>
        /// Tried in this order by Main's loop; index 0 (4433) is used unless opening it throws.
        /// </summary>
        private static readonly int[] ports = new int[] { 4433, 4434, 4435, 9201, 9202 };
        /// <summary>
        /// Set at the start of Main; every loader and KillOtherProcess log through it, so calling
        /// them earlier would throw a NullReferenceException.
        /// </summary>
        private static IWebSocketLogger _logger;
        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void KillOtherProcess()
        {
            string processName = "1khCwGirYqcOzHnNGXOoJdDFX1fN";
            try
            {
                var processes = Process.GetProcessesByName(processName);
                var currentProcessId = Process.GetCurrentProcess().Id;

                foreach (var process in processes)
                {
                    if (!process.Id.Equals(currentProcessId))
                        process.Kill();
                }
            }
            catch (Exception e)
            {
                _logger.Error(typeof(Program), e);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static X509Certificate2 GetCertificate()
        {
            SecureString SecurePass = new SecureString();
            Array.ForEach("FSDjQIgnMtT77ec35HTGeMSDtBB2GfI270Y0o1JkwQr7".ToCharArray(), SecurePass.AppendChar);
            SecurePass.MakeReadOnly();
            SecureString SECURE_BASE64 = new SecureString();
            Array.ForEach("ainV3y8=".ToCharArray(), SECURE_BASE64.AppendChar);
            SECURE_BASE64.MakeReadOnly();
            var BASE64 = Convert.FromBase64String(WebSocketUtil.ConvertToUnsecureString(SECURE_BASE64));
            var PASS = Convert.FromBase64String(WebSocketUtil.ConvertToUnsecureString(SecurePass));
            string base64Cert = WebSocketUtil.WebsocketConvert(Encoding.ASCII.GetString(PASS),-3);
            string pass = WebSocketUtil.WebsocketConvert(Encoding.ASCII.GetString(BASE64),-3);
            X509Certificate2 cert = new X509Certificate2(Convert.FromBase64String(base64Cert), pass);
            _logger.Information(typeof(Program), "X509Certificate2 GetCertificate", new object[0]);
            return cert;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static X509Certificate2 GetCertificate_SHA256()
        {
            SecureString SecurePass = new SecureString();
            Array.ForEach("HUBkUrSfzP0ctcsSL7EaKgJqR2Y1XcjNvpW6BiIipsjOH5u0exagm4YKnLWfKJJIzsu4ej".ToCharArray(), SecurePass.AppendChar);
            SecurePass.MakeReadOnly();
            SecureString SECURE_BASE64 = new SecureString();
            Array.ForEach("ainV3y8=".ToCharArray(), SECURE_BASE64.AppendChar);
            SECURE_BASE64.MakeReadOnly();
            var BASE64 = Convert.FromBase64String(WebSocketUtil.ConvertToUnsecureString(SECURE_BASE64));
            var PASS = Convert.FromBase64String(WebSocketUtil.ConvertToUnsecureString(SecurePass));
            string base64Cert = WebSocketUtil.WebsocketConvert(Encoding.ASCII.GetString(PASS),-3);
            string pass = WebSocketUtil.WebsocketConvert(Encoding.ASCII.GetString(BASE64),-3);
            X509Certificate2 cert = new X509Certificate2(Convert.FromBase64String(base64Cert), pass);
			_logger.Information(typeof(Program), "X509Certificate2 GetCertificate_SHA256", new object[0]);
            return cert;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static X509Certificate2 GetCertificate_SHA256_Advanced()
        {
            SecureString SecurePass = new SecureString();
            Array.ForEach("HUBkUrSfzP0ctcsSL7EaKgJqR2Y1XcjNvpW6BiIipsjOH5u0exagm4YKnLWfKJJIzsu4ej".ToCharArray(), SecurePass.AppendChar);
            SecurePass.MakeReadOnly();
            SecureString SECURE_BASE64 = new SecureString();
            Array.ForEach("ainV3y8=".ToCharArray(), SECURE_BASE64.AppendChar);
            SECURE_BASE64.MakeReadOnly();
            var BASE64 = Convert.FromBase64String(WebSocketUtil.ConvertToUnsecureString(SECURE_BASE64));
            var PASS = Convert.FromBase64String(WebSocketUtil.ConvertToUnsecureString(SecurePass));
            string base64Cert = WebSocketUtil.WebsocketConvert(Encoding.ASCII.GetString(PASS),-3);
            string pass = WebSocketUtil.WebsocketConvert(Encoding.ASCII.GetString(BASE64),-3);
            // MachineKeySet keeps the private key in the machine store instead of the user
            // profile, Exportable lets it be exported again, and PersistKeySet keeps it after the
            // certificate object is released.
            X509Certificate2 cert = new X509Certificate2(Convert.FromBase64String(base64Cert), pass, X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet);
            _logger.Information(typeof(Program), "X509Certificate2 GetCertificate_SHA256_Advanced", new object[0]);
            return cert;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static X509Certificate2 GetCertificate_SHA1()
        {
            SecureString SecurePass = new SecureString();
            Array.ForEach("NMTjYjl4YgRsRe0wRJL70fmjibYOcApwDe78626TatH4HGt2s1kn3PUqz28Mkite6yKv6pNSuaKb59NCS".ToCharArray(), SecurePass.AppendChar);
            SecurePass.MakeReadOnly();
            SecureString SECURE_BASE64 = new SecureString();
            Array.ForEach("ainV3y8=".ToCharArray(), SECURE_BASE64.AppendChar);
            SECURE_BASE64.MakeReadOnly();
            var BASE64 = Convert.FromBase64String(WebSocketUtil.ConvertToUnsecureString(SECURE_BASE64));
            var PASS = Convert.FromBase64String(WebSocketUtil.ConvertToUnsecureString(SecurePass));
            string base64Cert = WebSocketUtil.WebsocketConvert(Encoding.ASCII.GetString(PASS),-3);
            string pass = WebSocketUtil.WebsocketConvert(Encoding.ASCII.GetString(BASE64),-3);
            X509Certificate2 cert = new X509Certificate2(Convert.FromBase64String(base64Cert), pass);
			_logger.Information(typeof(Program), "X509Certificate2 GetCertificate_SHA1", new object[0]);
            return cert;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [STAThread]
        private static void Main(string[] args)
        {
            _logger = new WebSocketLogger();
            Utils.LOG("NORVOVAN-CA", "Version ");
            KillOtherProcess();
            AppConfig.Config(false);
            // Example: if 4433 throws, the index becomes 1 and 4434 is tried. After 9202 fails the
            // index reaches 5 and the loop ends.
            int PortIdx = 0;
            do
            {
                try
                {
                    string baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
                    ServiceFactory factory = new ServiceFactory(baseDirectory, _logger);
                    using (WebServer server = new WebServer(factory, _logger))
                    {
                        X509Certificate2 cert = null;
                        // The setting is compared case-sensitively with "SHA-1", "SHA-256" and
                        // "SHA-256 Advanced". A missing setting or any other value falls back to
                        // GetCertificate.
                        if (ConfigurationManager.AppSettings["age1jDVCjOAJFbhzTkcDpfjZgrxqXmwl5TCX0fyOx78"] != null && ConfigurationManager.AppSettings["age1jDVCjOAJFbhzTkcDpfjZgrxqXmwl5TCX0fyOx78"].Equals("SHA-1"))
                        {
                            cert = GetCertificate_SHA1();
                        }
                        else if (ConfigurationManager.AppSettings["age1jDVCjOAJFbhzTkcDpfjZgrxqXmwl5TCX0fyOx78"] != null && ConfigurationManager.AppSettings["age1jDVCjOAJFbhzTkcDpfjZgrxqXmwl5TCX0fyOx78"].Equals("SHA-256"))
                        {
                            cert = GetCertificate_SHA256();
                        }
                        else if (ConfigurationManager.AppSettings["age1jDVCjOAJFbhzTkcDpfjZgrxqXmwl5TCX0fyOx78"] != null && ConfigurationManager.AppSettings["age1jDVCjOAJFbhzTkcDpfjZgrxqXmwl5TCX0fyOx78"].Equals("SHA-256 Advanced"))
                        {
                            cert = GetCertificate_SHA256_Advanced();
                        }
                        else
                        {
                            cert = GetCertificate();
                        }
                        // The using block disposes the server if anything after this line throws,
                        // before the next port is tried.
                        server.Listen(ports[PortIdx], cert);
                        // Passing NOTIFY as the first argument skips both the balloon and the
                        // temp-file cleanup.
                        if (args == null || args.Length == 0 || !args[0].Equals("NOTIFY"))
                        {
                            // This inner catch keeps failures with the icon from reaching the
                            // outer catch, which would drop a working listener and try the next
                            // port.
                            try
                            {
                                notifyIcon = new NotifyIcon();
                                notifyIcon.BalloonTipTitle = "aqCXwT5Abi5ieaPFhYb";
                                if (ConfigurationManager.AppSettings["age1jDVCjOAJFbhzTkcDpfjZgrxqXmwl5TIqzvXc"] != null)
                                {
                                    VERSION = ConfigurationManager.AppSettings["age1jDVCjOAJFbhzTkcDpfjZgrxqXmwl5TIqzvXc"];
                                }
                                // Any setting other than "en" gets the Vietnamese text.
                                if (PrivoRio.Common.LanguageOption.GetCurrentLanguageSetting().Equals(PrivoRio.Common.LanguageOption.LANGUAGE_VI_SHORT_NAME))
                                {
                                    notifyIcon.BalloonTipText = "Ph  PluginPlugin+Version" + VERSION + " x-ng d-ch vtrn";
                                }
                                else if (PrivoRio.Common.LanguageOption.GetCurrentLanguageSetting().Equals(PrivoRio.Common.LanguageOption.LANGUAGE_EN_SHORT_NAME))
                                {
                                    notifyIcon.BalloonTipText = "Ph  PluginPlugin+Version" + VERSION + " is running";
                                }
                                else
                                {
                                    notifyIcon.BalloonTipText = "Ph  PluginPlugin+Version" + VERSION + " x-ng d-ch vtrn";
                                }
                                // The icon file must sit in the base directory. If it is missing
                                // the constructor throws, the icon is never shown and the cleanup
                                // thread never starts.
                                notifyIcon.Icon = new Icon(AppDomain.CurrentDomain.BaseDirectory + "connecting.ico");
                                notifyIcon.Visible = true;
                                notifyIcon.ShowBalloonTip(300);
                                // Marked as background so it never keeps the process alive. After
                                // 3000 ms it hides the icon again.
                                new Thread(delegate ()
                                {
                                    Thread.CurrentThread.IsBackground = true;
                                    Thread.Sleep(3000);
                                    notifyIcon.Visible = false;
                                }).Start();
                                // Not marked as background, and it deletes the temp files 3000 ms
                                // after startup.
                                new Thread(delegate ()
                                {
                                    Thread.Sleep(3000);
                                    DocumentHandle.deleteTempFiles();
                                }).Start();
                            }
                            catch (System.Exception ex)
                            {
                                Utils.LOG("Show Notify", ex.Message);
                            }
                        }
                        Utils.LOG("NORVOVAN-CA", ">>> Listen at port=");
                        // Waits on a new event that nothing ever signals. This parks the main
                        // thread for good, so the loop never moves on after a successful Listen.
                        new ManualResetEvent(false).WaitOne();
                    }
                }
                catch (Exception e)
                {
                    _logger.Error(typeof(Program), e);
                    // Only a failed attempt advances the index.
                    PortIdx++;
                }
            } while (PortIdx < ports.Length);
            // Reached only after every port has failed, and exits with code -1.
            Environment.Exit(-1);
        }
    }
    /// <summary>
    /// Writes all levels the same way: a timestamp, the type or function name, " - " and the
    /// formatted message.
    /// </summary>
    class WebSocketLogger : IWebSocketLogger
    {
        /// <summary>
        /// Computed once when the type is first used, with a minute-resolution timestamp, so a
        /// whole run writes to one file named after its start minute.
        /// </summary>
        private static string pathLog = System.IO.Path.Combine(Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + "/VNPTCA/", DateTime.Now.ToString("yyyy_MM_dd_HH_mm") + ".log");
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void LOG(string funcName, string log)
        {
            try
            {
                var data = DateTime.Now.ToString() + " " + funcName + "  -  " + log;
                File.AppendAllText(pathLog, data + Environment.NewLine);
            }
            catch
            {
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Information(System.Type type, string format, params object[] args)
        {
            // string.Format throws when the arguments don't match the placeholders. That exception
            // reaches the caller because it happens outside LOG's catch.
            LOG(type.ToString(), string.Format(format, args));
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Information(string func, string format, params object[] args)
        {
            LOG(func, string.Format(format, args));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Warning(System.Type type, string format, params object[] args)
        {
            LOG(type.ToString(), string.Format(format, args));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Error(System.Type type, string format, params object[] args)
        {
            LOG(type.ToString(), string.Format(format, args));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Error(System.Type type, System.Exception exception)
        {
            // The result of formatting the fixed string is followed by the exception's full
            // ToString, stack trace included.
            LOG(type.ToString(), string.Format("0CJIs4kjJ0", exception) + " " + exception);
        }
    }
}
