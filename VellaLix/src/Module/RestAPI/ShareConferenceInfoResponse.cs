/*
 * Details for sharing a conference, the number and password among them. Every field is a string,
 * and one the JSON lacks stays null.
 */
namespace VellaLix.Module.RestAPI
{
    public class ShareConferenceInfoResponse
    {
        public string number { get; set; }
        public string shareUrl { get; set; }
        public string displayName { get; set; }
        public string password { get; set; }
        public string inviteUrl { get; set; }
        public string invokSchema { get; set; }
        public string linkNumber { get; set; }
        public string pstnNumber { get; set; }
        public string voiceNumber { get; set; }
    }
}
