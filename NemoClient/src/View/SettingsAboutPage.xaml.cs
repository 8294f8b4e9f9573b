using log4net;
using NemoClient.Locator;
using NemoClient.View.Utils;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using VellaLix.Service;

namespace NemoClient.View
{
    /// <summary>
    /// About section of the settings: what the about view model holds (logo, version, copyright),
    /// the agreement links and a manual check for a new version.
    /// </summary>
    public partial class SettingsAboutPage : Page
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(SettingsAboutPage).Name);

        public SettingsAboutPage()
        {
            InitializeComponent();
            DataContext = ViewModelLocator.Instance.AboutVM;
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            ViewModelLocator.Instance.AboutVM.LoadedCommand.Execute(null);
        }

        /// <summary>
        /// Marked as asked by the user, a new version is offered in a dialog instead of being
        /// downloaded silently.
        /// </summary>
        private void CheckUpdate_Click(object sender, RoutedEventArgs e)
        {
            AppUIState.getIntance().UserRequestUpgrade = true;
            NemoServiceFactory.getNemoService()?.restGetLatestVersion("desktop_pc");
        }

        private void ServiceProtocol_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            OpenUrl(AppUIManager.GetManager().ServiceProtocolUrl);
        }

        private void PrivacyPolicy_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            OpenUrl(AppUIManager.GetManager().PrivacyPolicyUrl);
        }

        private void OpenUrl(string url)
        {
            try
            {
                Process.Start(url);
            }
            catch (Exception ex)
            {
                log.Warn("fail to open url " + ex.Message);
            }
        }
    }
}
