// Stand-in for the obfuscator's string helper that Resources.Designer.cs calls. It decodes nothing:
// the resource name asked for is the id's digits, and Resources.resx holds each resource under that name.
namespace btFy13pd5uf4WC4h18
{
    internal class kgbOBx7BanbFa22Hp9
    {
        internal static string ol99ukmDA(int id)
        {
            return id.ToString();
        }
    }
}
