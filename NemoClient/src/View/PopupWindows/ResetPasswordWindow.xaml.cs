/*
 * Lets the user set a new password. The constructor creates its own ResetPasswordViewModel and
 * loads it with the mode, login type, account, token and expiry flag. PasswordBox.Password cannot
 * be bound, so each change is copied into FirstPwd or SecondPwd by hand. OK hands the ResetAction
 * callback to the view model's ResetPwd, while both cancel paths just close. Enter moves focus
 * from the first box to the second, then to OK.
 */
using NemoClient.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using UICommons.Base;

namespace NemoClient.View.PopupWindows
{
    /// <summary>
    /// ResetPasswordWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ResetPasswordWindow : OWindow
    {
        /// <summary>
        /// Must be set by the caller before OK is pressed; it is passed to ResetPwd unchanged, so
        /// it may still be null.
        /// </summary>
        public Action<int> ResetAction { get; set; }
        /// <summary>
        /// Created in the constructor and used as DataContext, so the handlers here and the
        /// bindings share one instance.
        /// </summary>
        private readonly ResetPasswordViewModel mRestPasswordVm;

        public const int ActionCloseWindow = 0;
        public const int ActionResetPwd = 1;

        public ResetPasswordWindow(ResetPasswordMode mode, LoginType loginType, string loginAccount, string loginToken, bool isPwdExpired)
        {
            InitializeComponent();
            mRestPasswordVm = new ResetPasswordViewModel();
            DataContext = mRestPasswordVm;
            mRestPasswordVm.ResetMode = mode;
            mRestPasswordVm.LoginType = loginType;
            mRestPasswordVm.LoginAccount = loginAccount;
            mRestPasswordVm.LoginToken = loginToken;
            mRestPasswordVm.IsPwdExpired = isPwdExpired;
        }
        private void CancelResetPwd()
        {
            this.Close();
        }

        private void CloseButton_OnClick(object sender, RoutedEventArgs e)
        {
            CancelResetPwd();
        }

        private void OkBtn_OnClick(object sender, RoutedEventArgs e)
        {
            mRestPasswordVm.ResetPwd(ResetAction);
        }

        private void CancelBtn_OnClick(object sender, RoutedEventArgs e)
        {
            CancelResetPwd();
        }

        private void ShowSecondPwdBtn_OnClick(object sender, RoutedEventArgs e)
        {
            // Only flips the view model flag; how the box changes between masked and plain text is
            // up to the bindings.
            mRestPasswordVm.IsShowSecondPwd = !mRestPasswordVm.IsShowSecondPwd;
        }

        private void ShowFirstPwdBtn_OnClick(object sender, RoutedEventArgs e)
        {
            mRestPasswordVm.IsShowFirstPwd = !mRestPasswordVm.IsShowFirstPwd;
        }

        private void FirstPwdPb_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                SecondPwdPb.Focus();
            }
        }

        private void SecondPwdPb_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Enter on the second box only moves focus and does not submit; the user still has
                // to press OK.
                OkBtn.Focus();
            }
        }

        private void FirstPwdPb_OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            // Copied on every keystroke, so the view model always has the current text when
            // ResetPwd runs.
            mRestPasswordVm.FirstPwd = FirstPwdPb.Password;
        }

        private void SecondPwdPb_OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            mRestPasswordVm.SecondPwd = SecondPwdPb.Password;
        }

        private void SecondPwdPb_OnGotFocus(object sender, RoutedEventArgs e)
        {
            // The PasswordBox and the TextBox for the second password both hide the format hint on
            // focus, so it clears whether the password is masked or shown.
            mRestPasswordVm.CheckFormatErrorHintVisible(false);
        }

        private void SecondPwdTb_OnGotFocus(object sender, RoutedEventArgs e)
        {
            mRestPasswordVm.CheckFormatErrorHintVisible(false);
        }
    }
}
