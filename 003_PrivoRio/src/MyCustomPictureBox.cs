/*
 * Shows a page image and lets the user place and size one active rectangle over it. That rectangle
 * serves as a signature area, a document number field, a send-date field or a comment box,
 * according to the _showRec flags. The mouse handlers move the rectangle or drag one of eight grip
 * squares. OnPaint draws the saved comment and signature boxes for the current page, then the
 * active rectangle in the chosen mode. It then recomputes the grips and writes the active
 * rectangle back into the field kept for that mode. The comment and signature lists and their
 * selected indexes are static, so every instance shares them. Callers switch modes with
 * ShowRecDocNumber, ShowRecDocSendDate, AddCommentBox and AddNewSignatureBox, which swap
 * _currentRectange with a saved rectangle and repaint.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Forms;
using PrivoRio.Common;

namespace PrivoRio
{
    /// <summary>
    /// Single-rectangle editor control: every mode edits the same _currentRectange, and the other
    /// rectangle fields hold what is saved for the modes not being edited.
    /// </summary>
    internal class MyCustomPictureBox : PictureBox
    {
        public MyCustomPictureBox()
        {
            // AutoSize makes the control take the size of its image, and that size bounds the
            // signature rectangle in CheckSignatureBox. Double buffering keeps the frequent
            // repaints during a drag from flickering.
            base.SizeMode = PictureBoxSizeMode.AutoSize;
            this.DoubleBuffered = true;
            // Starts equal to the initial _currentRectange, so a move has a valid origin even
            // before the first press.
            this._backUpRectange = new Rectangle(20, 20, 150, 80);
            base.MouseMove += new MouseEventHandler(this.MyPanel_MouseMove);
            base.MouseDown += new MouseEventHandler(this.MyPanel_MouseDown);
            base.MouseUp += new MouseEventHandler(this.MyPanel_MouseUp);
            // The lists are static, so building another instance replaces them with empty lists
            // for all instances until AddCommentBox or AddNewSignatureBox is called again.
            MyCustomPictureBox._listCommentBox = new List<CommentBox>();
            MyCustomPictureBox._listSignatureBox = new List<SignatureBox>();
        }

        public SizeF _commentSizeF { get; set; }

        /// <summary>
        /// Measured size of the last send-date text drawn by SetTextToRectangle, in the italic or
        /// regular font that matches docDateItalic.
        /// </summary>
        public SizeF _docNumberSizeF { get; set; } = default;

        public SizeF _docSendDateSizeF { get; set; } = default;

        /// <summary>
        /// Full send-date width minus the width of the part after the separator. It is only updated
        /// when the split yields exactly two parts, and otherwise keeps its previous value.
        /// </summary>
        public float _docSendDate_DateWidth { get; set; }

        /// <summary>
        /// Rectangle as it was at the start of a move; MouseMove adds the total mouse offset to it
        /// rather than to the current rectangle, so offsets never accumulate twice.
        /// </summary>
        public Rectangle _backUpRectange { get; set; }

        /// <summary>
        /// Only Width and Height are read: they are the right and bottom limits, and the maximum
        /// size, applied to the active rectangle while dragging.
        /// </summary>
        public Rectangle _fixedRectange { get; set; }

        public string sContent { get; set; } = "";

        /// <summary>
        /// Base64 image data, decoded again on every paint that draws it.
        /// </summary>
        public string sImange { get; set; } = "";

        /// <summary>
        /// Bold is used when this equals the string returned by the lookup; any other value,
        /// including the empty default, gives regular text.
        /// </summary>
        public string sTextBold { get; set; } = "";

        /// <summary>
        /// Point size for signature text; SetSigTextSize falls back to 9, not to this default of
        /// 10.
        /// </summary>
        public int iTextSize { get; set; } = 10;

        /// <summary>
        /// -1 lets the document number draw on every page while it is being edited. The committed
        /// number drawn after _isDocNumberSet requires an exact page match, so -1 never shows
        /// there.
        /// </summary>
        public int DocNumberPage { get; set; } = -1;

        public int DocSendDatePage { get; set; } = -1;

        /// <summary>
        /// OnPaint overwrites this with CurrentPage each time the signature rectangle is painted
        /// with its grips, so the signature belongs to the page it was last edited on.
        /// </summary>
        public int SigPage { get; set; } = 1;

        public int CurrentPage { get; set; } = 1;

        /// <summary>
        /// Point size shared by the document number, the send date and GetStringSize.
        /// </summary>
        public int DocNumTextSize { get; set; } = 14;

        /// <summary>
        /// Read only by GetStringSize; comment boxes carry their own italic and bold flags.
        /// </summary>
        public bool commentItalic { get; set; } = false;

        public bool commentBold { get; set; } = false;

        public bool docDateItalic { get; set; } = false;

        public bool docNumberItalic { get; set; } = false;

        /// <summary>
        /// OnPaint tests document number, then send date, then comment box, then signature. When
        /// several flags are set, the first of these wins.
        /// </summary>
        public bool _showRecDocNumber { get; set; } = false;

        public bool _showRecSignature { get; set; } = true;

        public bool _showRecCmtBox { get; set; } = false;

        public bool _showRecSignatureBox { get; set; } = false;

        /// <summary>
        /// When true, every saved signature box is painted, including the selected one, and the
        /// active signature rectangle and its grips are not drawn.
        /// </summary>
        public bool _allSignatureConfirm { get; set; } = false;

        public string DocNumber { get; set; } = "";

        public string DocSendDate { get; set; } = "";

        /// <summary>
        /// When true, OnPaint draws a red frame at the _disRecSignature snapshot in addition to
        /// whatever the current mode draws.
        /// </summary>
        public bool disableSigCustome { get; set; } = false;

        public bool _showRecDocSendDate { get; set; } = false;

        /// <summary>
        /// In notary mode images are scaled to fit with a margin, keeping their aspect ratio, and
        /// the frames of plain comment boxes are omitted.
        /// </summary>
        public bool isNotary { get; set; } = false;

        public void SetHeight(int h)
        {
            base.Height = h;
        }

        public void ShowRecSignature(bool show)
        {
            this._showRecSignature = show;
            // Passing true to Invalidate also repaints child controls.
            base.Invalidate(true);
        }

        /// <summary>
        /// Swaps the active rectangle between the signature and the document number. Calls must
        /// alternate true and false, since two calls with true in a row would overwrite
        /// _recSignature with the document number rectangle.
        /// </summary>
        public void ShowRecDocNumber(bool show)
        {
            this._showRecDocNumber = show;
            if (show)
            {
                // Saves the signature rectangle being edited so that hiding the number can restore
                // it.
                this._recSignature = new Rectangle(this._currentRectange.X, this._currentRectange.Y, this._currentRectange.Width, this._currentRectange.Height);
                // _recDocNumberDefault is overwritten on each paint in this mode, so showing the
                // number again resumes where it was last left.
                this._currentRectange = this._recDocNumberDefault;
            }
            else
            {
                // Records where the number was placed before the signature rectangle returns.
                this._recCurrentDocNumber = new Rectangle(this._currentRectange.X, this._currentRectange.Y, this._currentRectange.Width, this._currentRectange.Height);
                this._currentRectange = this._recSignature;
            }
            base.Invalidate(true);
        }

        public void SetDocNumber(string text)
        {
            this.DocNumber = text;
            base.Invalidate(true);
        }

        /// <summary>
        /// Updated on every paint in document-number mode and again when the mode is hidden.
        /// </summary>
        public Rectangle GetCurrentRecDocNumber()
        {
            return this._recCurrentDocNumber;
        }

        public void SetTextNumberSize(int size)
        {
            this.DocNumTextSize = size;
            base.Invalidate(true);
        }

        /// <summary>
        /// Same swap as ShowRecDocNumber, sharing _recSignature with it, so only one of the two
        /// modes should be shown at a time.
        /// </summary>
        public void ShowRecDocSendDate(bool show)
        {
            this._showRecDocSendDate = show;
            if (show)
            {
                this._recSignature = new Rectangle(this._currentRectange.X, this._currentRectange.Y, this._currentRectange.Width, this._currentRectange.Height);
                this._currentRectange = this._recDocSendDateDefault;
            }
            else
            {
                this._recCurrentDocSendDate = new Rectangle(this._currentRectange.X, this._currentRectange.Y, this._currentRectange.Width, this._currentRectange.Height);
                this._currentRectange = this._recSignature;
            }
            base.Invalidate(true);
        }

        public void SetDocSendDate(string text)
        {
            this.DocSendDate = text;
            base.Invalidate(true);
        }

        /// <summary>
        /// Null, empty, non-numeric, out-of-Int16-range, zero and negative inputs all give size 9.
        /// For example, "12" gives 12, "0" gives 9, "abc" throws FormatException and gives 9, and
        /// "40000" overflows and gives 9.
        /// </summary>
        public void SetSigTextSize(string text)
        {
            if (text != null && text != "")
            {
                int h;
                try
                {
                    if (Convert.ToInt16(text) > 0)
                    {
                        h = Convert.ToInt16(text);
                    }
                    else
                    {
                        h = 9;
                    }

                    this.iTextSize = h;
                }
                catch
                {
                    this.iTextSize = 9;
                }
            }
            else
            {
                this.iTextSize = 9;
            }
            base.Invalidate(true);
        }

        public void SetDocContent(string text)
        {
            this.sContent = text;
            base.Invalidate(true);
        }

        public void SetTextBold(string text)
        {
            this.sTextBold = text;
            base.Invalidate(true);
        }

        public Rectangle GetCurrentRecDocSendDate()
        {
            return this._recCurrentDocSendDate;
        }

        /// <summary>
        /// The next paint writes the new rectangle into the field for the current mode, for example
        /// _recCurrentSigRec in signature mode.
        /// </summary>
        public void SetCurrentRec(Rectangle newRec)
        {
            this._currentRectange = newRec;
            base.Invalidate(true);
        }

        public Rectangle GetCurrentRec()
        {
            return this._currentRectange;
        }

        /// <summary>
        /// Snaps the active rectangle to a corner of the control and keeps its size. For example,
        /// with Width 600 and a rectangle 150 wide, BottomRight sets X to 450. Any other value only
        /// repaints.
        /// </summary>
        public void SetLocation(SIG_LOCATION location)
        {
            switch (location)
            {
                case SIG_LOCATION.BottomLeft:
                    // _currentRectange is a field, not a property, which is what lets X and Y of
                    // the struct be assigned in place.
                    this._currentRectange.X = 0;
                    this._currentRectange.Y = base.Height - this._currentRectange.Height;
                    break;

                case SIG_LOCATION.BottomRight:
                    this._currentRectange.X = base.Width - this._currentRectange.Width;
                    this._currentRectange.Y = base.Height - this._currentRectange.Height;
                    break;

                case SIG_LOCATION.TopLeft:
                    this._currentRectange.X = 0;
                    this._currentRectange.Y = 0;
                    break;

                case SIG_LOCATION.TopRight:
                    this._currentRectange.X = base.Width - this._currentRectange.Width;
                    this._currentRectange.Y = 0;
                    break;
            }
            base.Invalidate(true);
        }

        /// <summary>
        /// The grip index is left as it is; MouseMove ignores it because it also requires
        /// _isMouseDown.
        /// </summary>
        private void MyPanel_MouseUp(object sender, MouseEventArgs e)
        {
            this._isMouseDown = false;
        }

        /// <summary>
        /// A press inside the box starts a move (index 8) and records the starting rectangle. A
        /// press on a grip then overrides that with a resize, because the grips overlap the box
        /// edges. A press outside both clears the index, so the drag that follows changes nothing.
        /// </summary>
        private void MyPanel_MouseDown(object sender, MouseEventArgs e)
        {
            // The press point is the origin from which MouseMove computes the total offset of a
            // move.
            this._currentMouseDown = e.Location;
            this._currentSize = base.Size;
            this._currentLocation = base.Location;
            this._isMouseDown = true;
            if (this.CheckPointInRectange(this._currentRectange, e.Location))
            {
                base.Cursor = Cursors.SizeAll;
                this._indexMouseDown = 8;
                this._backUpRectange = this._currentRectange;
            }
            else
            {
                base.Cursor = Cursors.Default;
                this._indexMouseDown = -1;
            }
            // Grip rectangles come from the last paint. Their indices run clockwise from top-left:
            // 0 top-left, 1 top-middle, 2 top-right, 3 right-middle, 4 bottom-right, 5
            // bottom-middle, 6 bottom-left, 7 left-middle.
            for (int i = 0; i < this._rc.Length; i++)
            {
                if (this.CheckPointInRectange(this._rc[i], e.Location))
                {
                    base.Cursor = this._cursor[i];
                    this._indexMouseDown = i;
                    break;
                }
            }
        }

        /// <summary>
        /// Gives cursor feedback only while no button is down, so the cursor chosen at press time
        /// stays for the whole drag. It then applies the drag and clamps the result.
        /// </summary>
        private void MyPanel_MouseMove(object sender, MouseEventArgs e)
        {
            if (this.CheckPointInRectange(this._currentRectange, e.Location))
            {
                if (!this._isMouseDown)
                {
                    base.Cursor = Cursors.SizeAll;
                }
            }
            else if (!this._isMouseDown)
            {
                base.Cursor = Cursors.Default;
            }
            // All eight grips are hit-tested even in modes where only the four corner grips are
            // painted.
            for (int i = 0; i < this._rc.Length; i++)
            {
                if (this.CheckPointInRectange(this._rc[i], e.Location) && !this._isMouseDown)
                {
                    base.Cursor = this._cursor[i];
                    break;
                }
            }
            if (this._isMouseDown && this._indexMouseDown >= 0)
            {
                // Total offset from the press point, used only by the move case.
                Point newPoint = new Point(e.X - this._currentMouseDown.X, e.Y - this._currentMouseDown.Y);
                Rectangle lastRec = this._currentRectange;
                // Each grip keeps the opposite edges fixed. For example, with grip 0 on
                // (20,20,150,80) and the mouse at (10,15), the result is (10,15,160,85), and the
                // right edge at 170 and the bottom at 100 do not move.
                if (this._indexMouseDown == 0)
                {
                    this._currentRectange = new Rectangle(e.X, e.Y, this._currentRectange.X + this._currentRectange.Width - e.X, this._currentRectange.Y + this._currentRectange.Height - e.Y);
                }
                else if (this._indexMouseDown == 1)
                {
                    this._currentRectange = new Rectangle(this._currentRectange.X, e.Y, this._currentRectange.Width, this._currentRectange.Y + this._currentRectange.Height - e.Y);
                }
                else if (this._indexMouseDown == 2)
                {
                    this._currentRectange = new Rectangle(this._currentRectange.X, e.Y, e.X - this._currentRectange.X, this._currentRectange.Y + this._currentRectange.Height - e.Y);
                }
                else if (this._indexMouseDown == 3)
                {
                    this._currentRectange = new Rectangle(this._currentRectange.X, this._currentRectange.Y, e.X - this._currentRectange.X, this._currentRectange.Height);
                }
                else if (this._indexMouseDown == 4)
                {
                    this._currentRectange = new Rectangle(this._currentRectange.X, this._currentRectange.Y, e.X - this._currentRectange.X, e.Y - this._currentRectange.Y);
                }
                else if (this._indexMouseDown == 5)
                {
                    this._currentRectange = new Rectangle(this._currentRectange.X, this._currentRectange.Y, this._currentRectange.Width, e.Y - this._currentRectange.Y);
                }
                else if (this._indexMouseDown == 6)
                {
                    this._currentRectange = new Rectangle(e.X, this._currentRectange.Y, this._currentRectange.Width + this._currentRectange.X - e.X, e.Y - this._currentRectange.Y);
                }
                else if (this._indexMouseDown == 7)
                {
                    this._currentRectange = new Rectangle(e.X, this._currentRectange.Y, this._currentRectange.Width + this._currentRectange.X - e.X, this._currentRectange.Height);
                }
                else if (this._indexMouseDown == 8)
                {
                    // Move from the saved origin. With a backup of (20,20,150,80), a press at
                    // (50,50) and the mouse now at (70,45), the offset is (20,-5) and the result
                    // is (40,15,150,80).
                    this._currentRectange = new Rectangle(this._backUpRectange.X + newPoint.X, this._backUpRectange.Y + newPoint.Y, this._backUpRectange.Width, this._backUpRectange.Height);
                }
                // Clamps keep the rectangle inside (0,0) to the _fixedRectange size. Width is
                // capped before X is shifted left, so the shift cannot make X negative. For
                // example, with a limit of 600, X 500 and width 150, X becomes 450.
                if (this._currentRectange.X < 0)
                {
                    this._currentRectange.X = 0;
                }
                if (this._currentRectange.Y < 0)
                {
                    this._currentRectange.Y = 0;
                }
                if (this._currentRectange.Width > this._fixedRectange.Width)
                {
                    this._currentRectange.Width = this._fixedRectange.Width;
                }
                if (this._currentRectange.Width + this._currentRectange.X > this._fixedRectange.Width)
                {
                    this._currentRectange.X = this._fixedRectange.Width - this._currentRectange.Width;
                }
                if (this._currentRectange.Height > this._fixedRectange.Height)
                {
                    this._currentRectange.Height = this._fixedRectange.Height;
                }
                if (this._currentRectange.Height + this._currentRectange.Y > this._fixedRectange.Height)
                {
                    this._currentRectange.Y = this._fixedRectange.Height - this._currentRectange.Height;
                }
                // Reverts the whole step if either side would be 20 or less, which also catches
                // dragging an edge past the opposite one. For example, pulling grip 3 so that e.X
                // - X is 15 keeps the previous rectangle.
                if (this._currentRectange.Width <= 20 || this._currentRectange.Height <= 20)
                {
                    this._currentRectange = lastRec;
                }
                // Repainting also recomputes the grips around the new rectangle.
                base.Invalidate(true);
            }
        }

        /// <summary>
        /// Inclusive on all four edges, so a point on the right or bottom border counts as inside,
        /// unlike Rectangle.Contains.
        /// </summary>
        private bool CheckPointInRectange(Rectangle rc, Point location)
        {
            return location.X >= rc.X && location.X <= rc.X + rc.Width && location.Y >= rc.Y && location.Y <= rc.Y + rc.Height;
        }

        /// <summary>
        /// Only a call with firstSet true snapshots the current rectangle; later calls change the
        /// flag and keep the earlier snapshot.
        /// </summary>
        public void SetDisableRec(bool isDisable, bool firstSet)
        {
            this.disableSigCustome = isDisable;
            if (firstSet)
            {
                this._disRecSignature = new Rectangle(this._currentRectange.X, this._currentRectange.Y, this._currentRectange.Width, this._currentRectange.Height);
            }
            base.Invalidate(true);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.SmoothingMode = SmoothingMode.HighQuality;
            // The selected comment box is skipped here because it is drawn as the active
            // rectangle. This skip also applies outside comment mode. PaintCommentBox ignores
            // boxes from other pages.
            foreach (CommentBox item in MyCustomPictureBox._listCommentBox)
            {
                if (item.index == MyCustomPictureBox._cmtIndex)
                {
                    continue;
                }
                this.PaintCommentBox(e, item);
            }
            foreach (SignatureBox item2 in MyCustomPictureBox._listSignatureBox)
            {
                // The selected signature box is skipped only while signatures are unconfirmed,
                // since the active rectangle stands in for it then.
                if (!this._allSignatureConfirm && item2.index == MyCustomPictureBox._sigIndex)
                {
                    continue;
                }
                this.PaintSignatureBox(e, item2);
            }
            using Pen redPen = new Pen(Color.Red, 1f);
            using Pen bluePen = new Pen(Color.Blue, 1f);
            using Pen bluePen2 = new Pen(Color.Blue, 1f);
            using Brush redBrush = new SolidBrush(Color.Red);
            using Brush blueBrush = new SolidBrush(Color.Blue);
            if (this.disableSigCustome)
            {
                e.Graphics.DrawRectangle(redPen, this._disRecSignature);
                // The image is fitted inside the frame with a margin. For example, the frame
                // (100,50,200,80) with margin 2 gives the image area (102,52,198,78).
                if (this.isNotary && !string.IsNullOrEmpty(this.sImange))
                {
                    using MemoryStream ms = new MemoryStream(Convert.FromBase64String(this.sImange));
                    using Bitmap bmpImg = (Bitmap)Image.FromStream(ms);
                    using Image img = this.ScaleImage(bmpImg, this._disRecSignature.Width - this.margin, this._disRecSignature.Height - this.margin);
                    e.Graphics.DrawImage(img, this._disRecSignature.X + this.margin, this._disRecSignature.Y + this.margin, this._disRecSignature.Width - this.margin, this._disRecSignature.Height - this.margin);
                }
            }
            if (this._showRecDocNumber)
            {
                // -1 shows the number on every page while it is being placed.
                if (this.DocNumberPage == -1 || this.DocNumberPage == this.CurrentPage)
                {
                    this.SetTextToRectangle(e, bluePen, this._currentRectange, this.DocNumber, DocTextType.docNumber);
                }
                // The signature frame stays visible as a reference, but only on its own page.
                if (this.SigPage == this.CurrentPage && this._showRecSignature)
                {
                    e.Graphics.DrawRectangle(redPen, this._recCurrentSigRec);
                }
            }
            else if (this._showRecDocSendDate)
            {
                if (this.DocSendDatePage == -1 || this.DocSendDatePage == this.CurrentPage)
                {
                    this.SetTextToRectangle(e, bluePen, this._currentRectange, this.DocSendDate, DocTextType.docSendDate);
                }
                if (this.SigPage == this.CurrentPage && this._showRecSignature)
                {
                    e.Graphics.DrawRectangle(redPen, this._recCurrentSigRec);
                }
            }
            else if (this._showRecCmtBox)
            {
                e.Graphics.DrawRectangle(bluePen, this._currentRectange);
                // Returns null when no comment box has the selected index, and then only the frame
                // is drawn.
                CommentBox cmtBox = FindCommentBox(MyCustomPictureBox._listCommentBox, MyCustomPictureBox._cmtIndex);
                if (cmtBox != null)
                {
                    this.SetTextToCmtBox(e, bluePen, this._currentRectange, cmtBox);
                }
                if (this.SigPage == this.CurrentPage && this._showRecSignature)
                {
                    e.Graphics.DrawRectangle(redPen, this._recCurrentSigRec);
                    if (this.isNotary && !string.IsNullOrEmpty(this.sImange))
                    {
                        using MemoryStream ms2 = new MemoryStream(Convert.FromBase64String(this.sImange));
                        using Bitmap bmpImg2 = (Bitmap)Image.FromStream(ms2);
                        using Image img2 = this.ScaleImage(bmpImg2, this._recCurrentSigRec.Width - this.margin, this._recCurrentSigRec.Height - this.margin);
                        e.Graphics.DrawImage(img2, this._recCurrentSigRec.X + this.margin, this._recCurrentSigRec.Y + this.margin, this._recCurrentSigRec.Width - this.margin, this._recCurrentSigRec.Height - this.margin);
                    }
                }
            }
            else if (this._showRecSignature && !this._allSignatureConfirm)
            {
                e.Graphics.DrawRectangle(redPen, this._currentRectange);
                // Runs before the grips are computed, so an out-of-bounds rectangle is replaced in
                // the field itself and the grips follow the replacement.
                this.CheckSignatureBox(ref this._currentRectange);
                if (!string.IsNullOrEmpty(this.sContent))
                {
                    if (!string.IsNullOrEmpty(this.sImange))
                    {
                        using MemoryStream ms3 = new MemoryStream(Convert.FromBase64String(this.sImange));
                        using Bitmap bmpImg3 = (Bitmap)Image.FromStream(ms3);
                        // With both content and an image, the image fills the left half and the
                        // text the right half. For example, (20,20,150,80) puts the image at
                        // (20,20,75,80) and the text in (95,20,75,80).
                        e.Graphics.DrawImage(bmpImg3, this._currentRectange.X, this._currentRectange.Y, this._currentRectange.Width / 2, this._currentRectange.Height);
                        Font f = null;
                        if (this.sTextBold == _b653PLy6acfr2ClaCn.eZvtR8sExcRbsKWGMt("UQDhRx"))
                        {
                            f = new Font(_b653PLy6acfr2ClaCn.eZvtR8sExcRbsKWGMt("eZnVO1"), (float)this.iTextSize, FontStyle.Bold, GraphicsUnit.Point);
                        }
                        else
                        {
                            f = new Font(_b653PLy6acfr2ClaCn.eZvtR8sExcRbsKWGMt("eZnVO1"), (float)this.iTextSize, FontStyle.Regular, GraphicsUnit.Point);
                        }

                        TextFormatFlags flags = TextFormatFlags.WordBreak | TextFormatFlags.NoPrefix | TextFormatFlags.RightToLeft;
                        // With the bottom flag the text sits at the bottom of its half instead of
                        // the top.
                        if (this._isSigTextBottom)
                        {
                            flags = TextFormatFlags.WordBreak | TextFormatFlags.Bottom | TextFormatFlags.NoPrefix | TextFormatFlags.RightToLeft;
                        }

                        TextRenderer.DrawText(e.Graphics, this.sContent, f, new Rectangle(this._currentRectange.X + this._currentRectange.Width / 2, this._currentRectange.Y, this._currentRectange.Width / 2, this._currentRectange.Height), Color.Black, flags);
                        f.Dispose();
                        e.Graphics.DrawRectangle(redPen, this._currentRectange);
                    }
                    else
                    {
                        Font f2 = null;
                        if (this.sTextBold == _b653PLy6acfr2ClaCn.eZvtR8sExcRbsKWGMt("UQDhRx"))
                        {
                            f2 = new Font(_b653PLy6acfr2ClaCn.eZvtR8sExcRbsKWGMt("eZnVO1"), (float)this.iTextSize, FontStyle.Bold, GraphicsUnit.Point);
                        }
                        else
                        {
                            f2 = new Font(_b653PLy6acfr2ClaCn.eZvtR8sExcRbsKWGMt("eZnVO1"), (float)this.iTextSize, FontStyle.Regular, GraphicsUnit.Point);
                        }

                        // Text only: it fills the whole rectangle, centred vertically.
                        TextFormatFlags flags2 = TextFormatFlags.WordBreak | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPrefix;
                        TextRenderer.DrawText(e.Graphics, this.sContent, f2, this._currentRectange, Color.Black, flags2);
                        f2.Dispose();
                        e.Graphics.DrawRectangle(redPen, this._currentRectange);
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(this.sImange))
                    {
                        using MemoryStream ms4 = new MemoryStream(Convert.FromBase64String(this.sImange));
                        using Bitmap bmpImg4 = (Bitmap)Image.FromStream(ms4);
                        // Notary images keep their aspect ratio inside the margin; other images
                        // are stretched to the full rectangle.
                        if (this.isNotary)
                        {
                            using Image img3 = this.ScaleImage(bmpImg4, this._currentRectange.Width - this.margin, this._currentRectange.Height - this.margin);
                            e.Graphics.DrawImage(img3, this._currentRectange.X + this.margin, this._currentRectange.Y + this.margin, this._currentRectange.Width - this.margin, this._currentRectange.Height - this.margin);
                        }
                        else
                        {
                            e.Graphics.DrawImage(bmpImg4, this._currentRectange.X, this._currentRectange.Y, this._currentRectange.Width, this._currentRectange.Height);
                        }
                    }
                    Font f3 = null;
                    if (this.sTextBold == _b653PLy6acfr2ClaCn.eZvtR8sExcRbsKWGMt("UQDhRx"))
                    {
                        f3 = new Font(_b653PLy6acfr2ClaCn.eZvtR8sExcRbsKWGMt("eZnVO1"), (float)this.iTextSize, FontStyle.Bold, GraphicsUnit.Point);
                    }
                    else
                    {
                        f3 = new Font(_b653PLy6acfr2ClaCn.eZvtR8sExcRbsKWGMt("eZnVO1"), (float)this.iTextSize, FontStyle.Regular, GraphicsUnit.Point);
                    }

                    TextFormatFlags flags3 = TextFormatFlags.WordBreak | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPrefix;
                    TextRenderer.DrawText(e.Graphics, "", f3, this._currentRectange, Color.Black, flags3);
                    f3.Dispose();
                    e.Graphics.DrawRectangle(redPen, this._currentRectange);
                }
            }
            // The committed document number is drawn only on its exact page, independently of the
            // current mode.
            if (this._isDocNumberSet && this.DocNumberPage == this.CurrentPage)
            {
                this.SetTextToRectangle(e, bluePen2, this._recCurrentDocNumber, this.DocNumber, DocTextType.docNumber);
            }
            if (this._isDocSendDateSet && this.DocSendDatePage == this.CurrentPage)
            {
                this.SetTextToRectangle(e, bluePen2, this._recCurrentDocSendDate, this.DocSendDate, DocTextType.docSendDate);
            }
            // Shows the active rectangle's position and size in the parent's text. The control
            // must have a parent whenever it is painted.
            base.Parent.Text = "X: " + this._currentRectange.X.ToString() + " - Y: " + this._currentRectange.Y.ToString() + " - W: " + this._currentRectange.Width.ToString() + " - H: " + this._currentRectange.Height.ToString();
            int rectPadding = 3;
            // The condition reduces to document number, send date or comment mode; these get 4x4
            // grips, while signature mode gets 6x6.
            if (!(!this._showRecDocNumber && !this._showRecDocSendDate) || this._showRecCmtBox)
            {
                rectPadding = 2;
            }

            // Grips are centred on the corners and edge midpoints. For example, (20,20,150,80)
            // with padding 3 gives (17,17) for grip 0, (92,17) for 1, (167,17) for 2, (167,57) for
            // 3, (167,97) for 4, (92,97) for 5, (17,97) for 6 and (17,57) for 7.
            this._rc[0] = new Rectangle(this._currentRectange.X - rectPadding, this._currentRectange.Y - rectPadding, rectPadding * 2, rectPadding * 2);
            this._cursor[0] = Cursors.SizeNWSE;
            this._rc[1] = new Rectangle(this._currentRectange.X + this._currentRectange.Width / 2 - rectPadding, this._rc[0].Y, rectPadding * 2, rectPadding * 2);
            this._cursor[1] = Cursors.SizeNS;
            this._rc[2] = new Rectangle(this._currentRectange.X + this._currentRectange.Width - rectPadding, this._rc[0].Y, rectPadding * 2, rectPadding * 2);
            this._cursor[2] = Cursors.SizeNESW;
            this._rc[3] = new Rectangle(this._rc[2].X, this._currentRectange.Y + this._currentRectange.Height / 2 - rectPadding, rectPadding * 2, rectPadding * 2);
            this._cursor[3] = Cursors.SizeWE;
            this._rc[4] = new Rectangle(this._rc[2].X, this._currentRectange.Y + this._currentRectange.Height - rectPadding, rectPadding * 2, rectPadding * 2);
            this._cursor[4] = Cursors.SizeNWSE;
            this._rc[5] = new Rectangle(this._rc[1].X, this._rc[4].Y, rectPadding * 2, rectPadding * 2);
            this._cursor[5] = Cursors.SizeNS;
            this._rc[6] = new Rectangle(this._rc[0].X, this._rc[4].Y, rectPadding * 2, rectPadding * 2);
            this._cursor[6] = Cursors.SizeNESW;
            this._rc[7] = new Rectangle(this._rc[0].X, this._rc[3].Y, rectPadding * 2, rectPadding * 2);
            this._cursor[7] = Cursors.SizeWE;
            // When no grips are painted, they are still computed above, so the rectangle can still
            // be dragged even though it is not drawn.
            if (!this._showRecDocNumber && !this._showRecDocSendDate && !this._showRecCmtBox)
            {
                if (this._showRecSignature && !this._allSignatureConfirm)
                {
                    for (int i = 0; i < this._rc.Length; i++)
                    {
                        e.Graphics.FillRectangle(redBrush, this._rc[i]);
                    }
                    this.SigPage = this.CurrentPage;
                }
            }
            else
            {
                // Only the corner grips are painted in the other modes; the edge grips at indices
                // 1, 3, 5 and 7 still respond to the mouse.
                e.Graphics.FillRectangle(blueBrush, this._rc[0]);
                e.Graphics.FillRectangle(blueBrush, this._rc[2]);
                e.Graphics.FillRectangle(blueBrush, this._rc[4]);
                e.Graphics.FillRectangle(blueBrush, this._rc[6]);
            }
            // Writes the edited rectangle back on every paint, so the mode's saved fields always
            // match what is on screen.
            if (this._showRecDocNumber)
            {
                this._recCurrentDocNumber = this._currentRectange;
                // Updating the default as well lets a later ShowRecDocNumber(true) resume from
                // this position.
                this._recDocNumberDefault = this._currentRectange;
            }
            if (this._showRecDocSendDate)
            {
                this._recCurrentDocSendDate = this._currentRectange;
                this._recDocSendDateDefault = this._currentRectange;
            }
            // Mutates the CommentBox objects in the caller's list, so the caller sees the new
            // rectangle without any further call. Every box with a duplicate index is updated.
            if (this._showRecCmtBox && MyCustomPictureBox._cmtIndex > -1)
            {
                foreach (CommentBox item3 in MyCustomPictureBox._listCommentBox)
                {
                    if (item3.index == MyCustomPictureBox._cmtIndex)
                    {
                        item3.rectangle = this._currentRectange;
                    }
                }
            }
            // The signature rectangle is recorded only in plain signature mode, so a rectangle
            // edited in another mode never overwrites it.
            if (this._showRecSignature && !this._showRecCmtBox && !this._showRecDocNumber && !this._showRecDocSendDate)
            {
                this._recCurrentSigRec = this._currentRectange;
            }
        }

        /// <summary>
        /// Measures with GDI+ at DocNumTextSize, italic only when commentItalic is set. It creates
        /// a Graphics from the control, so the control needs a window handle.
        /// </summary>
        public SizeF GetStringSize(string text)
        {
            if (this.commentItalic)
            {
                using (Font font = new Font(_b653PLy6acfr2ClaCn.eZvtR8sExcRbsKWGMt("eZnVO1"), (float)this.DocNumTextSize, FontStyle.Italic, GraphicsUnit.Point))
                using (Graphics graphics = base.CreateGraphics())
                {
                    return graphics.MeasureString(text, font);
                }
            }

            using (Font font = new Font(_b653PLy6acfr2ClaCn.eZvtR8sExcRbsKWGMt("eZnVO1"), (float)this.DocNumTextSize, FontStyle.Regular, GraphicsUnit.Point))
            using (Graphics graphics = base.CreateGraphics())
            {
                return graphics.MeasureString(text, font);
            }
        }

        /// <summary>
        /// Draws the text 2 pixels below the top of rec and frames it. In the send-date case it
        /// also stores the measurements that the public size properties expose. Only the branch
        /// matching type draws: docDateItalic affects only the send date, and docNumberItalic only
        /// the number.
        /// </summary>
        private void SetTextToRectangle(PaintEventArgs e, Pen p, Rectangle rec, string tex, DocTextType type)
        {
            using Font font = new Font(_b653PLy6acfr2ClaCn.eZvtR8sExcRbsKWGMt("eZnVO1"), (float)this.DocNumTextSize, FontStyle.Regular, GraphicsUnit.Point);
            using Font fontItalic = new Font(_b653PLy6acfr2ClaCn.eZvtR8sExcRbsKWGMt("eZnVO1"), (float)this.DocNumTextSize, FontStyle.Italic, GraphicsUnit.Point);
            if (this.docDateItalic)
            {
                if (type == DocTextType.docSendDate)
                {
                    TextFormatFlags formatFlags = TextFormatFlags.WordBreak | TextFormatFlags.NoPrefix | TextFormatFlags.NoPadding;

                    TextRenderer.DrawText(e.Graphics, tex, fontItalic, new Rectangle(rec.X, rec.Y + 2, rec.Width, rec.Height - 2), Color.Black, formatFlags);
                    this._docSendDateSizeF = e.Graphics.MeasureString(tex, fontItalic);
                    // Splits on the looked-up separator with empty parts dropped. With exactly two
                    // parts, the date width is the full width minus the second part's width. For
                    // example, 180 - 60 gives 120.
                    string[] temp = tex.Split(new string[]
                    {
                        _b653PLy6acfr2ClaCn.eZvtR8sExcRbsKWGMt("LwCSHV")
                    }, StringSplitOptions.RemoveEmptyEntries);
                    if (temp.Length == 2)
                    {
                        SizeF dateSign = e.Graphics.MeasureString(temp[1], fontItalic);
                        this._docSendDate_DateWidth = this._docSendDateSizeF.Width - dateSign.Width;
                    }
                    e.Graphics.DrawRectangle(p, rec);
                }
            }
            else if (type == DocTextType.docSendDate)
            {
                TextFormatFlags formatFlags2 = TextFormatFlags.WordBreak | TextFormatFlags.NoPrefix | TextFormatFlags.NoPadding;
                TextRenderer.DrawText(e.Graphics, tex, font, new Rectangle(rec.X, rec.Y + 2, rec.Width, rec.Height - 2), Color.Black, formatFlags2);
                this._docSendDateSizeF = e.Graphics.MeasureString(tex, font);
                string[] temp2 = tex.Split(new string[]
                {
                    _b653PLy6acfr2ClaCn.eZvtR8sExcRbsKWGMt("LwCSHV")
                }, StringSplitOptions.RemoveEmptyEntries);
                if (temp2.Length == 2)
                {
                    SizeF dateSign2 = e.Graphics.MeasureString(temp2[1], font);
                    this._docSendDate_DateWidth = this._docSendDateSizeF.Width - dateSign2.Width;
                }
                e.Graphics.DrawRectangle(p, rec);
            }
            if (this.docNumberItalic)
            {
                if (type == DocTextType.docNumber)
                {
                    TextFormatFlags formatFlags3 = TextFormatFlags.WordBreak | TextFormatFlags.NoPrefix | TextFormatFlags.NoPadding;
                    TextRenderer.DrawText(e.Graphics, tex, fontItalic, new Rectangle(rec.X, rec.Y + 2, rec.Width, rec.Height - 2), Color.Black, formatFlags3);
                    e.Graphics.DrawRectangle(p, rec);
                    return;
                }
            }
            else if (type == DocTextType.docNumber)
            {
                TextFormatFlags formatFlags4 = TextFormatFlags.WordBreak | TextFormatFlags.NoPrefix | TextFormatFlags.NoPadding;
                TextRenderer.DrawText(e.Graphics, tex, font, new Rectangle(rec.X, rec.Y + 2, rec.Width, rec.Height - 2), Color.Black, formatFlags4);
                e.Graphics.DrawRectangle(p, rec);
            }
        }

        /// <summary>
        /// Builds all four style fonts from the box's own size. Notary info boxes get a fixed
        /// two-row layout; other boxes are drawn in the font chosen by commentItalic and
        /// commentBold. Only the plain style uses cmtBox.color; the styled branches draw in black.
        /// </summary>
        private void SetTextToCmtBox(PaintEventArgs e, Pen p, Rectangle rec, CommentBox cmtBox)
        {
            using Font font = new Font(_b653PLy6acfr2ClaCn.eZvtR8sExcRbsKWGMt("eZnVO1"), (float)cmtBox.commentFontSize, FontStyle.Regular, GraphicsUnit.Point);
            using Font fontItalic = new Font(_b653PLy6acfr2ClaCn.eZvtR8sExcRbsKWGMt("eZnVO1"), (float)cmtBox.commentFontSize, FontStyle.Italic, GraphicsUnit.Point);
            using Font fontBold = new Font(_b653PLy6acfr2ClaCn.eZvtR8sExcRbsKWGMt("eZnVO1"), (float)cmtBox.commentFontSize, FontStyle.Bold, GraphicsUnit.Point);
            using Font fontItalicBold = new Font(_b653PLy6acfr2ClaCn.eZvtR8sExcRbsKWGMt("eZnVO1"), (float)cmtBox.commentFontSize, FontStyle.Bold | FontStyle.Italic, GraphicsUnit.Point);
            if (cmtBox.isEnotaryInfo)
            {
                // Both rows use Bottom alignment in rectangles as tall as the box. The first row
                // is shifted up by the label's measured height, so it sits one line above the
                // second row at the bottom of the box.
                TextFormatFlags formatFlags = TextFormatFlags.WordBreak | TextFormatFlags.Bottom | TextFormatFlags.NoPrefix | TextFormatFlags.NoPadding;
                string[] arrString = cmtBox.text.Split(new char[]
                {
                    '\n'
                });
                SizeF arrTextSize = this.GetTextSize(_b653PLy6acfr2ClaCn.eZvtR8sExcRbsKWGMt("ydoJ67"), font);
                // The wrap width of 495 matches the width GetTextSize measures with.
                Size proposedSize = new Size(495, int.MaxValue);
                Size size = TextRenderer.MeasureText(e.Graphics, _b653PLy6acfr2ClaCn.eZvtR8sExcRbsKWGMt("ydoJ67"), font, proposedSize, formatFlags);
                TextRenderer.DrawText(e.Graphics, _b653PLy6acfr2ClaCn.eZvtR8sExcRbsKWGMt("ydoJ67"), font, new Rectangle(rec.X, rec.Y - size.Height, size.Width, rec.Height), Color.Blue, formatFlags);
                // The width is measured with the looked-up prefix plus the value, while only the
                // value is drawn, so each slot is wider than its text. Pieces are placed left to
                // right by adding up the widths. For example, widths of 100, 40 and 30 put them at
                // X, X+100, X+140 and X+170.
                Size size2 = TextRenderer.MeasureText(e.Graphics, _b653PLy6acfr2ClaCn.eZvtR8sExcRbsKWGMt("LwCSHV") + cmtBox.SoChungThuc, font, proposedSize, formatFlags);
                TextRenderer.DrawText(e.Graphics, cmtBox.SoChungThuc, font, new Rectangle(rec.X + size.Width, rec.Y - size.Height, size2.Width, rec.Height), Color.Blue, formatFlags);
                Size size3 = TextRenderer.MeasureText(e.Graphics, _b653PLy6acfr2ClaCn.eZvtR8sExcRbsKWGMt("LVAqdt"), font, proposedSize, formatFlags);
                TextRenderer.DrawText(e.Graphics, _b653PLy6acfr2ClaCn.eZvtR8sExcRbsKWGMt("LVAqdt"), font, new Rectangle(rec.X + size.Width + size2.Width, rec.Y - size.Height, size3.Width, rec.Height), Color.Blue, formatFlags);
                Size size4 = TextRenderer.MeasureText(e.Graphics, _b653PLy6acfr2ClaCn.eZvtR8sExcRbsKWGMt("LwCSHV") + cmtBox.QuyenSo, font, proposedSize, formatFlags);
                TextRenderer.DrawText(e.Graphics, cmtBox.QuyenSo, font, new Rectangle(rec.X + size.Width + size2.Width + size3.Width, rec.Y - size.Height, size4.Width, rec.Height), Color.Blue, formatFlags);
                Size size5 = TextRenderer.MeasureText(e.Graphics, cmtBox.NgayChungThuc, font, proposedSize, formatFlags);
                // The second row starts at the box's left edge, inside the box.
                TextRenderer.DrawText(e.Graphics, cmtBox.NgayChungThuc, font, new Rectangle(rec.X, rec.Y, size5.Width, rec.Height), Color.Blue, formatFlags);
                return;
            }
            // One branch per combination of italic and bold; each stores the measured size in
            // cmtBox.commentSizeF for the caller.
            if (cmtBox.commentItalic && !cmtBox.commentBold)
            {
                TextFormatFlags formatFlags2 = TextFormatFlags.WordBreak | TextFormatFlags.NoPrefix | TextFormatFlags.NoPadding;
                TextRenderer.DrawText(e.Graphics, cmtBox.text, fontItalic, new Rectangle(rec.X, rec.Y + 2, rec.Width, rec.Height - 2), Color.Black, formatFlags2);
                cmtBox.commentSizeF = e.Graphics.MeasureString(cmtBox.text, fontItalic);
                e.Graphics.DrawRectangle(p, rec);
                return;
            }
            if (!cmtBox.commentItalic && cmtBox.commentBold)
            {
                TextFormatFlags formatFlags3 = TextFormatFlags.WordBreak | TextFormatFlags.NoPrefix | TextFormatFlags.NoPadding;
                TextRenderer.DrawText(e.Graphics, cmtBox.text, fontBold, new Rectangle(rec.X, rec.Y + 2, rec.Width, rec.Height - 2), Color.Black, formatFlags3);
                cmtBox.commentSizeF = e.Graphics.MeasureString(cmtBox.text, fontBold);
                e.Graphics.DrawRectangle(p, rec);
                return;
            }
            if (cmtBox.commentItalic && cmtBox.commentBold)
            {
                TextFormatFlags formatFlags4 = TextFormatFlags.WordBreak | TextFormatFlags.NoPrefix | TextFormatFlags.NoPadding;
                TextRenderer.DrawText(e.Graphics, cmtBox.text, fontItalicBold, new Rectangle(rec.X, rec.Y + 2, rec.Width, rec.Height - 2), Color.Black, formatFlags4);
                cmtBox.commentSizeF = e.Graphics.MeasureString(cmtBox.text, fontItalicBold);
                e.Graphics.DrawRectangle(p, rec);
                return;
            }
            TextFormatFlags formatFlags5 = TextFormatFlags.WordBreak | TextFormatFlags.NoPrefix | TextFormatFlags.NoPadding;
            TextRenderer.DrawText(e.Graphics, cmtBox.text, font, new Rectangle(rec.X, rec.Y + 2, rec.Width, rec.Height - 2), cmtBox.color, formatFlags5);
            cmtBox.commentSizeF = e.Graphics.MeasureString(cmtBox.text, font);
            // Notary mode omits the frame, matching PaintCommentBox.
            if (!this.isNotary)
            {
                e.Graphics.DrawRectangle(p, rec);
            }
        }

        /// <summary>
        /// Stores the caller's list itself in the shared static field, so later paints change the
        /// caller's objects. Showing loads the selected box's rectangle and leaves the active one
        /// unchanged if no box matches. Hiding restores the saved signature rectangle. An index of
        /// -1 selects no box.
        /// </summary>
        public void AddCommentBox(List<CommentBox> listCmtBox, int currentCmtBox, bool isShowComment)
        {
            this._showRecCmtBox = isShowComment;
            MyCustomPictureBox._listCommentBox = listCmtBox;
            if (isShowComment)
            {
                CommentBox currentBox = this.FindCommentBox(MyCustomPictureBox._listCommentBox, currentCmtBox);
                if (currentBox != null)
                {
                    this._currentRectange = currentBox.rectangle;
                }
            }
            else
            {
                this._currentRectange = this._recCurrentSigRec;
            }
            MyCustomPictureBox._cmtIndex = currentCmtBox;
            base.Invalidate(true);
        }

        /// <summary>
        /// Same pattern as AddCommentBox for signature boxes, using the shared signature list and
        /// _sigIndex.
        /// </summary>
        public void AddNewSignatureBox(List<SignatureBox> listSigBox, int currentSigBox, bool isShowSignature)
        {
            this._showRecSignatureBox = isShowSignature;
            MyCustomPictureBox._listSignatureBox = listSigBox;
            if (isShowSignature)
            {
                SignatureBox currentBox = this.FindSignatureBox(MyCustomPictureBox._listSignatureBox, currentSigBox);
                if (currentBox != null)
                {
                    this._currentRectange = currentBox.rectangle;
                }
            }
            else
            {
                this._currentRectange = this._recCurrentSigRec;
            }
            MyCustomPictureBox._sigIndex = currentSigBox;
            base.Invalidate(true);
        }

        /// <summary>
        /// Linear search that returns the first box with the index, or null when there is none.
        /// </summary>
        public CommentBox FindCommentBox(List<CommentBox> list, int index)
        {
            foreach (CommentBox item in list)
            {
                if (item.index == index)
                {
                    return item;
                }
            }
            return null;
        }

        public SignatureBox FindSignatureBox(List<SignatureBox> list, int index)
        {
            foreach (SignatureBox item in list)
            {
                if (item.index == index)
                {
                    return item;
                }
            }
            return null;
        }

        protected void PaintCommentBox(PaintEventArgs e, CommentBox cmtBox)
        {
            if (cmtBox.page != this.CurrentPage)
            {
                return;
            }
            using Pen bluePen = new Pen(Color.Blue, 1f);
            using Brush blueBrush = new SolidBrush(Color.Blue);
            if (!this.isNotary)
            {
                e.Graphics.DrawRectangle(bluePen, cmtBox.rectangle);
            }
            this.SetTextToCmtBox(e, bluePen, cmtBox.rectangle, cmtBox);
        }

        /// <summary>
        /// Saved boxes use the instance's sContent, sImange, sTextBold and iTextSize, so every box
        /// shows the same content. The layout flags are not those OnPaint uses for the active
        /// rectangle: text beside an image is centred vertically here, and text alone is laid out
        /// right to left with the bottom option.
        /// </summary>
        protected void PaintSignatureBox(PaintEventArgs e, SignatureBox sigBox)
        {
            if (sigBox.page != this.CurrentPage)
            {
                return;
            }
            using Pen redPen = new Pen(Color.Red, 1f);
            using Brush redBrush = new SolidBrush(Color.Red);
            e.Graphics.DrawRectangle(redPen, sigBox.rectangle);
            if (!string.IsNullOrEmpty(this.sContent))
            {
                if (!string.IsNullOrEmpty(this.sImange))
                {
                    using MemoryStream ms = new MemoryStream(Convert.FromBase64String(this.sImange));
                    using Bitmap bmpImg = (Bitmap)Image.FromStream(ms);
                    e.Graphics.DrawImage(bmpImg, sigBox.rectangle.X, sigBox.rectangle.Y, sigBox.rectangle.Width / 2, sigBox.rectangle.Height);
                    Font f = null;
                    if (this.sTextBold == _b653PLy6acfr2ClaCn.eZvtR8sExcRbsKWGMt("UQDhRx"))
                    {
                        f = new Font(_b653PLy6acfr2ClaCn.eZvtR8sExcRbsKWGMt("eZnVO1"), (float)this.iTextSize, FontStyle.Bold, GraphicsUnit.Point);
                    }
                    else
                    {
                        f = new Font(_b653PLy6acfr2ClaCn.eZvtR8sExcRbsKWGMt("eZnVO1"), (float)this.iTextSize, FontStyle.Regular, GraphicsUnit.Point);
                    }

                    TextFormatFlags flags = TextFormatFlags.WordBreak | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPrefix | TextFormatFlags.RightToLeft;
                    TextRenderer.DrawText(e.Graphics, this.sContent, f, new Rectangle(sigBox.rectangle.X + sigBox.rectangle.Width / 2, sigBox.rectangle.Y, sigBox.rectangle.Width / 2, sigBox.rectangle.Height), Color.Black, flags);
                    f.Dispose();
                }
                else
                {
                    Font f2 = null;
                    if (this.sTextBold == _b653PLy6acfr2ClaCn.eZvtR8sExcRbsKWGMt("UQDhRx"))
                    {
                        f2 = new Font(_b653PLy6acfr2ClaCn.eZvtR8sExcRbsKWGMt("eZnVO1"), (float)this.iTextSize, FontStyle.Bold, GraphicsUnit.Point);
                    }
                    else
                    {
                        f2 = new Font(_b653PLy6acfr2ClaCn.eZvtR8sExcRbsKWGMt("eZnVO1"), (float)this.iTextSize, FontStyle.Regular, GraphicsUnit.Point);
                    }

                    TextFormatFlags flags2 = TextFormatFlags.WordBreak | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPrefix | TextFormatFlags.RightToLeft;
                    if (this._isSigTextBottom)
                    {
                        flags2 = TextFormatFlags.WordBreak | TextFormatFlags.Bottom | TextFormatFlags.NoPrefix | TextFormatFlags.RightToLeft;
                    }

                    TextRenderer.DrawText(e.Graphics, this.sContent, f2, sigBox.rectangle, Color.Black, flags2);
                    f2.Dispose();
                }
                e.Graphics.DrawRectangle(redPen, sigBox.rectangle);
                return;
            }
            if (!string.IsNullOrEmpty(this.sImange))
            {
                using MemoryStream ms2 = new MemoryStream(Convert.FromBase64String(this.sImange));
                using Bitmap bmpImg2 = (Bitmap)Image.FromStream(ms2);
                e.Graphics.DrawImage(bmpImg2, sigBox.rectangle.X, sigBox.rectangle.Y, sigBox.rectangle.Width, sigBox.rectangle.Height);
            }
            Font f3 = null;
            if (this.sTextBold == _b653PLy6acfr2ClaCn.eZvtR8sExcRbsKWGMt("UQDhRx"))
            {
                f3 = new Font(_b653PLy6acfr2ClaCn.eZvtR8sExcRbsKWGMt("eZnVO1"), (float)this.iTextSize, FontStyle.Bold, GraphicsUnit.Point);
            }
            else
            {
                f3 = new Font(_b653PLy6acfr2ClaCn.eZvtR8sExcRbsKWGMt("eZnVO1"), (float)this.iTextSize, FontStyle.Regular, GraphicsUnit.Point);
            }

            TextFormatFlags flags3 = TextFormatFlags.WordBreak | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPrefix;
            TextRenderer.DrawText(e.Graphics, "", f3, sigBox.rectangle, Color.Black, flags3);
            f3.Dispose();
            e.Graphics.DrawRectangle(redPen, sigBox.rectangle);
        }

        /// <summary>
        /// Any negative coordinate or size, or any overhang past the control's size, replaces the
        /// whole rectangle with (248,165,268,128). For example, a control 400 wide with X 300 and
        /// Width 150 reaches 450 and is reset.
        /// </summary>
        protected void CheckSignatureBox(ref Rectangle rec)
        {
            if (rec.X < 0 || rec.Y < 0 || rec.Width < 0 || rec.Height < 0 || rec.X + rec.Width > base.Size.Width || rec.Y + rec.Height > base.Size.Height)
            {
                rec.X = 248;
                rec.Y = 165;
                rec.Width = 268;
                rec.Height = 128;
            }
        }

        /// <summary>
        /// Measures with GDI+ wrapped at 495 pixels; it creates a Graphics from the control, so the
        /// control needs a window handle.
        /// </summary>
        public SizeF GetTextSize(string text, Font font)
        {
            SizeF sizeF;
            using (Graphics graphics = base.CreateGraphics())
            {
                sizeF = graphics.MeasureString(text, font, 495);
            }
            return sizeF;
        }

        /// <summary>
        /// Fits the image inside maxWidth by maxHeight, keeping its aspect ratio, and centres it on
        /// a new bitmap of that size. For example, 400x200 into 198x78 gives a ratio of min(.495,
        /// .39) = .39, an image of 156x78, x = 99 - 78 = 21 and y = 0. The caller owns the returned
        /// bitmap and disposes it.
        /// </summary>
        private Image ScaleImage(Image image, int maxWidth, int maxHeight)
        {
            double ratioX = (double)maxWidth / (double)image.Width;
            double ratioY = (double)maxHeight / (double)image.Height;
            double ratio = Math.Min(ratioX, ratioY);
            int newWidth = (int)((double)image.Width * ratio);
            int newHeight = (int)((double)image.Height * ratio);
            Bitmap newImage = new Bitmap(Math.Abs(maxWidth), Math.Abs(maxHeight));
            Graphics graphics = Graphics.FromImage(newImage);
            int x;
            int y;
            try
            {
                y = maxHeight / 2 - newHeight / 2;
                x = maxWidth / 2 - newWidth / 2;
                graphics.DrawImage(image, x, y, newWidth, newHeight);
            }
            finally
            {
                if (graphics != null)
                {
                    ((IDisposable)graphics).Dispose();
                }
            }
            return newImage;
        }

        /// <summary>
        /// Position used the first time document-number mode is shown; after that each paint in
        /// that mode overwrites it.
        /// </summary>
        public Rectangle _recDocNumberDefault = new Rectangle(102, 118, 120, 28);

        public Rectangle _recDocSendDateDefault = new Rectangle(310, 118, 220, 28);

        public Rectangle _recCurrentDocNumber;

        public Rectangle _recCurrentDocSendDate;

        /// <summary>
        /// Last signature rectangle edited in signature mode; AddCommentBox and AddNewSignatureBox
        /// restore it when their modes are hidden.
        /// </summary>
        public Rectangle _recCurrentSigRec;

        /// <summary>
        /// Signature rectangle saved while the document number or send date is being edited,
        /// restored when that mode is hidden.
        /// </summary>
        public Rectangle _recSignature;

        public Rectangle _disRecSignature;

        /// <summary>
        /// Grip hit areas, rebuilt on every paint around the active rectangle.
        /// </summary>
        private Rectangle[] _rc = new Rectangle[8];

        /// <summary>
        /// Cursor for each grip, by the same index.
        /// </summary>
        private Cursor[] _cursor = new Cursor[8];

        /// <summary>
        /// -1 means no drag, 0 to 7 resize with that grip, and 8 moves the whole rectangle.
        /// </summary>
        private int _indexMouseDown = -1;

        private Point _currentMouseDown = new Point(0, 0);

        private Size _currentSize = new Size(0, 0);

        private Point _currentLocation = new Point(0, 0);

        /// <summary>
        /// The one rectangle every mode edits; OnPaint copies it into the field of the active mode.
        /// </summary>
        public Rectangle _currentRectange = new Rectangle(20, 20, 150, 80);

        /// <summary>
        /// Static, so the list is shared by every instance and replaced by whichever instance last
        /// called AddCommentBox or was constructed.
        /// </summary>
        private static List<CommentBox> _listCommentBox;

        private static List<SignatureBox> _listSignatureBox;

        /// <summary>
        /// Index of the selected comment box; -1 selects none, which stops OnPaint from updating
        /// any box rectangle.
        /// </summary>
        private static int _cmtIndex = -1;

        private static int _sigIndex = -1;

        private bool _isMouseDown = false;

        /// <summary>
        /// When true, the committed document number is drawn on its page in every mode.
        /// </summary>
        public bool _isDocNumberSet = false;

        public bool _isDocSendDateSet;

        /// <summary>
        /// Puts signature text at the bottom of its area instead of the top or centre.
        /// </summary>
        public bool _isSigTextBottom = false;

        /// <summary>
        /// Inset in pixels applied to notary images inside their frames.
        /// </summary>
        private int margin = 2;
    }
}
