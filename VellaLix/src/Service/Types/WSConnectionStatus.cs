/*
 * Connection state: a connected flag, a WSError code and the local IP address.
 */
namespace VellaLix.Service.Types
{
    public class WSConnectionStatus
    {
        public bool IsConnected { get; set; }
        public WSError ErrorCode { get; set; }
        public string LocalIP { get; set; }
    }
}
