/*
 * Page for two-step verification by SMS code, bound to the shared login view model. Phone-number
 * input is limited to digits. Clicking the send link asks the service for a code for the view
 * model's phone number with its country code. The verify button sets the login mode and raises
 * LoginBtnClickedEvent for the owner.
 */
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using log4net;
using NemoClient.Locator;
using NemoClient.ViewModel;
using VellaLix.Service;

namespace NemoClient.View.Login
{
    /// <summary>
    /// PhoneCodeVerifyPage.xaml 的交互逻辑
    /// </summary>
    public partial class PhoneCodeVerifyPage : Page
    {
        private static readonly ILog Log = LogManager.GetLogger("PhoneCodeVerifyPage");
        /// <summary>
        /// The same instance is set as DataContext, so the bindings and the handlers work on one
        /// object.
        /// </summary>
        private readonly LoginViewModel mViewModel;
        public event LoginBtnClicked LoginBtnClickedEvent;
        public delegate void LoginBtnClicked();

        public PhoneCodeVerifyPage()
        {
            InitializeComponent();
            mViewModel = ViewModelLocator.Instance.LoginVM;
            DataContext = mViewModel;
        }

        private void CountryCodeCombo_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (CountryCodeCb.SelectedItem != null)
            {
                var loginViewModel = (LoginViewModel) DataContext;
                loginViewModel.TwoStepVerifyCountryCode = CountryCodeCb.SelectedItem as CountryCode;
            }
        }

       

        private void PhoneNumberTb_OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // The pattern matches any run of non-digits. Handled is set to true when it matches,
            // so typing "a" is rejected and typing "5" is accepted.
            Regex regex = new Regex("[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);
        }

        private void SendVerifyCodeTb_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var verifyCodePhoneNumber = mViewModel.TwoStepVerifyPhoneWithCountryCode;
            // No request is made while the combined phone number is empty.
            if (!string.IsNullOrEmpty(verifyCodePhoneNumber))
            {
                // The request's source is recorded in the view model before the request is sent.
                mViewModel.RealVerifyCodeSource = VerifyCodeSource.TwoStepVerify;
                NemoServiceFactory.getNemoService()?.restAnonymousVerficationCode(verifyCodePhoneNumber);
            }
        }

        private void VerifyCodeBtn_OnClick(object sender, RoutedEventArgs e)
        {
            // Only the login mode is set here before the event is raised; no other field is copied
            // from the page.
            mViewModel.RealLoginMode = LoginType.TwoStepVerifyVerifyCodeLogin;
            LoginBtnClickedEvent?.Invoke();
        }
    }
}
