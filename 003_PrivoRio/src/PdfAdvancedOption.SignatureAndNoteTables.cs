/*
 * Keeps two editable lists, signature boxes and comment boxes, on screen as rows in table layout
 * panels and in step with the PDF preview control pdfPictureReview. Each box is either confirmed
 * or open for editing. Rebuilding a table renumbers the boxes from 1 and stores the generated
 * control names on each box, so click handlers find their box by matching the clicked button's
 * name. While a row is open, EditBtnDeleteSignature or EditBtnDeleteCmt disables the edit and
 * delete buttons of every other row. Confirming a signature copies the page from numPage and the
 * preview's current rectangle into the box, and ApplyAll confirms other pending boxes before a
 * signature is toggled.
 */
using Newtonsoft.Json;
using PDFLibNet;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using PrivoRio.Common;
using PrivoRio.Properties;
using Newtonsoft.Json.Linq;
using PrivoRio.Token;
using RestSharp;
using System.Runtime.CompilerServices;
using static PrivoRio.Common.CommentUtil;

namespace PrivoRio
{
    public partial class PdfAdvancedOption : Form
    {
        /// <summary>
        /// Rebuilds the comment table from _listCommentBox. Each box gets a fresh 1-based index and
        /// five controls in one auto-sized row: text, edit button, delete button, italic check box
        /// and bold check box. The list is the source of truth, and the panel is thrown away and
        /// recreated on each call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void TableLayoutRepaint()
        {
            TableLayoutRemoveAll(tableLayoutPanelComment);

            int row_num = 0;
            foreach (var comment in _listCommentBox)
            {
                row_num += 1;
                // Indices are reassigned on every rebuild, so after a deletion the remaining boxes
                // are renumbered without gaps (for example 1, 3, 4 become 1, 2, 3).
                comment.index = row_num;
                tableLayoutPanelComment.RowCount += 1;
                tableLayoutPanelComment.RowStyles.Add(new RowStyle(SizeType.AutoSize));

                TextBox textBox = new TextBox();
                textBox.Dock = DockStyle.Fill;
                textBox.Name = COMMENT_CONTENT_NAME + row_num;
                // The generated name is stored on the box because handlers and FindControl locate
                // this row's controls by name, not by position.
                comment.textBoxName = textBox.Name;
                textBox.Text = comment.text;
                textBox.TextChanged += new System.EventHandler(textBoxCmtChanged);
                // Confirmed comments are locked. Only an unconfirmed comment's text box is
                // enabled, and numericCmtSize_ValueChanged uses this Enabled flag to decide which
                // comments get the new font size.
                textBox.Enabled = !comment.isConfirm;

                Button buttonEditComment = new Button();
                buttonEditComment.Name = BTN_COMMENT_NAME + row_num;
                comment.btnName = buttonEditComment.Name;
                buttonEditComment.Dock = DockStyle.Top;
                buttonEditComment.FlatStyle = FlatStyle.Flat;
                // The image shows what a click will do: a pencil opens a confirmed comment for
                // editing, and the check mark confirms an open one.
                buttonEditComment.Image = comment.isConfirm ? Resources.pencil :  Resources.correct_symbol;
                buttonEditComment.Click += new System.EventHandler(this.btnEditComment);

                Button buttonDeleteComment = new Button();
                buttonDeleteComment.Name = BTN_COMMENT_DELETE_NAME + row_num;
                comment.btnDeleteName = buttonDeleteComment.Name;
                buttonDeleteComment.Dock = DockStyle.Top;
                buttonDeleteComment.FlatStyle = FlatStyle.Flat;
                buttonDeleteComment.Image = Resources.delete;
                buttonDeleteComment.Click += new System.EventHandler(this.btnDeleteComment);

                CheckBox checkBoxCmtItalic = new CheckBox();
                // Unlike the text box and buttons, the check boxes are suffixed with the panel row
                // they are placed in (RowCount - 1), not with row_num.
                checkBoxCmtItalic.Name = BTN_CHECK_B_ITALIC + (tableLayoutPanelComment.RowCount - 1).ToString();
                checkBoxCmtItalic.Dock = DockStyle.Top;
                checkBoxCmtItalic.Text = COMMENT_ITALIC_ON_LIST;
                checkBoxCmtItalic.Font = new Font(checkBoxCmtItalic.Font.Name, 14, FontStyle.Italic);
                checkBoxCmtItalic.Click += new System.EventHandler(this.checBoxCmtItalicEvent);
                checkBoxCmtItalic.Checked = comment.commentItalic;
                // Both style check boxes are created disabled here, whatever the confirm state,
                // and are only shown with the stored italic and bold values.
                checkBoxCmtItalic.Enabled = false;
                comment.checkBoxCmtItalicName = checkBoxCmtItalic.Name;

                CheckBox checkBoxCmtBold = new CheckBox();
                checkBoxCmtBold.Name = BTN_CHECK_B_BOLD + (tableLayoutPanelComment.RowCount - 1).ToString();
                checkBoxCmtBold.Dock = DockStyle.Top;
                checkBoxCmtBold.Text = COMMENT_BOLD_ON_LIST;
                checkBoxCmtBold.Font = new Font(checkBoxCmtBold.Font.Name, 14, FontStyle.Bold);
                checkBoxCmtBold.Click += new System.EventHandler(this.checBoxCmtBoldEvent);
                checkBoxCmtBold.Checked = comment.commentBold;
                checkBoxCmtBold.Enabled = false;
                comment.checkBoxCmtBoldName = checkBoxCmtBold.Name;

                tableLayoutPanelComment.Controls.Add(textBox, 0, tableLayoutPanelComment.RowCount - 1);
                tableLayoutPanelComment.Controls.Add(buttonEditComment, 1, tableLayoutPanelComment.RowCount - 1);
                tableLayoutPanelComment.Controls.Add(buttonDeleteComment, 2, tableLayoutPanelComment.RowCount - 1);
                tableLayoutPanelComment.Controls.Add(checkBoxCmtItalic, 3, tableLayoutPanelComment.RowCount - 1);
                tableLayoutPanelComment.Controls.Add(checkBoxCmtBold, 4, tableLayoutPanelComment.RowCount - 1);
            }
            // After the rebuild nothing is selected. With index -1 no row is skipped, so every
            // edit and delete button in the table is enabled.
            _tableRow = tableLayoutPanelComment.RowCount;
            _currentCmtIndex = -1;
            EditBtnDeleteCmt(true, _currentCmtIndex);
        }

