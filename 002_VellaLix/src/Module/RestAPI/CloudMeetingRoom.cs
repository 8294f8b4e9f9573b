namespace VellaLix.Module.RestAPI
{
    public class CloudMeetingRoom
    {
        public string meetingNumber { get; set; }
        public string displayName { get; set; }
    }
}
