using System;
using System.Collections.Generic;
using System.Linq;

namespace NemoClient.View.Utils
{
    public static class URLUtil
    {
        /// <summary>
        /// url with the parameters and the ready query text added to its query, e.g.
        /// httpUri("https://h/p?a=1", null, "b=2") gives https://h/p?a=1&amp;b=2.
        /// </summary>
        public static Uri httpUri(string url, IDictionary<string, string> parameters, string query)
        {
            UriBuilder builder = new UriBuilder(url);
            List<string> parts = new List<string>();
            if (!string.IsNullOrEmpty(builder.Query))
            {
                parts.Add(builder.Query.TrimStart('?'));
            }
            if (parameters != null)
            {
                parts.AddRange(parameters.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value ?? string.Empty)));
            }
            if (!string.IsNullOrEmpty(query))
            {
                parts.Add(query.TrimStart('?', '&'));
            }
            builder.Query = string.Join("&", parts);
            return builder.Uri;
        }
    }
}
