using System.IO;

namespace PrivoRio.Common
{
    /// <summary>
    /// Names and texts shared by the rows of the placement dialog's note and signature tables. The
    /// note-row names equal the literals PdfAdvancedOption.UI.cs builds and looks the rows up by.
    /// </summary>
    public static class CommentUtil
    {
        /// <summary>File the rotated document is stamped to before it is read back.</summary>
        public static readonly string TEMP_FILE = Path.Combine(Path.GetTempPath(), "pdf_rotate_tmp.pdf");
        /// <summary>Characters a document number may not hold.</summary>
        public const string REGEX = @"[^\p{L}\p{N}\s/.:\-_]";
        public const string DEFAULT_DOC_NUMBER = "Số: ";
        public const string TEXTBOX_SIGNATURE_NAME = SignatureBox.LABEL_BOX;
        public const string BTN_SIGNATURE_NAME = SignatureBox.BTN_BOX;
        public const string BTN_SIGNATURE_DELETE_NAME = SignatureBox.BTN_DELETE_BOX;
        public const string COMMENT_CONTENT_NAME = "textBoxComment";
        public const string BTN_COMMENT_NAME = "buttonEditComment";
        public const string BTN_COMMENT_DELETE_NAME = "buttonDelComment";
        public const string BTN_CHECK_B_ITALIC = "checkBoxCmtItalic";
        public const string BTN_CHECK_B_BOLD = "checkBoxCmtBold";
        /// <summary>Log category of the note font-size change.</summary>
        public const string EDIT_FONT_SIZE_CMT = "EDIT_FONT_SIZE_CMT";
    }
}
