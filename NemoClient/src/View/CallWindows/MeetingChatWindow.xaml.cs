using log4net;
using NemoClient.Locator;
using NemoClient.View.Utils;
using NemoClient.ViewModel;
using Newtonsoft.Json.Linq;
using System;
using System.Windows;
using System.Windows.Input;

namespace NemoClient.View.CallWindows
{
    /// <summary>
    /// In-meeting chat, the web page of the IM server (DataManager.ClientIm) for the meeting. The
    /// page stays loaded while the window is hidden, so messages keep arriving; each one is passed
    /// on through ShowMsgInfo for the unread badge of the call window.
    /// </summary>
    public partial class MeetingChatWindow : Window, IScriptInterOp
    {
        public delegate void ShowMsgInfoHandler(string from, string to, string content, int count);
        public event ShowMsgInfoHandler ShowMsgInfo;

        private static ILog log = LogManager.GetLogger(typeof(MeetingChatWindow).Name);
        private ScrpitAccess mScrpitAccess = new ScrpitAccess();
        private bool mIsAlive = false;
        private int mUnreadCount = 0;

        public MeetingChatWindow()
        {
            InitializeComponent();
            mScrpitAccess.InterOp = this;
            myWebBrowser.ObjectForScripting = mScrpitAccess;
            Closed += (s, e) => myWebBrowser.Dispose();
            OpenChatWebBrowser();
        }

        /// <summary>
        /// True while the chat is in front of the user: setting it shows and activates the window
        /// and clears the unread count; false hides it.
        /// </summary>
        public bool IsAlive
        {
            get { return mIsAlive; }
            set
            {
                mIsAlive = value;
                if (mIsAlive)
                {
                    mUnreadCount = 0;
                    Show();
                    WindowState = WindowState.Normal;
                    Activate();
                }
                else
                {
                    Hide();
                }
            }
        }

        private void OpenChatWebBrowser()
        {
            string imServer = DataManager.GetInstance().ClientIm;
            if (string.IsNullOrEmpty(imServer))
            {
                log.Error("chat url error: no IM server");
                return;
            }
            string url = imServer + (imServer.Contains("?") ? "&" : "?") + "number="
                + Uri.EscapeDataString(ViewModelLocator.Instance.CallSessionVM.UserNumber ?? string.Empty)
                + "&locale=" + AppUtils.sH5Locale;
            try
            {
                myWebBrowser.Navigate(url);
            }
            catch (Exception ex)
            {
                log.Error("chat navigate error", ex);
            }
        }

        public void PrintLog(object logStr)
        {
            string str = logStr as string;
            if (str != null)
            {
                log.Info(str);
            }
        }

        public void ScheduleMeetingResult(string dataStr)
        {
        }

        /// <summary>
        /// A chat message from the page, as JSON with from, to and content.
        /// </summary>
        public void messageFromH5(string msg)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    JObject message = JObject.Parse(msg);
                    if (!mIsAlive)
                    {
                        mUnreadCount++;
                    }
                    ShowMsgInfo?.Invoke((string)message["from"], (string)message["to"], (string)message["content"], mUnreadCount);
                }
                catch (Exception ex)
                {
                    log.Warn("chat message not understood: " + ex.Message);
                }
            }));
        }

        /// <summary>
        /// The chat only hides, so the page keeps receiving; the call window closes it when the
        /// meeting ends.
        /// </summary>
        private void BtnMainClose_Click(object sender, RoutedEventArgs e)
        {
            IsAlive = false;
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
