/*
 * Describes one cloud meeting room: numbers, passwords and call rules at the top level, plus two
 * nested groups of settings. modifyCloudMeeting serialises a whole instance as its PUT body, and
 * onRestCloudMeetingConfigResult and onRestCloudMeetingListChanged hand instances back. configs
 * and configDisplays start as fresh empty objects, so code can read their members on a new
 * instance without a null check.
 */
namespace VellaLix.Module.RestAPI
{
    public class CloudMeetingRoom
    {
        /// <summary>
        /// Each setting is kept as a string rather than a bool, so whatever value a reply carries
        /// passes through unchanged.
        /// </summary>
        public class Configs
        {
            public string supportHold { get; set; }
            public string showRecordTip { get; set; }
            public string hrRecord { get; set; }
            public string onlyMainImage { get; set; }
            public string addDeviceName { get; set; }
            public string inoutReminder { get; set; }
            public string transcription { get; set; }
            public string subtitle { get; set; }
            public string multipleRecord { get; set; }
            public string separateRecordAudio { get; set; }
            public string allowSeparateRecord { get; set; }
            public string forceRecord { get; set; }
            public string watermark { get; set; }
            public string mediaEncrypt { get; set; }
            public string translate { get; set; }
            public string allowCallScope { get; set; }
        }

        /// <summary>
        /// Boolean counterparts to several Configs members; all are false on a new instance.
        /// </summary>
        public class ConfigDisplays
        {
            public bool defaultDisplay { get; set; }
            public bool transcription { get; set; }
            public bool subtitle { get; set; }
            public bool multipleRecord { get; set; }
            public bool allowSeparateRecord { get; set; }
            public bool separateRecordAudio { get; set; }
            public bool forceRecord { get; set; }
            public bool translate { get; set; }
            public bool hideWatermark { get; set; }
        }

        public string meetingNumber { get; set; }
        public string displayName { get; set; }
        public string password { get; set; }
        public string meetingControlPassword { get; set; }
        public bool permanent { get; set; }
        public int autoMute { get; set; }
        public string onlyScheduledCall { get; set; }
        public string disableUserUpdateOnlyScheduledCall { get; set; }
        public Configs configs { get; set; } = new Configs();
        public ConfigDisplays configDisplays { get; set; } = new ConfigDisplays();
    }
}
