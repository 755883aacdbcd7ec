/*
 * Plain data types for signature placement: a page box given by its lower-left and upper-right
 * corners plus a page number, a corner enum and a document-text kind enum.
 */
namespace PrivoRio
{
    /// <summary>
    /// A box on a PDF page in PDF units (origin bottom-left).
    /// </summary>
    public class RectangleCustom
    {
        public float llx { get; set; }
        public float lly { get; set; }
        public float urx { get; set; }
        public float ury { get; set; }
        /// <summary>
        /// The constructor does not set this, so it stays 0 until assigned.
        /// </summary>
        public int page { get; set; }

        public RectangleCustom(float llx, float lly, float urx, float ury)
        {
            this.llx = llx;
            this.lly = lly;
            this.urx = urx;
            this.ury = ury;
        }
    }

    public enum SIG_LOCATION
    {
        TopRight,
        TopLeft,
        BottomRight,
        BottomLeft
    }

    public enum DocTextType
    {
        docNumber,
        docSendDate
    }
}
