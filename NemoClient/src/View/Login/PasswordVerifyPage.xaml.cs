/*
 * Page for two-step verification by password. It shares the login view model held by the locator.
 * A click stores the login mode and the typed password in that view model, then raises
 * LoginBtnClickedEvent so that the owner can carry out the login.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using NemoClient.Locator;
using NemoClient.ViewModel;

namespace NemoClient.View.Login
{
    /// <summary>
    /// PasswordVerifyPage.xaml 的交互逻辑
    /// </summary>
    public partial class PasswordVerifyPage : Page
    {
        /// <summary>
        /// Raised only after the view model has been filled in, so subscribers can read the mode
        /// and password from it.
        /// </summary>
        public event LoginBtnClicked LoginBtnClickedEvent;
        public delegate void LoginBtnClicked();

        

        public PasswordVerifyPage()
        {
            InitializeComponent();
            var loginViewModel = ViewModelLocator.Instance.LoginVM;
            DataContext = loginViewModel;
            // The view model is shared, so any error hint left over from an earlier attempt is
            // hidden when the page is built.
            loginViewModel.TwoStepVerifyTokenErrorHintVisible = Visibility.Collapsed;
        }


        private void PasswordBox_OnKeyDown(object sender, KeyEventArgs e)
        {
        }

        private void LoginBtn_OnClick(object sender, RoutedEventArgs e)
        {
            var loginViewModel = (LoginViewModel) DataContext;
            loginViewModel.RealLoginMode = LoginType.TwoStepVerifyPasswordLogin;
            // PasswordBox.Password is not a bindable property, so it is copied into the view model
            // by hand.
            loginViewModel.TwoStepVerifyPassword = PasswordPb.Password;
            LoginBtnClickedEvent?.Invoke();
        }

        private void ComboCountryCode_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The selection is null when it is cleared; in that case the view model keeps its
            // previous country code.
            if (CountryCodeCb.SelectedItem != null)
            {
                var loginViewModel = (LoginViewModel) DataContext;
                loginViewModel.TwoStepVerifyCountryCode = CountryCodeCb.SelectedItem as CountryCode;
            }
        }

        private void PhoneNumberTb_OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
        }
    }
}
