using log4net;
using NemoClient.View.Utils;
using NemoClient.ViewModel;
using System;
using System.Windows.Controls;

namespace NemoClient.View
{
    /// <summary>
    /// Folders tab of the main window: the share center (meeting records) is a web page of the web
    /// server, shown in the main window's browser overlay.
    /// </summary>
    public partial class ShareCenterPage : Page
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(ShareCenterPage).Name);
        private const string ShareCenterPath = "/pcclient/sharecenter";
        private WebBrowserOverlay mWebBrowserOverlay = null;

        public ShareCenterPage()
        {
            InitializeComponent();
        }

        public void OpenShareCenterWebBrowser(WebBrowserOverlay webBrowserOverlay)
        {
            mWebBrowserOverlay = webBrowserOverlay;
            string webServer = DataManager.GetInstance().WebServerUrl;
            if (string.IsNullOrEmpty(webServer))
            {
                log.Error("share center url error: no web server");
                return;
            }
            string url = webServer.TrimEnd('/') + ShareCenterPath + "?random=" + new Random().Next(1000, 9999)
                + "&locale=" + AppUtils.sH5Locale + "&userInEnterprise=" + (AppUIState.getIntance().UserInEnterprise ? "true" : "false");
            log.Info("share center url: " + url);
            try
            {
                webBrowserOverlay.Url = url;
                webBrowserOverlay.Show();
            }
            catch (Exception ex)
            {
                log.Error("web browser navigate error, url: " + url, ex);
            }
        }

        /// <summary>
        /// Leaving the folders tab drops the share center page from the overlay, so a playing
        /// record stops.
        /// </summary>
        public void CleanWebCache()
        {
            if (mWebBrowserOverlay != null && mWebBrowserOverlay.Url.Contains(ShareCenterPath))
            {
                mWebBrowserOverlay.Url = "about:blank";
            }
        }
    }
}
