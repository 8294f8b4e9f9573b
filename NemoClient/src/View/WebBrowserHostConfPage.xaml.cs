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
    /// WebBrowserHostConfPage.xaml 的交互逻辑
    /// </summary>
    public partial class WebBrowserHostConfPage : Page, IScriptInterOp
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(WebBrowserHostConfPage).Name);
        private ScrpitAccess mScrpitAccess = new ScrpitAccess();
        public WebBrowserHostConfPage()
        {
            this.InitializeComponent();
            myWebBrowser.LoadCompleted += (htmlDoc, e) =>
            {
            };
            // The bridge object gets this page as its InterOp target, then becomes the object that
            // script in myWebBrowser can reach through ObjectForScripting.
            mScrpitAccess.InterOp = this;
            myWebBrowser.ObjectForScripting = mScrpitAccess;

        }

        #region 系统接口

        public void CleanWebCache()
        {
            // Disposes the page's embedded control only; the overlay shown by OpenWebBrowser is
            // separate.
            myWebBrowser.Dispose();
        }
        public void OpenWebBrowser(WebBrowserOverlay mWebBrowserOverlay)
        {
            // The remove-then-add pair prevents a second subscription, and so a second handling of
            // each navigation, when OpenWebBrowser is called again.
            mWebBrowserOverlay.DelegateNavigating -= MWebBrowserOverlay_DelegateNavigating;
            mWebBrowserOverlay.DelegateNavigating += MWebBrowserOverlay_DelegateNavigating;
            string strUri = this.GetHostMeetingUrl();
            // An empty result means no host-meeting URL is configured, so nothing is shown.
            if (strUri == string.Empty)
            {
                log.Error("get GetHostMeetingUrl url error !");
            }
            else
            {
                log.Info("nemo HostMeeting url: " + strUri);
                try
                {
                    mWebBrowserOverlay.Url = strUri;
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
            // The null sender is harmless because the handler reads only the event arguments.
            this.WebBrowser_Navigating(null, e);
        }

        private void WebBrowser_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            if ((e.Uri != null) && (e.Uri.Scheme != null) && e.Uri.Scheme.Equals("torrera"))
            {
                if (e.Uri.Host.Equals("hostmeeting"))
                {
                    // The navigation is cancelled before the number is checked, so a torrera
                    // request never loads as a page.
                    e.Cancel = true;
                    string number = StringHandle.AnalysisCommon(e.Uri.Query, "number=");

                    //Number can't be empty
                    if (number != string.Empty && number.Length > 0)
                    {
                        //chinese support
                        string encodeNumber = HttpUtility.UrlEncode(number, Encoding.GetEncoding("GB2312"));
                        // These lines reset the scheduled-meeting fields that
                        // WebBrowserAppointmentPage sets on the same singleton, so an ad-hoc
                        // meeting-manager call does not keep them.
                        AppUIState.getIntance().IsScheduledMeeetingControl = false;
                        AppUIState.getIntance().ScheduledMeeetingId = string.Empty;
                        AppUIState.getIntance().CallType = UIDialType.MeetingMgr;
                        AppUIState.getIntance().mAnonymousCall = false;
                        AppUIState.getIntance().prepareMeetingMgrCall(encodeNumber);
                    }

                }
                else if (e.Uri.Host.Equals("log"))
                {
                    // "torrera://log?msg=打印的log文件信息"
                    e.Cancel = true;
                    if (e.Uri.Query != null)
                    {
                        // Writes the raw query, including its leading '?', to the log.
                        log.Info(e.Uri.Query);
                    }
                }
            }
        }

        #region 生成页面Url
        /// <summary>
        /// 生成页面Url
        /// </summary>
        private string GetHostMeetingUrl()
        {
            if (AppUIState.getIntance().Html5Urls.pcHostMeetingUrl.Length != 0)
            {
                Random nRandom = new Random();
                // Random.Next excludes 9999, so the value ranges from 1000 to 9998.
                int valRandom = nRandom.Next(1000, 9999);
                string strRandom = "?random=" + valRandom.ToString() + "&locale=" + AppUtils.sH5Locale + "&userInEnterprise=" + (AppUIState.getIntance().UserInEnterprise ? "true" : "false");
                // The template's {0} placeholder receives the whole suffix. For example, with 4321
                // and UserInEnterprise false, the suffix is "?random=4321&locale=" plus the locale
                // plus "&userInEnterprise=false".
                return string.Format(AppUIState.getIntance().Html5Urls.pcHostMeetingUrl, strRandom);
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
            // A null argument is ignored; any other argument must be a string.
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
