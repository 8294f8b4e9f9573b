/*
 * Shows the privacy and service agreement prompt. When the user agrees, it marks the customer
 * config as having shown the privacy policy and saves it through the Nemo service. It then runs
 * the pending auto-login action with the parameter given at construction and closes. Any close
 * resets AppUIState.isPrivacing, and the two links open URLs held by AppUIManager, logging a
 * warning if that fails.
 */
using log4net;
using NemoClient.Locator;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
namespace NemoClient.View.PopupWindows
{
    /// <summary>
    /// PrivacyServiceAgreementWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PrivacyServiceAgreementWindow : Window
    {
        private static ILog log = LogManager.GetLogger(typeof(PrivacyServiceAgreementWindow).Name);
        /// <summary>
        /// Handed to AppUIState's auto-login action after agreement; holds whatever the constructor
        /// received, including null.
        /// </summary>
        public string actionPara = null;
        public PrivacyServiceAgreementWindow(string para)
        {
            InitializeComponent();
            this.actionPara = para;
            // Hooked here so the flag is cleared however the window closes, whether through Agree,
            // Cancel or the system close.
            this.Closed += PrivacyServiceAgreementWindow_Closed;
        }

        private void PrivacyServiceAgreementWindow_Closed(object sender, EventArgs e)
        {
            AppUIState.isPrivacing=false;
        }

        private void Agree_Click(object sender, RoutedEventArgs e)
        {
            // Loaded lazily: with no cached config, the JSON from dbGetCustomerConfig is converted
            // to DBCustomerInfo and cached before the flag is set on it.
            if (AppUIState.getIntance().CustomConfig == null)
            {
                AppUIState.getIntance().CustomConfig = VellaLix.Utils.Common.JsonUtil.toObject(VellaLix.Service.NemoServiceFactory.getNemoService()?.dbGetCustomerConfig(), typeof(VellaLix.Service.Types.DBCustomerInfo)) as VellaLix.Service.Types.DBCustomerInfo;
            }


            AppUIState.getIntance().CustomConfig.haveShowedPrivacyPolicy = true;
            VellaLix.Service.NemoServiceFactory.getNemoService()?.dbUpdateCustomerConfig(AppUIState.getIntance().CustomConfig);
            // Login comes only after the flag has been written back, so the agreement is recorded
            // before the pending action runs.
            AppUIState.getIntance().mActionAutoLogin?.Invoke(actionPara);
            this.Close();
        }

        public void Cancel()
        {
            // The action is cleared before closing so that nothing logs in after a cancel.
            AppUIState.getIntance().mActionAutoLogin = null;
            Close();
        }

        private void NotNow_Click(object sender, RoutedEventArgs e)
        {
            // This does not close the window itself; it calls the notify-icon close handler with
            // null sender and arguments.
            AppUIState.getIntance().NotifyIconClose(null, null);
        }

        private void rService_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // The URL is opened with the system's default handler; failures are only logged,
                // so a bad URL or missing handler never reaches the UI.
                System.Diagnostics.Process.Start(NemoClient.View.Utils.AppUIManager.GetManager().ServiceProtocolUrl);
            }
            catch (Exception ex)
            {
                log.Warn("fail to open service agreement url " + ex.Message);
            }
        }

        private void rPolicy_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start(NemoClient.View.Utils.AppUIManager.GetManager().PrivacyPolicyUrl);
            }
            catch (Exception ex)
            {
                log.Warn("fail to open privacy agreement url " + ex.Message);
            }
        }
    }
}
