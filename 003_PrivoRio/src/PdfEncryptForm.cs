/*
 * Collects an encryption password twice in a fixed-size dialog whose labels come from the owner's
 * language dictionary, with English fallbacks. Apply writes the password to the owner only when
 * both boxes are non-empty and match. Every other way out, including Escape through CancelButton
 * or the title-bar close box, reaches the closing handler, which clears the owner's password and
 * unticks encryption.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using PrivoRio.Common;

namespace PrivoRio
{
    /// <summary>
    /// Password dialog the placement dialog opens when encryption is ticked. Apply hands the password
    /// to the owner's _password (btApply_Click_1 then sets EncryptPassword); Cancel unticks encryption.
    /// </summary>
    public class PdfEncryptForm : Form
    {
        private readonly PdfAdvancedOption _owner;
        private readonly Dictionary<string, string> _dict;
        private TextBox txtPassword;
        private TextBox txtConfirm;
        private bool _applied;

        public PdfEncryptForm(PdfAdvancedOption owner)
        {
            _owner = owner;
            // With no current language an empty dictionary is used, so T falls back to each
            // English text.
            _dict = owner.GetCurrentLanguage()?.LANGUAGE_DICT ?? new Dictionary<string, string>();
            InitializeComponent();
        }

        private string T(string key, string text)
        {
            return _dict.TryGetValue(key, out var value) ? value : text;
        }

        private void InitializeComponent()
        {
            var table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, Padding = new Padding(8) };
            txtPassword = new TextBox { Name = "txtPassword", UseSystemPasswordChar = true, Width = 200 };
            txtConfirm = new TextBox { Name = "txtConfirm", UseSystemPasswordChar = true, Width = 200 };
            var btApply = new Button { Name = "btApply", Text = T(LanguageOption.FORM_PDF_ENCRYPT_BTN_APPLY, "Apply") };
            var btCancel = new Button { Name = "btCancel", Text = T(LanguageOption.FORM_PDF_ENCRYPT_BTN_CANCEL, "Cancel") };
            btApply.Click += new EventHandler(btApply_Click);
            btCancel.Click += new EventHandler(btCancel_Click);
            table.Controls.Add(new Label { Text = T(LanguageOption.FORM_PDF_ENCRYPT_PASSWORD, "Password"), AutoSize = true }, 0, 0);
            table.Controls.Add(txtPassword, 1, 0);
            table.Controls.Add(new Label { Text = T(LanguageOption.FORM_PDF_ENCRYPT_PASSWORD, "Password") + " (2)", AutoSize = true }, 0, 1);
            table.Controls.Add(txtConfirm, 1, 1);
            table.Controls.Add(btApply, 0, 2);
            table.Controls.Add(btCancel, 1, 2);
            Controls.Add(table);
            Text = T(LanguageOption.FORM_PDF_ENCRYPT, "Encrypt PDF");
            ClientSize = new System.Drawing.Size(340, 120);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            AcceptButton = btApply;
            CancelButton = btCancel;
            FormClosing += new FormClosingEventHandler(PdfEncryptForm_FormClosing);
        }

        private void btApply_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(txtPassword.Text) || txtPassword.Text != txtConfirm.Text)
            {
                MessageBox.Show(T(LanguageOption.FORM_PDF_ENCRYPT_NOTIFY_CONFIRM, "The passwords are empty or do not match."), Text);
                return;
            }
            _owner._password = txtPassword.Text;
            // Set before Close, because Close raises FormClosing, which would otherwise clear the
            // password just written.
            _applied = true;
            Close();
        }

        private void btCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>Closing without a password unticks encryption on the owner.</summary>
        private void PdfEncryptForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (!_applied)
            {
                _owner._password = null;
                _owner.SetCkEncrypt(false);
            }
        }
    }
}
