namespace UICommons.Model
{
    /// <summary>
    /// One account of the login history: what the login page fills in and stores for it.
    /// </summary>
    public class UserLoginInfo
    {
        public UserLoginInfo()
        {
        }

        public UserLoginInfo(string name, string password, bool storePassword, bool autoLogin, string countryCode, long loginDate)
        {
            Name = name;
            Password = password;
            StorePassword = storePassword;
            AutoLogin = autoLogin;
            CountryCode = countryCode;
            LoginDate = loginDate;
        }

        public string Name { get; set; } = string.Empty;
        public string Password { get; set; } = string.Empty;
        public bool StorePassword { get; set; } = false;
        public bool AutoLogin { get; set; } = false;
        public string CountryCode { get; set; } = string.Empty;
        /// <summary>
        /// DateTime ticks of the last login.
        /// </summary>
        public long LoginDate { get; set; } = 0;
        public int AccountType { get; set; } = 0;

        /// <summary>
        /// The history list shows an entry by its account name.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
