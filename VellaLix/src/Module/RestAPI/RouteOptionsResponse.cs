/*
 * Pairs a currentSitePathId string with a list of SiteItem sites, each of which carries its own
 * paths.
 */
using System.Collections.Generic;

namespace VellaLix.Module.RestAPI
{
    public class RouteOptionsResponse
    {
        public string currentSitePathId { get; set; }
        public List<SiteItem> siteList { get; set; }
    }
}
