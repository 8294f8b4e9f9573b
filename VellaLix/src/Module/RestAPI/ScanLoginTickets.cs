/*
 * Holds a token string together with a refreshToken string.
 */
namespace VellaLix.Module.RestAPI
{
    public class ScanLoginTickets
    {
        public string token { get; set; }
        public string refreshToken { get; set; }
    }
}
