using System.Drawing;

namespace PrivoRio.Common
{
    /// <summary>
    /// Class đánh dấu vị trí pdf cần ký
    /// </summary>
    public class SignatureBox
    {
        public const string LABEL_BOX = "signatureBox_";
        public const string BTN_BOX = "signatureBtn_";
        public const string BTN_DELETE_BOX = "signatureBtn_Delte_";

        /// <summary>
        /// Diện tích vùng ký
        /// </summary>
        public Rectangle rectangle { get; set; }
        /// <summary>
        /// Tên chữ ký
        /// </summary>
        public string sigName { get; set; }
        /// <summary>
        /// Tên textbox vùng ký
        /// </summary>
        public string txtBoxName { get; set; }
        /// <summary>
        /// Tên button xác nhận vùng ký
        /// </summary>
        public string btnName { get; set; }
        /// <summary>
        /// Tên xóa chữ ký
        /// </summary>
        public string btnDeleteName { get; set; }
        /// <summary>
        /// Vị trí trong mảng Advance
        /// </summary>
        public int index { get; set; }

        /// <summary>
        /// Trang ký
        /// </summary>
        public int page { get; set; }

        /// <summary>
        /// Đã xác nhận vùng ký
        /// </summary>
        public bool isConfirm { get; set; }

        /// <summary>
        /// Tọa độ lower left x
        /// </summary>
        public float llx { get; set; }
        /// <summary>
        /// Tọa độ lower left y
        /// </summary>
        public float lly { get; set; }

        /// <summary>
        /// Tọa độ upper right x
        /// </summary>
        public float urx { get; set; }
        /// <summary>
        /// Tọa độ upper right y
        /// </summary>
        public float ury { get; set; }

        public float llx_SoVB { get; set; }
        public float lly_SoVB { get; set; }

        public float urx_SoVB { get; set; }
        public float ury_SoVB { get; set; }

        public float llx_NgayVB { get; set; }
        public float lly_NgayVB { get; set; }

        public float urx_NgayVB { get; set; }
        public float ury_NgayVB { get; set; }


        /// <summary>
        /// Size comes from the last box in PdfAdvancedOption._listSignatureBox, so a new box
        /// matches the previous one's width and height. Position always starts at the default
        /// 248,165.
        /// </summary>
        public SignatureBox()
        {
            // -1 means the box has no slot in the Advance array yet.
            index = -1;
            isConfirm = false;

            //default
            var x = 248;
            var y = 165;
            var width = 268;
            var height = 128;

            // With no list or an empty list, the 268x128 default size is kept.
            if (PdfAdvancedOption._listSignatureBox != null)
            {
                int count = PdfAdvancedOption._listSignatureBox.Count;
                if (count > 0)
                {
                    width = PdfAdvancedOption._listSignatureBox[count - 1].rectangle.Width;
                    height = PdfAdvancedOption._listSignatureBox[count - 1].rectangle.Height;
                }
            }

            rectangle = new Rectangle(x, y, width, height);
        }

        /// <summary>
        /// Clone ra một SignatureBox mới
        /// </summary>
        public SignatureBox Clone()
        {
            // Shallow copy. Rectangle is a struct, so it is copied by value, and the strings are
            // immutable, so the clone can be edited without changing the original.
            return (SignatureBox)this.MemberwiseClone();
        }

    }
}
