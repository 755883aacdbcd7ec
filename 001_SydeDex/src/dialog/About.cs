/*
 * Shows a single shared About window with the plugin name and a localized version line built from
 * LanguageOption and Updater. ShowInstance creates the window on first use and reuses it
 * afterwards, rewriting the version text each time it brings the window back from hidden. A user
 * close or the OK button only hides the window, so the same instance is there for the next call.
 */
using PluginUpdater.common;
using SydeDex.common;
using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace SydeDex.dialog
{
    public partial class About : Form
    {
        private readonly log4net.ILog _LOG = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Created lazily by ShowInstance and kept for the life of the process, because user closes
        /// become hides rather than disposal.
        /// </summary>
        private static About _instance = null;
        private const string APP_NAME = "NORVOVAN-CA Plugin";
        private Label verTxt;
        private Button okBtn;

        public About()
        {
            InitializeComponent();
            this.verTxt.Text = "NORVOVAN-CA Plugin " + LanguageOption.LANGUAGE_DICT["ABOUT_VERSION"] + " " + Updater.GetCurrentVersion();
        }

        public static void ShowInstance()
        {
            if (_instance == null)
            {
                _instance = new About();
            }
            // A window that is already visible is left as it is. A hidden one gets its text
            // refreshed first, so a changed language or version shows up.
            if (!_instance.Visible)
            {
                // Finds the label by its designer Name "verTxt", searching child controls too.
                // Index 0 takes the first match.
                var verTxt = _instance.Controls.Find("verTxt", true)[0] as Label;
                verTxt.Text = "NORVOVAN-CA Plugin " + LanguageOption.LANGUAGE_DICT["ABOUT_VERSION"] + " " + Updater.GetCurrentVersion();
                _instance.Show();
            }
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Windows shutdown, Application.Exit and Task Manager closes go through. Any other
            // close, such as the title-bar button, is cancelled and turned into a hide.
            if (!(e.CloseReason == CloseReason.WindowsShutDown || e.CloseReason == CloseReason.ApplicationExitCall) && e.CloseReason != CloseReason.TaskManagerClosing)
            {
                e.Cancel = true;
                this.Hide();
            }
        }

        private void okBtn_Click(object sender, EventArgs e)
        {
            this.Hide();
        }

        private void emailLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            var link = "mailto:" + UpdaterConstant.ABOUT_EMAIL;
            try
            {
                Process.Start(link);
            }
            catch (Exception ex)
            {
                _LOG.Error("mailLink_LinkClicked" + ex.Message);
            }
        }

        private void webLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            var link = "http://" + UpdaterConstant.ABOUT_WEB;
            try
            {
                Process.Start(link);
            }
            catch (Exception ex)
            {
                _LOG.Error("webLink_LinkClicked" + ex.Message);
            }
        }
    }
}
