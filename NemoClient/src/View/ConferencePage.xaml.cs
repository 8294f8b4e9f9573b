using log4net;
using NemoClient.View.MainWindows;
using NemoClient.ViewModel;
using System.Text;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace NemoClient.View
{
    /// <summary>
    /// The main window's meeting tab: a menu of the meeting pages (join, host, schedule, live,
    /// invite, screen share) and a frame that shows the chosen one. The web pages are shown in a
    /// browser overlay laid over the frame. The chosen page is kept in AppUIState.ConfPageLabel.
    /// </summary>
    public partial class ConferencePage : Page
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(ConferencePage).Name);

        /// <summary>
        /// Invoked with false when the upgrade banner is clicked.
        /// </summary>
        public MainWindow.UpdateUpgradeTip updateTip;

        /// <summary>
        /// The screen-share page; the main window passes the call history on to it.
        /// </summary>
        public WebBrowserLaunchNativeConfPage mlauchShareScreen = new WebBrowserLaunchNativeConfPage();

        private WebBrowserJoinConference mJoinPage = new WebBrowserJoinConference();
        private WebBrowserHostMeeting mHostPage = new WebBrowserHostMeeting();
        private WebBrowserAppointmentPage mAppointmentPage = new WebBrowserAppointmentPage();
        private WebBrowserMySchedulePage mMySchedulePage = new WebBrowserMySchedulePage();
        private WebBrowserCreateLivePage mLivePage = new WebBrowserCreateLivePage();
        private WebBrowserLaunchConfPage mInvitePage = new WebBrowserLaunchConfPage();

        private WebBrowserOverlay mWebBrowserOverlay = null;
        private bool mOverlayInUse = false;

        public ConferencePage()
        {
            InitializeComponent();
            DataContext = DataManager.GetInstance();
        }

        /// <summary>
        /// Called once by the main window, which owns the browser overlay of the web pages.
        /// </summary>
        public void Init(Window mainWindow)
        {
            mWebBrowserOverlay = new WebBrowserOverlay(PageFrame, mainWindow, "ConferencePageWebBrowser");
            Init();
        }

        /// <summary>
        /// Opens the page stored in AppUIState.ConfPageLabel again.
        /// </summary>
        public void Init()
        {
            switch (AppUIState.getIntance().ConfPageLabel)
            {
                case ConfPageRoute.ConfHostPage:
                    HostBtn_Click(null, null);
                    break;
                case ConfPageRoute.ConfMeetingPage:
                    ScheduleBtn_Click(null, null);
                    break;
                case ConfPageRoute.ConfMySchedulePage:
                    MyScheduleBtn_Click(null, null);
                    break;
                case ConfPageRoute.ConfLivePage:
                    LiveBtn_Click(null, null);
                    break;
                case ConfPageRoute.ConfLaunchPage:
                    InviteBtn_Click(null, null);
                    break;
                case ConfPageRoute.ConfShareScreen:
                    ShareScreenBtn_Click(null, null);
                    break;
                default:
                    JoinBtn_Click(null, null);
                    break;
            }
        }

        /// <summary>
        /// Starts a meeting in the user's own cloud meeting room right away.
        /// </summary>
        public void LaunchConference(bool switch2LaunchConference)
        {
            string number = AppUIState.getIntance().CloudMeetingRoom?.meetingNumber;
            if (!switch2LaunchConference || string.IsNullOrEmpty(number))
            {
                return;
            }
            log.Info("LaunchConference " + number);
            AppUIState.getIntance().CallType = UIDialType.AudioVideo;
            AppUIState.getIntance().IsScheduledMeeetingControl = false;
            AppUIState.getIntance().CallSessionMode = UICallSessionMode.CallOnly;
            AppUIState.getIntance().mAnonymousCall = false;
            AppUIState.getIntance().PrepareToMakeCall(HttpUtility.UrlEncode(number, Encoding.GetEncoding("GB2312")), false, true);
        }

        /// <summary>
        /// The web addresses changed: the open page is opened again so that it reads them.
        /// </summary>
        public void OpenConferenceJoinWebBrowser()
        {
            Init();
        }

        public void refreshConferenceJoinWebBrowser()
        {
            mJoinPage.refreshWebBrowser();
        }

        public void OnLocationChanged()
        {
            mHostPage.OnLocationChanged();
        }

        /// <summary>
        /// The first row holds the upgrade banner; 0 hides it.
        /// </summary>
        public void SetGridHeight(int v)
        {
            GridRowStatusHeight.Height = new GridLength(v);
        }

        public void ClosePage()
        {
            if (mWebBrowserOverlay != null)
            {
                mWebBrowserOverlay._wb.Dispose();
                mWebBrowserOverlay.Close();
                mWebBrowserOverlay = null;
            }
        }

        private void ShowNativePage(ConfPageRoute route, Page page)
        {
            AppUIState.getIntance().ConfPageLabel = route;
            mOverlayInUse = false;
            mWebBrowserOverlay?.Hide();
            PageFrame.NavigationService.Navigate(page);
        }

        private void JoinBtn_Click(object sender, RoutedEventArgs e)
        {
            ShowNativePage(ConfPageRoute.ConfAddPage, mJoinPage);
        }

        private void HostBtn_Click(object sender, RoutedEventArgs e)
        {
            ShowNativePage(ConfPageRoute.ConfHostPage, mHostPage);
        }

        private void ShareScreenBtn_Click(object sender, RoutedEventArgs e)
        {
            ShowNativePage(ConfPageRoute.ConfShareScreen, mlauchShareScreen);
        }

        private void ScheduleBtn_Click(object sender, RoutedEventArgs e)
        {
            if (BeginWebPage(ConfPageRoute.ConfMeetingPage, mAppointmentPage))
                mAppointmentPage.OpenWebBrowser(mWebBrowserOverlay);
        }

        private void MyScheduleBtn_Click(object sender, RoutedEventArgs e)
        {
            if (BeginWebPage(ConfPageRoute.ConfMySchedulePage, mMySchedulePage))
                mMySchedulePage.OpenWebBrowser(mWebBrowserOverlay);
        }

        private void LiveBtn_Click(object sender, RoutedEventArgs e)
        {
            if (BeginWebPage(ConfPageRoute.ConfLivePage, mLivePage))
                mLivePage.OpenWebBrowser(mWebBrowserOverlay);
        }

        private void InviteBtn_Click(object sender, RoutedEventArgs e)
        {
            if (BeginWebPage(ConfPageRoute.ConfLaunchPage, mInvitePage))
                mInvitePage.OpenWebBrowser(mWebBrowserOverlay);
        }

        /// <summary>
        /// Shows a web page; its own OpenWebBrowser then loads it into the overlay and catches its
        /// links there, in place of the page shown before. Returns false before Init gave the page
        /// its overlay.
        /// </summary>
        private bool BeginWebPage(ConfPageRoute route, Page page)
        {
            AppUIState.getIntance().ConfPageLabel = route;
            mWebBrowserOverlay?.ClearNavigating();
            PageFrame.NavigationService.Navigate(page);
            mOverlayInUse = mWebBrowserOverlay != null;
            return mOverlayInUse;
        }

        /// <summary>
        /// The overlay is a window of its own, so it is hidden while another main tab is shown.
        /// </summary>
        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            mWebBrowserOverlay?.Hide();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            if (mOverlayInUse)
            {
                mWebBrowserOverlay?.Show();
            }
        }

        private void UpgradeMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            updateTip?.Invoke(false);
        }
    }
}
