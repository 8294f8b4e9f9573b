using System;

namespace VellaLix.Utils
{
    public static class ResourceHelper
    {
        /// <summary>
        /// Makes an absolute Uri from a string; throws UriFormatException for a malformed one.
        /// </summary>
        public static Uri CreateUri(string uri)
        {
            return new Uri(uri, UriKind.Absolute);
        }
    }
}
