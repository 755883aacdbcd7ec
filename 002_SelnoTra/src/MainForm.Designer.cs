namespace SelnoTra
{
    partial class MainForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.checkBoxADF = new System.Windows.Forms.CheckBox();
            this.checkBoxBlackWhite = new System.Windows.Forms.CheckBox();
            this.checkBoxDuplex = new System.Windows.Forms.CheckBox();
            this.checkBoxShowUI = new System.Windows.Forms.CheckBox();
            this.buttonScan = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // checkBoxADF
            // 
            this.checkBoxADF.AutoSize = true;
            this.checkBoxADF.Location = new System.Drawing.Point(16, 16);
            this.checkBoxADF.Name = "checkBoxADF";
            this.checkBoxADF.Size = new System.Drawing.Size(200, 17);
            this.checkBoxADF.TabIndex = 0;
            this.checkBoxADF.Text = "Document feeder (ADF)";
            // 
            // checkBoxBlackWhite
            // 
            this.checkBoxBlackWhite.AutoSize = true;
            this.checkBoxBlackWhite.Location = new System.Drawing.Point(16, 42);
            this.checkBoxBlackWhite.Name = "checkBoxBlackWhite";
            this.checkBoxBlackWhite.Size = new System.Drawing.Size(200, 17);
            this.checkBoxBlackWhite.TabIndex = 1;
            this.checkBoxBlackWhite.Text = "Black and white";
            // 
            // checkBoxDuplex
            // 
            this.checkBoxDuplex.AutoSize = true;
            this.checkBoxDuplex.Location = new System.Drawing.Point(16, 68);
            this.checkBoxDuplex.Name = "checkBoxDuplex";
            this.checkBoxDuplex.Size = new System.Drawing.Size(200, 17);
            this.checkBoxDuplex.TabIndex = 2;
            this.checkBoxDuplex.Text = "Both sides";
            // 
            // checkBoxShowUI
            // 
            this.checkBoxShowUI.AutoSize = true;
            this.checkBoxShowUI.Location = new System.Drawing.Point(16, 94);
            this.checkBoxShowUI.Name = "checkBoxShowUI";
            this.checkBoxShowUI.Size = new System.Drawing.Size(200, 17);
            this.checkBoxShowUI.TabIndex = 3;
            this.checkBoxShowUI.Text = "Show scanner dialog";
            // 
            // buttonScan
            // 
            this.buttonScan.Location = new System.Drawing.Point(16, 126);
            this.buttonScan.Name = "buttonScan";
            this.buttonScan.Size = new System.Drawing.Size(100, 28);
            this.buttonScan.TabIndex = 4;
            this.buttonScan.Text = "Scan";
            this.buttonScan.Click += new System.EventHandler(this.buttonScan_Click);
            // 
            // MainForm
            // 
            this.AcceptButton = this.buttonScan;
            this.ClientSize = new System.Drawing.Size(280, 170);
            this.Controls.Add(this.checkBoxADF);
            this.Controls.Add(this.checkBoxBlackWhite);
            this.Controls.Add(this.checkBoxDuplex);
            this.Controls.Add(this.checkBoxShowUI);
            this.Controls.Add(this.buttonScan);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Scan";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.CheckBox checkBoxADF;
        private System.Windows.Forms.CheckBox checkBoxBlackWhite;
        private System.Windows.Forms.CheckBox checkBoxDuplex;
        private System.Windows.Forms.CheckBox checkBoxShowUI;
        private System.Windows.Forms.Button buttonScan;
    }
}
