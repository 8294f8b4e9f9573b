using log4net;
using System;
using System.Windows;
using System.Windows.Input;

namespace NemoClient.View
{
    /// <summary>
    /// Plays a recording of the share center (meeting records, live playback) in a browser on the
    /// address the opener stored in AppUIState.ShareCenterUrl.
    /// </summary>
    public partial class ShareCenterPlayWindow : Window
    {
        private static ILog log = LogManager.GetLogger(typeof(ShareCenterPlayWindow).Name);

        public ShareCenterPlayWindow()
        {
            InitializeComponent();
            Closed += (s, e) => myWebBrowser.Dispose();
        }

        public Window TheOwnerWindow
        {
            get { return Owner; }
            set { Owner = value; }
        }

        public void OpenShareCenterPlayWebBrowser()
        {
            string url = AppUIState.getIntance().ShareCenterUrl;
            if (string.IsNullOrEmpty(url))
            {
                log.Error("share center url is empty");
                return;
            }
            try
            {
                myWebBrowser.Navigate(url);
            }
            catch (Exception ex)
            {
                log.Error("share center navigate error", ex);
            }
        }

        /// <summary>
        /// AppUIState keeps the one instance, so closing goes through it.
        /// </summary>
        private void BtnMainClose_Click(object sender, RoutedEventArgs e)
        {
            AppUIState.getIntance().CloseShareCenterPlayWindow();
        }

        private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }
    }
}
