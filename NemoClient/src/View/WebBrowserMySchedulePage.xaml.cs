using log4net;
using NemoClient.View.Common;
using NemoClient.ViewModel;
using System;
using System.Windows.Controls;
using System.Windows.Navigation;
using NemoClient.View.Utils;

namespace NemoClient.View
{
    /// <summary>
    /// WebBrowserMySchedulePage.xaml 的交互逻辑
    /// </summary>
    public partial class WebBrowserMySchedulePage : Page, IScriptInterOp
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(WebBrowserMySchedulePage).Name);
        private ScrpitAccess mScrpitAccess = new ScrpitAccess();
        public WebBrowserMySchedulePage()
        {
            this.InitializeComponent();

            myWebBrowser.LoadCompleted += (htmlDoc, e) =>
            {
            };

            // The bridge object points back at this page and is exposed to script in myWebBrowser
            // through ObjectForScripting.
            mScrpitAccess.InterOp = this;
            myWebBrowser.ObjectForScripting = mScrpitAccess;
        }

        #region 系统接口

        /// <summary>
        /// 清空浏览器缓存
        /// </summary>
        public void CleanWebCache()
        {
            // Disposes the page's embedded control, not the overlay used by OpenWebBrowser.
            myWebBrowser.Dispose();
        }

        /// <summary>
        /// 打开浏览器
        /// </summary>
        public void OpenWebBrowser(WebBrowserOverlay mWebBrowserOverlay)
        {
            // Unsubscribing before subscribing leaves one handler attached when OpenWebBrowser is
            // called repeatedly.
            mWebBrowserOverlay.DelegateNavigating -= MWebBrowserOverlay_DelegateNavigating;
            mWebBrowserOverlay.DelegateNavigating += MWebBrowserOverlay_DelegateNavigating;

            string strUri = this.GetCalendarUrl();
            // An empty result means no calendar URL is configured, and the overlay is not shown.
            if (strUri == string.Empty)
            {
                log.Error("get GetCalendar url error !");
            }
            else
            {
                log.Info("nemo Calendar url: " + strUri);
                try
                {
                    mWebBrowserOverlay.Url = strUri;
                    // The address is set before Show; failures from either call are only logged.
                    mWebBrowserOverlay.Show();
                }
                catch (Exception exc)
                {
                    log.Error("web brower navigate error, url: " + strUri, exc);
                }
            }
        }


        private void MWebBrowserOverlay_DelegateNavigating(NavigatingCancelEventArgs e)
        {
            // The null sender is passed because WebBrowser_Navigating reads only the event
            // arguments.
            this.WebBrowser_Navigating(null, e);
        }

        private void WebBrowser_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            if ((e.Uri != null) && (e.Uri.Scheme != null))
            {
                if (e.Uri.Scheme.Equals("torrera"))
                {
                    // Other torrera hosts are not cancelled here and continue as normal
                    // navigations.
                    if (e.Uri.Host.Equals("log"))
                    {
                        //"torrera://log?msg=打印的log文件信息"
                        e.Cancel = true;
                        if (e.Uri.Query != null)
                        {
                            log.Info(e.Uri.Query);
                        }


                    }
                }
                else if (e.Uri.Scheme.Equals("obnerex-open"))
                {
                    // The navigation is cancelled whether or not the decoded address is later
                    // accepted.
                    e.Cancel = true;
                    string queryStr = StringHandle.AnalysisCommon(e.Uri.Query, "url=");
                    // The url parameter is Base64 text that is decoded as UTF-8 into the
                    // share-center address.
                    string shareCenterUrl = StringHandle.DecodeBase64(System.Text.Encoding.UTF8, queryStr);
                    // The player opens only for an address that IsShareCenterUrl accepts; any
                    // other address is logged as rejected.
                    if (IsShareCenterUrl(shareCenterUrl))
                    {
                        AppUIState.getIntance().ShareCenterUrl = shareCenterUrl;
                        AppUIState.getIntance().OpenShareCenterPlayWindow(0);
                    }
                    else
                    {
                        log.Error("share center url rejected");
                    }
                }
            }
        }

        private static bool IsShareCenterUrl(string url)
        {
            Uri uri;
            if (string.IsNullOrEmpty(url) || !Uri.TryCreate(url, UriKind.Absolute, out uri))
            {
                return false;
            }
            if (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps)
            {
                return false;
            }
            string serverHost = AppUIState.getIntance().AddressInfo.mServerAddress;
            return !string.IsNullOrEmpty(serverHost) && string.Equals(uri.Host, serverHost, StringComparison.OrdinalIgnoreCase);
        }
        #region 生成页面Url
        /// <summary>
        /// 生成页面Url
        /// </summary>
        private string GetCalendarUrl()
        {

            if (AppUIState.getIntance().Html5Urls.pcCalendarUrl.Length != 0)
            {
                Random nRandom = new Random();
                // Random.Next excludes 9999, so the value ranges from 1000 to 9998.
                int valRandom = nRandom.Next(1000, 9999);
                string strRandom = "?random=" + valRandom.ToString() + "&locale=" + AppUtils.sH5Locale + "&userInEnterprise=" + (AppUIState.getIntance().UserInEnterprise ? "true" : "false");
                // The template's {0} placeholder receives the whole suffix. For example, 4321 and
                // true give "?random=4321&locale=" plus the locale plus "&userInEnterprise=true".
                return string.Format(AppUIState.getIntance().Html5Urls.pcCalendarUrl, strRandom);
            }
            else
            {
                return string.Empty;
            }
        }
        #endregion
        #endregion
        #region 定制

        #region H5 interception window, access to C# system interface

        /// <summary>
        /// 打印log
        /// </summary>
        /// <param name="logStr"></param>
        public void PrintLog(object logStr)
        {
            // The argument must be a string or null; null is ignored.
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
    }
}
