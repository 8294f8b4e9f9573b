/*
 * Adds two string extension methods: one drops the characters '#', '\', '&' and '?', and one
 * returns the last characters of a string.
 */
using System.Text;

namespace VellaLix.Utils.Common
{
    
    public static class stringExetends
    {
        /// <summary>
        /// All other characters, including '/' and '=', are kept unchanged.
        /// </summary>
        public static string RemoveSpecialCharacters(this string str)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in str)
            {
                if (('#' != c) && ('\\' != c) && ('&' != c) && ('?' != c))
                {
                    sb.Append(c);
                }

            }
            return sb.ToString();
        }

        /// <summary>
        /// Returns the whole string when tail_length is at least its length. For "abcdef", 2 gives
        /// "ef" and 6 or more gives "abcdef"; a negative tail_length makes Substring throw.
        /// </summary>
        public static string GetLast(this string source, int tail_length)
        {
            if (tail_length >= source.Length)
                return source;
            return source.Substring(source.Length - tail_length);
        }
    }
}
