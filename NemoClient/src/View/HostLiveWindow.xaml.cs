using log4net;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Navigation;

namespace NemoClient.View
{
    /// <summary>
    /// The host's live-stream management page. The live list page hands over the query of the
    /// live to manage (AppUIState.HostLiveQuery), and this window opens that live's management
    /// page on the server while the main window is hidden.
    /// </summary>
    public partial class HostLiveWindow : Window
    {
        private static ILog log = LogManager.GetLogger(typeof(HostLiveWindow).Name);
        private bool mClosedByState = false;

        public HostLiveWindow()
        {
            InitializeComponent();
            Loaded += (s, e) => OpenHostLiveWebBrowser();
        }

        private void OpenHostLiveWebBrowser()
        {
            string hostAddress = AppUIState.getIntance().AddressInfo.mServerAddress;
            string httpPort = AppUIState.getIntance().AddressInfo.mHttpPort.ToString();
            string url = "http://" + hostAddress + ":" + httpPort + "/live/liveVideo/pcclient/manage" + AppUIState.getIntance().HostLiveQuery;
            try
            {
                myWebBrowser.Navigate(url);
            }
            catch (Exception ex)
            {
                log.Error("host live navigate error", ex);
            }
        }

        public void CloseHostLiveWeb()
        {
            mClosedByState = true;
            myWebBrowser.Dispose();
        }

        private void WebBrowser_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            if (e.Uri != null && "torrera".Equals(e.Uri.Scheme) && "log".Equals(e.Uri.Host))
            {
                e.Cancel = true;
                log.Info(e.Uri.Query);
            }
        }

        /// <summary>
        /// Closing the window by its frame goes through AppUIState, which drops its reference, and
        /// brings the main window back.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (!mClosedByState)
            {
                e.Cancel = true;
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    AppUIState.getIntance().CloseHostLiveWindow();
                    AppUIState.getIntance().OpenMainControlWindow();
                }));
            }
        }
    }
}
