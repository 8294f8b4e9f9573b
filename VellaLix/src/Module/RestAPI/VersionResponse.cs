/*
 * A release's name, shown version, app URL and notes as strings, with minSupportVersion as an
 * integer.
 */
namespace VellaLix.Module.RestAPI
{
    public class VersionResponse
    {
        public string versionName { get; set; }
        public string displayVersion { get; set; }
        public string appUrl { get; set; }
        public int minSupportVersion { get; set; }
        public string releaseNote { get; set; }
    }
}
