/*
 * Device kinds, login progress and the source of a password-configuration request, each with
 * explicit numbers starting at 0.
 */
namespace NemoClient.ViewModel
{
    /// <summary>
    /// 设备类型
    /// </summary>
    public enum EDeviceType
    {
        EDTNemo = 0,
        EDTCloudMeetingRoom = 1,
        EDTGroup = 2,
        EDTH323 = 3,
        EDTBRUCE = 4,
        EDTTVBOX = 5,
        EDTAPP = 6,
        /// <summary>
        /// EDTUnknown is the highest value, 7, not the zero default, so an unset EDeviceType reads
        /// as EDTNemo.
        /// </summary>
        EDTUnknown = 7,
    }

    /// <summary>
    /// 登录状态
    /// </summary>
    public enum ELoginState
    {
        E_LOGIN_INIT = 0,
        E_LOGIN_LOGING = 1,
        E_LOGIN_SUCCUSS = 2,
        E_LOGIN_FAIL_USER_PASSWORD = 3,
        E_LOGIN_FAIL_NOT_ENTERPRISE = 4,
        E_LOGIN_FAIL_UNKNOWN = 5,
    }

    /// <summary>
    /// 密码配置来源
    /// </summary>
    public enum EnhancePwdConfigSource
    {
        None = 0,
        ForgotPwd = 1,
        PasswordPolicy = 2,
        PasswordExpired = 3,
        PasswordWillExpire = 4,
        SettingPage = 5,
    }
}
