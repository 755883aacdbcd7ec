/*
 * Carries eight boolean option flags. Each is copied unchanged from the constructor argument of
 * the same name into a public mutable field. Nothing here validates or combines them, so handling
 * pairs such as userBorder with autoDetectBorder is left to callers.
 */
using System.Windows.Forms;
using TwainDotNet;
using TwainDotNet.WinFroms;
using System.Drawing.Imaging;
using iTextSharp;
using iTextSharp.text;
using iTextSharp.text.pdf;
using System.Security.Policy;
using Newtonsoft.Json;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.IO.Compression;

namespace SelnoTra
{
    public class OptionSelected
    {
        public bool useADF;
        public bool autoRotate;
        public bool blackWhite;
        public bool showUI;
        public bool showProgress;
        public bool userBorder;
        public bool autoDetectBorder;
        public bool useDuplex;

        /// <summary>
        /// All eight parameters are positional bools, so swapping two at a call site still
        /// compiles.
        /// </summary>
        public OptionSelected(bool useADF, bool autoRotate, bool blackWhite, bool showUI, bool showProgress, bool userBorder, bool autoDetectBorder, bool useDuplex)
        {
            this.useADF = useADF;
            this.autoRotate = autoRotate;
            this.blackWhite = blackWhite;
            this.showUI = showUI;
            this.showProgress = showProgress;
            this.userBorder = userBorder;
            this.autoDetectBorder = autoDetectBorder;
            this.useDuplex = useDuplex;
        }
    }

}
