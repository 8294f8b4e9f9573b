/*
 * Puts the contacts page into a browser overlay passed in by the caller and watches that overlay's
 * navigations. Links of the torrera scheme are kept inside the client: call links set up
 * AppUIState and dial, and log links are written to the log file. The handler is attached only by
 * OpenContactsH5WebBrowser, so links are caught only after the first open.
 */
using log4net;
using NemoClient.View.Common;
using NemoClient.View.Utils;
using NemoClient.ViewModel;
using System;
using System.Text;
using System.Web;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace NemoClient.View
{
    /// <summary>
    /// Contacts tab of the main window. The contacts are a web page of the web server, shown in
    /// the main window's browser overlay; a call link of the page (torrera://call?number=) dials
    /// that contact.
    /// </summary>
    public partial class ContactsH5Page : Page
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(ContactsH5Page).Name);

        public ContactsH5Page()
        {
            InitializeComponent();
        }

        public void OpenContactsH5WebBrowser(WebBrowserOverlay webBrowserOverlay)
        {
            // Removing first keeps one subscription when the tab is opened again.
            webBrowserOverlay.DelegateNavigating -= WebBrowser_Navigating;
            webBrowserOverlay.DelegateNavigating += WebBrowser_Navigating;
            string webServer = DataManager.GetInstance().WebServerUrl;
            // Without a web server the handler is still attached, but no address is set and the
            // overlay is not shown.
            if (string.IsNullOrEmpty(webServer))
            {
                log.Error("contacts url error: no web server");
                return;
            }
            string url = webServer.TrimEnd('/') + "/pcclient/contacts?random=" + new Random().Next(1000, 9999)
                + "&locale=" + AppUtils.sH5Locale + "&userInEnterprise=" + (AppUIState.getIntance().UserInEnterprise ? "true" : "false");
            log.Info("contacts url: " + url);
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

        private void WebBrowser_Navigating(NavigatingCancelEventArgs e)
        {
            // Any other scheme, or a null address, is left for the browser to load.
            if (e.Uri == null || !"torrera".Equals(e.Uri.Scheme))
            {
                return;
            }
            // Every torrera link is cancelled, even one with an unknown host, so the browser never
            // tries to open it.
            e.Cancel = true;
            if (e.Uri.Host.Equals("call"))
            {
                string number = StringHandle.AnalysisCommon(e.Uri.Query, "number=");
                // A link without a number is dropped and no call is made.
                if (!string.IsNullOrEmpty(number))
                {
                    AppUIState.getIntance().CallType = UIDialType.AudioVideo;
                    AppUIState.getIntance().IsScheduledMeeetingControl = false;
                    AppUIState.getIntance().CallSessionMode = UICallSessionMode.CallOnly;
                    AppUIState.getIntance().mAnonymousCall = false;
                    // The same call setup as ConferencePage.LaunchConference: the number is
                    // URL-encoded as GB2312 before dialing.
                    AppUIState.getIntance().PrepareToMakeCall(HttpUtility.UrlEncode(number, Encoding.GetEncoding("GB2312")), false, true);
                }
            }
            else if (e.Uri.Host.Equals("log"))
            {
                log.Info(e.Uri.Query);
            }
        }
    }
}
