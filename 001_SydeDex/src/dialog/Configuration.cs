/*
 * Edits the updater's proxy settings and shows its update-check options, reading current values
 * from UpdaterConstant and writing the proxy values back through UpdaterConstant.UpdateConfig. The
 * constructor localizes the captions, fills the controls, then enables or disables the proxy and
 * interval controls to match the checkboxes. After that, the CheckedChanged handlers keep that
 * state in step. Saving, cancelling and a user close all dispose the form, so a new Configuration
 * must be created to show it again.
 */
using PluginUpdater.common;
using System;
using System.Windows.Forms;
using SydeDex.common;

namespace SydeDex.dialog
{
    public partial class Configuration : Form
    {
        private Panel panel1;
        private Button button2;
        private Button updateBtn;
        private GroupBox groupBox1;
        private Label proxyHostLbl;
        private TextBox proxyHost;
        private TextBox proxyPort;
        private Label proxyPortLbl;
        private TextBox proxypass;
        private Label proxyPassLbl;
        private TextBox proxyUser;
        private Label proxyUserLbl;
        private GroupBox groupBox2;
        private Label label5;
        private ComboBox interval;
        private Label label6;
        private CheckBox useProxy;
        private CheckBox autoCheckUpdate;
        private CheckBox showPasswod;

        public Configuration()
        {
            InitializeComponent();
            // Captions are localized before the values are loaded. The checkbox states set below
            // decide which related controls are enabled.
            SetFormLanguage();
            useProxy.Checked = UpdaterConstant.PROXY;
            proxyHost.Text = UpdaterConstant.PROXY_HOST;
            proxyPort.Text = UpdaterConstant.PROXY_PORT;
            proxyUser.Text = UpdaterConstant.PROXY_USER;
            proxypass.Text = UpdaterConstant.PROXY_PASS;
            autoCheckUpdate.Checked = UpdaterConstant.AUTO_CHECK_UPDATE;
            // TIMER_INTERVAL is treated as milliseconds and turned into whole hours by integer
            // division. For example, 21600000 gives 6 and selects the "6" item, while 5400000 (1.5
            // hours) truncates to 1.
            int hours = UpdaterConstant.TIMER_INTERVAL / 3600000;
            // Hours outside 1 to 24 show the text "0", which is not one of the list items. An
            // in-range value that is not listed, such as 3, leaves nothing selected.
            if (hours < 1 || hours > 24)
            {
                interval.Text = "0";
            }
            else
            {
                foreach (var item in interval.Items)
                {
                    // Each item is one of the designer's numeric strings ("1", "6", "12", "24"),
                    // so the parse succeeds, and a matching item becomes the selection.
                    if (hours == Int32.Parse(item?.ToString() ?? ""))
                    {
                        interval.SelectedItem = item;
                    }
                }
            }
            // A checkbox loaded as false keeps its default value, so CheckedChanged does not fire.
            // The related controls are therefore disabled here explicitly.
            if (!autoCheckUpdate.Checked)
            {
                _disableCheckUpdate();
            }
            if (!useProxy.Checked)
            {
                _disableProxy();
            }
            // dang tu dong kiem tra bản mới
            autoCheckUpdate.Checked = true;
            // Together with the line above, this leaves the auto-check box checked and locked and
            // the interval controls disabled, whatever value was loaded. Setting Checked to true
            // can fire the handler that enables the interval controls, so the disable call must
            // come last.
            autoCheckUpdate.Enabled = false;
            _disableCheckUpdate();
        }

        /// <summary>
        /// Greys out every proxy label and field plus the show-password box. _enableProxy is its
        /// exact mirror and must be changed with it.
        /// </summary>
        private void _disableProxy()
        {
            proxyHostLbl.Enabled = false;
            proxyHost.Enabled = false;
            proxyPortLbl.Enabled = false;
            proxyPort.Enabled = false;
            proxyUserLbl.Enabled = false;
            proxyUser.Enabled = false;
            proxyPassLbl.Enabled = false;
            proxypass.Enabled = false;
            showPasswod.Enabled = false;
        }

