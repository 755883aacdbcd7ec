// Stand-in for the TwainDotNet scanner library (stubs/TwainDotNet): a plain scanner device with a
// document feeder, holding only the members SelnoTra's MainForm calls. StartScanning hands over
// blank white A4 pages (100 dpi) through TransferImage, one per side, then raises
// ScanningComplete, as a TWAIN source does through the window's message loop.
// The feeder holds two sheets; without the feeder one sheet is scanned.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace TwainDotNet
{
    public interface IWindowsMessageHook
    {
        Control Window { get; }
    }

    public class ScanSettings
    {
        public bool UseDocumentFeeder { get; set; }
        public bool ShowTwainUI { get; set; }
        public bool ShowProgressIndicator { get; set; }
        public bool UseDuplex { get; set; }
        public bool BlackAndWhite { get; set; }
    }

    public class TransferImageEventArgs : EventArgs
    {
        public Bitmap Image { get; private set; }

        public TransferImageEventArgs(Bitmap image)
        {
            Image = image;
        }
    }

    public class ScanningCompleteEventArgs : EventArgs
    {
        public Exception Exception { get; private set; }

        public ScanningCompleteEventArgs(Exception exception)
        {
            Exception = exception;
        }
    }

    public class Twain
    {
        private readonly IWindowsMessageHook messageHook;

        public event EventHandler<TransferImageEventArgs> TransferImage;
        public event EventHandler<ScanningCompleteEventArgs> ScanningComplete;

        public Twain(IWindowsMessageHook messageHook)
        {
            this.messageHook = messageHook;
        }

        /// <summary>
        /// TwainDotNet opens the selected TWAIN data source and passes on what the scanner reads.
        /// This stub opens no source, and nothing reads ShowTwainUI or ShowProgressIndicator.
        /// </summary>
        public void StartScanning(ScanSettings settings)
        {
            int sheets = settings.UseDocumentFeeder ? 2 : 1;
            int sides = settings.UseDuplex ? 2 : 1;
            messageHook.Window.BeginInvoke(new MethodInvoker(delegate
            {
                Exception error = null;
                try
                {
                    for (int i = 0; i < sheets * sides; i++)
                    {
                        TransferImage?.Invoke(this, new TransferImageEventArgs(BlankPage(settings.BlackAndWhite)));
                    }
                }
                catch (Exception ex)
                {
                    error = ex;
                }
                ScanningComplete?.Invoke(this, new ScanningCompleteEventArgs(error));
            }));
        }

        private static Bitmap BlankPage(bool blackAndWhite)
        {
            Bitmap page = new Bitmap(827, 1169, blackAndWhite ? PixelFormat.Format1bppIndexed : PixelFormat.Format24bppRgb);
            page.SetResolution(100, 100);
            BitmapData bits = page.LockBits(new Rectangle(0, 0, page.Width, page.Height), ImageLockMode.WriteOnly, page.PixelFormat);
            byte[] white = new byte[bits.Stride * page.Height];
            for (int i = 0; i < white.Length; i++)
            {
                white[i] = 0xFF;
            }
            System.Runtime.InteropServices.Marshal.Copy(white, 0, bits.Scan0, white.Length);
            page.UnlockBits(bits);
            return page;
        }
    }
}

namespace TwainDotNet.WinFroms
{
    public class WinFormsWindowMessageHook : IWindowsMessageHook
    {
        public Control Window { get; private set; }

        /// <summary>
        /// The TwainDotNet hook filters the form's window messages for TWAIN. This stub only keeps
        /// the form for BeginInvoke.
        /// </summary>
        public WinFormsWindowMessageHook(Form window)
        {
            Window = window;
        }
    }
}
