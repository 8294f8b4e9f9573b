/*
 * Holds an HTTP reply's status code, body bytes and headers, plus a callback object.
 */
using System.Net;

namespace VellaLix.Utils.http
{
    public class HttpResponse
    {
        public int Code { get; set; }
        public byte[] Data { get; set; }
        public object RespCallbackData { get; set; }
        public WebHeaderCollection headers { get; private set; } = new WebHeaderCollection();

        /// <summary>
        /// A null body and an empty one both count as no data.
        /// </summary>
        public bool hasData()
        {
            return Data != null && Data.Length > 0;
        }
    }
}
