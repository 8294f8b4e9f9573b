using System;
using System.Text;

namespace VellaLix.Utils
{
    public static class LogUtil
    {
        /// <summary>
        /// Writes text that may hold personal data (numbers, names, replies) to the log as Base64 of its UTF-8 bytes.
        /// </summary>
        public static string Base64Log(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
        }
    }
}
