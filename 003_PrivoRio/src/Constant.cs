namespace PrivoRio
{
    public static class Constant
    {
        /// <summary>Log category of the placement dialog.</summary>
        public const string CATEGORY = "PdfAdvancedOption";
    }
}
