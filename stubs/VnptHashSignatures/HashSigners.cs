// Stand-in for the hash-signing library the SmartCA code is written on, which can't be had.
// Only what its callers name (SmartCAHandle.cs): the PDF font enums and the signer interface.
namespace VnptHashSignatures.Interface
{
    public interface IHashSigner
    {
    }
}

namespace VnptHashSignatures.Pdf
{
    public class PdfHashSigner
    {
        public enum FontName
        {
            Helvetica,
            TimesRoman,
            Courier
        }

        public enum FontStyle
        {
            Normal,
            Bold,
            Italic,
            Underline,
            StrikeThru
        }
    }
}
