/*
 * Account status: a retry-login flag, an error code and an update time in milliseconds.
 */
namespace VellaLix.Module.RestAPI
{
    public class AccountStatus
    {
        public bool retryLogin { get; set; }
        public int errorCode { get; set; }
        public long updateTimeMillis { get; set; }
    }
}
