/*
 * Holds a sign-in reply as plain properties: a numeric id, the security key and number strings, a
 * UserProfile and a UserDevice, enterprise and admin flags, ScanLoginTickets, two frame-rate and
 * resolution pairs and a server address. Reference members stay null and numbers stay zero until
 * they are set.
 */
using VellaLix.Service.Types;

namespace VellaLix.Module.RestAPI
{
    public class LoginResponse
    {
        public long id { get; set; }
        public string securityKey { get; set; }
        public string indentity { get; set; }
        public string nemoNumber { get; set; }
        public UserProfile userProfile { get; set; }
        public UserDevice userDevice { get; set; }
        public bool userInEnterprise { get; set; }
        public bool enterpriseAdmin { get; set; }
        public bool admin { get; set; }
        public long enterpriseSecurityConfigTimeMillis { get; set; }
        public ScanLoginTickets tickets { get; set; }
        public int frameRate { get; set; }
        public string resolution { get; set; }
        public int rxFrameRate { get; set; }
        public string rxResolution { get; set; }
        public string serverUrl { get; set; }
        public string kickedOutPrompt { get; set; }
    }
}
