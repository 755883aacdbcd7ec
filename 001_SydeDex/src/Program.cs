using PluginUpdater.common;
using SydeDex.common;
using SydeDex.dialog;
using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Forms;

[assembly: InternalsVisibleTo("Security.Tests")]

namespace SydeDex
{
    static class Program
    {
        private static readonly log4net.ILog _LOG = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Loads the language and the updater's settings, saves and sends this installation's info
        /// (PluginConfig) in the background, shows the tray icon and, when
        /// AUTO_CHECK_UPDATE is set, checks for an update shortly after the start and then every
        /// TIMER_INTERVAL.
        /// </summary>
        [STAThread]
        static void Main()
        {
            LanguageOption.GetCurrent();
            UpdaterConstant.LoadConfig();
            Task.Run(() =>
            {
                PluginConfig.SaveInfo();
                PluginConfig.UpdateLicenseKey();
            });
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            using (ProcessIcon pi = new ProcessIcon())
            {
                pi.Display();
                Timer timer = new Timer { Interval = 5000 };
                timer.Tick += (s, e) =>
                {
                    timer.Interval = UpdaterConstant.TIMER_INTERVAL;
                    UpdaterConstant.NextUpdateTime = DateTime.Now.AddMilliseconds(timer.Interval);
                    AutoCheckUpdate();
                };
                if (UpdaterConstant.AUTO_CHECK_UPDATE)
                {
                    UpdaterConstant.NextUpdateTime = DateTime.Now.AddMilliseconds(timer.Interval);
                    timer.Start();
                }
                Application.Run();
            }
        }

        private static async void AutoCheckUpdate()
        {
            _LOG.Info("Auto check for update.");
            if (await Task.Run(() => Updater.CheckForUpdate()))
            {
                if (!MainDialog.NotShowSession)
                {
                    MainDialog.ShowWindow();
                }
            }
            else
            {
                _LOG.Info(Updater.GetErrorMsg() + " Next auto check for update time at: " + UpdaterConstant.NextUpdateTime.ToString());
            }
        }
    }

    /// <summary>
    /// The tray icon with its menu.
    /// </summary>
    public class ProcessIcon : IDisposable
    {
        private readonly NotifyIcon ni = new NotifyIcon();

        public void Display()
        {
            ni.Icon = new Icon(typeof(ProcessIcon).Assembly.GetManifestResourceStream("SydeDex.tray.ico"));
            ni.Text = Utils.APP_NAME;
            ni.ContextMenuStrip = new ContextMenus().Create(this);
            ni.Visible = true;
        }

        public void Dispose()
        {
            ni.Dispose();
        }
    }
}
