namespace NemoClient.ViewModel
{
    /// <summary>
    /// One line the network test can run against: a public line (enterpriseid "default") or the
    /// enterprise's own, with its test server as "host:port".
    /// </summary>
    public class SitePath
    {
        public string displayName { get; set; }

        public string enterpriseid { get; set; }

        public string locationOfSitecode { get; set; }

        public string nettoolserver { get; set; }

        /// <summary>
        /// Set on the public lines added to the list.
        /// </summary>
        public bool isAdded { get; set; }
    }
}
