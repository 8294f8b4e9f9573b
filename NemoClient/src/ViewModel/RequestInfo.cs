namespace NemoClient.ViewModel
{
    /// <summary>
    /// One pending request to speak, as listed in the call window.
    /// </summary>
    public class RequestInfo
    {
        public string Name { get; set; }

        public string uri { get; set; }

        public string type { get; set; }

        /// <summary>
        /// When the request was made, in milliseconds since 1970; the list is ordered by it.
        /// </summary>
        public long startTimeLong { get; set; }

        /// <summary>
        /// The request time as shown, e.g. "14:05".
        /// </summary>
        public string StartTime { get; set; }
    }
}
