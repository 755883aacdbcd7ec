using System;
using System.Drawing;
using System.Windows.Forms;

namespace PrivoRio
{
    /// <summary>
    /// Designer part of the placement dialog: the controls the other parts use, laid out plainly (the
    /// options stacked on the left, the page preview on the right), and their handlers wired.
    /// The texts set here are the defaults UpdateLanguage replaces from the language file.
    /// </summary>
    public partial class PdfAdvancedOption
    {
        /// <summary>Put the signature box in a corner of the page (handlers in PdfAdvancedOption.PreviewAndApply.cs).</summary>
        private RadioButton rbTopLeft;
        private RadioButton rbTopRight;
        private RadioButton rbBottomleft;
        private RadioButton rbBottomRight;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The wheel over the two numeric boxes is taken from them, so scrolling the options does not
        /// change a page number or a text size.
        /// </summary>
        private void comboBox1_MouseWheel(object sender, MouseEventArgs e)
        {
            if (e is HandledMouseEventArgs handled)
            {
                handled.Handled = true;
            }
        }

        /// <summary>
        /// A one-or-more-column table that grows a row for each control added. Its first row has its
        /// style, as a designer writes it, so RowStyles[n] is row n's style (RemoveRow relies on it).
        /// </summary>
        private static TableLayoutPanel Table(TableLayoutPanel table, string name, int columns, params Control[] controls)
        {
            table.Name = name;
            table.ColumnCount = columns;
            table.RowCount = 1;
            table.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            table.AutoSize = true;
            table.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            table.Dock = DockStyle.Top;
            table.Controls.AddRange(controls);
            return table;
        }

        private static GroupBox Group(GroupBox group, string name, string text, Control content)
        {
            group.Name = name;
            group.Text = text;
            group.AutoSize = true;
            group.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            group.MinimumSize = new Size(350, 0);
            group.Controls.Add(content);
            return group;
        }

