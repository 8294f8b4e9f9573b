using log4net;
using NemoClient.ViewModel;
using System.Text;
using System.Web;
using System.Windows;
using System.Windows.Controls;

namespace NemoClient.View
{
    /// <summary>
    /// Screen-share page of the meeting tab: the user picks a number from the call history, or
    /// types one, and the screen is sent to it as a content-only call.
    /// </summary>
    public partial class WebBrowserLaunchNativeConfPage : Page
    {
        /// <summary>
        /// Shows a short message for the share windows the page opens.
        /// </summary>
        public delegate void PromptPopupNotify(string msg);

        private static readonly ILog log = LogManager.GetLogger(typeof(WebBrowserLaunchNativeConfPage).Name);

        public WebBrowserLaunchNativeConfPage()
        {
            InitializeComponent();
            comboCallHistory.ItemsSource = DataManager.GetInstance().CallHistoryInfo;
        }

        /// <summary>
        /// DataManager has rebuilt the call history from the response; the list shows the new one.
        /// </summary>
        public void onUpdateCallhistory(object resp)
        {
            comboCallHistory.ItemsSource = DataManager.GetInstance().CallHistoryInfo;
        }

        private void ShareScreen_Click(object sender, RoutedEventArgs e)
        {
            CallHistoryData selected = comboCallHistory.SelectedItem as CallHistoryData;
            string number = selected != null ? selected.number : comboCallHistory.Text?.Trim();
            if (string.IsNullOrEmpty(number))
            {
                return;
            }
            log.Info("share screen to " + number);
            AppUIState.getIntance().CallType = UIDialType.ContentOnly;
            AppUIState.getIntance().IsScheduledMeeetingControl = false;
            AppUIState.getIntance().mAnonymousCall = false;
            AppUIState.getIntance().PrepareToMakeCall(HttpUtility.UrlEncode(number, Encoding.GetEncoding("GB2312")), false, true);
        }
    }
}
