/*
 * A login result whose data carries the security key, the user's profile and device, and
 * enterprise membership. It also holds send and receive frame rates as integers, with their
 * resolutions as strings.
 */
using VellaLix.Service.Types;

namespace VellaLix.Module.RestAPI
{
    public class ThirdLoginResponse
    {
        public class LoginData
        {
            public string securityKey { get; set; }
            public string indentity { get; set; }
            public string nemoNumber { get; set; }
            /// <summary>
            /// UserProfile here is the class of this namespace, which name lookup picks before any
            /// type of that name the using directive brings in.
            /// </summary>
            public UserProfile userProfile { get; set; }
            public UserDevice userDevice { get; set; }
            public bool userInEnterprise { get; set; }
            public int framerate { get; set; }
            public string resolution { get; set; }
            public int rxFramerate { get; set; }
            public string rxResolution { get; set; }
        }

        public LoginData data { get; set; }
    }
}
