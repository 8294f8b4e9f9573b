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

    public partial class WebBrowserCreateLivePage : Page, IScriptInterOp
    {

        private static readonly ILog log = LogManager.GetLogger(typeof(WebBrowserCreateLivePage).Name);
        private ScrpitAccess mScrpitAccess = new ScrpitAccess();
        public WebBrowserCreateLivePage()
        {
            this.InitializeComponent();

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
            myWebBrowser.Dispose();
        }

        /// <summary>
        /// 打开浏览器
        /// </summary>
        public void OpenWebBrowser(WebBrowserOverlay mWebBrowserOverlay)
        {
            // Unsubscribing first keeps a single handler attached even if this method runs more
            // than once for the same overlay.
            mWebBrowserOverlay.DelegateNavigating -= MWebBrowserOverlay_DelegateNavigating;
            mWebBrowserOverlay.DelegateNavigating += MWebBrowserOverlay_DelegateNavigating;

            string strUri = this.GetNemoLiveUrl();
            if (strUri == string.Empty)
            {
                log.Error("get GetNemoLiveUrl  url error !");
            }
            else
            {
                log.Info("nemo live url: " + LogUtil.Base64Log(strUri));
                try
                {
                    mWebBrowserOverlay.Url = strUri;
                    // A failure while setting the address or showing the overlay is logged rather
                    // than thrown.
                    mWebBrowserOverlay.Show();
                }
                catch (Exception exc)
                {
                    log.Error("web brower navigate error, url: " + LogUtil.Base64Log(strUri), exc);
                }
            }
        }

        private void MWebBrowserOverlay_DelegateNavigating(NavigatingCancelEventArgs e)
        {
            // The sender is passed as null because WebBrowser_Navigating does not use it.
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
                // Only the part before '?' is logged here; the log branch below writes the query
                // separately.
                log.Info("WebBrowser_Navigating:" + LogUtil.Base64Log(e.Uri.ToString().Split('?')[0]));
            }

            if ((e.Uri != null) && (e.Uri.Scheme != null))
            {
                if (e.Uri.Scheme.Equals("torrera"))
                {
                    if (e.Uri.Host.Equals("log"))
                    {
                        // "torrera://log?msg=打印的log文件信息"
                        e.Cancel = true;

                        if (e.Uri.Query != null)
                        {
                            log.Info("WebBrowser_Navigating:" + LogUtil.Base64Log(e.Uri.Query));
                        }

                        // Returning here skips the path and playback checks for log requests.
                        return;
                    }
                }
                //启动(打开窗口)主持人直播后台
                if (e.Uri.LocalPath.Equals("/live/liveVideo/pcclient/manage"))
                {
                    e.Cancel = true;
                    string queryStr = e.Uri.Query;
                    // Uri.Query is an empty string when there is no query; in that case the
                    // navigation stays cancelled but no window opens.
                    if (queryStr != null && queryStr != string.Empty)
                    {
                        // The query, including its leading '?', is stored on AppUIState before
                        // OpenHostLiveWindow runs.
                        AppUIState.getIntance().HostLiveQuery = queryStr;
                        AppUIState.getIntance().OpenHostLiveWindow();
                    }
                }


                if (e.Uri.Scheme.Equals("obnerex-playback"))
                {
                    e.Cancel = true;
                    string queryStr = e.Uri.Query;
                    //播放会记录
                    string hostAddress = AppUIState.getIntance().AddressInfo.mServerAddress;
                    string httpPort = AppUIState.getIntance().AddressInfo.mHttpPort.ToString();
                    AppUIState.getIntance().ShareCenterUrl = "http://" + hostAddress + ":" + httpPort + "/live/liveVideo/pcclient/playback" + queryStr;
                    AppUIState.getIntance().OpenShareCenterPlayWindow(0);
                }
            }
        }
        #region 生成页面Url
        /// <summary>
        /// 生成页面Url
        /// </summary>
        private string GetNemoLiveUrl()
        {
            if (AppUIState.getIntance().Html5Urls.liveListUrl.Length != 0)
            {
                Random nRandom = new Random();
                int valRandom = nRandom.Next(1000, 9999);
                // The suffix starts with '&' and is concatenated onto liveListUrl, so it joins a
                // query that liveListUrl already carries. string.Format writes the bool as "True"
                // or "False"; for example, 4321 and true give
                // "&random=4321&locale=…&userInEnterprise=True".
                string strRandom = string.Format("&random={0}&locale={1}&userInEnterprise={2}", valRandom, AppUtils.sH5Locale, AppUIState.getIntance().UserInEnterprise);
                return AppUIState.getIntance().Html5Urls.liveListUrl + strRandom;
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
            // The argument must be a string or null; null is skipped.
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
