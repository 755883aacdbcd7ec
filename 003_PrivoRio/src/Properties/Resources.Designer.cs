namespace PrivoRio.Properties;

[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
internal class Resources
{
    private static global::System.Resources.ResourceManager resourceMan;

    private static global::System.Globalization.CultureInfo resourceCulture;

    internal Resources() { }

    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static global::System.Resources.ResourceManager ResourceManager
    {
        get
        {
            if (object.ReferenceEquals(resourceMan, null))
            {
                global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("PrivoRio.Properties.Resources", typeof(Resources).Assembly);
                resourceMan = temp;
            }
            return resourceMan;
        }
    }

    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static global::System.Globalization.CultureInfo Culture
    {
        get
        {
            return resourceCulture;
        }
        set
        {
            resourceCulture = value;
        }
    }

    internal static System.Drawing.Bitmap _1
    {
        get
        {
            object obj = ResourceManager.GetObject(btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(0), resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
    }

    internal static System.Drawing.Bitmap correct_symbol
    {
        get
        {
            object obj = ResourceManager.GetObject(btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(33758), resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
    }

    internal static System.Drawing.Bitmap delete
    {
        get
        {
            object obj = ResourceManager.GetObject(btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(33790), resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
    }

    internal static System.Drawing.Bitmap folder
    {
        get
        {
            object obj = ResourceManager.GetObject(btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(33806), resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
    }

    internal static System.Drawing.Bitmap icon_plus
    {
        get
        {
            object obj = ResourceManager.GetObject(btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(33822), resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
    }

    internal static System.Drawing.Bitmap left_arrow_key
    {
        get
        {
            object obj = ResourceManager.GetObject(btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(33844), resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
    }

    internal static System.Drawing.Bitmap loading
    {
        get
        {
            object obj = ResourceManager.GetObject(btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(33876), resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
    }

    internal static string OfficeObject
    {
        get
        {
            return ResourceManager.GetString(btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(33894), resourceCulture);
        }
    }

    internal static System.Drawing.Bitmap pencil
    {
        get
        {
            object obj = ResourceManager.GetObject(btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(33922), resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
    }

    internal static System.Drawing.Bitmap pencil2
    {
        get
        {
            object obj = ResourceManager.GetObject(btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(33938), resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
    }

    internal static System.Drawing.Bitmap play_symbol
    {
        get
        {
            object obj = ResourceManager.GetObject(btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(33956), resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
    }

    internal static byte[] times
    {
        get
        {
            object obj = ResourceManager.GetObject(btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(33982), resourceCulture);
            return ((byte[])(obj));
        }
    }

    internal static System.Drawing.Bitmap trash
    {
        get
        {
            object obj = ResourceManager.GetObject(btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(33996), resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
    }

    internal static string logo_cks
    {
        get
        {
            return ResourceManager.GetString("logo_cks", resourceCulture);
        }
    }

    internal static string SignatureComment
    {
        get
        {
            return ResourceManager.GetString("SignatureComment", resourceCulture);
        }
    }

    internal static string SignatureComment_sha1
    {
        get
        {
            return ResourceManager.GetString("SignatureComment_sha1", resourceCulture);
        }
    }
}
