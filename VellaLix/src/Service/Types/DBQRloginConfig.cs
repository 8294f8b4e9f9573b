/*
 * QR scan login state: the mode and auto-login flags, whether the user logged out, and the kept
 * ScanLoginTickets.
 */
using VellaLix.Module.RestAPI;

namespace VellaLix.Service.Types
{
    public class DBQRloginConfig
    {
        public bool isScanLoginMode { get; set; }
        public bool autoLogin { get; set; }
        public bool haveLogout { get; set; }
        public ScanLoginTickets tickets { get; set; }
    }
}
