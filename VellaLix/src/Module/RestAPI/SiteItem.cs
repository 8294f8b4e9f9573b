/*
 * A site with its display name, enterprise and location code, and its paths, each of which is a
 * sitePathId with a networkType.
 */
using System.Collections.Generic;

namespace VellaLix.Module.RestAPI
{
    public class SiteItem
    {
        public class SitePathItem
        {
            public string sitePathId { get; set; }
            public string networkType { get; set; }
        }

        public string displayName { get; set; }
        public string enterpriseId { get; set; }
        public string locationOfSiteCode { get; set; }
        /// <summary>
        /// Starts as an empty list, so a site that is built or read without pathList can be looped
        /// over without a null check.
        /// </summary>
        public List<SitePathItem> pathList { get; set; } = new List<SitePathItem>();
    }
}
