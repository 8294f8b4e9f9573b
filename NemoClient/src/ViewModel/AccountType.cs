namespace NemoClient.ViewModel
{
    /// <summary>
    /// Kind of a stored login account (DBLoginUserInfo.accountType, UserLoginInfo.AccountType).
    /// 0 is an account signed in with its password.
    /// </summary>
    public enum AccountType
    {
        /// <summary>
        /// Signed in with a link token; it logs in again without a password.
        /// </summary>
        TOKEN = 1,
    }
}