        /// <summary>
        /// Rebuilds the signature table from _listSignatureBox. It gives each box a 1-based index
        /// and a row of read-only label, edit button and delete button. It then clears the current
        /// selection and re-enables all row buttons, as the comment table rebuild does.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void TableSignatureRepaint()
        {
            TableLayoutRemoveAll(tabPanelSignature);

            int row_num = 0;
            foreach (var sigBox in _listSignatureBox)
            {
                row_num += 1;
                sigBox.index = row_num;
                tabPanelSignature.RowCount += 1;
                tabPanelSignature.RowStyles.Add(new RowStyle(SizeType.AutoSize));

                TextBox textBox = new TextBox();
                textBox.Dock = DockStyle.Fill;
                textBox.Name = TEXTBOX_SIGNATURE_NAME + row_num.ToString();
                // The label shows the page that was stored on the box. Boxes that are still open
                // get their label refreshed from numPage by UpdateSignatureName.
                textBox.Text = SIGN_NAME_ON_LIST + ": " + sigBox.page.ToString();
                textBox.ReadOnly = true;

                Button buttonEditSignature = new Button();
                buttonEditSignature.Name = BTN_SIGNATURE_NAME + row_num;
                buttonEditSignature.Dock = DockStyle.Top;
                buttonEditSignature.FlatStyle = FlatStyle.Flat;
                buttonEditSignature.Image = sigBox.isConfirm?  Resources.pencil : Resources.correct_symbol;
                buttonEditSignature.Click += new System.EventHandler(this.btnEditSignature);

                Button buttonDeleteSignature = new Button();
                buttonDeleteSignature.Name = BTN_SIGNATURE_DELETE_NAME + row_num;
                buttonDeleteSignature.Dock = DockStyle.Top;
                buttonDeleteSignature.FlatStyle = FlatStyle.Flat;
                buttonDeleteSignature.Image = Resources.delete;
                buttonDeleteSignature.Click += new System.EventHandler(this.btnDeleteSignature);

                tabPanelSignature.Controls.Add(textBox, 0, tabPanelSignature.RowCount - 1);
                tabPanelSignature.Controls.Add(buttonEditSignature, 1, tabPanelSignature.RowCount - 1);
                tabPanelSignature.Controls.Add(buttonDeleteSignature, 2, tabPanelSignature.RowCount - 1);

                sigBox.txtBoxName = textBox.Name;
                // sigName is first set to the text box's control name. UpdateSignatureName
                // overwrites it with the visible label.
                sigBox.sigName = textBox.Name;
                sigBox.btnName = buttonEditSignature.Name;
                sigBox.btnDeleteName = buttonDeleteSignature.Name;
            }
            _tableSigRow = tabPanelSignature.RowCount;
            _currentSigIndex = -1;
            EditBtnDeleteSignature(true, _currentSigIndex);
        }

