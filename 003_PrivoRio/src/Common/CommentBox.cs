/*
 * Holds the state of one comment box on a page: its position and size, text, italic and bold
 * flags, font size, colour, confirmation flag and three extra string fields. The string constants
 * are not used inside this class, and the five name fields are plain settable strings. The
 * constructor fills in defaults. Clone gives callers a separate object to edit, so setting a
 * property on the copy leaves the original's fields unchanged.
 */
using System.Drawing;

namespace PrivoRio.Common;

public class CommentBox
{
    /// <summary>
    /// These public prefix constants are only declared here; any name built from one of them
    /// changes if its text is changed.
    /// </summary>
    public const string TEXTBOX = "cmtTextBox_";

    public const string BTNBOX = "cmtBtn_";

    public const string BTN_DELETE_BOX = "cmtBtn_Delte_";

    public const string CHECKBOX_BOX_ITALIC = "cmtCheckBox_Italic_";

    public const string CHECKBOX_BOX_BOLD = "cmtCheckBox_Bold_";

    private Rectangle _rectangle;

    private RectangleCustom _rectangleCustom;

    private string _text;

    private string _textBoxName;

    private string _checkBoxCmtItalicName;

    private string _checkBoxCmtBoldName;

    private string _btnName;

    private string _btnDeleteName;

    /// <summary>
    /// Starts at -1 rather than the default 0, so an unset box can be told apart from one whose
    /// index is 0.
    /// </summary>
    private int _index;

    /// <summary>
    /// The constructor sets no page, so this stays 0 until a caller assigns one.
    /// </summary>
    private int _page;

    private bool _isConfirm;

    private bool _commentItalic;

    private bool _commentBold;

    /// <summary>
    /// Defaults to 14 and has no range check, so zero or negative sizes are stored as given.
    /// </summary>
    private int _commentFontSize;

    /// <summary>
    /// Starts as 0 by 0 and is only changed when a caller assigns a new size.
    /// </summary>
    private SizeF _commentSizeF;

    private Color _color;

    private bool _isEnotaryInfo;

    private string _soChungThuc;

    private string _quyenSo;

    private string _ngayChungThuc;

    /// <summary>
    /// The string fields, including text and every control name, are not set here and stay null
    /// until assigned, so readers must allow for null.
    /// </summary>
    public CommentBox()
    {
        _index = -1;
        _isConfirm = false;
        _commentItalic = false;
        _commentBold = false;
        _commentFontSize = 14;
        _commentSizeF = new SizeF(0f, 0f);
        _color = Color.Black;
        _isEnotaryInfo = false;
        // The default box has left 152, top 228, width 120 and height 40, so it spans x 152 to 272
        // and y 228 to 268. It is assigned through the property, not the field.
        rectangle = new Rectangle(152, 228, 120, 40);
    }

    public System.Drawing.Rectangle rectangle
    {
        get
        {
            return _rectangle;
        }
        set
        {
            _rectangle = value;
        }
    }

    public RectangleCustom rectangleCustom
    {
        get
        {
            return _rectangleCustom;
        }
        set
        {
            _rectangleCustom = value;
        }
    }

    public string text
    {
        get
        {
            return _text;
        }
        set
        {
            _text = value;
        }
    }

    public string textBoxName
    {
        get
        {
            return _textBoxName;
        }
        set
        {
            _textBoxName = value;
        }
    }

    public string checkBoxCmtItalicName
    {
        get
        {
            return _checkBoxCmtItalicName;
        }
        set
        {
            _checkBoxCmtItalicName = value;
        }
    }

    public string checkBoxCmtBoldName
    {
        get
        {
            return _checkBoxCmtBoldName;
        }
        set
        {
            _checkBoxCmtBoldName = value;
        }
    }

    public string btnName
    {
        get
        {
            return _btnName;
        }
        set
        {
            _btnName = value;
        }
    }

    public string btnDeleteName
    {
        get
        {
            return _btnDeleteName;
        }
        set
        {
            _btnDeleteName = value;
        }
    }

    public int index
    {
        get
        {
            return _index;
        }
        set
        {
            _index = value;
        }
    }

    public int page
    {
        get
        {
            return _page;
        }
        set
        {
            _page = value;
        }
    }

    public bool isConfirm
    {
        get
        {
            return _isConfirm;
        }
        set
        {
            _isConfirm = value;
        }
    }

    public bool commentItalic
    {
        get
        {
            return _commentItalic;
        }
        set
        {
            _commentItalic = value;
        }
    }

    public bool commentBold
    {
        get
        {
            return _commentBold;
        }
        set
        {
            _commentBold = value;
        }
    }

    public int commentFontSize
    {
        get
        {
            return _commentFontSize;
        }
        set
        {
            _commentFontSize = value;
        }
    }

    public SizeF commentSizeF
    {
        get
        {
            return _commentSizeF;
        }
        set
        {
            _commentSizeF = value;
        }
    }

    public Color color
    {
        get
        {
            return _color;
        }
        set
        {
            _color = value;
        }
    }

    /// <summary>
    /// MemberwiseClone copies each field as is. Rectangle, SizeF and Color are structs, so the
    /// clone gets its own values. String references are shared, which is harmless because strings
    /// can't change in place.
    /// </summary>
    public CommentBox Clone()
    {
        return (CommentBox)MemberwiseClone();
    }

    public bool isEnotaryInfo
    {
        get
        {
            return _isEnotaryInfo;
        }
        set
        {
            _isEnotaryInfo = value;
        }
    }

    public string SoChungThuc
    {
        get
        {
            return _soChungThuc;
        }
        set
        {
            _soChungThuc = value;
        }
    }

    public string QuyenSo
    {
        get
        {
            return _quyenSo;
        }
        set
        {
            _quyenSo = value;
        }
    }

    public string NgayChungThuc
    {
        get
        {
            return _ngayChungThuc;
        }
        set
        {
            _ngayChungThuc = value;
        }
    }
}
