/*
 * Wraps a list of ThirdPlatform entries under data.
 */
using System.Collections.Generic;

namespace VellaLix.Module.RestAPI
{
    public class ThirdPlatformResponse
    {
        public List<ThirdPlatform> data { get; set; }
    }
}
