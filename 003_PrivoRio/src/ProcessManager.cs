/*
 * Shows a process's main window and pins it in the topmost z-order band, keeping its current size
 * and position.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace PrivoRio
{
    public class ProcessManager
    {
        [DllImport("User32.dll")]
        private static extern bool ShowWindow(IntPtr hWnd, uint windowStyle);

        [DllImport("User32.dll")]
        private static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, Int32 x, Int32 y, Int32 cx, Int32 cy, UInt32 uFlags);

        const uint WINDOW_SHOW = 0x00000005; //Displays the window in its current size and position.
        const UInt32 SWP_NOSIZE = 0x0001;
        const UInt32 SWP_NOMOVE = 0x0002;
        /// <summary>
        /// Passing -1 as the insert-after handle moves the window into the topmost band.
        /// </summary>
        static readonly IntPtr HWND_TOPMOST = new IntPtr(-1);

        public static void SetProcessAlwaysTop(Process process)
        {
            ShowWindow(process.MainWindowHandle, WINDOW_SHOW);
            // The NOSIZE and NOMOVE flags make the zero coordinates and size be ignored, so only
            // z-order changes.
            SetWindowPos(process.MainWindowHandle, HWND_TOPMOST, 0, 0, 0, 0, SWP_NOSIZE | SWP_NOMOVE);
        }
    }
}
