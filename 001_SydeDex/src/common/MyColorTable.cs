/*
 * Supplies fixed colors to the Windows Forms professional tool strip renderer. Highlighted menu
 * items get one RGB color for both border and fill, while the menu border, drop-down background
 * and every stop of the image margin gradient are white, so the margin shows no gradient. The
 * overrides hold no state.
 */
using System.Drawing;
using System.Windows.Forms;

namespace SydeDex.common
{
    class MyColorTable : ProfessionalColorTable
    {
        public override Color MenuItemBorder
        {
            get
            {
                return Color.FromArgb(20, 143, 204);
            }
        }
        public override Color MenuItemSelected
        {
            get
            {
                return Color.FromArgb(20, 143, 204);
            }
        }
        public override Color MenuBorder
        {
            get
            {
                return Color.White;
            }
        }
        public override Color ToolStripDropDownBackground
        {
            get
            {
                return Color.White;
            }
        }
        public override Color ImageMarginGradientBegin
        {
            get
            {
                return Color.White;
            }
        }
        public override Color ImageMarginGradientMiddle
        {
            get
            {
                return Color.White;
            }
        }
        public override Color ImageMarginGradientEnd
        {
            get
            {
                return Color.White;
            }
        }
    }
}
