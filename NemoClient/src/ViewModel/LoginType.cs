namespace NemoClient.ViewModel
{
    /// <summary>
    /// 登录方式
    /// </summary>
    public enum LoginType
    {
        /// <summary>
        /// Implicit values from 0 in declared order, so reordering changes any stored number.
        /// </summary>
        AccountPasswordLogin,                   // 账户密码登录
        TwoStepVerifyVerifyCodeLogin,           // 二步验证--验证码登入
        AccountVerifyCodeLogin,                 // 账户验证码登入
        TwoStepVerifyPasswordLogin,             // 二步验证密码登录
        ScanQRCodeLogin,                        // 扫描二维码登录
        AnonymousVerifyCodeLogin,               // 匿名验证码登入，刷新匿名账户密码
        AnonymousLogin,                         // 匿名账户登入
        LinkTokenLogin,                         // TOKEN 登录
        CasLogin,                               // CAS 单点登录
    }
}
