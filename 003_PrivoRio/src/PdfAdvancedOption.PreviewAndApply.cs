/*
 * Builds the signing-options dialog from a shared `_pdfSigner` settings object and, on Apply,
 * writes the user's choices back into it. `LoadConfig` first fills any empty fields from a
 * per-serial config. Then `ShowSigInfo`, `ShowSigCoordinate` and `ShowSigFormat` push those values
 * into the controls. `Form1_Shown` scales the signature image and calls `PreviewPage`, which sizes
 * `pdfPictureReview` to the page in PDF points and hands off to `ShowPage` for the PDFLibNet
 * render. `_originalW`/`_originalH` and `_scaleX`/`_scaleY` carry page-to-pixel ratios from the
 * preview to `btApply_Click_1`, which converts the on-screen rectangle back to PDF coordinates,
 * closes the form and saves a stripped copy as JSON.
 */
using iTextSharp.text.exceptions;
using iTextSharp.text.pdf;
using PDFLibNet;
using System.Text;
using System.Collections.Generic;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using PrivoRio.Common;
using System.Linq;
using HtmlAgilityPack;
using Newtonsoft.Json;
using PrivoRio.Signatures;
using PdfSigner = PrivoRio.Common.PdfSigner;

namespace PrivoRio
{
    public partial class PdfAdvancedOption : Form
    {
        /*
         * Checkbox default
         * */
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CheckBoxSignInfo()
        {
            //Visible Sig CheckBox = false, disalble info 
            if (!ckVisibleSig.Checked)
            {
                // With the visible signature off, each detail checkbox is both unchecked and
                // disabled so no stale tick is applied. The position checkbox and `cbChucVu` are
                // only disabled, so their current values stay as they were.
                checkBoxSigner.Checked = false;
                checkBoxSigner.Enabled = false;
                checkBoxSigningTime.Checked = false;
                checkBoxSigningTime.Enabled = false;
                checkboxEmail.Checked = false;
                checkboxEmail.Enabled = false;
                checkBoxCompany.Checked = false;
                checkBoxCompany.Enabled = false;
                cbChucVu.Enabled = false;
                checkBoxSignerPossition.Enabled = false;
            }
            else
            {
                // With the visible signature on, checked states come from the flags stored in
                // `_pdfSigner`, not from the previous state of the controls.
                checkBoxSigner.Checked = _pdfSigner.SigSignerVisible;
                checkBoxSigner.Enabled = true;
                checkBoxSigningTime.Checked = _pdfSigner.SigSigningTimeVisible;
                checkBoxSigningTime.Enabled = true;
                checkboxEmail.Checked = _pdfSigner.SigEmailVisible;
                checkboxEmail.Enabled = true;
                checkBoxCompany.Checked = _pdfSigner.SigCompanyVisible;
                checkBoxCompany.Enabled = true;
                cbChucVu.Enabled = true;
                checkBoxSignerPossition.Enabled = true;
                checkBoxSignerPossition.Checked = _pdfSigner.SigPositionVisible;
                // The position text is shown only when its flag is on; otherwise the combo is
                // emptied. `btApply_Click_1` later copies this text into both `ChucVu` and
                // `SignerPosition`.
                if (_pdfSigner.SigPositionVisible)
                {
                    cbChucVu.Text = _pdfSigner.SignerPosition;
                }
                else
                {
                    cbChucVu.Text = "";
                }
            }
        }

