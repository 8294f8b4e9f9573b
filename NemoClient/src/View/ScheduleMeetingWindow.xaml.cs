using log4net;
using NemoClient.View.Utils;
using NemoClient.ViewModel;
using System;
using System.Windows;
using System.Windows.Input;
using VellaLix.Service;
using VellaLix.Utils.Common;

namespace NemoClient.View
{
    /// <summary>
    /// Answers a request of the Outlook add-in. For the share information it shows the user's
    /// cloud meeting room and sends it back; to create or cancel a scheduled meeting it opens the
    /// scheduling web page and sends back what the page reports. The answer is the request with
    /// its data filled in, over the add-in's socket.
    /// </summary>
    public partial class ScheduleMeetingWindow : Window, IScriptInterOp
    {
        private static ILog log = LogManager.GetLogger(typeof(ScheduleMeetingWindow).Name);
        private ScrpitAccess mScrpitAccess = new ScrpitAccess();
        private NamedPipeProtocol mMessage = null;

        public ScheduleMeetingWindow()
        {
            InitializeComponent();
            DataContext = DataManager.GetInstance().SharedConfInfo;
            mScrpitAccess.InterOp = this;
            myWebBrowser.ObjectForScripting = mScrpitAccess;
            Closed += (s, e) => myWebBrowser.Dispose();
        }

        public void Init(NamedPipeProtocol msg)
        {
            mMessage = msg;
            bool isShareInfo = MessageType.GetShareInfo.Equals(msg?.subtype);
            ShareInfoPanel.Visibility = isShareInfo ? Visibility.Visible : Visibility.Collapsed;
            myWebBrowser.Visibility = isShareInfo ? Visibility.Collapsed : Visibility.Visible;
            if (isShareInfo)
            {
                NemoServiceFactory.getNemoService()?.restGetShareConference(DataManager.GetInstance().MyCloudMeetingNumber);
                return;
            }
            string urlFormat = AppUIState.getIntance().Html5Urls.pcScheduledMeetingUrl;
            if (string.IsNullOrEmpty(urlFormat))
            {
                log.Error("scheduled meeting url is empty");
                return;
            }
            string query = "?random=" + new Random().Next(1000, 9999) + "&locale=" + AppUtils.sH5Locale
                + "&userInEnterprise=" + (AppUIState.getIntance().UserInEnterprise ? "true" : "false");
            myWebBrowser.Navigate(string.Format(urlFormat, query));
        }

        private void SendShareInfo_Click(object sender, RoutedEventArgs e)
        {
            AppointmentPARAM param = new AppointmentPARAM();
            param.meetingUrl = DataManager.GetInstance().SharedConfInfo.inviteUrl;
            param.cloudMeetingNum = DataManager.GetInstance().SharedConfInfo.number;
            param.phoneMeetingNum = DataManager.GetInstance().SharedConfInfo.pstnNumber;
            Reply(JsonUtil.toJson(param));
        }

        /// <summary>
        /// Sends the answer to the add-in and closes the window through AppUIState, which keeps
        /// the one instance.
        /// </summary>
        private void Reply(string data)
        {
            if (mMessage != null)
            {
                mMessage.data = data;
                log.Info("reply to outlook add-in: " + mMessage.subtype);
                TcpSocket.GetInstance().SendData(JsonUtil.toJson(mMessage));
            }
            AppUIState.getIntance().CloseScheduleMeetingWindow();
        }

        public void PrintLog(object logStr)
        {
            string str = logStr as string;
            if (str != null)
            {
                log.Info(str);
            }
        }

        /// <summary>
        /// The scheduling page reports the created or cancelled meeting.
        /// </summary>
        public void ScheduleMeetingResult(string dataStr)
        {
            Dispatcher.BeginInvoke(new Action(() => Reply(dataStr)));
        }

        public void messageFromH5(string msg)
        {
            log.Info("messageFromH5: " + msg);
        }

        private void BtnMainClose_Click(object sender, RoutedEventArgs e)
        {
            AppUIState.getIntance().CloseScheduleMeetingWindow();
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
