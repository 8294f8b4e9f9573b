using log4net;
using NemoClient.View.Utils;
using NemoClient.ViewModel;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Navigation;

namespace NemoClient.View
{
    /// <summary>
    /// Meeting control of a cloud meeting room (members, mute, layout, live), a web page of the web
    /// server opened for the room AppUIState.MeetingRoomNumber names.
    /// </summary>
    public partial class MeetingManagerWindow : Window
    {
        private static ILog log = LogManager.GetLogger(typeof(MeetingManagerWindow).Name);
        private bool mClosedByState = false;

        public MeetingManagerWindow()
        {
            InitializeComponent();
        }

        public void OpenMeetingMgrWebBrowser(bool isLiveControl, bool isHostMyMeeting)
        {
            string webServer = DataManager.GetInstance().WebServerUrl;
            if (string.IsNullOrEmpty(webServer))
            {
                log.Error("meeting manager url error: no web server");
                return;
            }
            string url = webServer.TrimEnd('/') + "/pcclient/meetingmanage?number=" + Uri.EscapeDataString(AppUIState.getIntance().MeetingRoomNumber)
                + "&isHost=" + (isHostMyMeeting ? "true" : "false") + "&isLive=" + (isLiveControl ? "true" : "false")
                + "&locale=" + AppUtils.sH5Locale;
            log.Info("meeting manager url: " + url);
            try
            {
                myWebBrowser.Navigate(url);
            }
            catch (Exception ex)
            {
                log.Error("meeting manager navigate error", ex);
            }
            if (IsVisible)
            {
                Activate();
            }
        }

        public void CloseMeettingMgrWeb()
        {
            mClosedByState = true;
            myWebBrowser.Dispose();
        }

        private void WebBrowser_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            if (e.Uri != null && "torrera".Equals(e.Uri.Scheme) && "log".Equals(e.Uri.Host))
            {
                e.Cancel = true;
                log.Info(e.Uri.Query);
            }
        }

        /// <summary>
        /// Closing by the frame goes through AppUIState, which drops its reference and brings the
        /// main window back when no call is running.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (!mClosedByState)
            {
                e.Cancel = true;
                Dispatcher.BeginInvoke(new Action(() => AppUIState.getIntance().CloseMeetingManagerWindow()));
            }
        }
    }
}
