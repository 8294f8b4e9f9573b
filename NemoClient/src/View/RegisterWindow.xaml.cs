using NemoClient.ViewModel;
using System.Windows;
using System.Windows.Input;

namespace NemoClient.View
{
    /// <summary>
    /// Registers an account by phone, or resets a forgotten password, through DataManager's
    /// register commands: get a code, verify it, then submit the account or the new password.
    /// </summary>
    public partial class RegisterWindow : Window
    {
        public RegisterWindow(bool isForgot)
        {
            InitializeComponent();
            DataContext = DataManager.GetInstance();
            SetForgotStatus(isForgot);
        }

        public void SetForgotStatus(bool isForgot)
        {
            // The mode is kept on the shared DataManager, so it outlasts this window until it is
            // set again.
            DataManager.GetInstance().IsForgotStat = isForgot;
            tbTitle.Text = isForgot ? "忘记密码" : "注册";
            spForgot.Visibility = isForgot ? Visibility.Visible : Visibility.Collapsed;
            spRegister.Visibility = isForgot ? Visibility.Collapsed : Visibility.Visible;
        }

        private void pbForgotPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // A PasswordBox cannot bind its password, so each change is copied into DataManager by
            // hand.
            DataManager.GetInstance().ForgotPassword = pbForgotPassword.Password;
        }

        private void pbRegisterPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            DataManager.GetInstance().RegisterPassword = pbRegisterPassword.Password;
        }

        private void BtnMainClose_Click(object sender, RoutedEventArgs e)
        {
            // Closed through AppUIState rather than directly, unlike a plain Close.
            AppUIState.getIntance().CloseRegisterWindow();
        }

        private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }
    }
}