        /// <summary>
        /// Depth-first search that checks the parent first and then each child subtree in order,
        /// returning the first control whose Name equals name, or null if none matches. Callers
        /// cast the result to TextBox or Button directly.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Control FindControl(Control parent, string name)
        {
            if (parent.Name == name)
                return parent;
            foreach (Control subControl in parent.Controls)
            {
                Control cRet = FindControl(subControl, name);
                if (cRet != null)
                    return cRet;
            }
            return null;
        }

        /// <summary>
        /// Sets Enabled on every edit and delete button in the comment table except those in row
        /// currentIndex. For example, with rows 1 to 3 and currentIndex 2, the buttons in rows 1
        /// and 3 change and row 2 keeps its state, so the row being edited stays usable.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void EditBtnDeleteCmt(bool isEnable, int currentIndex)
        {
            foreach (Control cnt in tableLayoutPanelComment.Controls)
            {
                // Buttons are recognised by substring match on their name prefix, so any control
                // whose name contains either prefix is affected.
                if (cnt.Name.Contains(BTN_COMMENT_DELETE_NAME) || cnt.Name.Contains(BTN_COMMENT_NAME))
                {
                    int row = tableLayoutPanelComment.GetPositionFromControl(cnt).Row;
                    if (row != currentIndex) cnt.Enabled = isEnable;
                }
            }
        }

        /// <summary>
        /// Same rule as EditBtnDeleteCmt, applied to the signature table: every edit and delete
        /// button outside row currentIndex gets isEnable. With -1 the rule covers every row.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void EditBtnDeleteSignature(bool isEnable, int currentIndex)
        {
            foreach (Control cnt in tabPanelSignature.Controls)
            {
                if (cnt.Name.Contains(BTN_SIGNATURE_DELETE_NAME) || cnt.Name.Contains(BTN_SIGNATURE_NAME))
                {
                    int row = tabPanelSignature.GetPositionFromControl(cnt).Row;
                    if (row != currentIndex) cnt.Enabled = isEnable;
                }
            }
        }

