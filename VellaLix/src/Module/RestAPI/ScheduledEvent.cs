/*
 * One scheduled meeting, filled by Json.NET by property name, either as ScheduleResponse.data or
 * as the scheduleEvent of an AccessServerScheduleEventNotify message that AccessMgr hands to
 * onAccessServerScheduleEventNotify. A property the JSON lacks keeps its default: null for the
 * strings, 0 for the numbers.
 */
namespace VellaLix.Module.RestAPI
{
    public class ScheduledEvent
    {
        public string id { get; set; }
        public string title { get; set; }
        public string address { get; set; }
        public string conferenceNumber { get; set; }
        public string details { get; set; }
        public string extras { get; set; }
        public string owner { get; set; }
        public string ownerName { get; set; }
        public string ownerAvatar { get; set; }
        public string password { get; set; }
        public string periodDetail { get; set; }
        public int meetingType { get; set; }
        /// <summary>
        /// The two times are doubles, so a JSON number with a fractional part is read without
        /// error.
        /// </summary>
        public double startTime { get; set; }
        public double endTime { get; set; }
        public int periodIndex { get; set; }
        public int type { get; set; }
        public string week { get; set; }
    }
}
