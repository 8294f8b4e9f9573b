using System;
using System.Windows;
using GalaSoft.MvvmLight;
using log4net;
using NemoClient.View.PopupWindows;
using VellaLix.Service;

namespace NemoClient.ViewModel
{
    /// <summary>
    /// The reset-password dialog shown at login when the password has expired or no longer meets
    /// the password policy: the new password is typed twice, checked against the rules of
    /// ResetMode, and sent to the server in place of the one the user logged in with.
    /// </summary>
    public class ResetPasswordViewModel : ViewModelBase
    {
        private static ILog log = LogManager.GetLogger(typeof(ResetPasswordViewModel).Name);

        private string mFirstPwd = string.Empty;
        private string mSecondPwd = string.Empty;
        private bool mIsShowFirstPwd = false;
        private bool mIsShowSecondPwd = false;
        private Visibility mFormatErrorHintVisible = Visibility.Collapsed;
        private Visibility mNotSameHintVisible = Visibility.Collapsed;

        public ResetPasswordMode ResetMode { get; set; }

        /// <summary>
        /// How the user logged in; with a verify code login, LoginToken holds the code.
        /// </summary>
        public LoginType LoginType { get; set; }

        public string LoginAccount { get; set; }

        /// <summary>
        /// The password, or verify code, the user logged in with.
        /// </summary>
        public string LoginToken { get; set; }

        public bool IsPwdExpired { get; set; }

        public string FirstPwd
        {
            get { return mFirstPwd; }
            set { Set(ref mFirstPwd, value ?? string.Empty); }
        }

        public string SecondPwd
        {
            get { return mSecondPwd; }
            set { Set(ref mSecondPwd, value ?? string.Empty); }
        }

        /// <summary>
        /// Whether the first box shows its text instead of dots.
        /// </summary>
        public bool IsShowFirstPwd
        {
            get { return mIsShowFirstPwd; }
            set { Set(ref mIsShowFirstPwd, value); }
        }

        public bool IsShowSecondPwd
        {
            get { return mIsShowSecondPwd; }
            set { Set(ref mIsShowSecondPwd, value); }
        }

        public Visibility FormatErrorHintVisible
        {
            get { return mFormatErrorHintVisible; }
            set { Set(ref mFormatErrorHintVisible, value); }
        }

        public Visibility NotSameHintVisible
        {
            get { return mNotSameHintVisible; }
            set { Set(ref mNotSameHintVisible, value); }
        }

        /// <summary>
        /// With check, shows the format hint when the new password breaks the rules; without,
        /// hides it.
        /// </summary>
        public void CheckFormatErrorHintVisible(bool check)
        {
            FormatErrorHintVisible = check && !IsFormatValid() ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Checks both boxes and sends the new password. resetAction is told
        /// ResetPasswordWindow.ActionResetPwd before the request goes out, so the login window
        /// knows the answer belongs to this reset.
        /// </summary>
        public void ResetPwd(Action<int> resetAction)
        {
            CheckFormatErrorHintVisible(true);
            NotSameHintVisible = FirstPwd.Equals(SecondPwd) ? Visibility.Collapsed : Visibility.Visible;
            if (FormatErrorHintVisible == Visibility.Visible || NotSameHintVisible == Visibility.Visible)
            {
                return;
            }

            log.Info(string.Format("ResetPwd loginType:{0}, mode:{1}, expired:{2}", LoginType, ResetMode, IsPwdExpired));
            resetAction?.Invoke(ResetPasswordWindow.ActionResetPwd);
            bool byVerifyCode = LoginType == LoginType.AccountVerifyCodeLogin || LoginType == LoginType.TwoStepVerifyVerifyCodeLogin;
            NemoServiceFactory.getNemoService()?.restModifyPassword(
                byVerifyCode ? string.Empty : LoginToken, FirstPwd, LoginAccount, byVerifyCode ? LoginToken : string.Empty);
        }

        private bool IsFormatValid()
        {
            return !string.IsNullOrEmpty(FirstPwd)
                && UICommons.Base.Utils.CheckPasswordRules(FirstPwd, ResetMode == ResetPasswordMode.Strong);
        }
    }
}
