using System.Windows.Forms;

namespace SydeDex.common
{
    /// <summary>
    /// Draws the tray menu with the colours of MyColorTable.
    /// </summary>
    class MyRenderer : ToolStripProfessionalRenderer
    {
        public MyRenderer() : base(new MyColorTable())
        {
        }
    }
}
