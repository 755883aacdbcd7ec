// Stand-in for the PDFLibNet renderer used by the placement and viewer dialogs (PdfAdvancedOption,
// PdfAdvancedView). A PDF renderer is not rebuilt here: this reads the page count and each page's
// size from the PDF with iTextSharp's PdfReader and draws a blank white page of that size.
using System;
using System.Drawing;
using System.IO;
using iTextSharp.text.pdf;

namespace PDFLibNet
{
    public class PDFWrapper : IDisposable
    {
        private PdfReader _reader;
        private int _currentPage = 1;

        public int PageCount => _reader == null ? 0 : _reader.NumberOfPages;

        /// <summary>1-based page; held to the document's range.</summary>
        public int CurrentPage
        {
            get => _currentPage;
            set => _currentPage = Math.Max(1, Math.Min(value, Math.Max(1, PageCount)));
        }

        /// <summary>Percent; 100 draws one pixel per PDF point.</summary>
        public double Zoom { get; set; } = 100d;

        public Rectangle ClientBounds { get; set; }

        /// <summary>Width of the current page (with its rotation) in pixels at the current zoom.</summary>
        public int PageWidth { get; private set; }

        public int PageHeight { get; private set; }

        public bool LoadPDF(Stream stream)
        {
            var ms = new MemoryStream();
            stream.CopyTo(ms);
            PdfReader.AllowOpenWithFullPermissions = true;
            _reader = new PdfReader(ms.ToArray());
            _currentPage = 1;
            return true;
        }

        /// <summary>Lays out the current page: sets PageWidth and PageHeight. The handle is not drawn on.</summary>
        public bool RenderPage(IntPtr handle)
        {
            if (_reader == null) return false;
            var size = _reader.GetPageSizeWithRotation(_currentPage);
            PageWidth = Math.Max(1, (int)Math.Round(size.Width * Zoom / 100d));
            PageHeight = Math.Max(1, (int)Math.Round(size.Height * Zoom / 100d));
            return true;
        }

        /// <summary>Releases the loaded document, as the renderer's Dispose frees its decoded one.</summary>
        public void Dispose()
        {
            _reader?.Close();
            _reader = null;
        }

        /// <summary>Draws the current page, a blank white sheet, on the device context.</summary>
        public void DrawPageHDC(IntPtr hdc)
        {
            using (var g = Graphics.FromHdc(hdc))
            {
                var bounds = ClientBounds.IsEmpty ? new Rectangle(0, 0, PageWidth, PageHeight) : ClientBounds;
                g.FillRectangle(Brushes.White, bounds);
            }
        }
    }
}
