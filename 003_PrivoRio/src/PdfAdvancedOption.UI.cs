/*
 * Event handlers for a form that places a document number, a send date, signature text options and
 * free-text comments onto a PDF preview (pdfPictureReview). Before a handler opens a new edit, it
 * calls ApplyAll and stops if that returns false. It then usually calls ApplyAllSignBox and
 * switches which panels and buttons are enabled, so only one placement is open for editing at a
 * time. Comment rows are built at runtime in tableLayoutPanelComment, and every control in a row
 * carries the row index as a name suffix. Each row's CommentBox in _listCommentBox stores those
 * names, so shared handlers find their item by comparing sender.Name. The preview is redrawn by
 * passing the whole list to AddCommentBox with the index being edited, or -1 with false when no
 * comment is open.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using PrivoRio.Common;
using PrivoRio.Properties;
using PrivoRio.Signatures;

namespace PrivoRio {
    public partial class PdfAdvancedOption: Form {
        /// <summary>
        /// Toggles the send-date placement. btDoNumberApplySendDate true means the date rectangle
        /// is open for editing, so this click confirms it and stores its position in _pdfSigner.
        /// Otherwise the click reopens it on the page where it was placed.
        /// </summary>
        void btDocSendDate_Click(object sender, EventArgs e) {
            if (!ApplyAll((Button) sender)) return;
            if (btDoNumberApplySendDate) {
                // Records the page the date was confirmed on; the reopen branch reads it back and
                // then clears it to -1.
                pdfPictureReview.DocSendDatePage = _currentPage;
                pdfPictureReview.CurrentPage = _currentPage;
                btDoNumberApplySendDate = false;
                pdfPictureReview.ShowRecDocSendDate(false);
                pdfPictureReview._isDocSendDateSet = true;
                textBoxDocSendDate.Enabled = false;
                btDocSendDate.Image = Resources.pencil;
                // With the date confirmed, the document-number panel and the add buttons are
                // usable again.
                tbPanelDocumentNumber.Enabled = true;
                btAddNewSignature.Enabled = true;
                buttonAddCmt.Enabled = true;
                _pdfSigner.DocSendDateRec = ConvertRectangle(pdfPictureReview.GetCurrentRecDocSendDate());
                var docSendDateRec = pdfPictureReview.GetCurrentRecDocSendDate();
                // Ratios of the original page size to the on-screen preview size, used to map
                // preview pixels to page coordinates.
                float scaleW = _originalW / pdfPictureReview.Width;
                float scaleH = _originalH / pdfPictureReview.Height;
                // Stores lower-left (llx, lly) and upper-right (urx, ury) corners. PDF space puts
                // the origin at the bottom-left, while the preview measures Y from the top.
                _pdfSigner.llx_NgayVB = (int) (docSendDateRec.X * scaleW);
                // Flips Y to count from the bottom. Example: preview height 1000, rectangle Y 100,
                // height 50 gives realY 850, the distance from the preview's bottom edge to the
                // rectangle's lower side.
                int realY = pdfPictureReview.Height - docSendDateRec.Y - docSendDateRec.Height;
                _pdfSigner.lly_NgayVB = (int) (realY * scaleH);
                // The upper-right corner is the lower-left corner plus the scaled width and
                // height, so both corners share the same scaling.
                _pdfSigner.urx_NgayVB = _pdfSigner.llx_NgayVB + (int) (docSendDateRec.Width * scaleW);
                _pdfSigner.ury_NgayVB = _pdfSigner.lly_NgayVB + (int) (docSendDateRec.Height * scaleH);
            } else {
                // Reopening the date first commits any open signature box, then jumps back to the
                // stored page. Setting DocSendDatePage to -1 marks the date as not placed until it
                // is confirmed again.
                ApplyAllSignBox();
                _currentPage = pdfPictureReview.DocSendDatePage;
                pdfPictureReview.CurrentPage = pdfPictureReview.DocSendDatePage;
                pdfPictureReview.DocSendDatePage = -1;
                btDoNumberApplySendDate = true;
                pdfPictureReview.ShowRecDocSendDate(true);
                textBoxDocSendDate.Enabled = true;
                btDocSendDate.Image = Resources.correct_symbol;
                // While the date is being edited, the number panel and the add buttons stay
                // disabled so no other placement can start.
                tbPanelDocumentNumber.Enabled = false;
                textBoxDocSendDate.Focus();
                btAddNewSignature.Enabled = false;
                buttonAddCmt.Enabled = false;
                numPage.Value = _currentPage;
            }

        }

        /// <summary>
        /// Turns the document-number placement on or off. Turning it on opens the number rectangle
        /// in edit mode. Turning it off hides the rectangle and clears _isDocNumberSet.
        /// </summary>
        private void checkBoxDocNumber_CheckedChanged_1(object sender, EventArgs e) {

            if (checkBoxDocNumber.Checked) {

                // If pending edits cannot be applied, the box is unchecked again. That change
                // raises this handler a second time with Checked false, which runs the else branch
                // and resets the controls.
                if (!ApplyAll(null)) {
                    checkBoxDocNumber.Checked = false;
                    return;
                }
                ApplyAllSignBox();
                clickCheckDocNumber = true;
                pdfPictureReview.ShowRecDocNumber(true);
                // Hides the send-date rectangle directly so that only the number rectangle shows
                // while it is being placed.
                pdfPictureReview._showRecDocSendDate = false;
                textBoxDocumentNumber.Enabled = true;
                btDocNumber.Visible = true;
                btDocNumber.Enabled = true;
                btDocNumber.Image = Resources.correct_symbol;
                tbPanelDocumentSendDate.Enabled = false;
                textBoxDocumentNumber.Focus();
                // Marks the number as open for editing, matching the state the send-date button
                // uses.
                btDoNumberApplyDocNumber = true;


            } else {
                ApplyAllSignBox();
                clickCheckDocNumber = false;
                pdfPictureReview.ShowRecDocNumber(false);
                // Clearing the flag means an unchecked number is not treated as placed.
                pdfPictureReview._isDocNumberSet = false;
                textBoxDocumentNumber.Enabled = false;
                btDocNumber.Visible = false;
                btDocNumber.Enabled = false;
                btDocNumber.Image = Resources.correct_symbol;
                tbPanelDocumentSendDate.Enabled = true;
            }
        }

        /// <summary>
        /// Mirror of the document-number checkbox for the send date, including the
        /// uncheck-on-failure re-entry into the else branch.
        /// </summary>
        private void checkBoxDocSendDate_CheckedChanged_1(object sender, EventArgs e) {

            if (checkBoxDocSendDate.Checked) {

                if (!ApplyAll(null)) {
                    checkBoxDocSendDate.Checked = false;
                    return;
                }
                ApplyAllSignBox();
                clickCheckDocSendDate = true;
                pdfPictureReview.ShowRecDocSendDate(true);
                pdfPictureReview._showRecDocNumber = false;
                // Pushes the current text at once so the preview shows the date as soon as the
                // rectangle appears.
                pdfPictureReview.SetDocSendDate(textBoxDocSendDate.Text);
                textBoxDocSendDate.Enabled = true;
                btDocSendDate.Image = Resources.correct_symbol;
                btDocSendDate.Visible = true;
                btDocSendDate.Enabled = true;
                tbPanelDocumentNumber.Enabled = false;
                textBoxDocSendDate.Focus();
                btDoNumberApplySendDate = true;

            } else {
                ApplyAllSignBox();
                clickCheckDocSendDate = false;
                pdfPictureReview.ShowRecDocSendDate(false);
                // Clearing the flag means an unchecked date is not treated as placed.
                pdfPictureReview._isDocSendDateSet = false;
                textBoxDocSendDate.Enabled = false;
                btDocSendDate.Visible = false;
                btDocSendDate.Enabled = false;
                btDocSendDate.Image = Resources.correct_symbol;
                tbPanelDocumentNumber.Enabled = true;
            }
        }

        private void textBoxDocSendDate_TextChanged(object sender, EventArgs e) {
            pdfPictureReview.SetDocSendDate(textBoxDocSendDate.Text);
        }

        private void txtBoxSigSize_TextChanged(object sender, EventArgs e) {
            pdfPictureReview.SetSigTextSize(txtBoxSigSize.Text);
        }

        private void numericDocNumSize_ValueChanged(object sender, EventArgs e) {
            // The decimal value is cast to int, so any fractional part is dropped.
            pdfPictureReview.SetTextNumberSize((int) numericDocNumSize.Value);
        }
        private void ckSigValidOption_CheckedChanged(object sender, EventArgs e) {

        }

        void tableLayoutPanel19_Paint(object sender, PaintEventArgs e) {

        }

        /// <summary>
        /// After updating the labels, Form1_Shown is called again with null sender and args, so
        /// that handler has to accept nulls.
        /// </summary>
        void cbChucVu_TextChanged(object sender, EventArgs e) {
            autoCheckBoxBoldAndLabel();
            setSigDesc();
            Form1_Shown(null, null);
        }

        private void checkBoxLabelSig_CheckedChanged(object sender, EventArgs e) {
            setSigDesc();
            Form1_Shown(null, null);
        }
        
        private void checkBoxUpperCase_CheckedChanged(object sender, EventArgs e) {
            setSigDesc();
            Form1_Shown(null, null);
        }

        /// <summary>
        /// Passes the bold state to the preview as the strings "true" or "false". Unlike the
        /// neighbouring option handlers, it does not call Form1_Shown.
        /// </summary>
        private void checkBoxTextBold_CheckedChanged(object sender, EventArgs e) {
            setSigDesc();
            if (checkBoxTextBold.Checked)
                pdfPictureReview.SetTextBold("true");
            else
                pdfPictureReview.SetTextBold("false");
        }

        private void checkBox1_CheckedChanged(object sender, EventArgs e) {
            setSigDesc();
            Form1_Shown(null, null);
        }

        private void textBoxDocumentNumber_TextChanged(object sender, EventArgs e) {
            pdfPictureReview.SetDocNumber(textBoxDocumentNumber.Text);
        }

        private void checkBoxDocNumberItalic_CheckedChanged(object sender, EventArgs e) {
            // Invalidate(true) also invalidates child controls, so the whole preview repaints with
            // the new style.
            pdfPictureReview.docNumberItalic = checkBoxDocNumberItalic.Checked;
            pdfPictureReview.Invalidate(true);
        }

        private void checkBoxDocDateItalic_CheckedChanged(object sender, EventArgs e) {
            pdfPictureReview.docDateItalic = checkBoxDocDateItalic.Checked;
            pdfPictureReview.Invalidate(true);
        }

        /// <summary>
        /// Adds a comment row and opens it for editing straight away. After RowCount grows by one,
        /// the new row index is RowCount - 1. Example: RowCount 1 becomes 2, and the controls are
        /// named textBoxComment1, buttonEditComment1 and so on, and placed in row 1.
        /// </summary>
        private void button1_Click(object sender, EventArgs e) { //add
            if (!ApplyAll((Button) sender)) return;
            ApplyAllSignBox();
            _tableRow++;
            tableLayoutPanelComment.RowCount = tableLayoutPanelComment.RowCount + 1;
            tableLayoutPanelComment.RowStyles.Add(new RowStyle(SizeType.AutoSize));

            TextBox textBox = new TextBox {
                Dock = DockStyle.Fill,
                Name = "textBoxComment" + (tableLayoutPanelComment.RowCount - 1),
                Text = textBoxAddCmt.Text
            };
            // Fixes the height at 62 and caps it with MaximumSize so the auto-sized row cannot
            // grow beyond one text box.
            textBox.Size = new Size(textBox.Size.Width, 62);
            textBox.MaximumSize = new Size(textBox.Size.Width, 62);
            textBox.Multiline = true;
            textBox.ScrollBars = ScrollBars.Vertical;
            // All comment text boxes share textBoxCmtChanged, which finds its CommentBox by the
            // box's name.
            textBox.TextChanged += textBoxCmtChanged;

            Button editButton = new Button {
                Name = "buttonEditComment" + (tableLayoutPanelComment.RowCount - 1),
                Dock = DockStyle.Top,
                FlatStyle = FlatStyle.Popup,
                Image = Properties.Resources.correct_symbol,
            };
            // The edit and delete handlers are shared by every row; they locate their row through
            // the button's Name.
            editButton.Click += new EventHandler(btnEditComment);
            Button deleteButton = new Button {
                Name = "buttonDelComment" + (tableLayoutPanelComment.RowCount - 1),
                Dock = DockStyle.Top,
                FlatStyle = FlatStyle.Popup,
                Image = Properties.Resources.delete,
            };
            deleteButton.Click += new EventHandler(btnDeleteComment);

            CheckBox checkBoxCmtItalic = new CheckBox {
                Name = "checkBoxCmtItalic" + (tableLayoutPanelComment.RowCount - 1),
                Dock = DockStyle.Top,
                Text = COMMENT_ITALIC_ON_LIST
            };
            // The option checkboxes are drawn at size 14 in the style they switch on, so the label
            // previews the effect.
            checkBoxCmtItalic.Font = new Font(checkBoxCmtItalic.Font.Name, 14, FontStyle.Italic);
            checkBoxCmtItalic.Click += new EventHandler(checBoxCmtItalicEvent);

            CheckBox checkBoxCmtBold = new CheckBox {
                Name = "checkBoxCmtBold" + (tableLayoutPanelComment.RowCount - 1),
                Dock = DockStyle.Top,
                Text = COMMENT_BOLD_ON_LIST
            };
            checkBoxCmtBold.Font = new Font(checkBoxCmtBold.Font.Name, 14, FontStyle.Bold);
            checkBoxCmtBold.Click += new EventHandler(checBoxCmtBoldEvent);

            tableLayoutPanelComment.Controls.Add(textBox, 0, tableLayoutPanelComment.RowCount - 1);
            tableLayoutPanelComment.Controls.Add(editButton, 1, tableLayoutPanelComment.RowCount - 1);
            tableLayoutPanelComment.Controls.Add(deleteButton, 2, tableLayoutPanelComment.RowCount - 1);
            tableLayoutPanelComment.Controls.Add(checkBoxCmtItalic, 3, tableLayoutPanelComment.RowCount - 1);
            tableLayoutPanelComment.Controls.Add(checkBoxCmtBold, 4, tableLayoutPanelComment.RowCount - 1);
            // The CommentBox keeps the control names so later handlers can find both the item and
            // its controls. The page is taken from the page selector at creation.
            CommentBox cBox = new CommentBox();
            cBox.page = (int) numPage.Value;
            cBox.index = (tableLayoutPanelComment.RowCount - 1);
            _currentCmtIndex = cBox.index;
            cBox.btnName = editButton.Name;
            cBox.btnDeleteName = deleteButton.Name;
            cBox.textBoxName = textBox.Name;
            cBox.checkBoxCmtItalicName = checkBoxCmtItalic.Name;
            cBox.checkBoxCmtBoldName = checkBoxCmtBold.Name;
            cBox.text = textBoxAddCmt.Text;
            // The checkboxes were just created, so both style flags start unchecked.
            cBox.commentItalic = checkBoxCmtItalic.Checked;
            cBox.commentBold = checkBoxCmtBold.Checked;
            cBox.commentFontSize = (int) numericCmtSize.Value;
            _listCommentBox.Add(cBox);
            // The new comment starts unconfirmed, so adding signatures or further comments stays
            // disabled until it is confirmed through its edit button.
            btAddNewSignature.Enabled = false;
            buttonAddCmt.Enabled = false;
            EditBtnDeleteCmt(false, cBox.index);
            // Redraws the preview with the new index as the one being edited, then clears the
            // input box for the next comment.
            pdfPictureReview.AddCommentBox(_listCommentBox, cBox.index, true);
            textBoxAddCmt.Text = string.Empty;
            
        }

        /// <summary>
        /// Copies the italic state to the comment whose stored checkbox name matches the sender,
        /// then redraws with that comment open.
        /// </summary>
        void checBoxCmtItalicEvent(object sender, EventArgs e) {
            var checkBoxCmtItalic = (CheckBox) sender;
            foreach(var item in _listCommentBox) {
                if(item.checkBoxCmtItalicName.Equals(checkBoxCmtItalic.Name)) {
                    item.commentItalic = checkBoxCmtItalic.Checked;
                    pdfPictureReview.AddCommentBox(_listCommentBox, item.index, true);
                }
            }
        }
        void checBoxCmtBoldEvent(object sender, EventArgs e) {
            var checkBoxCmtBold = (CheckBox) sender;
            foreach(var item in _listCommentBox) {
                if(item.checkBoxCmtBoldName.Equals(checkBoxCmtBold.Name)) {
                    item.commentBold = checkBoxCmtBold.Checked;
                    pdfPictureReview.AddCommentBox(_listCommentBox, item.index, true);
                }
            }
        }

        /// <summary>
        /// Builds a new list of Clone() results in the same order, with capacity preset to the
        /// source count.
        /// </summary>
        public static List < SignatureBox > CloneSigBoxList(List < SignatureBox > list) {
            List < SignatureBox > newList = new List < SignatureBox > (list.Count);
            foreach(var item in list) {
                newList.Add(item.Clone());
            }
            return newList;
        }
        public static List < CommentBox > CloneCommentBoxList(List < CommentBox > list) {
            List < CommentBox > newList = new List < CommentBox > (list.Count);
            foreach(var item in list) {
                newList.Add(item.Clone());
            }
            return newList;
        }
        /// <summary>
        /// Iterates over a copy of the list because _listCommentBox.Remove is called inside the
        /// loop, and removing from the list being enumerated would throw. Since item comes from the
        /// copy, the entry to remove is looked up in the live list by index.
        /// </summary>
        void btnDeleteComment(object sender, EventArgs e) {
            try {
                var btnSender = (Button) sender;
                var _listCloneCommentBox = CloneCommentBoxList(_listCommentBox);
                foreach(var item in _listCloneCommentBox) {
                    if(item.btnDeleteName.Equals(btnSender.Name)) {
                        RemoveRow(tableLayoutPanelComment, item.index);
                        var cBox = FindCmtBoxInList(item.index);
                        _listCommentBox.Remove(cBox);
                        buttonAddCmt.Enabled = true;
                        // If the deleted comment was the one open for editing, nothing is open
                        // afterwards, so the index becomes -1.
                        if(_currentCmtIndex == item.index) {
                            _currentCmtIndex = -1;
                            EditBtnDeleteCmt(true, _currentCmtIndex);
                        }
                        TableLayoutRepaint();
                        // Redraws all remaining comments with none open (-1, false).
                        pdfPictureReview.AddCommentBox(_listCommentBox, -1, false);
                    }
                }
            } catch(Exception ex) {
                // Any failure is logged with its message only; the row and the list may be left
                // partly updated.
                Utils.LOG("ERROR", ex.Message);
            }
        }
        /// <summary>
        /// Toggles a comment between confirmed and editing, based on isConfirm. Reopening
        /// re-enables its text box and style checkboxes and moves the preview to the comment's
        /// page. Confirming saves the text, page, preview rectangle and styles, then locks the row.
        /// </summary>
        void btnEditComment(object sender, EventArgs e) {
            try {
                if (!ApplyAll((Button) sender)) return;
                var btnSender = (Button) sender;
                foreach(var item in _listCommentBox) {
                    if(item.btnName.Equals(btnSender.Name)) {
                        if(item.isConfirm) {
                            ApplyAllSignBox();
                            // Controls are found by name prefix plus index. If none is found the
                            // cast gives null, and the next line throws a NullReferenceException,
                            // which the outer catch logs.
                            var textBox = (TextBox) FindControl(tableLayoutPanelComment, "textBoxComment" + item.index);
                            textBox.Multiline = true;
                            textBox.Size = new Size(textBox.Size.Width, 62);
                            textBox.Enabled = true;
                            btnSender.Image = Properties.Resources.correct_symbol;
                            item.isConfirm = false;

                            // numericCmtSize is shared by all comments, so it is loaded with this
                            // comment's size while editing. It is reset to 14 after a confirm.
                            numericCmtSize.Value =(decimal)item.commentFontSize;
                            EditBtnDeleteCmt(false, item.index);
                            btAddNewSignature.Enabled = false;
                            buttonAddCmt.Enabled = false;

                            var checBoxCmtItalic = (CheckBox) FindControl(tableLayoutPanelComment, "checkBoxCmtItalic" + item.index);
                            checBoxCmtItalic.Enabled = true;
                            var checBoxCmtBold = (CheckBox) FindControl(tableLayoutPanelComment, "checkBoxCmtBold" + item.index);
                            checBoxCmtBold.Enabled = true;
                            _currentCmtIndex = item.index;
                            _currentPage = item.page;
                            pdfPictureReview.CurrentPage = _currentPage;
                            pdfPictureReview.AddCommentBox(_listCommentBox, item.index, true);
                            numPage.Value = _currentPage;
                            
                        } else {
                            var textBox = (TextBox) FindControl(tableLayoutPanelComment, "textBoxComment" + item.index);
                            // An empty comment cannot be confirmed: a message is shown and the
                            // item stays in edit mode.
                            if(string.IsNullOrEmpty(textBox.Text)) {
                                MessageBox.Show(ALERT_NOTE_CONFIRM, ALERT_FORM);
                                return;
                            }
                            item.page = (int) numPage.Value;
                            item.text = textBox.Text;
                            // The rectangle currently shown in the preview becomes the comment's
                            // position. It is then converted into rectangleCustom, which is tagged
                            // with the comment's page.
                            item.rectangle = pdfPictureReview._currentRectange;
                            var cmtBoxSize = Signatures.Pdf.MeasureString(item.text, item.commentFontSize, item.commentItalic, item.commentBold);
                            var cmtBoxHeight = cmtBoxSize.Height;
                            item.rectangleCustom = ConvertCmtBoxRectangle(pdfPictureReview._currentRectange, item.commentSizeF);
                            item.rectangleCustom.page = item.page;
                            var checBoxCmtItalic = (CheckBox) FindControl(tableLayoutPanelComment, "checkBoxCmtItalic" + item.index);
                            // The style flags are read from the row's checkboxes before they are
                            // disabled.
                            item.commentItalic = checBoxCmtItalic.Checked;
                            checBoxCmtItalic.Enabled = false;
                            var checBoxCmtBold = (CheckBox) FindControl(tableLayoutPanelComment, "checkBoxCmtBold" + item.index);
                            item.commentBold = checBoxCmtBold.Checked;
                            checBoxCmtBold.Enabled = false;
                            item.commentFontSize = (int) numericCmtSize.Value;

                            _currentCmtIndex = -1;
                            btnSender.Image = Properties.Resources.pencil;
                            // Once confirmed, the row is locked and the add buttons come back; the
                            // preview redraws with no comment open.
                            item.isConfirm = true;
                            textBox.Multiline = false;
                            textBox.Enabled = false;
                            buttonAddCmt.Enabled = true;
                            btAddNewSignature.Enabled = true;
                            EditBtnDeleteCmt(true, item.index);

                            _currentPage = item.page;
                            pdfPictureReview.CurrentPage = _currentPage;
                            pdfPictureReview.AddCommentBox(_listCommentBox, -1, false);

                            numericCmtSize.Value = 14;
                        }
                    }
                }
            } catch(Exception ex) {
                Utils.LOG("ERROR", ex.Message);
            }
        }

        /// <summary>
        /// Keeps the comment in step with its text box as the user types. It also takes the font
        /// size from the shared numeric control, then redraws with this comment open.
        /// </summary>
        void textBoxCmtChanged(object sender, EventArgs e) {
            try {
                var textBoxSender = (TextBox) sender;
                foreach(var item in _listCommentBox) {
                    if(item.textBoxName.Equals(textBoxSender.Name)) {
                        item.text = textBoxSender.Text;
                        item.commentFontSize = (int)numericCmtSize.Value;
                        pdfPictureReview.AddCommentBox(_listCommentBox, item.index, true);
                    }
                }
            } catch(Exception ex) {
                Utils.LOG("ERROR", ex.Message);
            }
        }

        void textBox1_TextChanged_1(object sender, EventArgs e) {

        }

        /// <summary>
        /// Removes every control in one row of the panel, disposes them, and drops that row's style
        /// and one from RowCount. Layout is suspended so that only one layout pass runs at the end.
        /// Any exception, such as a row with no matching RowStyle, is logged and not rethrown.
        /// </summary>
        private void RemoveRow(TableLayoutPanel tableLayoutPanel, int row) {
            try {
                tableLayoutPanel.SuspendLayout();
                for (int j = 0; j < tableLayoutPanel.ColumnCount; j++) {
                    var c = tableLayoutPanel.GetControlFromPosition(j, row);
                    if (c != null) {
                        tableLayoutPanel.Controls.Remove(c);
                        c.Dispose();
                    }
                }
                tableLayoutPanel.RowStyles.RemoveAt(row);
                tableLayoutPanel.RowCount = tableLayoutPanel.RowCount - 1;
                tableLayoutPanel.ResumeLayout(false);
                tableLayoutPanel.PerformLayout();
            } catch(Exception ex) {
                Utils.LOG("ERROR", ex.Message);
            }
        }
        /// <summary>
        /// Detaches all controls and sets RowCount back to 1. Controls.Clear does not dispose the
        /// removed controls, and RowStyles are not changed here.
        /// </summary>
        private void TableLayoutRemoveAll(TableLayoutPanel tb) {
            try {
                tb.Controls.Clear();
                tb.RowCount = 1;

            } catch(Exception ex) {
                Utils.LOG("ERROR", ex.Message);
            }
        }
    }
}
