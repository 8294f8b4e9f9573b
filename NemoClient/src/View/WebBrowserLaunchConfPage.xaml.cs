using log4net;
using NemoClient.View.Common;
using NemoClient.ViewModel;
using System;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.Script.Services;
using System.Web.Services;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Navigation;
using NemoClient.View.Utils;
using VellaLix.Utils;
using System.Windows.Threading;

namespace NemoClient.View
{
    /// <summary>
    /// WebBrowserLaunchConfPage.xaml 的交互逻辑
    /// </summary>
    public partial class WebBrowserLaunchConfPage : Page, IScriptInterOp
    {

        /// <summary>
        /// Returns AppUIState's current server address; the ScriptMethod and WebMethod attributes
        /// mark the method for ASP.NET web-service and script exposure.
        /// </summary>
        [ScriptMethod, WebMethod]
        public static string GetServerHost()
        {
            return AppUIState.getIntance().AddressInfo.mServerAddress;
        }
        private static readonly ILog log = LogManager.GetLogger(typeof(WebBrowserLaunchConfPage).Name);
        private ScrpitAccess mScrpitAccess = new ScrpitAccess();
        public WebBrowserLaunchConfPage()
        {
            this.InitializeComponent();
            myWebBrowser.LoadCompleted += (htmlDoc, e) =>
            {
            };
            // The page becomes the bridge's InterOp target, and the bridge is exposed to script in
            // myWebBrowser through ObjectForScripting.
            mScrpitAccess.InterOp = this;
            myWebBrowser.ObjectForScripting = mScrpitAccess;
        }

        #region 系统接口

        public void CleanWebCache()
        {
            // Only the embedded myWebBrowser control is disposed; the overlay is not touched.
            myWebBrowser.Dispose();
        }
        public void OpenWebBrowser(WebBrowserOverlay mWebBrowserOverlay)
        {
            // Removing before adding keeps a single handler attached across repeated calls.
            mWebBrowserOverlay.DelegateNavigating -= MWebBrowserOverlay_DelegateNavigating;
            mWebBrowserOverlay.DelegateNavigating += MWebBrowserOverlay_DelegateNavigating;
            string strUri = this.GetInviteMeetingUrl();
            // string.Empty signals that no invite URL is configured; the overlay is then not
            // shown.
            if (strUri == string.Empty)
            {
                log.Error("get InviteMeeting url error !");
            }
            else
            {
                log.Info("nemo InviteMeeting url: " + strUri);
                try
                {
                    mWebBrowserOverlay.Url = strUri;
                    // Errors from assigning the address or showing the overlay are logged and
                    // swallowed.
                    mWebBrowserOverlay.Show();
                }
                catch (Exception exc)
                {
                    log.Error("web brower navigate error, url: " + strUri, exc);
                }
            }
        }

        void MWebBrowserOverlay_DelegateNavigating(NavigatingCancelEventArgs e)
        {
            // The handler never reads sender, so null is passed.
            this.WebBrowser_Navigating(null, e);
        }

        private void WebBrowser_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            if ((e.Uri != null) && (e.Uri.Scheme != null) && e.Uri.Scheme.Equals("torrera"))
            {
                if (e.Uri.Host.Equals("call"))
                {
                    // Cancelling before validation means the torrera request never loads as a
                    // page, even when no call follows.
                    e.Cancel = true;
                    string number = StringHandle.AnalysisCommon(e.Uri.Query, "number=");

                    //Number can't be empty
                    if (number != string.Empty && number.Length > 0)
                    {
                        //chinese support
                        string encodeNumber = HttpUtility.UrlEncode(number, Encoding.GetEncoding("GB2312"));
                        // The call settings are written into the shared AppUIState singleton
                        // before PrepareToMakeCall runs. This is a plain call, so the
                        // scheduled-meeting flag is set to false.
                        AppUIState.getIntance().CallType = UIDialType.AudioVideo;
                        AppUIState.getIntance().IsScheduledMeeetingControl = false;
                        AppUIState.getIntance().CallSessionMode = UICallSessionMode.CallOnly;
                        AppUIState.getIntance().mAnonymousCall = false;
                        AppUIState.getIntance().PrepareToMakeCall(encodeNumber, false, true);
                    }

                }
                else if (e.Uri.Host.Equals("log"))
                {
                    // "torrera://log?msg=打印的log文件信息"
                    e.Cancel = true;
                    if (e.Uri.Query != null)
                    {
                        // The logged text is the raw query with its leading '?'.
                        log.Info(e.Uri.Query);
                    }
                }
            }
        }

        #region 生成页面Url
        /// <summary>
        /// 生成页面Url
        /// </summary>
        private string GetInviteMeetingUrl()
        {
            if (AppUIState.getIntance().Html5Urls.pcInviteMeetingUrl.Length != 0)
            {
                Random nRandom = new Random();
                // The upper bound of Random.Next is exclusive, giving 1000 to 9998.
                int valRandom = nRandom.Next(1000, 9999);
                // For example, 4321 and UserInEnterprise true give "?random=4321&locale=" plus the
                // locale plus "&userInEnterprise=true".
                string strRandom = "?random=" + valRandom.ToString() + "&locale=" + AppUtils.sH5Locale + "&userInEnterprise=" + (AppUIState.getIntance().UserInEnterprise ? "true" : "false");
                // The {0} placeholder in pcInviteMeetingUrl receives the suffix, including its
                // leading '?'.
                return string.Format(AppUIState.getIntance().Html5Urls.pcInviteMeetingUrl, strRandom);
            }
            else
            {
                return string.Empty;
            }
        }
        #endregion

        #region 定制

        #region H5 interception window, access to C# system interface
        /// <summary>
        /// 打印log
        /// </summary>
        /// <param name="logStr"></param>
        public void PrintLog(object logStr)
        {
            // Accepts a string or null; null is skipped.
            string str = (string)logStr;
            if (str != null)
            {
                log.Info(str);
            }
        }
        /// <summary>
        /// 无效方法
        /// </summary>
        /// <param name="msg"></param>
        public void messageFromH5(string msg)
        {

        }
        /// <summary>
        /// 无效方法
        /// </summary>
        /// <param name="dataStr"></param>
        public void ScheduleMeetingResult(string dataStr)
        {

        }
        #endregion
        #endregion

        #endregion

    }
}
