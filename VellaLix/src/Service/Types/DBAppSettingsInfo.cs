/*
 * Holds a user id and the chosen audio input, audio output and video input ids as strings.
 */
namespace VellaLix.Service.Types
{
    public class DBAppSettingsInfo
    {
        public string userId { get; set; }
        public string audioInID { get; set; }
        public string audioOutID { get; set; }
        public string videoInID { get; set; }
    }
}
