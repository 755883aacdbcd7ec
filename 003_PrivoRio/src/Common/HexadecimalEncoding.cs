/*
 * Converts a string to and from uppercase hex of its UTF-16 little-endian bytes.
 */
using System;
using System.Linq;
using System.Text;

namespace PrivoRio.Common
{
    public class HexadecimalEncoding
    {
        public static string ToHexString(string str)
        {
            var sb = new StringBuilder();

            // Two bytes per character, low first: "A" gives 41 00, so "4100".
            var bytes = Encoding.Unicode.GetBytes(str);
            foreach (var t in bytes)
            {
                sb.Append(t.ToString("X2"));
            }

            return sb.ToString();
        }
        public static string FromHexString(string hexString)
        {
            // Odd length drops the last digit; non-hex pairs throw.
            var bytes = new byte[hexString.Length / 2];
            for (var i = 0; i < bytes.Length; i++)
            {
                bytes[i] = Convert.ToByte(hexString.Substring(i * 2, 2), 16);
            }

            return Encoding.Unicode.GetString(bytes);
        }
    }
}
