using System;
using System.Windows.Forms;

namespace SelnoTra
{
    static class Program
    {
        /// <summary>
        /// Điểm bắt đầu chính cho ứng dụng.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            // Must run before any control is created, or it throws.
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm());
        }
    }
}
