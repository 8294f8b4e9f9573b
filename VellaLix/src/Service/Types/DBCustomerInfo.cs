/*
 * Two flags recording whether the privacy policy and the QR code were shown.
 */
namespace VellaLix.Service.Types
{
    public class DBCustomerInfo
    {
        public bool haveShowedPrivacyPolicy { get; set; }
        public bool haveShowQR { get; set; }
    }
}
