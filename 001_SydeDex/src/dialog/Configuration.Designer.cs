namespace SydeDex.dialog
{
    partial class Configuration
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Configuration));
            this.panel1 = new System.Windows.Forms.Panel();
            this.button2 = new System.Windows.Forms.Button();
            this.updateBtn = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.showPasswod = new System.Windows.Forms.CheckBox();
            this.proxyPort = new System.Windows.Forms.TextBox();
            this.proxyPortLbl = new System.Windows.Forms.Label();
            this.proxypass = new System.Windows.Forms.TextBox();
            this.proxyPassLbl = new System.Windows.Forms.Label();
            this.proxyUser = new System.Windows.Forms.TextBox();
            this.proxyUserLbl = new System.Windows.Forms.Label();
            this.proxyHost = new System.Windows.Forms.TextBox();
            this.proxyHostLbl = new System.Windows.Forms.Label();
            this.useProxy = new System.Windows.Forms.CheckBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.autoCheckUpdate = new System.Windows.Forms.CheckBox();
            this.interval = new System.Windows.Forms.ComboBox();
            this.label6 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.panel1.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(245)))), ((int)(((byte)(246)))), ((int)(((byte)(247)))));
            this.panel1.Controls.Add(this.button2);
            this.panel1.Controls.Add(this.updateBtn);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 364);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(465, 55);
            this.panel1.TabIndex = 3;
            // 
            // button2
            // 
            this.button2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.button2.Location = new System.Drawing.Point(244, 13);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(100, 30);
            this.button2.TabIndex = 1;
            this.button2.Text = "Hủy";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // updateBtn
            // 
            this.updateBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.updateBtn.Location = new System.Drawing.Point(353, 13);
            this.updateBtn.Name = "updateBtn";
            this.updateBtn.Size = new System.Drawing.Size(100, 30);
            this.updateBtn.TabIndex = 0;
            this.updateBtn.Text = "Lưu";
            this.updateBtn.UseVisualStyleBackColor = true;
            this.updateBtn.Click += new System.EventHandler(this.updateBtn_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.showPasswod);
            this.groupBox1.Controls.Add(this.proxyPort);
            this.groupBox1.Controls.Add(this.proxyPortLbl);
            this.groupBox1.Controls.Add(this.proxypass);
            this.groupBox1.Controls.Add(this.proxyPassLbl);
            this.groupBox1.Controls.Add(this.proxyUser);
            this.groupBox1.Controls.Add(this.proxyUserLbl);
            this.groupBox1.Controls.Add(this.proxyHost);
            this.groupBox1.Controls.Add(this.proxyHostLbl);
            this.groupBox1.Controls.Add(this.useProxy);
            this.groupBox1.Location = new System.Drawing.Point(12, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(441, 184);
            this.groupBox1.TabIndex = 4;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Cấu hình Proxy";
            // 
            // showPasswod
            // 
            this.showPasswod.AutoSize = true;
            this.showPasswod.Location = new System.Drawing.Point(246, 139);
            this.showPasswod.Name = "showPasswod";
            this.showPasswod.Size = new System.Drawing.Size(98, 17);
            this.showPasswod.TabIndex = 3;
            this.showPasswod.Text = "Show passwod";
            this.showPasswod.UseVisualStyleBackColor = true;
            this.showPasswod.CheckedChanged += new System.EventHandler(this.showPasswod_CheckedChanged);
            // 
            // proxyPort
            // 
            this.proxyPort.Location = new System.Drawing.Point(45, 116);
            this.proxyPort.Name = "proxyPort";
            this.proxyPort.Size = new System.Drawing.Size(151, 20);
            this.proxyPort.TabIndex = 2;
            // 
            // proxyPortLbl
            // 
            this.proxyPortLbl.AutoSize = true;
            this.proxyPortLbl.Location = new System.Drawing.Point(42, 99);
            this.proxyPortLbl.Name = "proxyPortLbl";
            this.proxyPortLbl.Size = new System.Drawing.Size(57, 13);
            this.proxyPortLbl.TabIndex = 1;
            this.proxyPortLbl.Text = "Proxy port:";
            // 
            // proxypass
            // 
            this.proxypass.Location = new System.Drawing.Point(246, 116);
            this.proxypass.Name = "proxypass";
            this.proxypass.Size = new System.Drawing.Size(151, 20);
            this.proxypass.TabIndex = 2;
            this.proxypass.UseSystemPasswordChar = true;
            // 
            // proxyPassLbl
            // 
            this.proxyPassLbl.AutoSize = true;
            this.proxyPassLbl.Location = new System.Drawing.Point(243, 99);
            this.proxyPassLbl.Name = "proxyPassLbl";
            this.proxyPassLbl.Size = new System.Drawing.Size(56, 13);
            this.proxyPassLbl.TabIndex = 1;
            this.proxyPassLbl.Text = "Password:";
            // 
            // proxyUser
            // 
            this.proxyUser.Location = new System.Drawing.Point(246, 70);
            this.proxyUser.Name = "proxyUser";
            this.proxyUser.Size = new System.Drawing.Size(151, 20);
            this.proxyUser.TabIndex = 2;
            // 
            // proxyUserLbl
            // 
            this.proxyUserLbl.AutoSize = true;
            this.proxyUserLbl.Location = new System.Drawing.Point(243, 53);
            this.proxyUserLbl.Name = "proxyUserLbl";
            this.proxyUserLbl.Size = new System.Drawing.Size(58, 13);
            this.proxyUserLbl.TabIndex = 1;
            this.proxyUserLbl.Text = "Username:";
            // 
            // proxyHost
            // 
            this.proxyHost.Location = new System.Drawing.Point(45, 70);
            this.proxyHost.Name = "proxyHost";
            this.proxyHost.Size = new System.Drawing.Size(151, 20);
            this.proxyHost.TabIndex = 2;
            // 
            // proxyHostLbl
            // 
            this.proxyHostLbl.AutoSize = true;
            this.proxyHostLbl.Location = new System.Drawing.Point(42, 53);
            this.proxyHostLbl.Name = "proxyHostLbl";
            this.proxyHostLbl.Size = new System.Drawing.Size(68, 13);
            this.proxyHostLbl.TabIndex = 1;
            this.proxyHostLbl.Text = "Proxy server:";
            // 
            // useProxy
            // 
            this.useProxy.AutoSize = true;
            this.useProxy.Location = new System.Drawing.Point(20, 29);
            this.useProxy.Name = "useProxy";
            this.useProxy.Size = new System.Drawing.Size(108, 17);
            this.useProxy.TabIndex = 0;
            this.useProxy.Text = "Kết nối qua proxy";
            this.useProxy.UseVisualStyleBackColor = true;
            this.useProxy.CheckedChanged += new System.EventHandler(this.useProxy_CheckedChanged);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.autoCheckUpdate);
            this.groupBox2.Controls.Add(this.interval);
            this.groupBox2.Controls.Add(this.label6);
            this.groupBox2.Controls.Add(this.label5);
            this.groupBox2.Location = new System.Drawing.Point(12, 210);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(440, 113);
            this.groupBox2.TabIndex = 5;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Kiểm tra cập nhật";
            // 
            // autoCheckUpdate
            // 
            this.autoCheckUpdate.AutoSize = true;
            this.autoCheckUpdate.Location = new System.Drawing.Point(19, 28);
            this.autoCheckUpdate.Name = "autoCheckUpdate";
            this.autoCheckUpdate.Size = new System.Drawing.Size(150, 17);
            this.autoCheckUpdate.TabIndex = 3;
            this.autoCheckUpdate.Text = "Tự động kiểm tra bản mới.";
            this.autoCheckUpdate.UseVisualStyleBackColor = true;
            this.autoCheckUpdate.CheckedChanged += new System.EventHandler(this.autoCheckUpdate_CheckedChanged);
            // 
            // interval
            // 
            this.interval.FormattingEnabled = true;
            this.interval.Items.AddRange(new object[] {
            "1",
            "6",
            "12",
            "24"});
            this.interval.Location = new System.Drawing.Point(206, 53);
            this.interval.Name = "interval";
            this.interval.Size = new System.Drawing.Size(52, 21);
            this.interval.TabIndex = 2;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(265, 57);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(36, 13);
            this.label6.TabIndex = 1;
            this.label6.Text = "(tiếng)";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(42, 57);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(158, 13);
            this.label5.TabIndex = 1;
            this.label5.Text = "Tự động kiểm tra cập nhật mỗi: ";
            // 
            // Configuration
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(465, 419);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.panel1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Configuration";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "NORVOVAN-CA Plugin Updater";
            this.TopMost = true;
            this.panel1.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
