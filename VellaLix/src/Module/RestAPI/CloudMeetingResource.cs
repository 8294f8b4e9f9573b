/*
 * Parsed by getCloudMeetingResource and passed on to onRestGetMeetingNum. total and the two
 * allocation counts are nullable, so an unset value stays null rather than 0.
 */
namespace VellaLix.Module.RestAPI
{
    public class CloudMeetingResource
    {
        public string number { get; set; }
        public int type { get; set; }
        public int fixedSession { get; set; }
        public int? total { get; set; }
        public int? depAllocated { get; set; }
        public int? selfAllocated { get; set; }
        public string attribute { get; set; }
        public string buyUrl { get; set; }
        public string jdUrl { get; set; }
    }
}
