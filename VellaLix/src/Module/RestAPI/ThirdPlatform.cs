/*
 * One platform: a code, a display name and a URL, all strings.
 */
namespace VellaLix.Module.RestAPI
{
    public class ThirdPlatform
    {
        public string platformCode { get; set; }
        public string platformName { get; set; }
        public string url { get; set; }
    }
}
