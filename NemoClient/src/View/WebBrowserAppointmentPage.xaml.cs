using log4net;
using NemoClient.View.Common;
using NemoClient.ViewModel;
using System;
using System.Windows.Controls;
using System.Windows.Navigation;
using NemoClient.View.Utils;
using VellaLix.Utils;

namespace NemoClient.View
{
    /// <summary>
    /// WebBrowserAppointmentPage.xaml 的交互逻辑
    /// </summary>
    public partial class WebBrowserAppointmentPage : Page, IScriptInterOp
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(WebBrowserAppointmentPage).Name);
        private ScrpitAccess mScrpitAccess = new ScrpitAccess();
        public WebBrowserAppointmentPage()
        {
            this.InitializeComponent();
            myWebBrowser.LoadCompleted += (htmlDoc, e) =>
            {
            };

            // The bridge object gets a back reference to this page, then is exposed to script
            // running in myWebBrowser through ObjectForScripting (window.external in page script).
            mScrpitAccess.InterOp = this;
            myWebBrowser.ObjectForScripting = mScrpitAccess;
        }

        #region 系统接口

        /// <summary>
        /// 清空浏览器缓存
        /// </summary>
        public void CleanWebCache()
        {
            // Disposes this page's own embedded control, not the overlay that OpenWebBrowser
            // shows.
            myWebBrowser.Dispose();
        }

        /// <summary>
        /// 打开浏览器 //nemo H5 windows
        /// </summary>
        public void OpenWebBrowser(WebBrowserOverlay mWebBrowserOverlay)
        {
            // Removing the handler before adding it leaves exactly one subscription when
            // OpenWebBrowser is called repeatedly on the same overlay, because removing a handler
            // that is not attached does nothing.
            mWebBrowserOverlay.DelegateNavigating -= MWebBrowserOverlay_DelegateNavigating;
            mWebBrowserOverlay.DelegateNavigating += MWebBrowserOverlay_DelegateNavigating;

            string strUri = this.GetConferenceSchedulerUrl();
            // GetConferenceSchedulerUrl returns string.Empty when no template is configured, and
            // then the overlay is never shown.
            if (strUri == string.Empty)
            {
                log.Error("get GetConferenceScheduler url error !");
            }
            else
            {
                log.Info("nemo Navigating url: " + LogUtil.Base64Log(strUri));
                try
                {
                    // The address is assigned before Show, so the overlay has its target page when
                    // it appears; a failure from either call is only logged.
                    mWebBrowserOverlay.Url = strUri;
                    mWebBrowserOverlay.Show();
                }
                catch (Exception exc)
                {
                    log.Error("web brower navigate error, url: " + LogUtil.Base64Log(strUri), exc);
                }
            }
        }

        /// <summary>
        /// Adapts the overlay's single-argument callback to the event-handler signature; the null
        /// sender is harmless because WebBrowser_Navigating never reads it.
        /// </summary>
        private void MWebBrowserOverlay_DelegateNavigating(NavigatingCancelEventArgs e)
        {
            this.WebBrowser_Navigating(null, e);
        }

        /// <summary>
        /// 处理H5发过来的消息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WebBrowser_Navigating(object sender, NavigatingCancelEventArgs e)
        {

            if (e.Uri != null)
            {
                // Only the part before the first '?' is logged, so query values such as password
                // and hostPwd are kept out of this entry.
                log.Info("WebBrowser_Navigating:" + LogUtil.Base64Log(string.Format("{0}", e.Uri).Split('?')[0]));
            }

            #region custom application
            if ((e.Uri != null) && (e.Uri.Scheme != null) && (e.Uri.Scheme.Equals("torrera")))
            {
                if (e.Uri.Host.Equals("hostmeeting"))
                {
                    // Cancelling first means a torrera request is never loaded as a page, even
                    // when its parameters turn out to be missing and no call is made.
                    e.Cancel = true;
                    string number = StringHandle.AnalysisCommon(e.Uri.Query, "number=");
                    string scheduledMeetingId = StringHandle.AnalysisCommon(e.Uri.Query, "scheduledMeetingId=");
                    string title = StringHandle.AnalysisCommon(e.Uri.Query, "title=");
                    string hostPwd = StringHandle.AnalysisCommon(e.Uri.Query, "hostPwd=");

                    // Both number and scheduledMeetingId are required; title and hostPwd may be
                    // empty and are stored as they are.
                    if (!string.IsNullOrEmpty(number) && !string.IsNullOrEmpty(scheduledMeetingId))
                    {
                        // The call settings are written into the AppUIState singleton before
                        // PrepareToMakeCall runs. In this branch EnterMeetingtype is set only
                        // after the call is prepared.
                        AppUIState.getIntance().IsScheduledMeeetingControl = true;
                        AppUIState.getIntance().ScheduledMeeetingId = scheduledMeetingId;
                        AppUIState.getIntance().ScheduledMeeetingTitle = title;
                        AppUIState.getIntance().CallType = UIDialType.MeetingMgr;
                        AppUIState.getIntance().CallSessionMode = UICallSessionMode.CallOnly;
                        AppUIState.getIntance().mAnonymousCall = false;
                        AppUIState.getIntance().hostPwd = hostPwd;
                        AppUIState.getIntance().PrepareToMakeCall(number, false, true);
                        AppUIState.getIntance().EnterMeetingtype = ParticipateMeetingEnum.ScheduleMeeting;
                    }

                }
                else if (e.Uri.Host.Equals("call"))
                {
                    e.Cancel = true;
                    string number = StringHandle.AnalysisCommon(e.Uri.Query, "number=");
                    string scheduledMeetingId = StringHandle.AnalysisCommon(e.Uri.Query, "scheduledMeetingId=");
                    string password = StringHandle.AnalysisCommon(e.Uri.Query, "password=");
                    string title = StringHandle.AnalysisCommon(e.Uri.Query, "title=");

                    string hostPwd = StringHandle.AnalysisCommon(e.Uri.Query, "hostPwd=");
                    // The password is stored before the check below, so it is kept even when the
                    // request lacks number or scheduledMeetingId.
                    AppUIState.getIntance().ScheduledPassword = password;
                    if (!string.IsNullOrEmpty(number) && !string.IsNullOrEmpty(scheduledMeetingId))
                    {
                        AppUIState.getIntance().IsScheduledMeeetingControl = true;
                        AppUIState.getIntance().ScheduledMeeetingId = scheduledMeetingId;
                        // This is the only branch that marks the call as started from a schedule
                        // in DataManager's CallInfo. It also uses AudioVideo rather than
                        // MeetingMgr as the call type.
                        DataManager.GetInstance().CallInfo.CallBySchedule = true;
                        AppUIState.getIntance().ScheduledMeeetingTitle = title;
                        AppUIState.getIntance().CallType = UIDialType.AudioVideo;
                        AppUIState.getIntance().CallSessionMode = UICallSessionMode.CallOnly;
                        AppUIState.getIntance().mAnonymousCall = false;
                        AppUIState.getIntance().EnterMeetingtype = ParticipateMeetingEnum.ScheduleMeeting;
                        AppUIState.getIntance().hostPwd = hostPwd;
                        AppUIState.getIntance().PrepareToMakeCall(number, false, true);
                    }
                }
                else if (e.Uri.Host.Equals("log"))
                {
                    // "torrera://log?msg=打印的log文件信息"
                    e.Cancel = true;
                    if (e.Uri.Query != null)
                    {
                        // Uri.Query includes the leading '?', so the logged text is the raw query,
                        // for example "?msg=..."; a request without a query logs an empty string.
                        log.Info(e.Uri.Query);
                    }
                }
            }
            #endregion

        }
        #region 生成页面Url
        /// <summary>
        /// 生成页面Url
        /// </summary>
        private string GetConferenceSchedulerUrl()
        {
            // An empty template makes the method return string.Empty, which OpenWebBrowser treats
            // as a failure.
            if (AppUIState.getIntance().Html5Urls.pcScheduledMeetingUrl.Length != 0)
            {
                Random nRandom = new Random();
                // Random.Next excludes its upper bound, so the value is always four digits, from
                // 1000 to 9998.
                int valRandom = nRandom.Next(1000, 9999);
                // With valRandom 4321 and UserInEnterprise true, the suffix is
                // "?random=4321&locale=" followed by AppUtils.sH5Locale and then
                // "&userInEnterprise=true".
                string strRandom = "?random=" + valRandom.ToString() + "&locale=" + AppUtils.sH5Locale + "&userInEnterprise=" + (AppUIState.getIntance().UserInEnterprise ? "true" : "false");

                //格式化 don't write in one formatter
                if (AppUIManager.IsCustomApp())
                {
                    // For a custom app the manager's ScheduleShareParam is appended after the
                    // standard parameters, before the suffix is formatted into the template.
                    strRandom = strRandom + AppUIManager.GetManager().ScheduleShareParam;
                }

                // The configured URL is a format string, and its {0} placeholder receives the
                // whole suffix, including the leading '?'.
                return string.Format(AppUIState.getIntance().Html5Urls.pcScheduledMeetingUrl, strRandom);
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
        /// <param name="dataStr"></param>
        public void ScheduleMeetingResult(string dataStr)
        {

        }
        /// <summary>
        /// 无效方法
        /// </summary>
        /// <param name="msg"></param>
        public void messageFromH5(string msg)
        {

        }
        #endregion


        #endregion
    }
}
