/*
 * Converts between plain strings and SecureString. Reading copies the protected text out through
 * an unmanaged BSTR. Writing replaces the contents one character at a time.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace ZalriLio.DLMAutomation.Shared.Extensions
{
    public static class SecureStringExtensions
    {
        public static string ConvertToString(this SecureString secureString)
        {
            Guard.ArgumentNotNull(secureString, "secureString");

            // see http://msdn.microsoft.com/en-us/library/system.security.securestring.aspx
            IntPtr unsecureStringBstr = Marshal.SecureStringToBSTR(secureString);

            try
            {
                return Marshal.PtrToStringBSTR(unsecureStringBstr);
            }
            finally
            {
                // Runs even when the copy throws, so the unmanaged BSTR is always released.
                Marshal.FreeBSTR(unsecureStringBstr);
            }
        }

        public static void SetValue(this SecureString secureString, string value)
        {
            Guard.ArgumentNotNull(secureString, "secureString");
            Guard.ArgumentNotNull(value, "value");

            // Clearing first makes the new text replace the old instead of being appended. A
            // read-only instance, such as one from ConvertToSecureString, throws here.
            secureString.Clear();
            foreach (var c in value)
                secureString.AppendChar(c);
        }

        /// <summary>
        /// Copies the text into a new SecureString, made read-only so it can't be changed after.
        /// </summary>
        public static SecureString ConvertToSecureString(this string value)
        {
            Guard.ArgumentNotNull(value, "value");

            var secureString = new SecureString();
            secureString.SetValue(value);
            secureString.MakeReadOnly();
            return secureString;
        }
    }
}
