/*
 * QR login id and content, with an int expires, an int storeDuration and a DateTime storedTime.
 */
using System;

namespace VellaLix.Module.RestAPI
{
    public class LoginQRInfo
    {
        public string id { get; set; }
        public string content { get; set; }
        public int expires { get; set; }
        public DateTime storedTime { get; set; }
        public int storeDuration { get; set; }
    }
}
