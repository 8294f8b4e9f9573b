namespace NemoClient.ViewModel
{
    /// <summary>
    /// One media route the user can pick in the general settings: a site's internal or external
    /// path, or the default route (empty path id and site code).
    /// </summary>
    public class RouteItem
    {
        public string displayName { get; set; }

        public string currentSitePathId { get; set; }

        public string locationOfSiteCode { get; set; }
    }
}