        /// <summary>
        /// Returns true when at least one comment is still unconfirmed. With an empty list it
        /// returns false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool AnyCommentNotApplied()
        {
            foreach (var cmtBox in _listCommentBox)
            {
                if (!cmtBox.isConfirm)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns false as soon as one signature box is unconfirmed. An empty list yields true,
        /// which callers pass to the preview as _allSignatureConfirm and use to enable the add
        /// button.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool CheckAllSignatureIsApply()
        {
            foreach (var sigBox in _listSignatureBox)
            {
                if (!sigBox.isConfirm)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Relabels every unconfirmed signature box with the current numPage value and copies that
        /// label into sigName. Confirmed boxes keep their label. The method returns true in every
        /// case where it completes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool UpdateSignatureName()
        {
            foreach (var sigBox in _listSignatureBox)
            {
                if (!sigBox.isConfirm)
                {
                    var text = SIGN_NAME_ON_LIST + ": " + ((int)numPage.Value).ToString();
                    // Each unconfirmed box's txtBoxName must name a text box that exists in
                    // tabPanelSignature, because the found control is cast and written to without
                    // a check.
                    var txtSignName = ((TextBox)FindControl(tabPanelSignature, sigBox.txtBoxName));
                    txtSignName.Text = text;
                    sigBox.sigName = text;
                }
            }
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void checkBox_CheckedChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Appends one new signature row to the panel without rebuilding the table, then registers
        /// a matching SignatureBox on the current page and makes it the row being edited.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void btAddNewSignature_Click(object sender, EventArgs e)
        {
            // Both _tableSigRow and the panel's RowCount grow by one. The new row sits at RowCount
            // - 1, and that number is used for the control name suffixes and for the box index: a
            // panel with RowCount 3 becomes 4, and the new row, its names and sigBox.index all use
            // 3.
            _tableSigRow += 1;

            tabPanelSignature.RowCount += 1;
            tabPanelSignature.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            TextBox textBox = new TextBox();
            textBox.Dock = DockStyle.Fill;
            textBox.Name = TEXTBOX_SIGNATURE_NAME + (tabPanelSignature.RowCount - 1).ToString();
            textBox.Text = SIGN_NAME_ON_LIST + ": " + ((int)numPage.Value).ToString();
            textBox.ReadOnly = true;

            Button buttonEditSignature = new Button();
            buttonEditSignature.Name = BTN_SIGNATURE_NAME + (tabPanelSignature.RowCount - 1).ToString();
            buttonEditSignature.Dock = DockStyle.Top;
            buttonEditSignature.FlatStyle = FlatStyle.Flat;
            buttonEditSignature.Image = Resources.correct_symbol;
            buttonEditSignature.Click += new System.EventHandler(this.btnEditSignature);

            Button buttonDeleteSignature = new Button();
            buttonDeleteSignature.Name = BTN_SIGNATURE_DELETE_NAME + (tabPanelSignature.RowCount - 1).ToString();
            buttonDeleteSignature.Dock = DockStyle.Top;
            buttonDeleteSignature.FlatStyle = FlatStyle.Flat;
            buttonDeleteSignature.Image = Resources.delete;
            buttonDeleteSignature.Click += new System.EventHandler(this.btnDeleteSignature);

            tabPanelSignature.Controls.Add(textBox, 0, tabPanelSignature.RowCount - 1);
            tabPanelSignature.Controls.Add(buttonEditSignature, 1, tabPanelSignature.RowCount - 1);
            tabPanelSignature.Controls.Add(buttonDeleteSignature, 2, tabPanelSignature.RowCount - 1);


            // The box records numPage as its page, and its index equals the panel row, which
            // EditBtnDeleteSignature compares against when it skips the active row.
            SignatureBox sigBox = new SignatureBox();
            sigBox.page = (int)numPage.Value;
            sigBox.index = tabPanelSignature.RowCount - 1;
            _currentSigIndex = sigBox.index;
            sigBox.txtBoxName = textBox.Name;
            sigBox.sigName = textBox.Name;
            sigBox.btnName = buttonEditSignature.Name;
            sigBox.btnDeleteName = buttonDeleteSignature.Name;
            _listSignatureBox.Add(sigBox);
            // Only one signature can be open at a time, so adding another is blocked until this
            // one is confirmed. The other rows' edit and delete buttons are disabled as well.
            btAddNewSignature.Enabled = false;
            EditBtnDeleteSignature(false, sigBox.index);
            // The preview is updated and adding comments is disabled only when the list now holds
            // more than one box. For the first box added, neither happens here.
            if (_listSignatureBox.Count > 1)
            {
                buttonAddCmt.Enabled = false;
                pdfPictureReview._allSignatureConfirm = CheckAllSignatureIsApply();
                pdfPictureReview.AddNewSignatureBox(_listSignatureBox, sigBox.index, true);
            }
        }

        /// <summary>
        /// Deletes the signature box whose delete button was clicked. At least one signature box
        /// must remain, so deleting the last one only shows an alert. Exceptions are logged and
        /// swallowed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void btnDeleteSignature(object sender, EventArgs e)
        {
            try
            {
                Button btnDel = (Button)sender;
                // The loop walks the result of CloneSigBoxList and fetches the live box by index,
                // because the body removes entries from _listSignatureBox.
                var clonedList = CloneSigBoxList(_listSignatureBox);
                foreach (var sigBox in clonedList)
                {
                    if (sigBox.btnDeleteName.Equals(btnDel.Name))
                    {
                        if (_listSignatureBox.Count == 1)
                        {
                            MessageBox.Show(SIG_ALERT_CANT_DELETE);
                            return;
                        }
                        var sigBoxToDelete = FindSigBoxInList(sigBox.index);
                        // If the box being deleted is still open, every pending box is confirmed
                        // first, which also resets _currentSigIndex and re-enables the add
                        // buttons.
                        if (!sigBoxToDelete.isConfirm)
                        {
                            ApplyAllSignBox();
                        }
                        // The row is removed from the panel, then the box from the list. The
                        // following rebuild renumbers the remaining boxes from 1 and renames their
                        // controls.
                        RemoveRow(tabPanelSignature, sigBox.index);
                        _listSignatureBox.Remove(sigBoxToDelete);
                        buttonAddCmt.Enabled = true;
                        if (_currentSigIndex == sigBox.index)
                        {
                            _currentSigIndex = -1;
                            EditBtnDeleteSignature(true, _currentSigIndex);
                        }
                        TableSignatureRepaint();
                        // The preview is redrawn from the remaining boxes with no box selected.
                        pdfPictureReview.AddNewSignatureBox(_listSignatureBox, -1, false);
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.LOG("btnDeleteSignature", ex.Message);
            }
        }

        /// <summary>
        /// Toggles one signature box between confirmed and editing. Before toggling, ApplyAll
        /// validates the document fields and confirms every other pending box, and a false result
        /// cancels the click.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void btnEditSignature(object sender, EventArgs e)
        {
            try
            {
                if (!ApplyAll((Button)sender))
                    return;
                Button btnEdit = (Button)sender;
                foreach (var sigBox in _listSignatureBox)
                {
                    if (sigBox.btnName.Equals(btnEdit.Name))
                    {
                        // Opening a confirmed box: the box is marked unconfirmed, the add buttons
                        // and other rows are locked, and the preview and numPage jump to the box's
                        // stored page.
                        if (sigBox.isConfirm)
                        {
                            btnEdit.Image = Resources.correct_symbol;

                            buttonAddCmt.Enabled = false;
                            btAddNewSignature.Enabled = false;
                            sigBox.isConfirm = false;
                            EditBtnDeleteSignature(false, sigBox.index);
                            _currentSigIndex = sigBox.index;
                            _currentPage = sigBox.page;
                            pdfPictureReview.CurrentPage = _currentPage;

                            pdfPictureReview._allSignatureConfirm = CheckAllSignatureIsApply();
                            pdfPictureReview.AddNewSignatureBox(_listSignatureBox, sigBox.index, true);
                            // numPage is set last, after the preview has already been moved to the
                            // same page.
                            numPage.Value = (decimal)_currentPage;
                        }
                        else
                        {
                            // Confirming an open box: the page comes from numPage and the area
                            // from the preview's current rectangle, both read at the moment of the
                            // click.
                            sigBox.page = (int)numPage.Value;
                            sigBox.rectangle = pdfPictureReview._currentRectange;
                            _currentSigIndex = -1;

                            btnEdit.Image = Resources.pencil;
                            sigBox.isConfirm = true;

                            buttonAddCmt.Enabled = true;
                            btAddNewSignature.Enabled = true;
                            EditBtnDeleteSignature(true, sigBox.index);

                            // The preview rectangle is converted into the four corner values llx,
                            // lly, urx and ury that are stored on the box next to the raw
                            // rectangle.
                            var rectangle = ConvertCmtBoxRectangle(sigBox.rectangle);
                            sigBox.llx = rectangle.llx; sigBox.lly = rectangle.lly; sigBox.urx = rectangle.urx; sigBox.ury = rectangle.ury;

                            pdfPictureReview.CurrentPage = _currentPage;
                            pdfPictureReview._allSignatureConfirm = CheckAllSignatureIsApply();
                            pdfPictureReview.AddNewSignatureBox(_listSignatureBox, sigBox.index, true);
                        }
                    }
                }
                // _currentSigIndexEditing is cleared only once no signature box in the list is
                // left open.
                if (CheckAllSignatureIsApply())
                {
                    _currentSigIndexEditing = -1;
                }
            }
            catch (Exception ex)
            {
                Utils.LOG("btnEditComment", ex.Message);
            }
        }

        /// <summary>
        /// Brings the form to a consistent state before currentButton's action runs. It returns
        /// false, after an alert, when a required field or comment text is empty, and true
        /// otherwise.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ApplyAll(Button currentButton)
        {
            // The document number and send date checks run only when a button is given. Each field
            // is required when its clickCheck flag is set.
            if (currentButton != null)
            {
                if (clickCheckDocNumber && string.IsNullOrEmpty(textBoxDocumentNumber.Text.Trim()))
                {
                    MessageBox.Show(ALERT_DOC_NUMBER_CONFIRM, ALERT_FORM);
                    return false;
                }
                // A filled-in document number is applied through its own click handler, unless
                // that handler's button is the one that started this call.
                if (currentButton != btDocNumber && clickCheckDocNumber && btDoNumberApplyDocNumber && !string.IsNullOrEmpty(textBoxDocumentNumber.Text.Trim()))
                {
                    btDocNumber_Click(null, null);
                }

                if (clickCheckDocSendDate && string.IsNullOrEmpty(textBoxDocSendDate.Text.Trim()))
                {
                    MessageBox.Show(ALERT_DOC_SENDDATE_CONFIRM, ALERT_FORM);
                    return false;
                }
                if (currentButton != btDocSendDate && clickCheckDocSendDate && btDoNumberApplySendDate && !string.IsNullOrEmpty(textBoxDocSendDate.Text.Trim()))
                {
                    btDocSendDate_Click(null, null);
                }
            }
            // Every other open signature box is confirmed by invoking its edit handler. The button
            // that started the call is skipped, and since btnEditSignature itself calls ApplyAll,
            // each nested call skips the button it was given.
            foreach (var signatureBox in _listSignatureBox)
            {
                Button buttonSign = (Button)FindControl(tabPanelSignature, signatureBox.btnName);
                if (currentButton == buttonSign)
                    continue;
                if (!signatureBox.isConfirm)
                {
                    btnEditSignature(buttonSign, EventArgs.Empty);
                }
            }
            // Comments are checked after signatures, so signature boxes confirmed above stay
            // confirmed even when this loop returns false.
            foreach (var cmtBox in _listCommentBox)
            {
                Button buttonCommt = (Button)FindControl(tableLayoutPanelComment, cmtBox.btnName);
                if (currentButton == buttonCommt)
                    continue;
                // Unconfirmed comments with text are confirmed. A comment with empty text,
                // confirmed or not, stops the whole call with an alert.
                if (!cmtBox.isConfirm && ! string.IsNullOrEmpty(cmtBox.text))
                {
                    btnEditComment(buttonCommt, EventArgs.Empty);
                }
                else if (string.IsNullOrEmpty(cmtBox.text))
                {
                    MessageBox.Show(ALERT_NOTE_CONFIRM, ALERT_FORM);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Confirms every open signature box in place, using the same steps as the confirm branch
        /// of btnEditSignature but without the ApplyAll checks. If an exception is thrown, it is
        /// logged and boxes confirmed before it stay confirmed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ApplyAllSignBox()
        {
            try
            {
                foreach (var signatureBox in _listSignatureBox)
                {
                    if (!signatureBox.isConfirm)
                    {
                        Button buttonSign = (Button)FindControl(tabPanelSignature, signatureBox.btnName);

                        // All open boxes take the current numPage value and the preview's current
                        // rectangle.
                        signatureBox.page = (int)numPage.Value;
                        signatureBox.rectangle = pdfPictureReview._currentRectange;
                        _currentSigIndex = -1;

                        buttonSign.Image = Resources.pencil;
                        signatureBox.isConfirm = true;

                        buttonAddCmt.Enabled = true;
                        btAddNewSignature.Enabled = true;
                        EditBtnDeleteSignature(true, signatureBox.index);

                        // Unlike btnEditSignature, _currentPage here comes from the preview's
                        // SigPage.
                        _currentPage = pdfPictureReview.SigPage;
                        var rectangle = ConvertCmtBoxRectangle(signatureBox.rectangle);
                        signatureBox.llx = rectangle.llx; signatureBox.lly = rectangle.lly; signatureBox.urx = rectangle.urx; signatureBox.ury = rectangle.ury;
                        pdfPictureReview.CurrentPage = _currentPage;
                        pdfPictureReview._allSignatureConfirm = CheckAllSignatureIsApply();
                        pdfPictureReview.AddNewSignatureBox(_listSignatureBox, signatureBox.index, true);
                        // The last box confirmed here is remembered so that ActiveSigEditing can
                        // reopen it later.
                        _currentSigIndexEditing = signatureBox.index;
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.LOG("btnEditComment", ex.Message);
            }
        }

        /// <summary>
        /// Switches between one signature for all pages and the per-page list. While checked, the
        /// list group is disabled and the preview gets an empty box list.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void checkBoxSigAllPages_CheckedChanged(object sender, EventArgs e)
        {
            groupSignatureList.Enabled = !checkBoxSigAllPages.Checked;
            pdfPictureReview.CurrentPage = _currentPage;
            // Checking first confirms any open box, so the list is complete before it is hidden
            // from the preview.
            if (checkBoxSigAllPages.Checked)
            {

                ApplyAllSignBox();
                pdfPictureReview._allSignatureConfirm = false;
                pdfPictureReview.AddNewSignatureBox(new List<SignatureBox>(), -1,true);
                btAddNewSignature.Enabled = false;
            }
            else
            {
                // Unchecking restores the list in the preview, and adding is allowed only if every
                // box is confirmed.
                pdfPictureReview._allSignatureConfirm = CheckAllSignatureIsApply();
                btAddNewSignature.Enabled = pdfPictureReview._allSignatureConfirm;
                pdfPictureReview.AddNewSignatureBox(_listSignatureBox,_currentSigIndex, true);
                // If _currentSigIndex is -1, as after ApplyAllSignBox, no box matches, because
                // indices come from row numbers, so the preview stays on _currentPage.
                SignatureBox sigBox = FindSigBoxInList(_currentSigIndex);
                if (sigBox != null)
                    pdfPictureReview.CurrentPage = sigBox.page;
            }

        }

        /// <summary>
        /// Linear search by index that returns the first matching box, or null when none matches.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private SignatureBox FindSigBoxInList(int index)
        {
            foreach (var sigBox in _listSignatureBox)
            {
                if (sigBox.index == index)
                {
                    return sigBox;
                }
            }
            return null;
        }

        /// <summary>
        /// Same lookup as FindSigBoxInList, over the comment list.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private CommentBox FindCmtBoxInList(int index)
        {
            foreach (var cmtBox in _listCommentBox)
            {
                if (cmtBox.index == index)
                {
                    return cmtBox;
                }
            }
            return null;
        }

        /// <summary>
        /// Reopens the remembered box for editing, but only when exactly one signature box exists
        /// and one has been remembered. The steps match the opening branch of btnEditSignature,
        /// except that numPage is not changed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ActiveSigEditing()
        {
            if (_listSignatureBox.Count == 1 && _currentSigIndexEditing != -1)
            {
                foreach (var sigBox in _listSignatureBox)
                {
                    if (sigBox.index == _currentSigIndexEditing)
                    {
                        Button btnEdit = (Button)FindControl(tabPanelSignature, sigBox.btnName);
                        btnEdit.Image = Resources.correct_symbol;

                        buttonAddCmt.Enabled = false;
                        btAddNewSignature.Enabled = false;
                        sigBox.isConfirm = false;
                        EditBtnDeleteSignature(false, sigBox.index);
                        _currentSigIndex = sigBox.index;
                        _currentPage = sigBox.page;
                        pdfPictureReview.CurrentPage = _currentPage;

                        pdfPictureReview._allSignatureConfirm = CheckAllSignatureIsApply();
                        pdfPictureReview.AddNewSignatureBox(_listSignatureBox, sigBox.index, true);
                    }
                }
                // Adding comments is re-enabled at the end, which overrides the disable done
                // inside the loop.
                buttonAddCmt.Enabled = true;
            }
        }

        /// <summary>
        /// Applies the language chosen in the combo box and rebuilds both tables. Any exception,
        /// including a display text that is not in LANGUAGE_LIST, is swallowed without logging.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void comboxLanguage_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                var selectedValue = comboxLanguage.GetItemText(comboxLanguage.SelectedItem).Trim();
                // The lookup uses the previous LanguageOption instance, which is then replaced by
                // a new one.
                var language = _languageOption.LANGUAGE_LIST[selectedValue];
                LanguageOption.SetDefault(language);
                _languageOption = new LanguageOption();
                UpdateLanguage(_languageOption.LANGUAGE_DICT);
                // Rebuilding both tables also clears both current selections and re-enables every
                // row button.
                this.TableSignatureRepaint();
                this.TableLayoutRepaint();
            }
            catch { }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void tableLayoutPanel15_Paint(object sender, PaintEventArgs e)
        {

        }

        /// <summary>
        /// Returns the instance replaced on each language change, so a result kept from an earlier
        /// call can be an older instance.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public LanguageOption GetCurrentLanguage()
        {
            return _languageOption;
        }

        /// <summary>
        /// Gives the new font size to each comment whose text box is enabled, which are the
        /// unconfirmed ones, and redraws the preview for each. Confirmed comments keep their size.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void numericCmtSize_ValueChanged(object sender, EventArgs e)
        {
            try
            {
                foreach (var cmtBox in _listCommentBox)
                {
                    Control txtComment = FindControl(tableLayoutPanelComment, cmtBox.textBoxName);
                    // If a comment's text box is not found, the exception is logged under
                    // EDIT_FONT_SIZE_CMT and the remaining comments are not updated.
                    if (txtComment.Enabled)
                    {
                        cmtBox.commentFontSize = (int)numericCmtSize.Value;
                        pdfPictureReview.AddCommentBox(_listCommentBox, cmtBox.index, true);
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.LOG(EDIT_FONT_SIZE_CMT, ex.Message);
            }
        }

        /// <summary>
        /// Ties cbChucVu's enabled state to the check box, then runs three updates in order, ending
        /// with the form's shown handler called with null arguments.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void checkBoxSignerPossition_CheckedChanged(object sender, EventArgs e)
        {
            cbChucVu.Enabled = checkBoxSignerPossition.Checked;
            autoCheckBoxBoldAndLabel();
            setSigDesc();
            Form1_Shown(null, null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void pdfPictureReview_Click(object sender, EventArgs e)
        {

        }
    }
}
