using log4net;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;

namespace NemoClient.View.CallWindows
{
    /// <summary>
    /// The course evaluation web page, opened from the evaluation tip (CourseEvaluateWindow) on the
    /// address it makes. The page ends itself by navigating to the obnerex-close scheme.
    /// </summary>
    public partial class WebCourseEvaluate : Window
    {
        private static ILog log = LogManager.GetLogger(typeof(WebCourseEvaluate).Name);

        /// <summary>
        /// Set when AppUIState closes the window; any other close brings the evaluation prompt back.
        /// </summary>
        public bool isNormalClosed = false;

        private WebBrowserOverlay mWebBrowserOverlay = null;

        public WebCourseEvaluate()
        {
            InitializeComponent();
            mWebBrowserOverlay = new WebBrowserOverlay(bdEvaluateH5);
            mWebBrowserOverlay.DelegateNavigating += WebBrowser_Navigating;
        }

        public void SetContentUrl(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return;
            }
            mWebBrowserOverlay.Url = url;
            mWebBrowserOverlay.Show();
        }

        public void CleanWebCache()
        {
            mWebBrowserOverlay._wb.Dispose();
            mWebBrowserOverlay.Close();
        }

        private void WebBrowser_Navigating(NavigatingCancelEventArgs e)
        {
            if (e.Uri != null && "obnerex-close".Equals(e.Uri.Scheme))
            {
                e.Cancel = true;
                log.Info("course evaluation finished");
                Dispatcher.BeginInvoke(new Action(() => AppUIState.getIntance().CloseWebCourseEvaluateWin()));
            }
        }

        private void btn_Close_Click(object sender, RoutedEventArgs e)
        {
            AppUIState.getIntance().HideWebCourseEvaluateWin();
            AppUIState.getIntance().ShowSignAnswerPop(AppUIState.getIntance().voteQuizStatus);
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // The browser overlay is owned by this window and closes with it.
            if (!isNormalClosed)
            {
                AppUIState.getIntance().ShowSignAnswerPop(AppUIState.getIntance().voteQuizStatus);
            }
        }

        private void TitleBar_MouseMove(object sender, MouseEventArgs args)
        {
            if (args.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }
    }
}
