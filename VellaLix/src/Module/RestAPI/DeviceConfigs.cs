/*
 * Wraps one Config of device settings, which is handed to onRestDeviceConfigResponse; config stays
 * null until set. autoAnswer, allowNemoNumberCall and mediaConfig are strings, while the other
 * switches are bools.
 */
namespace VellaLix.Module.RestAPI
{
    public class DeviceConfigs
    {
        public class Config
        {
            public string autoAnswer { get; set; }
            public bool noDisturbIncall { get; set; }
            public bool noDisturbInHosting { get; set; }
            public bool enableCallRecovery { get; set; }
            public bool showCallRecovery { get; set; }
            public string allowNemoNumberCall { get; set; }
            public bool enableWhiteboard { get; set; }
            public string mediaConfig { get; set; }
        }

        public Config config { get; set; }
    }
}
