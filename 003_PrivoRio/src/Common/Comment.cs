/*
 * Holds a comment's settings as plain settable properties: a page number, three groups of four
 * integer coordinates, description text with a flag, and font formatting defaults.
 */
using System.Diagnostics.Eventing.Reader;
using iTextSharp.text.pdf;
using System.Security.Cryptography;
using HtmlAgilityPack;

namespace PrivoRio.Common
{
    public class Comment
    {
        /// <summary>
        /// Each new instance starts non-italic, non-bold, at size 14 and left-aligned, while every
        /// int property stays 0 and Description stays null until set.
        /// </summary>
        public Comment()
        {
            commentItalic = false;
            commentBold = false;
            commentFontSize = 14;
            commentTextAlign = PrivoRio.Signatures.TEXT_ALIGN.LEFT;
        }
        public int page { get; set; }
        public int llx { get; set; }
        public int lly { get; set; }
        public int urx { get; set; }
        public int ury { get; set; }

        public int llx_SoVB { get; set; }
        public int lly_SoVB { get; set; }
        public int urx_SoVB { get; set; }
        public int ury_SoVB { get; set; }

        public int llx_NgayVB { get; set; }
        public int lly_NgayVB { get; set; }
        public int urx_NgayVB { get; set; }
        public int ury_NgayVB { get; set; }

        public string Description { get; set; }
        public bool OnlyDescription { get; set; }
        public bool commentItalic { get; set; }
        public bool commentBold { get; set; }
        public int commentFontSize { get; set; }
        public PrivoRio.Signatures.TEXT_ALIGN commentTextAlign { get; set; }
    }
}
