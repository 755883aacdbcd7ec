/*
 * Carries a page number and three integer boxes, each given as llx, lly, urx, ury: one unsuffixed,
 * one suffixed _SoVB, one suffixed _NgayVB.
 */
namespace WebSocketsCmd.Server
{
    public class PdfSignature
    {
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

        /// <summary>
        /// The only constructor, so every one of the thirteen values must be supplied together;
        /// none is checked, so llx above urx is kept as given.
        /// </summary>
        public PdfSignature(int page, int llx, int lly, int urx, int ury,
            int llx_SoVB, int lly_SoVB, int urx_SoVB, int ury_SoVB,
            int llx_NgayVB, int lly_NgayVB, int urx_NgayVB, int ury_NgayVB)
        {
            this.page = page;
            this.llx = llx;
            this.lly = lly;
            this.urx = urx;
            this.ury = ury;
            // The _SoVB box follows the same four-value order as the unsuffixed box.
            this.llx_SoVB = llx_SoVB;
            this.lly_SoVB = lly_SoVB;
            this.urx_SoVB = urx_SoVB;
            this.ury_SoVB = ury_SoVB;
            // The _NgayVB box again uses llx, lly, urx, ury order.
            this.llx_NgayVB = llx_NgayVB;
            this.lly_NgayVB = lly_NgayVB;
            this.urx_NgayVB = urx_NgayVB;
            this.ury_NgayVB = ury_NgayVB;
        }
    }
}
