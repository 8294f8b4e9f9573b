/*
 * Both values are strings; modifyConferenceConfig writes onlyScheduledCall as the text true or
 * false.
 */
namespace VellaLix.Module.RestAPI
{
    public class MeetingRoomScheduledCallData
    {
        public string onlyScheduledCall { get; set; }
        public string disableUserUpdateOnlyScheduledCall { get; set; }
    }
}
