/*
 * Addresses of web pages handed to onRestHtml5UrlChanged. Each one starts as an empty string, so
 * reading an unset one gives empty text, not null.
 */
namespace VellaLix.Module.RestAPI
{
    public class Html5Urls
    {
        public string pcScheduledMeetingUrl { get; set; } = "";
        public string pcCalendarUrl { get; set; } = "";
        public string pcHostMeetingUrl { get; set; } = "";
        public string pcInviteMeetingUrl { get; set; } = "";
        public string pcMeetingDetailUrl { get; set; } = "";
        public string liveListUrl { get; set; } = "";
        public string liveInfoUrl { get; set; } = "";
    }
}
