/*
 * Switches for what the client shows and allows, plus enterprise icon, logo and name strings.
 * Every flag is a bool, so a flag the JSON leaves out reads as false and its feature stays hidden
 * or off. The three customized strings stay null when absent.
 */
namespace VellaLix.Module.RestAPI
{
    public class UICustomizationConfigs
    {
        public bool showLive { get; set; }
        public bool showShareCenter { get; set; }
        public bool showJoinMeeting { get; set; }
        public bool showInviteMeeting { get; set; }
        public bool showHostMeeting { get; set; }
        public bool showScheduleMeeting { get; set; }
        public bool showCalendar { get; set; }
        public bool showRecordInCall { get; set; }
        public bool showInviteCall { get; set; }
        public bool showWhiteboard { get; set; }
        public bool showImageShare { get; set; }
        public bool showUserName { get; set; }
        public bool showPassword { get; set; }
        public bool showMailbox { get; set; }
        public bool enableChangeName { get; set; }
        public bool enableChangePassword { get; set; }
        public bool enableChangeMail { get; set; }
        public bool enableCreateLive { get; set; }
        public bool enableCreateMeeting { get; set; }
        public bool enableWindowSizeFollowup { get; set; }
        public bool enableHrRecord { get; set; }
        /// <summary>
        /// Json.NET matches property names without regard to case when reading, so
        /// enableShowDesktopSharing in the JSON fills this too.
        /// </summary>
        public bool EnableShowDesktopSharing { get; set; }
        public string customizedEnterpriseIcon { get; set; }
        public string customizedEnterpriseLogo { get; set; }
        public string customizedEnterpriseName { get; set; }
    }
}
