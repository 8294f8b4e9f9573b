/*
 * Details of one call address, passed to onRestCallUrlInfo and onRestMeetingUserUrlInfo; deviceId
 * is a long, and alias stays null until set.
 */
namespace VellaLix.Module.RestAPI
{
    public class CallUrlInfoResponse
    {
        public string callUrl { get; set; }
        public string deviceType { get; set; }
        public string displayName { get; set; }
        public string number { get; set; }
        public string callNumber { get; set; }
        public string numberType { get; set; }
        public long deviceId { get; set; }
        public string avatar { get; set; }
        public bool enablePwd { get; set; }
        public string[] alias { get; set; }
    }
}