        private void _enableProxy()
        {
            proxyHostLbl.Enabled = true;
            proxyHost.Enabled = true;
            proxyPortLbl.Enabled = true;
            proxyPort.Enabled = true;
            proxyUserLbl.Enabled = true;
            proxyUser.Enabled = true;
            proxyPassLbl.Enabled = true;
            proxypass.Enabled = true;
            showPasswod.Enabled = true;
        }

        /// <summary>
        /// Only the interval label, combo box and hours label are affected. The auto-check checkbox
        /// itself is left alone.
        /// </summary>
        private void _disableCheckUpdate()
        {
            label5.Enabled = false;
            interval.Enabled = false;
            label6.Enabled = false;
        }

        private void _enableCheckUpdate()
        {
            label5.Enabled = true;
            interval.Enabled = true;
            label6.Enabled = true;
        }

        private void showPasswod_CheckedChanged(object sender, EventArgs e)
        {
            // The password is masked while the box is unchecked and shown in plain text while it
            // is checked.
            proxypass.UseSystemPasswordChar = !showPasswod.Checked;
        }

        private void useProxy_CheckedChanged(object sender, EventArgs e)
        {
            if (useProxy.Checked)
            {
                _enableProxy();
            }
            else
            {
                _disableProxy();
            }
        }

        private void autoCheckUpdate_CheckedChanged(object sender, EventArgs e)
        {
            if (autoCheckUpdate.Checked)
            {
                _enableCheckUpdate();
            }
            else
            {
                _disableCheckUpdate();
            }
        }

        /// <summary>
        /// Writes only the five proxy keys, with PROXY as a bool and the rest as raw text. It then
        /// calls LoadConfig, shows the localized confirmation and disposes the form, in that order.
        /// </summary>
        private void updateBtn_Click(object sender, EventArgs e)
        {
            UpdaterConstant.UpdateConfig("PROXY", useProxy.Checked);
            UpdaterConstant.UpdateConfig("PROXY_HOST", proxyHost.Text);
            UpdaterConstant.UpdateConfig("PROXY_PORT", proxyPort.Text);
            UpdaterConstant.UpdateConfig("PROXY_USER", proxyUser.Text);
            UpdaterConstant.UpdateConfig("PROXY_PASS", proxypass.Text);
            UpdaterConstant.LoadConfig();
            MessageDialog.ShowInstance(LanguageOption.LANGUAGE_DICT["CONFIG_SAVED"], MessageDialog.INFO_MESSAGE);
            this.Dispose();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Shutdown, Application.Exit and Task Manager closes proceed normally. A user close is
            // cancelled and the form disposed instead, the same end state as the cancel button.
            if (!(e.CloseReason == CloseReason.WindowsShutDown || e.CloseReason == CloseReason.ApplicationExitCall) && e.CloseReason != CloseReason.TaskManagerClosing)
            {
                e.Cancel = true;
                this.Dispose();
            }
        }

        private void button2_Click(object sender, EventArgs e)
        {
            this.Dispose();
        }

        /// <summary>
        /// Replaces the designer's captions with text looked up by fixed keys in
        /// LanguageOption.LANGUAGE_DICT, so the form follows the current language.
        /// </summary>
        private void SetFormLanguage()
        {
            this.groupBox1.Text = LanguageOption.LANGUAGE_DICT["CONFIG_PROXY"];
            this.useProxy.Text = LanguageOption.LANGUAGE_DICT["CONFIG_CHECKBOX_PROXY"];
            this.showPasswod.Text = LanguageOption.LANGUAGE_DICT["CONFIG_CHECKBOX_PASSWORD"];
            this.groupBox2.Text = LanguageOption.LANGUAGE_DICT["CONFIG_CHECK_UPDATE"];
            this.autoCheckUpdate.Text = LanguageOption.LANGUAGE_DICT["CONFIG_CHECKBOX_CHECK_UPDATE"];
            this.label5.Text = LanguageOption.LANGUAGE_DICT["CONFIG_CHECK_UPDATE_PER"];
            this.label6.Text = LanguageOption.LANGUAGE_DICT["CONFIG_CHECK_UPDATE_HOURS"];
            this.button2.Text = LanguageOption.LANGUAGE_DICT["BUTTON_CANCEL"];
            this.updateBtn.Text = LanguageOption.LANGUAGE_DICT["BUTTON_SAVE"];
        }
    }
}
