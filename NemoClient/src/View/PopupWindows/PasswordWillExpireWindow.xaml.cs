/*
 * Prompts that the password will soon expire. The checkbox writes its state straight into the
 * local setting. Cancelling restores the main window shadow and saves the hint configuration.
 * Confirming restores the shadow, closes, and asks the service to start password enhancement using
 * the user's phone or email.
 */
using NemoClient.View.Utils;
using NemoClient.ViewModel;
using VellaLix.Service;
using System.Windows;
using System.Windows.Controls;

namespace NemoClient.View.PopupWindows
{
    /// <summary>
    /// 密码即将过期提示界面
    /// </summary>
    public partial class PasswordWillExpireWindow
    {
        public PasswordWillExpireWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 忽略密码检测
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CancelBtb_OnClick(object sender, RoutedEventArgs e)
        {
          
            AppUIState.getIntance().SetMainWindowShadow(1d);
            // IsChecked is nullable; when it is null the value already stored in the local setting
            // is used.
            bool isNotHintChecked = IKnowCb.IsChecked ??
                                    AppUIState.getIntance().mLocalSetting.isNotHintPwdWillExpireChecked;
            AppUIState.getIntance().UpdatePwdWillExpireHintConfig(true, isNotHintChecked);
            Close();
        }

        /// <summary>
        /// 跳转修改密码
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OkBtb_OnClick(object sender, RoutedEventArgs e)
        {
           
            AppUIState.getIntance().SetMainWindowShadow(1d);
            Close();
            // Email is used only when cellPhone is null; an empty cellPhone gives an empty string,
            // and then no request is sent.
            string phoneOrEmail = AppUIState.getIntance().mLoginResponse.userProfile.cellPhone
                                  ?? AppUIState.getIntance().mLoginResponse.userProfile.email;
            if (!string.IsNullOrEmpty(phoneOrEmail))
            {
            
                AppUIState.getIntance().EnhancePwdConfigSource = EnhancePwdConfigSource.PasswordWillExpire;
                NemoServiceFactory.getNemoService()?.restEnhancePasswordConfig(phoneOrEmail);
            }
        }

        private void IKnowCb_OnChecked(object sender, RoutedEventArgs e)
        {
            AppUIState.getIntance().mLocalSetting.isNotHintPwdWillExpireChecked = true;
        }

        private void IKnowCb_OnUnchecked(object sender, RoutedEventArgs e)
        {
            AppUIState.getIntance().mLocalSetting.isNotHintPwdWillExpireChecked = false;
        }
    }
}
