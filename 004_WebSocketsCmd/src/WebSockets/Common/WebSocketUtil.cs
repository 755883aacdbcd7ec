using System;
using System.Runtime.InteropServices;
using System.Security;

namespace WebSockets.Common
{
    /// <summary>
    /// Helpers Program uses to read its certificate strings.
    /// </summary>
    public static class WebSocketUtil
    {
        public static string ConvertToUnsecureString(SecureString securePassword)
        {
            if (securePassword == null)
                throw new ArgumentNullException("securePassword");
            IntPtr unmanagedString = IntPtr.Zero;
            try
            {
                unmanagedString = Marshal.SecureStringToGlobalAllocUnicode(securePassword);
                return Marshal.PtrToStringUni(unmanagedString);
            }
            finally
            {
                Marshal.ZeroFreeGlobalAllocUnicode(unmanagedString);
            }
        }

        /// <summary>
        /// Stand-in for the product's hidden-string decoder: it decodes nothing and returns its input.
        /// </summary>
        public static string WebsocketConvert(string value, int shift)
        {
            return value;
        }
    }
}
