/*
 * Builds the visible signature text, keeps the page preview in step with the chosen page, and
 * converts rectangles between preview-control pixels and PDF coordinates for signatures, comment
 * boxes and the document-number box. Checkbox and combo handlers call setSigDesc, which builds the
 * text and writes it to both the preview label lbMota and _pdfSigner.sigText, and then call
 * Form1_Shown to redraw. Page buttons change numPage, whose ValueChanged handler renders the page,
 * so numPage is the single path to a page change. Rotation and image selection write their results
 * into the shared _pdfSigner, which later signing reads. The document-number button switches
 * between an edit mode and a confirmed mode, and only the confirmed mode stores the box
 * coordinates on _pdfSigner.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using iTextSharp.text;
using iTextSharp.text.pdf;
using PrivoRio.Properties;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using VnptHashSignatures.Pdf;
using System.IO;
using System.Threading;
using Org.BouncyCastle.X509;
using System.Text.RegularExpressions;
using PrivoRio.Common;
using static PrivoRio.Common.CommentUtil;
using System.Runtime.CompilerServices;
using System.IO.Compression;
using Rectangle = System.Drawing.Rectangle;
using Font = System.Drawing.Font;
using Image = System.Drawing.Image;

namespace PrivoRio
{
    public partial class PdfAdvancedOption : Form
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PdfAdvancedOption_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Clears the applied-config flag and drops all comment boxes, so reopening the form
            // starts with no pending comments. Invalidate(true) also repaints child controls.
            IsApplyConfig = false;
            _listCommentBox = new List<CommentBox>();
            this.Invalidate(true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void setSigDesc()
        {
            // Picks the labelled or unlabelled builder, optionally upper-cases the result, and
            // sets the label font to size 10 bold or regular. The same string goes to lbMota and
            // _pdfSigner.sigText, so the preview and the signed output never differ.
            string sigDescriptions = "";
            if (checkBoxLabelSig.Checked)
            {
                sigDescriptions = getSigDescription(_pdfSigner);
            }
            else
            {
                sigDescriptions = getSigDescriptionWithoutLabel(_pdfSigner);
            }
            
            if (checkBoxUpperCase.Checked)
            {
                sigDescriptions = sigDescriptions.ToUpper();
            }
            if (checkBoxTextBold.Checked)
            {
                lbMota.Font = new Font(lbMota.Font.Name, 10, FontStyle.Bold);
            }
            else
            {
                lbMota.Font = new Font(lbMota.Font.Name, 10, FontStyle.Regular);
            }
           
            lbMota.Text = sigDescriptions;
            _pdfSigner.sigText = sigDescriptions;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string getSigDescription(PdfSigner pdfSigner)
        {
            // These fallback labels stay in use when a dictionary lookup fails. The assignments
            // run in order, so any labels read before a throwing key keep their translated values,
            // and later ones keep these defaults.
            string bySRC = "K√Ω b·ªüi", emailSRC = "Email", companySRC = "C∆° quan", positionSRC = "Ch·ª©c v·ª•", signingAtSRC = "K√Ω l√∫c";
            try
            {
                bySRC = _languageOption.LANGUAGE_DICT["label_signed_by"];
                emailSRC = _languageOption.LANGUAGE_DICT["label_email"];
                companySRC = _languageOption.LANGUAGE_DICT["label_company"];
                positionSRC = _languageOption.LANGUAGE_DICT["label_position"];
                signingAtSRC = _languageOption.LANGUAGE_DICT["label_time"];
            }
            catch (Exception)
            {

            }
            // A non-empty sigOULabel replaces the position caption in the text and also on the
            // form's labelPosition control.
            if (!string.IsNullOrEmpty(pdfSigner.sigOULabel))
            {
                positionSRC = pdfSigner.sigOULabel;
                labelPosition.Text = positionSRC;
            }
            // Fields are appended in a fixed order: signer, email, company, position, time. Each
            // field is added only when its checkbox is ticked and its value is non-empty, and "; "
            // separates fields after the first. For example, with only signer X and email Y
            // present, the result is "<signed-by label>: X; <email label>: Y".
            string textHienThiSigne = "";
            if (checkBoxSigner.Checked && !string.IsNullOrEmpty(pdfSigner.signedBy))
            {
                textHienThiSigne = bySRC + ": " + pdfSigner.signedBy;
            }

            if (checkboxEmail.Checked && !string.IsNullOrEmpty(pdfSigner.signedEmail))
            {
                if (string.IsNullOrEmpty(textHienThiSigne))
                {
                    textHienThiSigne = emailSRC + ": " + pdfSigner.signedEmail;
                }
                else
                {
                    textHienThiSigne = textHienThiSigne + "; " + emailSRC + ": " + pdfSigner.signedEmail;
                }
            }
            if (checkBoxCompany.Checked && !string.IsNullOrEmpty(pdfSigner.signedCompany))
            {
                if (string.IsNullOrEmpty(textHienThiSigne))
                {
                    textHienThiSigne = companySRC + ": " + pdfSigner.signedCompany;
                }
                else
                {
                    textHienThiSigne = textHienThiSigne + "; " + companySRC + ": " + pdfSigner.signedCompany;
                }

            }
            if (checkBoxSignerPossition.Checked)
            {
                // The position value comes from the cbChucVu combo text, not from pdfSigner.
                if (!string.IsNullOrEmpty(cbChucVu.Text))
                {
                    if (string.IsNullOrEmpty(textHienThiSigne))
                    {
                        textHienThiSigne = positionSRC + ": " + cbChucVu.Text;
                    }
                    else
                    {
                        textHienThiSigne = textHienThiSigne + "; " + positionSRC + ": " + cbChucVu.Text;
                    }
                }
            }
            if (checkBoxSigningTime.Checked && !string.IsNullOrEmpty(pdfSigner.signedOn))
            {
                if (string.IsNullOrEmpty(textHienThiSigne))
                {
                    textHienThiSigne = signingAtSRC + ": " + pdfSigner.signedOn;
                }
                else
                {
                    textHienThiSigne = textHienThiSigne + "; " + signingAtSRC + ": " + pdfSigner.signedOn;
                }
            }
            return textHienThiSigne;

        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string getSigDescriptionWithoutLabel(PdfSigner pdfSigner)
        {
            // Works like getSigDescription but emits bare values, such as "X; Y" for signer X and
            // email Y, in the same order with the same "; " separator.
            string textHienThiSigne = "";
            if (checkBoxSigner.Checked && !string.IsNullOrEmpty(pdfSigner.signedBy))
            {
                textHienThiSigne = pdfSigner.signedBy;
            }

            if (checkboxEmail.Checked && !string.IsNullOrEmpty(pdfSigner.signedEmail))
            {
                if (string.IsNullOrEmpty(textHienThiSigne))
                {
                    textHienThiSigne = pdfSigner.signedEmail;
                }
                else
                {
                    textHienThiSigne = textHienThiSigne + "; " + pdfSigner.signedEmail;
                }
            }
            if (checkBoxCompany.Checked && !string.IsNullOrEmpty(pdfSigner.signedCompany))
            {
                if (string.IsNullOrEmpty(textHienThiSigne))
                {
                    textHienThiSigne = pdfSigner.signedCompany;
                }
                else
                {
                    textHienThiSigne = textHienThiSigne + "; " + pdfSigner.signedCompany;
                }

            }
            // As in the label form, the position is added only while checkBoxSignerPossition is
            // ticked and cbChucVu has text.
            if (checkBoxSignerPossition.Checked && !string.IsNullOrEmpty(cbChucVu.Text))
            {
                if (string.IsNullOrEmpty(textHienThiSigne))
                {
                    textHienThiSigne = cbChucVu.Text;
                }
                else
                {
                    textHienThiSigne = textHienThiSigne + "; " + cbChucVu.Text;
                }

            }
            if (checkBoxSigningTime.Checked && !string.IsNullOrEmpty(pdfSigner.signedOn))
            {
                if (string.IsNullOrEmpty(textHienThiSigne))
                {
                    textHienThiSigne = pdfSigner.signedOn;
                }
                else
                {
                    textHienThiSigne = textHienThiSigne + "; " + pdfSigner.signedOn;
                }
            }
            return textHienThiSigne;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void comboSig_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The text is rebuilt before the layout changes, so Form1_Shown renders the current
            // description.
            setSigDesc();
            // The current signature rectangle is saved here and written back in each case, so
            // switching the signature type keeps the box's position and size.
            Rectangle recOld = pdfPictureReview._currentRectange;
            switch (comboSig.SelectedIndex)
            {
                case (int)Signatures.PDF_SIG_TYPE.DescOnly:
                    {
                        // In description-only mode the image is hidden and the image settings
                        // panel is disabled.
                        SignaturePic.Visible = false;
                        lbMota.Visible = true;
                        tableLayoutImage.Enabled = false;
                        lbMota.TextAlign = ContentAlignment.MiddleLeft;
                        pdfPictureReview._currentRectange = recOld;
                        pdfPictureReview._isSigTextBottom = false;
                        break;
                    }
                case (int)Signatures.PDF_SIG_TYPE.ImgAndDesc:
                    {
                        SignaturePic.Visible = true;
                        lbMota.Visible = true;
                        tableLayoutImage.Enabled = true;
                        // Every image-bearing mode unchecks ckSigValidOption.
                        ckSigValidOption.Checked = false;
                        pdfPictureReview._currentRectange = recOld;
                        
                        pdfPictureReview._isSigTextBottom = false;
                        lbMota.TextAlign = ContentAlignment.MiddleLeft;
                        Form1_Shown(null, null);
                        break;
                    }
                case (int)Signatures.PDF_SIG_TYPE.ImgOnly:
                    {

                        SignaturePic.Visible = true;
                        lbMota.Visible = false;
                        tableLayoutImage.Enabled = true;
                        ckSigValidOption.Checked = false;
                        pdfPictureReview._isSigTextBottom = false;
                        pdfPictureReview._currentRectange = recOld;
                        Form1_Shown(null, null);
                        break;
                    }
                case (int)Signatures.PDF_SIG_TYPE.ImgAndDescBottom:
                    {

                        SignaturePic.Visible = true;
                        lbMota.Visible = true;
                        tableLayoutImage.Enabled = true;
                        ckSigValidOption.Checked = false;
                        pdfPictureReview._currentRectange = recOld;
                        // This is the only case that sets _isSigTextBottom to true. Each of the
                        // other cases clears it.
                        pdfPictureReview._isSigTextBottom = true;
                        lbMota.TextAlign = ContentAlignment.MiddleLeft;
                        Form1_Shown(null, null);
                        break;
                    }
            }

            // This call runs for every index, including indices outside the four cases, so the
            // three image cases redraw twice.
            Form1_Shown(null, null);

        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetSignatureText()
        {
            // Returns a multi-line template whose placeholders (@signerName, @companyName, @email,
            // @signerDate) stand in for values. The first line is always present. The signer
            // placeholder is added to it only when checkBoxSigner is ticked, and company, email
            // and date each add a new line in that order.
            string returnText = "";

            returnText = "ƒê∆∞·ª£c k√Ω b·ªüi:";
            if (checkBoxSigner.Checked)
            {
                returnText = "ƒê∆∞·ª£c k√Ω b·ªüi: @signerName";
            }
            if (checkBoxCompany.Checked)
            {
                returnText += @"
C∆° quan: @companyName";
            }
            if (checkboxEmail.Checked)
            {
                returnText += @"
Email: @email";
            }
            if (checkBoxSigningTime.Checked)
            {
                returnText += @"
K√Ω ng√†y: @signerDate";
            }
            return returnText;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void checkBoxSigner_CheckedChanged(object sender, EventArgs e)
        {
            // The four field checkboxes share this sequence: label/bold adjustment, then
            // rebuilding the text, then redrawing.
            autoCheckBoxBoldAndLabel();
            setSigDesc();
            Form1_Shown(null, null);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void checkBoxSigningTime_CheckedChanged(object sender, EventArgs e)
        {
            autoCheckBoxBoldAndLabel();
            setSigDesc();
            Form1_Shown(null, null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void checkBoxCompany_CheckedChanged(object sender, EventArgs e)
        {
            autoCheckBoxBoldAndLabel();
            setSigDesc();
            Form1_Shown(null, null);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void checkboxEmail_CheckedChanged(object sender, EventArgs e)
        {
            autoCheckBoxBoldAndLabel();
            setSigDesc();
            Form1_Shown(null, null);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void autoCheckBoxBoldAndLabel()
        {
            if (!checkboxEmail.Checked && !checkBoxCompany.Checked 
                && !checkBoxSigningTime.Checked
                && string.IsNullOrEmpty(cbChucVu.Text)
                && checkBoxSigner.Checked)
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void btPrev_Click(object sender, EventArgs e)
        {
            // Page numbers start at 1, so Prev does nothing on page 1. Setting numPage.Value
            // raises numPage_ValueChanged, which renders the page. _currentPage itself is not
            // changed in this handler.
            if ((_currentPage - 1) > 0)
            {
                pdfPictureReview.CurrentPage = _currentPage - 1;
                numPage.Value = _currentPage - 1;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void btNext_Click(object sender, EventArgs e)
        {
            // Next is allowed only while a following page exists. For example, on page 5 of 5, 5
            // >= 6 is false.
            if (_pdfSigner.PdfReader.NumberOfPages >= _currentPage + 1)
            {
                pdfPictureReview.CurrentPage = _currentPage + 1;
                numPage.Value = _currentPage + 1;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void btRotate_Click(object sender, EventArgs e)
        {
            PdfDictionary page = _pdfSigner.PdfReader.GetPageN(_currentPage);
            PdfNumber rotate = page.GetAsNumber(PdfName.Rotate);
            // The page turns clockwise by 90 degrees. A missing /Rotate counts as 0, giving 90,
            // and 270 wraps to (270 + 90) % 360 = 0.
            int rotation = (rotate == null) ? 90 : (rotate.IntValue + 90) % 360;
            page.Put(PdfName.Rotate, new PdfNumber(rotation));

            // The change is made on the reader's in-memory page dictionary. Stamping writes it out
            // to TEMP_FILE, and the reader is then closed and reopened from that file, so the
            // reader and pdfBytes both hold the rotated document.
            FileStream fs = new FileStream(TEMP_FILE, FileMode.Create, FileAccess.Write, FileShare.None);
            PdfStamper stamper = new PdfStamper(_pdfSigner.PdfReader, fs);
            stamper.Close();
            _pdfSigner.PdfReader.Close();
            MemoryStream stream = new MemoryStream(FileUtils.ReadFileToByte(TEMP_FILE));
            _pdfSigner.PdfReader = new PdfReader((Stream)stream);
            _pdfSigner.pdfBytes = FileUtils.ReadFileToByte(TEMP_FILE);
            // The wrapper is cleared before previewPanel_AutoSizeChanged is called to lay out and
            // redraw the preview for the new page geometry.
            _pdfWrapper = null;
            previewPanel_AutoSizeChanged(sender, e);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void previewPanel_MouseHover(object sender, EventArgs e)
        {
            // Focus moves to the preview panel on hover so that it receives mouse-wheel scrolling.
            previewPanel.Focus();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void pdfPictureReview_MouseHover(object sender, EventArgs e)
        {
            previewPanel.Focus();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void btFileAnh_Click(object sender, EventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = @"·∫¢nh(*.BMP;*.JPG;*.GIF,*.PNG,*.TIFF) |*.BMP;*.JPG;*.GIF;*.PNG;*.TIFF|png (*.png) | *.png| All files(*.*) | *.*";
            openFileDialog.Title = @"X√°c ƒë·ªãnh t·ªáp ·∫£nh";
            string fileName = null;

            // The dialog runs on its own STA thread, which the common dialogs require. Join blocks
            // the UI thread until the dialog closes, so fileName is set before it is read. TopMost
            // is turned off while the dialog is open so the dialog is not hidden behind this form.
            List<Thread> threads = new List<Thread>();
            this.TopMost = false;
            Thread t = new Thread(new ParameterizedThreadStart( (obj) =>
            {
                DialogResult dialogResult = openFileDialog.ShowDialog();
                if (dialogResult == DialogResult.OK)
                {
                    // Multiselect is not enabled here, so this loop yields at most one name. If it
                    // did yield several, the last would win.
                    foreach (string fs in openFileDialog.FileNames)
                    {
                        fileName = fs;
                    }
                }
                else if (dialogResult == DialogResult.Cancel) return;
            }));
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            threads.Add(t);
            foreach (Thread ts in threads) ts.Join();
            this.TopMost = true;
            if (fileName != null)
            {
                Bitmap bImage = new Bitmap(fileName);
                // The preview copy is scaled by GetImageScale to fit the SignaturePic box, while
                // ImageSig keeps the full-size original.
                float ratio = GetImageScale(SignaturePic.Width, SignaturePic.Height, bImage.Width, bImage.Height);
                Bitmap bImageR = ResizeBitmap(bImage, (int)(bImage.Width * ratio), (int)(bImage.Height * ratio));

                ImageSig = bImage;
                SignaturePic.Image = bImageR;
                
                // Both the original and the resized bitmap are stored on _pdfSigner as Base64
                // strings, via ImageConverter, for use when signing.
                ImageConverter converter = new ImageConverter();
                byte[] imageBytes = (byte[])converter.ConvertTo(bImage, typeof(byte[]));
                _pdfSigner.ImageBase64 = Convert.ToBase64String(imageBytes);

                byte[] imageBytesResize = (byte[])converter.ConvertTo(bImageR, typeof(byte[]));
                _pdfSigner.ImageResizeBase64 = Convert.ToBase64String(imageBytesResize);


                Form1_Shown(null, null);
            }
        }

     

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void btClearIm_Click(object sender, EventArgs e)
        {
            // Only the picture box and ImageSig are cleared. The Base64 strings on _pdfSigner keep
            // their last values.
            SignaturePic.Image = null;
            ImageSig = null;
            
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ckTsa_CheckedChanged(object sender, EventArgs e)
        {
            tableTsa.Enabled = ckTsa.Checked;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ckEncrypt_CheckedChanged(object sender, EventArgs e)
        {
            // The flag follows the checkbox in both directions. Checking it also opens a modal
            // PdfEncryptForm owned by this form.
            _pdfSigner.IsEncyptFile = ckEncrypt.Checked;
            if (ckEncrypt.Checked)
            {               
                PdfEncryptForm option = new PdfEncryptForm(this);
                option.StartPosition = FormStartPosition.CenterParent;
                option.ShowDialog(this); 
            }
           
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetCkEncrypt(bool state)
        {
            // Assigning Checked raises ckEncrypt_CheckedChanged when the value differs, so
            // _pdfSigner.IsEncyptFile follows the new state.
            ckEncrypt.Checked = state;           
            this.Invalidate(true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void numPage_ValueChanged(object sender, EventArgs e)
        {
            // This is the common end point for page changes: the preview control's page, the
            // rendered page and the signature name are updated together.
            pdfPictureReview.CurrentPage = (int)numPage.Value;
            PreviewPage(_pdfSigner, (int)numPage.Value);
            UpdateSignatureName();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public RectangleCustom ConvertRectangle(Rectangle rec)
        {
            // Scales preview pixels to PDF units and flips the y axis, because the window origin
            // is top-left and PDF's origin is bottom-left. For example, with rec (10, 20, 100,
            // 40), a control height of 800 and both scales at 0.75: llx = 7.5, lly = (800 - 20 -
            // 40) * 0.75 = 555, urx = 82.5, ury = 585.
            float llx = rec.X * _scaleX;
            float lly = (pdfPictureReview.Height - rec.Y - rec.Height) * _scaleY;
            float urx = llx + rec.Width * _scaleX;
            float ury = lly + rec.Height * _scaleY;

            return new RectangleCustom(llx, lly, urx, ury);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public RectangleCustom ConvertCmtBoxRectangle(Rectangle rec)
        {
            // Uses the same arithmetic as ConvertRectangle, kept as a separate entry point for
            // comment boxes.
            float llx = rec.X * _scaleX;
            float lly = (pdfPictureReview.Height - rec.Y - rec.Height) * _scaleY;
            float urx = llx + rec.Width * _scaleX;
            float ury = lly + rec.Height * _scaleY;

            return new RectangleCustom(llx, lly, urx, ury);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public RectangleCustom ConvertCmtBoxRectangle(Rectangle rec, SizeF textSizeF)
        {
            float llx = rec.X * _scaleX;
            float lly = (pdfPictureReview.Height - rec.Y - rec.Height) * _scaleY;
            float urx = llx + rec.Width * _scaleX;
            float ury = lly + rec.Height * _scaleY;
            // The converted box is moved down while keeping its height, so it is positioned by the
            // measured text height. For example, with recH = 30, a text height of 15 and scaleY =
            // 0.75, the shift is 30 - 15 / 0.75 - 1 = 9, so lly goes from 555 to 546 and ury from
            // 585 to 576.
            float recH = ury - lly;
            lly = lly - (recH - textSizeF.Height / _scaleY - 1);
            ury = ury - (recH - textSizeF.Height / _scaleY - 1);
            return new RectangleCustom(llx, lly, urx, ury);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Rectangle ConvertCusResToWinRec(RectangleCustom rec)
        {
            // Here urx and ury are read as width and height in PDF units, not as corner
            // coordinates. For example, with llx = 75, lly = 300, urx = 150, ury = 60, scale 0.75
            // and a control height of 800: x = 100, y = 800 - 400 - 80 = 320, w = 200, h = 80.
            float x = rec.llx / _scaleX;
            float y = pdfPictureReview.Height - rec.lly / _scaleY - rec.ury / _scaleY;
            float h = rec.ury / _scaleY;
            float w = rec.urx / _scaleX;
            return new Rectangle((int)x, (int)y, (int)w, (int)h);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Rectangle ConvertCusResToWinRec_Sig(RectangleCustom rec)
        {
            float x = rec.llx / _scaleX;
            float y = pdfPictureReview.Height - rec.lly / _scaleY - rec.ury / _scaleY;
            // Unlike ConvertCusResToWinRec, the width and height are taken as they are, without
            // scaling, so they must already be in preview pixels.
            float h = rec.ury;
            float w = rec.urx;
            return new Rectangle((int)x, (int)y, (int)w, (int)h);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Rectangle ConvertCusResToRecCmtBox(RectangleCustom rec)
        {
            float x = rec.llx / _scaleX;
            // The larger of ury and lly is treated as the top edge, so the result is the same
            // whichever order the corners come in. For example, with lly = 585, ury = 555, scaleY
            // = 0.75 and a control height of 800: y = 800 - 780 = 20 and h = 30 / 0.75 = 40.
            float y = rec.ury > rec.lly ? rec.ury : rec.lly;
            y = pdfPictureReview.Height - y / _scaleY;
            float h = rec.ury > rec.lly ? (rec.ury - rec.lly) / _scaleY : (rec.lly - rec.ury) / _scaleY;
            float w = (rec.urx - rec.llx) / _scaleX;
            return new Rectangle((int)x, (int)y, (int)w, (int)h);
            
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void btDocNumber_Click(object sender, EventArgs e)
        {
            // ApplyAll gets the first say. When it returns false, the mode does not change.
            if (!ApplyAll((Button)sender)) return;
            bool isIcCorrect = CompareBitmapsFast((Bitmap)btDocNumber.Image, Resources.correct_symbol);
            // btDoNumberApplyDocNumber true means the box is being edited and this click confirms
            // it. False means it is confirmed and this click reopens editing.
            if (btDoNumberApplyDocNumber)
            {
                if (string.IsNullOrEmpty(textBoxDocumentNumber.Text))
                {
                    MessageBox.Show(ALERT_DOC_NUMBER_CONFIRM, ALERT_FORM);
                }
                else
                {
                    // Confirming pins the box to the current page, locks the text field and
                    // re-enables the send date, new signature and comment controls that editing
                    // mode disabled.
                    pdfPictureReview.DocNumberPage = _currentPage;
                    pdfPictureReview.CurrentPage = _currentPage;
                    
                    btDoNumberApplyDocNumber = false;
                    pdfPictureReview.ShowRecDocNumber(false);
                    pdfPictureReview._isDocNumberSet = true;
                    textBoxDocumentNumber.Enabled = false;
                    btDocNumber.Image = Resources.pencil;
                    tbPanelDocumentSendDate.Enabled = true;
                    btAddNewSignature.Enabled = true;
                    buttonAddCmt.Enabled = true;
                    // Two forms are stored: DocNumberRec through ConvertRectangle's scales, and
                    // the integer _SoVB corners scaled by the ratio of _originalW and _originalH
                    // to the preview size, with y flipped the same way.
                    _pdfSigner.DocNumberRec = ConvertRectangle(pdfPictureReview.GetCurrentRecDocNumber());

                    Rectangle rectangle = pdfPictureReview.GetCurrentRecDocNumber();
                    float scaleW = _originalW / pdfPictureReview.Width;
                    float scaleH = _originalH / pdfPictureReview.Height;
                    _pdfSigner.llx_SoVB = (int)(rectangle.X * scaleW);
                    int rec_deltaY = pdfPictureReview.Height - rectangle.Y - rectangle.Height;
                    _pdfSigner.lly_SoVB = (int)(rec_deltaY * scaleH);
                    _pdfSigner.urx_SoVB = _pdfSigner.llx_SoVB + (int)(rectangle.Width * scaleW);
                    _pdfSigner.ury_SoVB = _pdfSigner.lly_SoVB + (int)(rectangle.Height * scaleH);
                }
            }
            else
            {
                // Before reopening, the page is taken from DocNumberPage, which is then set to -1
                // while editing. The numPage assignment at the end raises numPage_ValueChanged
                // when the page differs, which renders that page.
                ApplyAllSignBox();
                _currentPage = pdfPictureReview.DocNumberPage;
                pdfPictureReview.CurrentPage = pdfPictureReview.DocNumberPage;
                pdfPictureReview.DocNumberPage = -1;
                btDoNumberApplyDocNumber = true;
                pdfPictureReview.ShowRecDocNumber(true);
                textBoxDocumentNumber.Enabled = true;
                btDocNumber.Image = Resources.correct_symbol;
                tbPanelDocumentSendDate.Enabled = false;
                textBoxDocumentNumber.Focus();
                btAddNewSignature.Enabled = false;
                buttonAddCmt.Enabled = false;
                numPage.Value = _currentPage;
            }
        }
       
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CompareBitmapsFast(Bitmap bmp1, Bitmap bmp2)
        {

            // Null on either side gives false, and the same object gives true. Otherwise size and
            // pixel format must match before the raw bytes are compared.
            if (bmp1 == null || bmp2 == null)
                return false;
            if (Object.Equals(bmp1, bmp2))
                return true;
            if (!bmp1.Size.Equals(bmp2.Size) || !bmp1.PixelFormat.Equals(bmp2.PixelFormat))
                return false;

            // The byte count is width times height times bytes per pixel. For example, 16 x 16 at
            // 32 bpp gives 16 * 16 * 4 = 1024 bytes.
            int bytes = bmp1.Width * bmp1.Height * (Image.GetPixelFormatSize(bmp1.PixelFormat) / 8);

            bool result = true;
            byte[] b1bytes = new byte[bytes];
            byte[] b2bytes = new byte[bytes];

            // Both bitmaps are locked read-only so the pixel memory can be copied out. They are
            // unlocked only after the comparison loop ends.
            System.Drawing.Imaging.BitmapData bitmapData1 = bmp1.LockBits(new Rectangle(0, 0, bmp1.Width, bmp1.Height), System.Drawing.Imaging.ImageLockMode.ReadOnly, bmp1.PixelFormat);
            System.Drawing.Imaging.BitmapData bitmapData2 = bmp2.LockBits(new Rectangle(0, 0, bmp2.Width, bmp2.Height), System.Drawing.Imaging.ImageLockMode.ReadOnly, bmp2.PixelFormat);

            System.Runtime.InteropServices.Marshal.Copy(bitmapData1.Scan0, b1bytes, 0, bytes);
            System.Runtime.InteropServices.Marshal.Copy(bitmapData2.Scan0, b2bytes, 0, bytes);

            // The loop stops at the first differing byte.
            for (int n = 0; n <= bytes - 1; n++)
            {
                if (b1bytes[n] != b2bytes[n])
                {
                    result = false;
                    break;
                }
            }

            bmp1.UnlockBits(bitmapData1);
            bmp2.UnlockBits(bitmapData2);

            return result;

        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ValidateDocumentNumber(string text)
        {
            // REGEX describes text that is not allowed: a match returns false, and any text it
            // does not match, including an empty string, returns true.
            Regex regex = new Regex(REGEX);
            if (regex.IsMatch(text))
            {
                return false;
            }
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void textBox1_TextChanged(object sender, EventArgs e)
        {
            // Each edit is passed straight to the preview so the document-number box shows the
            // current text.
            pdfPictureReview.SetDocNumber(textBoxDocumentNumber.Text);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveText(object sender, EventArgs e)
        {
            textBoxDocumentNumber.Text = "";
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddText(object sender, EventArgs e)
        {

            // The default document number is restored only when the box is left empty. Any text
            // that was typed is kept.
            if (string.IsNullOrEmpty(textBoxDocumentNumber.Text)) textBoxDocumentNumber.Text = DEFAULT_DOC_NUMBER;

        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void textBox2_TextChanged(object sender, EventArgs e)
        {
            // Each edit is passed to the preview so the send-date box shows the current text.
            pdfPictureReview.SetDocSendDate(textBoxDocSendDate.Text);
        }
    }
}
