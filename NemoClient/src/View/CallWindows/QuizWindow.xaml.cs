/*
 * Hosts a quiz web page in a WebBrowserOverlay laid over bdQuizH5. SetContentUrl navigates it with
 * the extra headers from HttpRequest.GetAdditionalHeaders. The page can end the quiz by navigating
 * to a custom scheme that the Navigating handler intercepts. Both that path and the close button
 * ask AppUIState to show the sign/answer pop afterwards.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using log4net;

namespace NemoClient.View.CallWindows
{
    /// <summary>
    /// QuizWindow.xaml 的交互逻辑
    /// </summary>
    public partial class QuizWindow : Window
    {
        string url = null;
        private WebBrowserOverlay mWebBrowserOverlay = null;
        private static ILog log = LogManager.GetLogger(typeof(QuizWindow).Name);
        public QuizWindow()
        {
            InitializeComponent();
            mWebBrowserOverlay = new WebBrowserOverlay(bdQuizH5);
            // Both overlay callbacks are wired once here, so every later navigation in this
            // overlay passes through them.
            mWebBrowserOverlay.DelegateNavigating += new WebBrowserOverlay.delegateBtnClicked(WebBrowser_Navigating);
            mWebBrowserOverlay.DelegateWbLoadCompleted += WebBrower_LoadCompleted;
        }
        public void SetContentUrl(string url)
        {
            this.url = url;
            OpenWebBrowser(url);
        }

        /// <summary>
        /// After this call _wb is disposed, so this instance's overlay can no longer be navigated
        /// by OpenWebBrowser.
        /// </summary>
        public void CleanWebCache()
        {
            mWebBrowserOverlay._wb.Dispose();
            mWebBrowserOverlay.Close();
        }

        public void OpenWebBrowser(string url)
        {
            // The ?. keeps the log line from throwing on null, but the Length check below still
            // needs a non-null url; an empty url skips navigation and only shows the window.
            log.Info("Quiz url:" + VellaLix.Utils.LogUtil.Base64Log(url?.Replace("sk=" + AppUIState.getIntance()?.SecurityKey, "sk=***")));
            if (url.Length > 0)
            {
                WebBrowserZoomInvoker.AddZoomInvoker(mWebBrowserOverlay._wb);
                mWebBrowserOverlay.Url = url;
                mWebBrowserOverlay._wb.Navigate(url, "", null, VellaLix.Utils.http.HttpRequest.GetAdditionalHeaders());
                mWebBrowserOverlay.Show();
            }
            // A minimised window is restored before Show, whether or not a URL was loaded.
            this.WindowState = WindowState.Normal;
            this.Show();
        }

        private void WebBrowser_Navigating(NavigatingCancelEventArgs e)
        {
            if (e.Uri != null && e.Uri.Scheme != null)
            {
                log.Info("Quiz WebBrowser_Navigating url:" + VellaLix.Utils.LogUtil.Base64Log(string.Format("{0}", e.Uri).Replace("sk=" + AppUIState.getIntance()?.SecurityKey, "sk=***")));

                // The page signals it is done by navigating to the obnerex-close scheme; the
                // navigation is cancelled and the window closed.
                if (e.Uri.Scheme.Equals("obnerex-close"))
                {
                    AppUIState.getIntance().CloseQuizWindow();
                    AppUIState.getIntance().ShowSignAnswerPop(VellaLix.Module.RestAPI.VoteQuizStatus.UNKNOW);
                    // Cancelling stops the browser from trying to load the custom-scheme URI after
                    // the window has been closed.
                    e.Cancel = true;
                }
            }
        }

        private void WebBrower_LoadCompleted(NavigationEventArgs e)
        {
            mshtml.IHTMLDocument2 wbd = (mshtml.IHTMLDocument2)mWebBrowserOverlay._wb.Document;
            // Each loaded document gets its body scrollbars hidden; the cast expects the browser's
            // document to be an MSHTML HTML document.
            wbd.body.style.overflow = "hidden";
        }

        private void TitleBar_MouseMove(object sender, MouseEventArgs args)
        {
            if (args.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }
        private void btn_Close_Click(object sender, RoutedEventArgs e)
        {
            // Hides rather than closes, unlike the obnerex-close path, which closes the window.
            AppUIState.getIntance().HideQuizWindow();
            AppUIState.getIntance().ShowSignAnswerPop(VellaLix.Module.RestAPI.VoteQuizStatus.UNKNOW);
        }
    }
}
