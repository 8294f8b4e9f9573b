/*
 * A stored login: user id, password, whether to store it and log in automatically, date and
 * account type.
 */
namespace VellaLix.Service.Types
{
    public class DBLoginUserInfo
    {
        public string userID { get; set; }
        public string password { get; set; }
        public bool storePassword { get; set; }
        public bool autoLogin { get; set; }
        public long date { get; set; }
        public int accountType { get; set; }
    }
}
