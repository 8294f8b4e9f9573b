/*
 * Two string helpers: one pulls a value out of query-string style text, and one decodes Base64
 * into text with a chosen encoding.
 */
using System;
using System.Text;

namespace NemoClient.View.Common
{
    class StringHandle
    {
        /// <summary>
        /// Returns the text after the first occurrence of filter, up to the next "&amp;". For
        /// example, ("a=1&amp;b=2&amp;c=3", "b=") finds "b=" at index 4, takes "2&amp;c=3" and cuts
        /// it to "2". If filter is not found, the result is empty.
        /// </summary>
        public static string AnalysisCommon(string src, string filter)
        {
            string result = string.Empty;
            int size = filter.Length;
            int pt = src.IndexOf(filter);
            if (pt != -1)
            {
                result = src.Substring(pt + size);
                int pt2 = result.IndexOf("&");
                if (pt2 != -1)
                    result = result.Substring(0, pt2);
            }

            return result;
        }

        public static string DecodeBase64(Encoding encode, string result)
        {
            string decode = string.Empty;
            try
            {
                byte[] bytes = Convert.FromBase64String(result);
                decode = encode.GetString(bytes);
            }
            catch (Exception)
            {
                // Input that is not valid Base64 is returned unchanged.
                decode = result;
            }
            return decode;
        }
    }
}
