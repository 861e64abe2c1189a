/*
 * Percent-encodes a string for a form field through Uri.EscapeDataString; a null argument throws.
 */
using System;

namespace CryptionJavadill
{
    public static class CoreUrl
    {
        /// <summary>
        /// UTF-8 百分号编码, 用于表单字段
        /// </summary>
        public static string strUrlEncode(string strsource)
        {
            return Uri.EscapeDataString(strsource);
        }
    }
}
