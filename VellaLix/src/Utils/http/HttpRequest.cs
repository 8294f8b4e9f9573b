using System;
using System.Collections.Generic;
using System.Text;

namespace VellaLix.Utils.http
{
    public class HttpRequest
    {
        public const string HEADER_CONTENT_TYPE = "Content-Type";
        public const string CONTENT_TYPE_JSON = "application/json";

        public Uri Uri { get; private set; }
        public string Method { get; private set; }
        public byte[] Data { get; set; }
        public bool Bypassproxy { get; set; }
        public object RespCallbackData { get; set; }
        public Dictionary<string, string> Headers { get; private set; } = new Dictionary<string, string>();

        public HttpRequest(Uri uri, string method)
        {
            Uri = uri;
            Method = method;
        }

        public void setData(string data)
        {
            Data = data == null ? null : Encoding.UTF8.GetBytes(data);
        }

        /// <summary>
        /// The header lines ("Name: value\r\n" each) that a page opened in a web browser is sent with
        /// besides its own. No header is shared by every request, so the block is empty.
        /// </summary>
        public static string GetAdditionalHeaders()
        {
            return string.Empty;
        }
    }
}
