using log4net;
using NemoClient.View.PopupWindows;
using NemoClient.ViewModel;
using System;
using System.Windows;
using System.Windows.Input;
using VellaLix.Service;
using VellaLix.Utils.Common;

namespace NemoClient.View
{
    /// <summary>
    /// SOCKS5 proxy settings. The fields are DataManager's; the test goes through its command and
    /// AppUIState reports back here. Saving stores the proxy, applies it and raises YesClicked,
    /// on which a logged-in user is signed out to reconnect through the proxy.
    /// </summary>
    public partial class ProxySetWindow : Window
    {
        public delegate void delYesClicked();
        /// <summary>
        /// Raised only after a valid save, once the window has been closed through AppUIState.
        /// </summary>
        public event delYesClicked YesClicked;

        private static ILog log = LogManager.GetLogger(typeof(ProxySetWindow).Name);

        public ProxySetWindow()
        {
            InitializeComponent();
            DataManager data = DataManager.GetInstance();
            DataContext = data;
            var proxy = AppUIState.getIntance().ProxyInfo;
            // Only a stored SOCKS5 proxy (type 1) fills the fields; otherwise they keep whatever
            // the shared DataManager already holds.
            if (proxy != null && proxy.socks5Type == 1)
            {
                data.Socks5Host = proxy.socks5Host;
                data.Socks5Port = proxy.socks5Port.ToString();
                data.Socks5Username = proxy.username;
                data.Socks5Password = proxy.password;
                // Authentication shows as on exactly when a user name is stored.
                data.Socks5AuthConnec = !string.IsNullOrEmpty(proxy.username);
                // A PasswordBox cannot bind its password, so it is filled here and copied back
                // through pbPassword_PasswordChanged.
                pbPassword.Password = proxy.password ?? string.Empty;
            }
        }

        public void BeginLoading()
        {
            tbTestSuccess.Visibility = Visibility.Collapsed;
            tbTesting.Visibility = Visibility.Visible;
            btnTest.IsEnabled = false;
        }

        public void EndLoading()
        {
            tbTesting.Visibility = Visibility.Collapsed;
            tbTestSuccess.Visibility = Visibility.Collapsed;
            // The test button goes back to DataManager's ProxyTestEnabled rather than simply being
            // enabled.
            btnTest.IsEnabled = DataManager.GetInstance().ProxyTestEnabled;
        }

        public void TestSuccess()
        {
            tbTesting.Visibility = Visibility.Collapsed;
            tbTestSuccess.Visibility = Visibility.Visible;
        }

        public void OpenTestFeedbackWindow(string msg)
        {
            // The testing indicators are cleared before the modal feedback dialog blocks this
            // window.
            EndLoading();
            ProxyTestFeedBack feedback = new ProxyTestFeedBack(msg);
            feedback.Owner = this;
            feedback.ShowDialog();
        }

        private void pbPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // Every change is copied, so DataManager always holds the box's current text.
            DataManager.GetInstance().Socks5Password = pbPassword.Password;
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            DataManager data = DataManager.GetInstance();
            int port;
            // An empty host or a non-integer port keeps the window open. The port range is not
            // checked, so "0" or "99999" pass.
            if (string.IsNullOrEmpty(data.Socks5Host) || !int.TryParse(data.Socks5Port, out port))
            {
                tbHost.Focus();
                return;
            }
            var proxy = AppUIState.getIntance().ProxyInfo;
            // The AppUIState proxy object is changed in place, so its new values are seen at once
            // by everything that holds it.
            proxy.socks5Type = 1;
            proxy.socks5Host = data.Socks5Host.Trim();
            proxy.socks5Port = port;
            // With authentication off, the user name and password are stored as empty strings and
            // the typed ones are dropped.
            proxy.username = data.Socks5AuthConnec ? data.Socks5Username : string.Empty;
            proxy.password = data.Socks5AuthConnec ? data.Socks5Password : string.Empty;
            log.Info("save socks5 proxy " + proxy.socks5Host + ":" + port);
            // Written to the DB first, then applied to the running service; both calls are skipped
            // when no service exists.
            NemoServiceFactory.getNemoService()?.dbUpdateProxyInfo(JsonUtil.toJson(proxy));
            NemoServiceFactory.getNemoService()?.setSOCKS5ProxyParm(proxy.socks5Host, proxy.socks5Port, proxy.username, proxy.password);
            AppUIState.getIntance().CloseProxySetWindow();
            YesClicked?.Invoke();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            AppUIState.getIntance().CloseProxySetWindow();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // The settings page dimmed the main window before opening this one.
            AppUIState.getIntance().SetMainWindowShadow(1d);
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
