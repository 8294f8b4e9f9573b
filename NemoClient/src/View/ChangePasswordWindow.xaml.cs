/*
 * Checks a password-change form one field at a time as focus leaves each box, then sends the
 * change to the service. Three flags record whether the typed current password matches the stored
 * login password, whether the new password passes the rules check, and whether the confirmation
 * matches. Each lost-focus handler sets its flag and shows or hides the matching hint. The confirm
 * button goes ahead only when all three flags hold. The shared DataManager password fields are
 * cleared each time the window opens.
 */
using NemoClient.View.Common;
using NemoClient.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using UICommons.Base;

namespace NemoClient.View
{
    /// <summary>
    /// ChangePasswordWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ChangePasswordWindow : Window
    {
        /// <summary>
        /// These flags start false, so Yes does nothing until each box has lost focus at least once
        /// holding valid input.
        /// </summary>
        private bool mCurrentPasswordCorrect = false;
        private bool mNewPasswordCorrect = false;
        private bool mNewPasswordEnsureCorrect = false;
        private bool mIsPasswordEnahncementMode = false;


        public ChangePasswordWindow()
        {
            InitializeComponent();
            this.DataContext = DataManager.GetInstance();

            if (VellaLix.Utils.Common.VersionUtil.CustomerizedKey.Equals("lanvonor"))
            {
                mIsPasswordEnahncementMode = true;
            }

            // DataManager is a shared instance that outlives this window, so its three password
            // values are cleared here and each opening starts blank.
            DataManager.GetInstance().CurrentPassword = string.Empty;
            DataManager.GetInstance().NewPassword = string.Empty;
            DataManager.GetInstance().NewPasswordEnsure = string.Empty;
        }

        private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // The main window's shadow is changed only while that window is open.
            if(AppUIState.getIntance().mIsMainwindowOpen)
                AppUIState.getIntance().SetMainWindowShadow(1);
            Close();
        }

        private void Cancel_Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Yes_Button_Click(object sender, RoutedEventArgs e)
        {
            // Returns silently when either flag is false; the hints set by the lost-focus handlers
            // already show what is wrong.
            if (!mCurrentPasswordCorrect || !mNewPasswordCorrect)
                return;

            // The confirmation is compared again here because editing the new password after the
            // confirmation was checked updates only the new-password flag. For example, if both
            // boxes held "abc1" and the new password was changed to "abc2", this check turns the
            // flag false.
            CheckNewPwEqualEnsurePw();
            if (!mNewPasswordEnsureCorrect)
                return;

            if (mCurrentPasswordCorrect && mNewPasswordCorrect && mNewPasswordEnsureCorrect)
            {
                // With ?. a missing service skips the request, but the window still closes on the
                // next line.
                VellaLix.Service.NemoServiceFactory.getNemoService()?.restModifyPassword(
                    tbCurrentPassword.Password, tbNewPassword.Password,
                    AppUIState.getIntance().mLoginResponse.indentity, "");

                // 更改成功后的界面显示
                Close();
            }

            if (!mCurrentPasswordCorrect)
            {
                currentPasswordHint.Visibility = Visibility.Visible;
            }

            if (!mNewPasswordCorrect)
            {
                newPasswdHint.Visibility = Visibility.Visible;
            }

            if (!mNewPasswordEnsureCorrect)
            {
                newPasswdEnsureHint.Visibility = Visibility.Visible;
            }
        }

        private void BtnMainClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void tbCurrentPassword_LostFocus(object sender, RoutedEventArgs e)
        {
            // This is an exact, case-sensitive comparison with no trimming, so "secret " typed
            // against a stored "secret" counts as wrong.
            string oldpassword = AppUIState.getIntance().LoginPassword;
            string inputpassword = tbCurrentPassword.Password;
            if (oldpassword != inputpassword)
            {
                mCurrentPasswordCorrect = false;
                currentPasswordHint.Visibility = Visibility.Visible;
            }
            else
            {
                mCurrentPasswordCorrect = true;
                currentPasswordHint.Visibility = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// This flag only drives the same-as-current hint. Yes_Button_Click never reads it, so it
        /// does not block submission.
        /// </summary>
        bool mNewPwdEqualCurPwd = false;

        private void tbNewPassword_LostFocus(object sender, RoutedEventArgs e)
        {
            int inputlenght = tbNewPassword.Password.Length;

            // When the global enhancement mode is on, the strong rules are always applied.
            // Otherwise DataManager.IsStrongPasswordMode decides which rules apply.
            if (VellaLix.Utils.Common.VersionUtil.PasswordEnhancementMode)
            {
                if (!UICommons.Base.Utils.CheckPasswordRules(tbNewPassword.Password, true))
                {
                    mNewPasswordCorrect = false;
                    newPasswdHint.Visibility = Visibility.Visible;
                }
                else
                {
                    mNewPasswordCorrect = true;
                    newPasswdHint.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                if (UICommons.Base.Utils.CheckPasswordRules(tbNewPassword.Password,DataManager.GetInstance().IsStrongPasswordMode))
                {
                    mNewPasswordCorrect = true;
                    newPasswdHint.Visibility = Visibility.Collapsed;
                }
                else
                {
                    mNewPasswordCorrect = false;
                    newPasswdHint.Visibility = Visibility.Visible;
                }
            }

            if (mNewPasswordCorrect)
            {
                // Both sides are trimmed, so "pass1 " and "pass1" count as the same. The check
                // runs only after the rules pass, so otherwise the hint keeps its earlier
                // visibility.
                mNewPwdEqualCurPwd = tbNewPassword.Password.Trim() == AppUIState.getIntance().LoginPassword.Trim();
                pwdSameHint_tb.Visibility = mNewPwdEqualCurPwd ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        private void tbNewPasswordEnsure_LostFocus(object sender, RoutedEventArgs e)
        {
            CheckNewPwEqualEnsurePw();
        }

        /// <summary>
        /// The comparison is exact. Two empty boxes count as matching, but Yes still requires the
        /// new-password flag.
        /// </summary>
        private void CheckNewPwEqualEnsurePw()
        {
            if (tbNewPassword.Password != tbNewPasswordEnsure.Password)
            {
                mNewPasswordEnsureCorrect = false;
                newPasswdEnsureHint.Visibility = Visibility.Visible;
            }
            else
            {
                mNewPasswordEnsureCorrect = true;
                newPasswdEnsureHint.Visibility = Visibility.Collapsed;
            }
        }

        private void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
        }
    }
}