        private static T Named<T>(T control, string name, string text) where T : Control
        {
            control.Name = name;
            control.Text = text;
            if (control is CheckBox || control is RadioButton || control is Label)
            {
                control.AutoSize = true;
            }
            return control;
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            tableLayoutPanel1 = new TableLayoutPanel();
            panel1 = new Panel();
            flowLayoutPanel1 = new FlowLayoutPanel();
            groupBoxSignAdvanced = new GroupBox();
            tableLayoutPanel6 = new TableLayoutPanel();
            ckVisibleSig = Named(new CheckBox(), "ckVisibleSig", "Visible signature");
            ckEncrypt = Named(new CheckBox(), "ckEncrypt", "Encrypt the file");
            checkBoxSigner = Named(new CheckBox(), "checkBoxSigner", "Signer");
            checkBoxSigningTime = Named(new CheckBox(), "checkBoxSigningTime", "Signing time");
            checkBoxCompany = Named(new CheckBox(), "checkBoxCompany", "Organization");
            checkboxEmail = Named(new CheckBox(), "checkboxEmail", "Email");
            checkBoxSignerPossition = Named(new CheckBox(), "checkBoxSignerPossition", "Position");
            labelPosition = Named(new Label(), "labelPosition", "Position");
            cbChucVu = Named(new TextBox(), "cbChucVu", "");
            ckTsa = Named(new CheckBox(), "ckTsa", "Timestamp (TSA)");
            tableTsa = new TableLayoutPanel();
            labelTsaUrl = Named(new Label(), "labelTsaUrl", "TSA URL");
            txtTsa = Named(new TextBox(), "txtTsa", "");
            labelTsaUsername = Named(new Label(), "labelTsaUsername", "User name");
            txtUser = Named(new TextBox(), "txtUser", "");
            labelTsaPass = Named(new Label(), "labelTsaPass", "Password");
            txtPass = Named(new TextBox(), "txtPass", "");
            groupSigCoornidate = new GroupBox();
            tableLayoutPanel14 = new TableLayoutPanel();
            labelCurrentPage = Named(new Label(), "labelCurrentPage", "Page");
            numPage = Named(new NumericUpDown(), "numPage", "");
            checkBoxSigAllPages = Named(new CheckBox(), "checkBoxSigAllPages", "Sign every page");
            rbTopLeft = Named(new RadioButton(), "rbTopLeft", "Top left");
            rbTopRight = Named(new RadioButton(), "rbTopRight", "Top right");
            rbBottomleft = Named(new RadioButton(), "rbBottomleft", "Bottom left");
            rbBottomRight = Named(new RadioButton(), "rbBottomRight", "Bottom right");
            groupSignatureList = new GroupBox();
            tableLayoutPanel25 = new TableLayoutPanel();
            btAddNewSignature = Named(new Button(), "btAddNewSignature", "Add signature");
            tabPanelSignature = new TableLayoutPanel();
            groupInterface = new GroupBox();
            tableLayoutPanel16 = new TableLayoutPanel();
            labelSigType = Named(new Label(), "labelSigType", "Signature format");
            comboSig = Named(new ComboBox(), "comboSig", "");
            tableLayoutImage = new TableLayoutPanel();
            labelSigImage = Named(new Label(), "labelSigImage", "Image");
            btFileAnh = Named(new Button(), "btFileAnh", "...");
            btClearIm = Named(new Button(), "btClearIm", "X");
            SignaturePic = Named(new PictureBox(), "SignaturePic", "");
            lbMota = Named(new Label(), "lbMota", "");
            tableLayoutPanel15 = new TableLayoutPanel();
            labelSigTextSize = Named(new Label(), "labelSigTextSize", "Text size");
            txtBoxSigSize = Named(new TextBox(), "txtBoxSigSize", "10");
            checkBoxUpperCase = Named(new CheckBox(), "checkBoxUpperCase", "Upper case");
            checkBoxTextBold = Named(new CheckBox(), "checkBoxTextBold", "Bold");
            checkBoxLabelSig = Named(new CheckBox(), "checkBoxLabelSig", "Show labels");
            ckSigValidOption = Named(new CheckBox(), "ckSigValidOption", "Show validity mark");
            groupBoxDocumentEdit = new GroupBox();
            tableLayoutPanel18 = new TableLayoutPanel();
            tableLayoutPanel19 = new TableLayoutPanel();
            labelCommentSize = Named(new Label(), "labelCommentSize", "Text size");
            numericDocNumSize = Named(new NumericUpDown(), "numericDocNumSize", "");
            tbPanelDocumentNumber = new TableLayoutPanel();
            checkBoxDocNumber = Named(new CheckBox(), "checkBoxDocNumber", "Document number");
            textBoxDocumentNumber = Named(new TextBox(), "textBoxDocumentNumber", "");
            btDocNumber = Named(new Button(), "btDocNumber", "");
            checkBoxDocNumberItalic = Named(new CheckBox(), "checkBoxDocNumberItalic", "Italic");
            tbPanelDocumentSendDate = new TableLayoutPanel();
            checkBoxDocSendDate = Named(new CheckBox(), "checkBoxDocSendDate", "Send date");
            textBoxDocSendDate = Named(new TextBox(), "textBoxDocSendDate", "");
            btDocSendDate = Named(new Button(), "btDocSendDate", "");
            checkBoxDocDateItalic = Named(new CheckBox(), "checkBoxDocDateItalic", "Italic");
            groupBoxDocNote = new GroupBox();
            tableLayoutPanel12 = new TableLayoutPanel();
            textBoxAddCmt = Named(new TextBox(), "textBoxAddCmt", "");
            numericCmtSize = Named(new NumericUpDown(), "numericCmtSize", "");
            buttonAddCmt = Named(new Button(), "buttonAddCmt", "Add note");
            groupBoxListNote = new GroupBox();
            tableLayoutPanelComment = new TableLayoutPanel();
            groupBox2 = new GroupBox();
            tableLayoutPanel8 = new TableLayoutPanel();
            tableLayoutPanel26 = new TableLayoutPanel();
            previewPanel = new Panel();
            pdfPictureReview = new MyCustomPictureBox();
            tableLayoutPanel13 = new TableLayoutPanel();
            btPrev = Named(new Button(), "btPrev", "<");
            btNext = Named(new Button(), "btNext", ">");
            btRotate = Named(new Button(), "btRotate", "Rotate");
            tableLayoutPanel11 = new TableLayoutPanel();
            comboxLanguage = Named(new ComboBox(), "comboxLanguage", "Language");
            btApply = Named(new Button(), "btApply", "Apply");
            btCancel = Named(new Button(), "btCancel", "Cancel");
            ((System.ComponentModel.ISupportInitialize)pdfPictureReview).BeginInit();
            SuspendLayout();

            // Signature options
            cbChucVu.Width = 250;
            tableTsa.Enabled = false;
            Table(tableTsa, "tableTsa", 2, labelTsaUrl, txtTsa, labelTsaUsername, txtUser, labelTsaPass, txtPass);
            txtTsa.Width = txtUser.Width = txtPass.Width = 220;
            txtPass.UseSystemPasswordChar = true;
            Group(groupBoxSignAdvanced, "groupBoxSignAdvanced", "Signing options",
                Table(tableLayoutPanel6, "tableLayoutPanel6", 1, ckVisibleSig, ckEncrypt, checkBoxSigner, checkBoxSigningTime,
                    checkBoxCompany, checkboxEmail, checkBoxSignerPossition, labelPosition, cbChucVu, ckTsa, tableTsa));

            // Page and signature boxes
            numPage.Minimum = 1;
            Group(groupSigCoornidate, "groupSigCoornidate", "Signature position",
                Table(tableLayoutPanel14, "tableLayoutPanel14", 2, labelCurrentPage, numPage,
                    rbTopLeft, rbTopRight, rbBottomleft, rbBottomRight, checkBoxSigAllPages));
            btAddNewSignature.AutoSize = true;
            Table(tabPanelSignature, "tabPanelSignature", 3);
            Group(groupSignatureList, "groupSignatureList", "Signatures",
                Table(tableLayoutPanel25, "tableLayoutPanel25", 1, btAddNewSignature, tabPanelSignature));

            // Signature format
            comboSig.DropDownStyle = ComboBoxStyle.DropDownList;
            comboSig.Width = 250;
            comboSig.Items.AddRange(new object[] { "Description only", "Image and description", "Image only", "Image, description below" });
            btFileAnh.Width = btClearIm.Width = 40;
            Table(tableLayoutImage, "tableLayoutImage", 3, labelSigImage, btFileAnh, btClearIm);
            SignaturePic.Size = new Size(200, 90);
            SignaturePic.BorderStyle = BorderStyle.FixedSingle;
            lbMota.AutoSize = false;
            lbMota.Size = new Size(320, 60);
            Table(tableLayoutPanel15, "tableLayoutPanel15", 2, labelSigTextSize, txtBoxSigSize);
            Group(groupInterface, "groupInterface", "Signature appearance",
                Table(tableLayoutPanel16, "tableLayoutPanel16", 1, labelSigType, comboSig, tableLayoutImage, SignaturePic, lbMota,
                    tableLayoutPanel15, checkBoxUpperCase, checkBoxTextBold, checkBoxLabelSig, ckSigValidOption));

            // Document number and send date
            numericDocNumSize.Minimum = numericCmtSize.Minimum = 1;
            numericDocNumSize.Maximum = numericCmtSize.Maximum = 72;
            numericDocNumSize.Value = numericCmtSize.Value = 14;
            Table(tableLayoutPanel19, "tableLayoutPanel19", 2, labelCommentSize, numericDocNumSize);
            textBoxDocumentNumber.Enabled = textBoxDocSendDate.Enabled = false;
            textBoxDocumentNumber.Width = textBoxDocSendDate.Width = 150;
            btDocNumber.Visible = btDocSendDate.Visible = false;
            btDocNumber.Size = btDocSendDate.Size = new Size(32, 26);
            btDocNumber.Image = btDocSendDate.Image = Properties.Resources.correct_symbol;
            Table(tbPanelDocumentNumber, "tbPanelDocumentNumber", 4, checkBoxDocNumber, textBoxDocumentNumber, btDocNumber, checkBoxDocNumberItalic);
            Table(tbPanelDocumentSendDate, "tbPanelDocumentSendDate", 4, checkBoxDocSendDate, textBoxDocSendDate, btDocSendDate, checkBoxDocDateItalic);
            Group(groupBoxDocumentEdit, "groupBoxDocumentEdit", "Document number and date",
                Table(tableLayoutPanel18, "tableLayoutPanel18", 1, tableLayoutPanel19, tbPanelDocumentNumber, tbPanelDocumentSendDate));

            // Notes
            textBoxAddCmt.Width = 200;
            buttonAddCmt.AutoSize = true;
            Group(groupBoxDocNote, "groupBoxDocNote", "Note",
                Table(tableLayoutPanel12, "tableLayoutPanel12", 3, textBoxAddCmt, numericCmtSize, buttonAddCmt));
            Group(groupBoxListNote, "groupBoxListNote", "Notes", Table(tableLayoutPanelComment, "tableLayoutPanelComment", 5));

            flowLayoutPanel1.Name = "flowLayoutPanel1";
            flowLayoutPanel1.FlowDirection = FlowDirection.TopDown;
            flowLayoutPanel1.WrapContents = false;
            flowLayoutPanel1.AutoSize = true;
            flowLayoutPanel1.Controls.AddRange(new Control[] { groupBoxSignAdvanced, groupSigCoornidate, groupSignatureList,
                groupInterface, groupBoxDocumentEdit, groupBoxDocNote, groupBoxListNote });
            panel1.Name = "panel1";
            panel1.Dock = DockStyle.Fill;
            panel1.AutoScroll = true;
            panel1.Controls.Add(flowLayoutPanel1);

            // Page preview
            pdfPictureReview.Name = "pdfPictureReview";
            pdfPictureReview.Location = new Point(10, 10);
            previewPanel.Name = "previewPanel";
            previewPanel.Dock = DockStyle.Fill;
            previewPanel.AutoScroll = true;
            previewPanel.BackColor = SystemColors.GradientActiveCaption;
            previewPanel.Controls.Add(pdfPictureReview);
            tableLayoutPanel26.Name = "tableLayoutPanel26";
            tableLayoutPanel26.Dock = DockStyle.Fill;
            tableLayoutPanel26.AutoScroll = true;
            tableLayoutPanel26.Controls.Add(previewPanel);
            btPrev.Image = Properties.Resources.left_arrow_key;
            btNext.Image = Properties.Resources.play_symbol;
            btPrev.Text = btNext.Text = "";
            btPrev.Size = btNext.Size = new Size(46, 28);
            btRotate.AutoSize = true;
            Table(tableLayoutPanel13, "tableLayoutPanel13", 3, btPrev, btNext, btRotate);
            tableLayoutPanel13.Dock = DockStyle.Fill;
            tableLayoutPanel8.Name = "tableLayoutPanel8";
            tableLayoutPanel8.Dock = DockStyle.Fill;
            tableLayoutPanel8.RowCount = 2;
            tableLayoutPanel8.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
            tableLayoutPanel8.RowStyles.Add(new RowStyle(SizeType.Absolute, 40f));
            tableLayoutPanel8.Controls.Add(tableLayoutPanel26, 0, 0);
            tableLayoutPanel8.Controls.Add(tableLayoutPanel13, 0, 1);
            groupBox2.Name = "groupBox2";
            groupBox2.Dock = DockStyle.Fill;
            groupBox2.Controls.Add(tableLayoutPanel8);

            // Apply and cancel
            comboxLanguage.Width = 150;
            Table(tableLayoutPanel11, "tableLayoutPanel11", 3, comboxLanguage, btApply, btCancel);
            tableLayoutPanel11.Dock = DockStyle.Fill;

            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.Dock = DockStyle.Fill;
            tableLayoutPanel1.ColumnCount = 2;
            tableLayoutPanel1.RowCount = 2;
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 390f));
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 40f));
            tableLayoutPanel1.Controls.Add(panel1, 0, 0);
            tableLayoutPanel1.Controls.Add(groupBox2, 1, 0);
            tableLayoutPanel1.Controls.Add(tableLayoutPanel11, 1, 1);

            // Handlers
            ckVisibleSig.CheckedChanged += new EventHandler(ckVisibleSig_CheckedChanged);
            ckEncrypt.CheckedChanged += new EventHandler(ckEncrypt_CheckedChanged);
            checkBoxSigner.CheckedChanged += new EventHandler(checkBoxSigner_CheckedChanged);
            checkBoxSigningTime.CheckedChanged += new EventHandler(checkBoxSigningTime_CheckedChanged);
            checkBoxCompany.CheckedChanged += new EventHandler(checkBoxCompany_CheckedChanged);
            checkboxEmail.CheckedChanged += new EventHandler(checkboxEmail_CheckedChanged);
            checkBoxSignerPossition.CheckedChanged += new EventHandler(checkBoxSignerPossition_CheckedChanged);
            cbChucVu.TextChanged += new EventHandler(cbChucVu_TextChanged);
            ckTsa.CheckedChanged += new EventHandler(ckTsa_CheckedChanged);
            numPage.ValueChanged += new EventHandler(numPage_ValueChanged);
            rbTopLeft.CheckedChanged += new EventHandler(rbTopLeft_CheckedChanged);
            rbTopRight.CheckedChanged += new EventHandler(rbTopRight_CheckedChanged);
            rbBottomleft.CheckedChanged += new EventHandler(rbBottomleft_CheckedChanged);
            rbBottomRight.CheckedChanged += new EventHandler(rbBottomRight_CheckedChanged);
            checkBoxSigAllPages.CheckedChanged += new EventHandler(checkBoxSigAllPages_CheckedChanged);
            btAddNewSignature.Click += new EventHandler(btAddNewSignature_Click);
            comboSig.SelectedIndexChanged += new EventHandler(comboSig_SelectedIndexChanged);
            btFileAnh.Click += new EventHandler(btFileAnh_Click);
            btClearIm.Click += new EventHandler(btClearIm_Click);
            tableLayoutPanel15.Paint += new PaintEventHandler(tableLayoutPanel15_Paint);
            txtBoxSigSize.TextChanged += new EventHandler(txtBoxSigSize_TextChanged);
            checkBoxUpperCase.CheckedChanged += new EventHandler(checkBoxUpperCase_CheckedChanged);
            checkBoxTextBold.CheckedChanged += new EventHandler(checkBoxTextBold_CheckedChanged);
            checkBoxLabelSig.CheckedChanged += new EventHandler(checkBoxLabelSig_CheckedChanged);
            ckSigValidOption.CheckedChanged += new EventHandler(ckSigValidOption_CheckedChanged);
            tableLayoutPanel19.Paint += new PaintEventHandler(tableLayoutPanel19_Paint);
            numericDocNumSize.ValueChanged += new EventHandler(numericDocNumSize_ValueChanged);
            checkBoxDocNumber.CheckedChanged += new EventHandler(checkBoxDocNumber_CheckedChanged_1);
            textBoxDocumentNumber.TextChanged += new EventHandler(textBoxDocumentNumber_TextChanged);
            textBoxDocumentNumber.TextChanged += new EventHandler(textBox1_TextChanged);
            textBoxDocumentNumber.Enter += new EventHandler(RemoveText);
            textBoxDocumentNumber.Leave += new EventHandler(AddText);
            btDocNumber.Click += new EventHandler(btDocNumber_Click);
            checkBoxDocNumberItalic.CheckedChanged += new EventHandler(checkBoxDocNumberItalic_CheckedChanged);
            checkBoxDocSendDate.CheckedChanged += new EventHandler(checkBoxDocSendDate_CheckedChanged_1);
            textBoxDocSendDate.TextChanged += new EventHandler(textBoxDocSendDate_TextChanged);
            textBoxDocSendDate.TextChanged += new EventHandler(textBox2_TextChanged);
            btDocSendDate.Click += new EventHandler(btDocSendDate_Click);
            checkBoxDocDateItalic.CheckedChanged += new EventHandler(checkBoxDocDateItalic_CheckedChanged);
            textBoxAddCmt.TextChanged += new EventHandler(textBox1_TextChanged_1);
            numericCmtSize.ValueChanged += new EventHandler(numericCmtSize_ValueChanged);
            buttonAddCmt.Click += new EventHandler(button1_Click);
            previewPanel.MouseHover += new EventHandler(previewPanel_MouseHover);
            pdfPictureReview.MouseHover += new EventHandler(pdfPictureReview_MouseHover);
            pdfPictureReview.Click += new EventHandler(pdfPictureReview_Click);
            btPrev.Click += new EventHandler(btPrev_Click);
            btNext.Click += new EventHandler(btNext_Click);
            btRotate.Click += new EventHandler(btRotate_Click);
            comboxLanguage.SelectedIndexChanged += new EventHandler(comboxLanguage_SelectedIndexChanged);
            btApply.Click += new EventHandler(btApply_Click_1);
            btCancel.Click += new EventHandler(btCancel_Click);

            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(1200, 800);
            Controls.Add(tableLayoutPanel1);
            Name = "PdfAdvancedOption";
            Text = "Signature placement";
            StartPosition = FormStartPosition.CenterScreen;
            Shown += new EventHandler(Form1_Shown);
            FormClosing += new FormClosingEventHandler(PdfAdvancedOption_FormClosing);
            Resize += new EventHandler(previewPanel_AutoSizeChanged);
            ((System.ComponentModel.ISupportInitialize)pdfPictureReview).EndInit();
            ResumeLayout(false);
        }
    }
}
