/*
 * One item of ScheduleResponse.content.events: the two times are doubles, and every other field,
 * extendMeetingDto included, is kept as a plain string.
 */
namespace VellaLix.Module.RestAPI
{
    public class ScheduleEvent
    {
        public string id { get; set; }
        public string eventRepeatType { get; set; }
        public double starttime { get; set; }
        public double endtime { get; set; }
        public string dialnumber { get; set; }
        public string text { get; set; }
        public string cnf_channel_id { get; set; }
        public string extendMeetingDto { get; set; }
    }
}
