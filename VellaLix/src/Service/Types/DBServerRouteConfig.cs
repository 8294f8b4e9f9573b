/*
 * Maps string keys to the user's selected site code; the dictionary starts empty, not null.
 */
using System.Collections.Generic;

namespace VellaLix.Service.Types
{
    public class DBServerRouteConfig
    {
        public Dictionary<string, string> mUserSelectedSiteCode { get; set; } = new Dictionary<string, string>();
    }
}
