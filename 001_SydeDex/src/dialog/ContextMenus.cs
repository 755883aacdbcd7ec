/*
 * Builds the tray icon's context menu with About, a separator, Check for update and Config
 * entries. Captions are Vietnamese when the language setting is "vi" and English otherwise. Each
 * entry's handler opens its target: the shared About window, a new Configuration form, or a manual
 * update check that opens the main dialog when Updater.CheckForUpdate returns true and a
 * MessageDialog otherwise.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SydeDex.common;
using PluginUpdater.common;

namespace SydeDex.dialog
{
    internal class ContextMenus
    {
        private readonly log4net.ILog _LOG = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        bool _isEnglish = false;
        bool _isVietnamese = false;
        bool _isLaotian = false;
        ContextMenuStrip menu;
        ProcessIcon _pi;

        public ContextMenus()
        {
        }

        public ContextMenuStrip Create(ProcessIcon pi) 
        {
            _pi = pi;
            // The language is reread on every Create call, so rebuilding the menu picks up a
            // changed setting.
            GetCurrentLanguage();
            string txtAbout = "Giới thiệu";
            string txtCheckUpdate = "Kiểm tra bản mới";
            string txtConfig = "Cấu hình";
            // The defaults are already the Vietnamese captions, so the "vi" branch is empty. Every
            // other setting, including "lao", gets English.
            if (_isVietnamese)
            {

            }
            else 
            {
                txtAbout = "About";
                txtCheckUpdate = "Check for update";
                txtConfig = "Config";
            }
            this.menu = new ContextMenuStrip();
            this.menu.Renderer = new common.MyRenderer();

            var itemAbout = new ToolStripMenuItem();
            itemAbout.Text = txtAbout;
            itemAbout.Click += new EventHandler(About_Click);
            menu.Items.Add(itemAbout);

            var itemSeparator = new ToolStripSeparator();
            menu.Items.Add(itemSeparator);

            var itemCheckUpdate = new ToolStripMenuItem();
            itemCheckUpdate.Text = txtCheckUpdate;
            itemCheckUpdate.Click += new EventHandler(Update_Click);
            menu.Items.Add(itemCheckUpdate);

            var itemConfig = new ToolStripMenuItem();
            itemConfig.Text = txtConfig;
            itemConfig.Click += new EventHandler(Config_Click);
            menu.Items.Add(itemConfig);

            return this.menu;
        }

        private void GetCurrentLanguage()
        {
            // GetCurrent runs first. The setting is then compared as exact strings, so at most one
            // flag ends up true.
            LanguageOption.GetCurrent();
            _isEnglish = LanguageOption.GetCurrentLanguageSetting().Equals("en");
            _isVietnamese = LanguageOption.GetCurrentLanguageSetting().Equals("vi");
            _isLaotian = LanguageOption.GetCurrentLanguageSetting().Equals("lao");
        }

        private void Mouse_Enter(object sender, EventArgs e) 
        {
            var button = (ToolStripMenuItem)sender;
            button.ForeColor = Color.White;
        }

        private void Mouse_Leave(object sender, EventArgs e)
        {
            var button = (ToolStripMenuItem)sender;
            button.ForeColor = Color.DimGray;
        }

        private void Update_Click(Object sender, EventArgs e)
        {
            _LOG.Info("----------------------------------------------------------------------------------");
            _LOG.Info("Manual check for update.");
            // A true result opens the main window. On false, Updater's error text and message type
            // are shown, and the next automatic check time is logged.
            if (Updater.CheckForUpdate())
            {
                // show dialog
                MainDialog.ShowWindow();
            }
            else
            {
                MessageDialog.ShowInstance(Updater.GetErrorMsg(), Updater.GetMsgType());
                _LOG.Info("Next auto check for update time at: " + UpdaterConstant.NextUpdateTime.ToString());
            }
        }

        private void About_Click(object sender, EventArgs e)
        {
            // A mouse click with any button other than the right one returns without opening the
            // window. Events without mouse data always open it.
            if (e is MouseEventArgs && (e as MouseEventArgs).Button != MouseButtons.Right)
            {
                return;
            }

            // Cửa sổ About
            About.ShowInstance();
        }

        private void Config_Click(object sender, EventArgs e)
        {
            // A new form is built on each click, and it disposes itself when closed.
            Configuration config = new Configuration();
            config.Show();
        }

        private void Close_Click(object sender, EventArgs e)
        {
            System.Environment.Exit(-1);
        }
    }
}
