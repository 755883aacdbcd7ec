// Stand-in for the obfuscator's string helper that MyCustomPictureBox calls: it decodes nothing and
// hands back the text it is given.
internal static class _b653PLy6acfr2ClaCn
{
    internal static string eZvtR8sExcRbsKWGMt(string s)
    {
        return s;
    }
}
