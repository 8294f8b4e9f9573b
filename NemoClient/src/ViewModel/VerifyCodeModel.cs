/*
 * Verification-code status values and the flows that request a code. Both enums number implicitly
 * from zero, so InitStatus and VerifyCodeLogin are their defaults.
 */
using System.Windows.Threading;

namespace NemoClient.ViewModel
{
    /// <summary>
    /// 验证码状态
    /// </summary>
    public enum VerifyCodeStatus
    {
        InitStatus// 统一在下方显示“发送验证码”按钮
        , Noresponse
        , StartSending
        , VerifySucessful // 跳转主页面,已发送至XX的手机, -- 显示输入验证码UI
        , VerifyCodeError // 密码错误，请重输
        , Frequently
        , Expired
    }


    /// <summary>
    /// 验证码发送来源
    /// </summary>
    public enum VerifyCodeSource
    {
        VerifyCodeLogin,
        TwoStepVerify,
        ForgotPassword,
        Register,
        AnonymousLogin,
    }
}