        /// <summary>
        /// `ckVisibleSig` must be set before `CheckBoxSignInfo` runs, because that method branches
        /// on the checkbox and resets the email checkbox set just above it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowSigInfo()
        {
            //Encypt
            ckEncrypt.Checked = _pdfSigner.IsEncyptFile;
            //Visible
            ckVisibleSig.Checked = _pdfSigner.SigVisible;
            //Email
            checkboxEmail.Checked = _pdfSigner.SigEmailVisible;
            //Info
            CheckBoxSignInfo();

            // TSA
            var url = _pdfSigner.TsaUrl;
            var username = _pdfSigner.TsaUsername;
            var password = _pdfSigner.TsaPassword;

            // TSA counts as configured only when the URL is non-empty. User name and password are
            // copied only when present, leaving the text boxes untouched otherwise. With no URL
            // the whole `tableTsa` panel is disabled and `ckTsa` is left as it was.
            if (!string.IsNullOrEmpty(url))
            {
                ckTsa.Checked = true;
                txtTsa.Text = url;
                if (!string.IsNullOrEmpty(username))
                {
                    txtUser.Text = username;
                }

                if (!string.IsNullOrEmpty(password))
                {
                    txtPass.Text = password;
                }
            }
            else
            {
                tableTsa.Enabled = false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowSigCoordinate()
        {
            // The page is clamped to the range 1 through page count. For example, a stored page of
            // 0 becomes 1, and a stored page of 9 in a 5-page document becomes 5.
            var page = _pdfSigner.page;
            checkBoxSigAllPages.Checked = _pdfSigner.sigAllPages;
            numPage.Value = page > 0 ? page : 1;
            int numPages = _pdfSigner.PdfReader.NumberOfPages;
            numPage.Value = numPage.Value < numPages ? numPage.Value : numPages;

            var llx = _pdfSigner.llx;
            var lly = _pdfSigner.lly;
            var urx = _pdfSigner.urx;
            var ury = _pdfSigner.ury;

            // The stored corners become an origin plus a size: llx 10, lly 10, urx 150, ury 75
            // gives width 140 and height 65.
            RectangleCustom cusRec = new RectangleCustom(llx, lly, urx - llx, ury - lly);
            Rectangle winRec = ConvertCusResToWinRec(cusRec);

            // From here `llx`, `lly`, `urx` and `ury` hold X, Y, Width and Height of the window
            // rectangle, not corners.
            llx = winRec.X;
            lly = winRec.Y;
            urx = winRec.Width;
            ury = winRec.Height;
            pdfPictureReview.SetCurrentRec(new Rectangle(llx, lly, urx, ury));
        }

        /// <summary>
        /// The combo index is taken directly from the `SigType` enum value, so the combo's item
        /// order has to match the enum's order.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowSigFormat()
        {
            //Template
            comboSig.SelectedIndex = (int)_pdfSigner.SigType;

            //SigTextSize
            txtBoxSigSize.Text = _pdfSigner.SigTextSize.ToString();
            checkBoxUpperCase.Checked = _pdfSigner.sigUpperCase;
            checkBoxTextBold.Checked = _pdfSigner.sigBold;
            checkBoxLabelSig.Checked = _pdfSigner.labelDescription;
            ckSigValidOption.Checked = _pdfSigner.ValidationOption;
            autoCheckBoxBoldAndLabel();
        }

        /// <summary>
        /// Reuses the add-signature button handler with null sender and args, and only when a
        /// visible signature is wanted.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitSignatureBox()
        {
            if (ckVisibleSig.Checked == true)
            {
                btAddNewSignature_Click(null, null);
            }
        }

        /// <summary>
        /// With no stored image, `ImageBase64Default` is used. The image is decoded, scaled to fit
        /// `SignaturePic` keeping its aspect, and saved to `ImageResizeBase64` before the page
        /// preview runs. Any exception is logged and swallowed, which also skips the preview.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Form1_Shown(object sender, EventArgs e)
        {
            try
            {
                //Image resize
                if (string.IsNullOrEmpty(_pdfSigner.ImageBase64))
                {
                    _pdfSigner.ImageBase64 = ImageBase64Default;
                }
                var data = Convert.FromBase64String(_pdfSigner.ImageBase64);
                MemoryStream streamBitmap = new MemoryStream(data);
                Bitmap bitmap = (Bitmap)Image.FromStream(streamBitmap);

                // The smaller of the two ratios makes the image fit both dimensions. For example,
                // a 200x100 box and a 400x100 image give scaleH 1 and scaleW 0.5, so the result is
                // 200x50.
                float ratio = GetImageScale(SignaturePic.Width, SignaturePic.Height, bitmap.Width, bitmap.Height);
                Bitmap img = ResizeBitmap(bitmap, (int)(bitmap.Width * ratio), (int)(bitmap.Height * ratio));

                // The image shown before is released once replaced, and the decoded one once the
                // resized copy stands in for it.
                Image oldImage = SignaturePic.Image;
                SignaturePic.Image = img;
                oldImage?.Dispose();

                ImageConverter _imageConverter = new ImageConverter();
                // The bytes are taken from the resized image, so `ImageResizeBase64` holds the
                // scaled copy while `ImageBase64` keeps the original.
                byte[] xByte = (byte[])_imageConverter.ConvertTo(img, typeof(byte[]));
                // `ResizeBitmap` returns the source itself when a scaled dimension rounds to zero.
                // In that case the decoded bitmap is the one on screen and must not be disposed.
                if (img != bitmap) bitmap.Dispose();

                _pdfSigner.ImageResizeBase64 = Convert.ToBase64String(xByte);

                PreviewPage(_pdfSigner, (int)numPage.Value);
            }
            catch (Exception ex)
            {
                Utils.LOG("Form1_Shown():==>", ex.Message);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Rectangle GetCurrentRectangle()
        {
            // The rectangle is in `pdfPictureReview` pixel coordinates, not PDF points.
            return pdfPictureReview.GetCurrentRec();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LoadConfig()
        {
            // Config values fill only fields that are null or empty, so values already set on
            // `_pdfSigner` take priority.
            var config = PrivoRio.Common.PdfCommon.GetConfigFromFile(_serial);
            if (config != null)
            {
                if (string.IsNullOrEmpty(_pdfSigner.ChucVu))
                {
                    _pdfSigner.ChucVu = config.ChucVu;
                }
                if(string.IsNullOrEmpty(_pdfSigner.SignerPosition))
                {
                    _pdfSigner.SignerPosition = config.SignerPosition;
                }
                if (string.IsNullOrEmpty(_pdfSigner.TsaUrl))
                {
                    _pdfSigner.TsaUrl = config.TsaUrl;
                }
                if (string.IsNullOrEmpty(_pdfSigner.TsaUsername))
                {
                    _pdfSigner.TsaUsername = config.TsaUsername;
                }
                if (string.IsNullOrEmpty(_pdfSigner.TsaPassword))
                {
                    _pdfSigner.TsaPassword = config.TsaPassword;
                }
                // A rectangle narrower or shorter than 10 units is reset to 10,10,150,75; for
                // example llx 100 and urx 105 give width 5 and trigger the reset. This check runs
                // only when a config was found.
                if (_pdfSigner.urx - _pdfSigner.llx < 10 || _pdfSigner.ury - _pdfSigner.lly < 10)
                {
                    Utils.LOG(Constant.CATEGORY, "Out of range, reset default");
                    _pdfSigner.llx = 10;
                    _pdfSigner.lly = 10;
                    _pdfSigner.urx = 150;
                    _pdfSigner.ury = 75;
                }
            }
            else
            {
                // With no config, only the visibility flags are switched on; TSA fields and the
                // rectangle stay as they are.
                Utils.LOG(Constant.CATEGORY, "Info is not SET, reset default");
                //Info
                _pdfSigner.SigVisible = true;
                _pdfSigner.SigSignerVisible = true;
                _pdfSigner.SigSigningTimeVisible = true;
                _pdfSigner.SigCompanyVisible = true;
                _pdfSigner.SigPositionVisible = true;
                _pdfSigner.SigEmailVisible = true;
            }
        }

        /// <summary>
        /// Preview the display size
        /// </summary>
        /// <param name="signer"></param>
        /// <param name="currentPage"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PreviewPage(PdfSigner signer, int currentPage)
        {
            PdfReader reader = signer.PdfReader;
            // The range of `numPage` is set before the page check, so it is updated even when the
            // requested page is rejected. An out-of-range page returns without changing
            // `_currentPage`.
            numPage.Maximum = reader.NumberOfPages;
            numPage.Minimum = 1;

            if (currentPage > reader.NumberOfPages || currentPage < 1)
            {
                return;
            }
            _currentPage = currentPage;
            numPage.Value = _currentPage;
            // Placeholder size; if reading the real size throws, the error is logged and nothing
            // is rendered.
            iTextSharp.text.Rectangle pageSize = new iTextSharp.text.Rectangle(100, 100, 100, 100);

            try
            {
                // iTextSharp's `GetPageSizeWithRotation` swaps width and height for pages rotated
                // 90 or 270 degrees, so the preview matches how the page is displayed.
                pageSize = reader.GetPageSizeWithRotation(Convert.ToInt32(numPage.Value));
            }
            catch (Exception e)
            {
                Utils.LOG("Rotation", e.Message);
                return;
            }

            ///Resize PdfReview dựa theo tỉ số kích thước pdf
            pdfPictureReview.Width = Convert.ToInt32(pageSize.Width);
            pdfPictureReview.Height = (int)pageSize.Height;
            pdfPictureReview.SetHeight((int)pageSize.Height);
            // The preview content follows the template: `DescOnly` shows text with no image,
            // `ImgAndDesc` and `ImgAndDescBottom` show both, and `ImgOnly` shows only the image.
            // Any other index keeps the previous values. The unresized `ImageBase64` is what gets
            // passed.
            if (comboSig.SelectedIndex == (int)PDF_SIG_TYPE.DescOnly)
            {
                pdfPictureReview.sContent = _pdfSigner.sigText;
                pdfPictureReview.sImange = "";
            }
            else if (comboSig.SelectedIndex == (int)PDF_SIG_TYPE.ImgAndDesc || comboSig.SelectedIndex == (int)PDF_SIG_TYPE.ImgAndDescBottom)
            {
                pdfPictureReview.sContent = _pdfSigner.sigText;
                pdfPictureReview.sImange = signer.ImageBase64;
            }
            else if (comboSig.SelectedIndex == (int)PDF_SIG_TYPE.ImgOnly)
            {
                pdfPictureReview.sContent = "";
                pdfPictureReview.sImange = signer.ImageBase64;
            }

            if (checkBoxTextBold.Checked)
            {
                // `sTextBold` takes the strings "true" or "false", not a bool.
                pdfPictureReview.sTextBold = "true";
            }
            else
            {
                pdfPictureReview.sTextBold = "false";
            }
            try
            {
                // Falls back to size 10 if reading `SigTextSize` throws.
                pdfPictureReview.iTextSize = _pdfSigner.SigTextSize;
            }
            catch (Exception)
            {
                pdfPictureReview.iTextSize = 10;
            }

            int top = pdfPictureReview.Parent.Height > pdfPictureReview.Height ? (pdfPictureReview.Parent.Height - pdfPictureReview.Height) / 4 : (pdfPictureReview.Height - pdfPictureReview.Parent.Height) / 4;
            // Centres the control when the parent is wider; for example parent 800 and control 595
            // give left 102. When the control is wider, the half-overflow is used as a positive
            // offset instead.
            int left = pdfPictureReview.Parent.Width > pdfPictureReview.Width ? (pdfPictureReview.Parent.Width - pdfPictureReview.Width) / 2 : (pdfPictureReview.Width - pdfPictureReview.Parent.Width) / 2;
            pdfPictureReview.Left = left;
            pdfPictureReview.Top = 10;
           
            //get scale pdf
            _originalW = pageSize.Width;
            _originalH = pageSize.Height;

            // The scroll area covers the larger of parent and control, plus 20 pixels of height.
            // `ShowPage` then replaces it with the control size plus 10.
            int h = pdfPictureReview.Parent.Height > pdfPictureReview.Height ? pdfPictureReview.Parent.Height : pdfPictureReview.Height;
            int w = pdfPictureReview.Parent.Width > pdfPictureReview.Width ? pdfPictureReview.Parent.Width : pdfPictureReview.Width;
            tableLayoutPanel26.AutoScrollMinSize = new System.Drawing.Size(w, h + 20);

            ShowPage(signer, currentPage);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void previewPanel_AutoSizeChanged(object sender, EventArgs e)
        {
            // Re-runs the whole of `Form1_Shown`, which decodes the image again and re-renders the
            // page, on every auto-size change unless the window is minimized.
            if (WindowState != FormWindowState.Minimized)
            {
                Form1_Shown(null, null);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowPage(PdfSigner signer, int currentPage)
        {
            // The PDFLibNet wrapper is built once from `signer.pdfBytes` and reused. Later calls,
            // even with another signer, render the document that was loaded first.
            if (_pdfWrapper == null)
            {
                _pdfWrapper = new PDFWrapper();
                MemoryStream streamPdf = new MemoryStream(signer.pdfBytes);
                _pdfWrapper.LoadPDF(streamPdf);
            }
            _pdfWrapper.CurrentPage = currentPage;
            _currentPage = currentPage;

            _pdfWrapper.RenderPage(pdfPictureReview.Handle);
            _pdfWrapper.RenderPage(IntPtr.Zero);

            // The bitmap takes the wrapper's page size in pixels at 100% zoom, and the page is
            // then drawn into it through a device context.
            Bitmap bitmap = new Bitmap(_pdfWrapper.PageWidth, _pdfWrapper.PageHeight);

            // Set the client bounds to the bitmap size
            _pdfWrapper.ClientBounds = new Rectangle(0, 0, _pdfWrapper.PageWidth, _pdfWrapper.PageHeight);

            // Leave the zoom at 100%
            _pdfWrapper.Zoom = 100d;

            // Get a graphics object from the bitmap
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                // Get the HDC
                IntPtr hdc = g.GetHdc();

                // Ask PDFLibNet to draw to the HDC
                try
                {
                    // `GetHdc` locks the `Graphics`, so `ReleaseHdc` runs in `finally` before the
                    // `Graphics` is disposed, even if drawing throws.
                    _pdfWrapper.DrawPageHDC(hdc);
                }
                finally
                {
                    // Release the HDC
                    g.ReleaseHdc();
                }
            }

            // Show the rendered bitmap; the page shown before is released
            Image oldImage = pdfPictureReview.Image;
            // The new page is set before the old image is disposed, so the control never holds a
            // disposed image.
            pdfPictureReview.Image = bitmap;
            oldImage?.Dispose();
            // The fixed rectangle is reset to the full bounds of the rendered image.
            pdfPictureReview._fixedRectange = new Rectangle(0, 0, pdfPictureReview.Image.Width, pdfPictureReview.Image.Height);

            // These are PDF points per preview pixel; a 595-point page in a 595-pixel control
            // gives 1.0. The send-date conversion in `btApply_Click_1` uses them.
            _scaleX = _originalW / pdfPictureReview.Width;
            _scaleY = _originalH / pdfPictureReview.Height;

            // The current rectangle is pulled back inside the preview unless every signature is
            // already applied, with all-pages mode always clamped.
            if (!CheckAllSignatureIsApply() || checkBoxSigAllPages.Checked)
            {
                Rectangle rec = pdfPictureReview.GetCurrentRec();
                //can't be out of bound
                if (rec.Y > pdfPictureReview.Height || (rec.Y + rec.Height) > pdfPictureReview.Height)
                {
                    // When the box's bottom passes the control's bottom, the box moves up until
                    // its bottom edge meets it; for example height 842 with Y 820 and box height
                    // 65 gives Y 777.
                    pdfPictureReview.SetCurrentRec(new Rectangle(rec.X, (pdfPictureReview.Height - rec.Height), rec.Width, rec.Height));
                }

                if (rec.X > pdfPictureReview.Width || (rec.X + rec.Width) > pdfPictureReview.Width)
                {
                    pdfPictureReview.SetCurrentRec(new Rectangle(pdfPictureReview.Width - rec.Width, rec.Y, rec.Width, rec.Height));
                }
            }

            int left = pdfPictureReview.Parent.Width > pdfPictureReview.Width ? (pdfPictureReview.Parent.Width - pdfPictureReview.Width) / 2 : (pdfPictureReview.Width - pdfPictureReview.Parent.Width) / 2;
            pdfPictureReview.Left = left;
            pdfPictureReview.Top = 10;

            // The scroll area is sized to the control plus a 10-pixel margin.
            tableLayoutPanel26.AutoScrollMinSize = new System.Drawing.Size(pdfPictureReview.Width + 10, pdfPictureReview.Height + 10);
        }

        /// <summary>
        /// Get current image scale
        /// </summary>
        /// <param name="boxWidth"></param>
        /// <param name="boxHeight"></param>
        /// <param name="oriWidth"></param>
        /// <param name="oriHeight"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static float GetImageScale(float boxWidth, float boxHeight, float oriWidth, float oriHeight)
        {
            // There is no guard for a zero original dimension here; callers pass decoded bitmap
            // sizes.
            float scaleH = boxHeight / oriHeight;
            float scaleW = boxWidth / oriWidth;
            return Math.Min(scaleH, scaleW);
        }

        /// <summary>
        /// Resize bitmap
        /// </summary>
        /// <param name="sourceBMP"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Bitmap ResizeBitmap(Bitmap sourceBMP, int width, int height)
        {
            // A new bitmap is made only when both sizes are positive; otherwise the same instance
            // comes back, so callers compare identity before disposing.
            if (width > 0 && height > 0)
            {
                Bitmap result = new Bitmap(width, height);
                using (Graphics g = Graphics.FromImage(result))
                {
                    g.DrawImage(sourceBMP, 0, 0, width, height);
                }
                return result;
            }
            else
                return sourceBMP;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public PdfSigner GetSignatureConfig()
        {
            // Returns the live shared object, not a copy, so callers see every change Apply made.
            return _pdfSigner;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ResizePanel()
        {
            // `Left` and `Top` are replaced by the `Location` set below, which centres the control
            // in `previewPanel`. For example, an 800x600 panel and a 595x842 control give (102,
            // -121).
            pdfPictureReview.Left = (pdfPictureReview.Parent.Width - pdfPictureReview.Width) / 2;
            pdfPictureReview.Top = 50;
            pdfPictureReview._fixedRectange = new Rectangle(0, 0, pdfPictureReview.Width, pdfPictureReview.Height);
            pdfPictureReview.Location = new Point(previewPanel.Width / 2 - pdfPictureReview.Size.Width / 2, previewPanel.Height / 2 - pdfPictureReview.Size.Height / 2);
            pdfPictureReview.Anchor = AnchorStyles.None;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void btApply_Click_1(object sender, EventArgs e)
        {
            // The pending-confirmation checks run in order, and the first one that matches shows
            // its message and stops. In that case nothing is written to `_pdfSigner` and the form
            // stays open.
            if (this.clickCheckDocNumber && btDoNumberApplyDocNumber)
            {
                MessageBox.Show(ALERT_DOC_NUMBER_CONFIRM, ALERT_FORM);
            }
            else if (this.clickCheckDocSendDate && btDoNumberApplySendDate)
            {
                MessageBox.Show(ALERT_DOC_SENDDATE_CONFIRM, ALERT_FORM);
            }
            else if (AnyCommentNotApplied())
            {
                MessageBox.Show(ALERT_NOTE_CONFIRM, ALERT_FORM);
            }
            else if (_listSignatureBox.Count > 1 && !CheckAllSignatureIsApply())
            {
                MessageBox.Show(ALERT_SIG_CONFIRM, ALERT_FORM);
            }
            else
            {
                //Replace all signature before exit winform
                ApplyAllSignBox();
                // PDF y runs upward from the bottom while screen y runs downward, so `lly` comes
                // from the gap below the box. With ratios of 1 and a box at X 400, Y 700, W 140, H
                // 65 in an 842-high control: llx 400, gap 842-700-65=77, lly 77, urx 540, ury 142.
                Rectangle winRec = pdfPictureReview.GetCurrentRec();
                float resizeRatioX = _originalW / pdfPictureReview.Width;
                float resizeRatioY = _originalH / pdfPictureReview.Height;

                //Kich thuoc tren man hinh == kich thuoc trong file pdf
                _pdfSigner.llx = (int)(winRec.X * resizeRatioX);

                int desHeight = pdfPictureReview.Height - winRec.Y - winRec.Height;
                _pdfSigner.lly = (int)(desHeight * resizeRatioY);
                _pdfSigner.urx = _pdfSigner.llx + (int)(winRec.Width * resizeRatioX);
                _pdfSigner.ury = _pdfSigner.lly + (int)(winRec.Height * resizeRatioY);
                // A page value of zero or less is stored as page 1.
                _pdfSigner.page = (int)numPage.Value > 0 ? (int)numPage.Value : 1;

                //TSA
                if (ckTsa.Checked)
                {
                    _pdfSigner.TsaUrl = txtTsa.Text.Trim();
                    _pdfSigner.TsaUsername = txtUser.Text.Trim();
                    _pdfSigner.TsaPassword = txtPass.Text.Trim();
                }
                else
                {
                    _pdfSigner.TsaUrl = null;
                }

                //Encypt
                if (!string.IsNullOrEmpty(_password))
                {
                    _pdfSigner.EncryptPassword = _password;
                }
                else
                {
                    _pdfSigner.IsEncyptFile = false;
                }

                //Visible
                _pdfSigner.SigVisible = ckVisibleSig.Checked;
                _pdfSigner.SigSignerVisible = checkBoxSigner.Checked;
                _pdfSigner.SigSigningTimeVisible = checkBoxSigningTime.Checked;
                _pdfSigner.SigCompanyVisible = checkBoxCompany.Checked;
                _pdfSigner.SigEmailVisible = checkboxEmail.Checked;
                _pdfSigner.SigPositionVisible = checkBoxSignerPossition.Checked;
                // `ChucVu` and `SignerPosition` both take the combo's text, so the two stay equal
                // after Apply.
                _pdfSigner.ChucVu = cbChucVu.Text != null ? cbChucVu.Text : "";
                _pdfSigner.SignerPosition = _pdfSigner.ChucVu;
                

                //Format
                _pdfSigner.labelDescription = checkBoxLabelSig.Checked;
                _pdfSigner.sigUpperCase = checkBoxTextBold.Checked;
                _pdfSigner.sigBold = checkBoxTextBold.Checked;
                _pdfSigner.sigUpperCase = checkBoxUpperCase.Checked;
                _pdfSigner.SigType = (PDF_SIG_TYPE)comboSig.SelectedIndex;
                _pdfSigner.ValidationOption = ckSigValidOption.Checked;

                try
                {
                    // Non-numeric text in the size box falls back to 10.
                    _pdfSigner.SigTextSize = int.Parse(txtBoxSigSize.Text);
                }
                catch (Exception)
                {
                    _pdfSigner.SigTextSize = 10;
                }

                // The comment font size is taken from the preview control's document-number text
                // size.
                _pdfSigner.commentFontSize = pdfPictureReview.DocNumTextSize;

                //Document Number Service
                //title
                _pdfSigner.isUseDocumentNumber = checkBoxDocNumber.Checked;
                // `DocSendDateHeight` is first set here to half the document-number box height,
                // and the send-date branch below builds on that value. When the document number is
                // off, the send-date calculation starts from whatever value was held before. For
                // example, a box height of 40 gives 20, and a date height of 16 at scale 1 then
                // gives (20-8)*1 = 12.
                if (checkBoxDocNumber.Checked)
                {
                    _pdfSigner.docNumberItalic = checkBoxDocNumberItalic.Checked;
                    _pdfSigner.DocNumberText = pdfPictureReview.DocNumber;
                    _pdfSigner.DocNumberRec.page = pdfPictureReview.DocNumberPage;
                    _docNumberSizeF = pdfPictureReview._docNumberSizeF;
                    _pdfSigner.DocSendDateHeight = (float)pdfPictureReview.GetCurrentRecDocNumber().Height / 2;
                }
                else {
                    _pdfSigner.DocNumberText = "";
                }
                //datetime
                _pdfSigner.isUseDocSendDate = checkBoxDocSendDate.Checked;
                if (checkBoxDocSendDate.Checked)
                {
                    // The flag is overwritten with whether the date position was actually placed
                    // on the preview, so ticking the checkbox alone is not enough.
                    _pdfSigner.isUseDocSendDate = pdfPictureReview._isDocSendDateSet;
                    _pdfSigner.docDateItalic = checkBoxDocDateItalic.Checked;
                    _pdfSigner.DocSendDateText = pdfPictureReview.DocSendDate;
                    _pdfSigner.DocSendDateRec.page = pdfPictureReview.DocSendDatePage;
                    _pdfSigner.DocSendDateHeight = (_pdfSigner.DocSendDateHeight - pdfPictureReview._docSendDateSizeF.Height / 2) * _scaleY;
                    // These widths are converted from preview pixels to PDF points with `_scaleX`.
                    _pdfSigner._docSendDate_DateWidth = pdfPictureReview._docSendDate_DateWidth * _scaleX;
                    _pdfSigner.DocSendDateWidth = (pdfPictureReview._docSendDateSizeF.Width) * _scaleX;
                }
                else {
                    _pdfSigner.DocSendDateText = "";
                }

                _pdfSigner.sigAllPages = checkBoxSigAllPages.Checked;

                //ADD for signature box
                try
                {
                    // Falls back to size 14 if reading the numeric control throws.
                    _pdfSigner.DocNumberSize = (int)numericDocNumSize.Value;
                }
                catch (Exception)
                {
                    _pdfSigner.DocNumberSize = 14;
                }
                
                // Preview coordinates are converted to PDF coordinates here only when there is
                // exactly one box and it is not yet confirmed.
                if (_listSignatureBox.Count == 1 && !_listSignatureBox[0].isConfirm)
                {
                    RectangleCustom recCubox = ConvertCmtBoxRectangle(_listSignatureBox[0].rectangle);
                    _listSignatureBox[0].llx = recCubox.llx;
                    _listSignatureBox[0].lly = recCubox.lly;
                    _listSignatureBox[0].urx = recCubox.urx;
                    _listSignatureBox[0].ury = recCubox.ury;
                }
                _pdfSigner.listSignature = _listSignatureBox;
                ///ADD for comment, signature cube

                if (_listCommentBox == null || _listCommentBox.Count == 0)
                {
                    _pdfSigner.listComment = null;
                }
                else if (_listCommentBox != null && _listCommentBox.Count > 0)
                {
                    //Using for signing
                    List<Common.Comment> listCmt = new List<Common.Comment>();
                    foreach (PrivoRio.Common.CommentBox cb in _listCommentBox)
                    {
                        RectangleCustom recCubox = ConvertCmtBoxRectangle(cb.rectangle);

                        Comment cmt = new Comment()
                        {
                            Description = cb.text,
                            commentFontSize = cb.commentFontSize,
                            OnlyDescription = true,
                            llx = (int)recCubox.llx,
                            lly = (int)recCubox.lly,
                            urx = (int)recCubox.urx,
                            ury = (int)recCubox.ury,
                            page = cb.page,
                            commentItalic = cb.commentItalic,
                            commentBold = cb.commentBold
                        };
                        listCmt.Add(cmt);
                    }
                    _pdfSigner.listComment = listCmt;
                }
                
                // The steps after `Close` still run once it returns, so `IsApplyConfig` and the
                // saved file are set after the form begins closing.
                Close();

                IsApplyConfig = true;

                //Reset
                _listCommentBox = new List<CommentBox>();

                //Save config to file
                PdfSigner loadSigner = new PdfSigner();
                loadSigner = _pdfSigner.Clone();
                loadSigner.pdfBytes = null;
                loadSigner.InputStream = null;
                loadSigner.PdfReader = null;
                loadSigner.SigningTime = null;
                loadSigner.listComment = null;
                loadSigner.isUseDocSendDate = false;
                loadSigner.isUseDocumentNumber = false;
                loadSigner.DocNumberText = "";
                loadSigner.DocumentNumber = "";
                loadSigner.DocNumberRec = new RectangleCustom(
                                            pdfPictureReview.GetCurrentRecDocNumber().X,
                                            pdfPictureReview.GetCurrentRecDocNumber().Y,
                                            pdfPictureReview.GetCurrentRecDocNumber().Width,
                                            pdfPictureReview.GetCurrentRecDocNumber().Height
                                            );
                loadSigner.DocSendDateText = "";
                loadSigner.DocumentDate = "";
                loadSigner.DocSendDateRec = new RectangleCustom(
                                            pdfPictureReview.GetCurrentRecDocSendDate().X,
                                            pdfPictureReview.GetCurrentRecDocSendDate().Y,
                                            pdfPictureReview.GetCurrentRecDocSendDate().Width,
                                            pdfPictureReview.GetCurrentRecDocSendDate().Height
                                            );
                // The email is removed from the saved copy whenever it is not shown on the
                // signature.
                if (!_pdfSigner.SigEmailVisible)
                {
                    //Email is locked. If unlock, please remove down line.
                    loadSigner.signedEmail = null;
                }

                string json = JsonConvert.SerializeObject(loadSigner);

                // The folder sits under the roaming AppData path and is created if it is missing.
                // The file name includes `_serial`.
                string folderDNTN_Local = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\DJ\\CKY";
                if (!Directory.Exists(folderDNTN_Local))
                {
                    Directory.CreateDirectory(folderDNTN_Local);
                }

                Common.FileUtils.WriteFileFromByte(Encoding.UTF8.GetBytes(json), folderDNTN_Local + "\\pdf-sig-param-" + _serial + ".config");
              
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ckVisibleSig_CheckedChanged(object sender, EventArgs e)
        {
            // Enables or disables the four detail checkboxes without unchecking them, unlike
            // `CheckBoxSignInfo`. The position checkbox and `cbChucVu` are left as they are.
            checkBoxSigner.Enabled = ckVisibleSig.Checked;
            checkBoxSigningTime.Enabled = ckVisibleSig.Checked;
            checkBoxCompany.Enabled = ckVisibleSig.Checked;
            checkboxEmail.Enabled = ckVisibleSig.Checked;
            pdfPictureReview.ShowRecSignature(ckVisibleSig.Checked);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void rbTopRight_CheckedChanged(object sender, EventArgs e)
        {
            // Runs on every state change of this button, checked or unchecked, and calls
            // `SetLocation` for its corner each time.
            pdfPictureReview.SetLocation(SIG_LOCATION.TopRight);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void rbTopLeft_CheckedChanged(object sender, EventArgs e)
        {
            pdfPictureReview.SetLocation(SIG_LOCATION.TopLeft);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void rbBottomRight_CheckedChanged(object sender, EventArgs e)
        {
            pdfPictureReview.SetLocation(SIG_LOCATION.BottomRight);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void rbBottomleft_CheckedChanged(object sender, EventArgs e)
        {
            pdfPictureReview.SetLocation(SIG_LOCATION.BottomLeft);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void btCancel_Click(object sender, EventArgs e)
        {
            // Only the flag and the form are touched; changes `LoadConfig` already made to
            // `_pdfSigner` remain.
            IsApplyConfig = false;
            Close();
        }
    }
}
