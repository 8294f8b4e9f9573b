/*
 * Shows a reminder for the scheduled event held in AppUIState, with a summary view and a detail
 * view hosted in a WebBrowserOverlay. Reset must run first: it copies the event, fills the
 * summary, places the window and creates the overlay that the detail, navigation and close paths
 * use. The detail page signals back through torrera links, which WebBrowser_Navigating cancels and
 * turns into AppUIState call settings followed by PrepareToMakeCall, or into log lines. Joining
 * from the summary does the same with the event's own number and id. Closing disposes the browser
 * and clears AppUIState's reference to this window.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Navigation;
using NemoClient.View.Common;

namespace NemoClient.View
{
    /// <summary>
    /// ScheduledMeetingReminderWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ScheduledMeetingReminderWindow : Window
    {
        private static log4net.ILog log = log4net.LogManager.GetLogger(typeof(ScheduledMeetingReminderWindow).Name);

        /// <summary>
        /// Created anew by each Reset call and null until then, so OpenWebBrower and CloseWebBrower
        /// depend on Reset having run.
        /// </summary>
        private WebBrowserOverlay mWebBrowserOverlay = null;
        /// <summary>
        /// Kept from Reset so the detail view can anchor itself to the lower right corner as well.
        /// </summary>
        private bool mIsOnScreenBottomRight = false;

        /// <summary>
        /// Replaced by the shared AppUIState event in Reset; its id goes into the detail page URL.
        /// </summary>
        private VellaLix.Module.RestAPI.ScheduledEvent mScheduleEvent = new VellaLix.Module.RestAPI.ScheduledEvent();

        public ScheduledMeetingReminderWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Call before showing the window; it shows the summary grid and hides the browser host
        /// each time, so a reused window starts in summary view.
        /// </summary>
        public void Reset(bool IsOnScreenBottomRight)
        {
            mIsOnScreenBottomRight = IsOnScreenBottomRight;

            mWebBrowserOverlay = new WebBrowserOverlay(bdWebBrower);
            mWebBrowserOverlay.DelegateNavigating += new WebBrowserOverlay.delegateBtnClicked(this.WebBrowser_Navigating);
            bdWebBrower.Visibility = Visibility.Collapsed;
            gridReminder.Visibility = Visibility.Visible;

            mScheduleEvent = AppUIState.getIntance().ScheduledEvent;
            DateTime dateTimeBegin = ConvertIntDateTime(mScheduleEvent.startTime);
            DateTime dateTimeEnd = ConvertIntDateTime(mScheduleEvent.endTime);
            // Takes the first short-time pattern of the current culture for each end, giving text
            // such as 09:00 - 10:30.
            string strTime = dateTimeBegin.GetDateTimeFormats('t')[0].ToString() + " - " + dateTimeEnd.GetDateTimeFormats('t')[0].ToString();
            // Only the day-of-month is compared: 23:00 on the 4th to 01:00 on the 5th shows the
            // date line, while a meeting within one day hides it.
            if (dateTimeBegin.Day == dateTimeEnd.Day)
            {
                tbConferenceDates.Visibility = Visibility.Collapsed;
            }
            else
            {
                tbConferenceDates.Visibility = Visibility.Visible;
            }

            tbConferenceTime.Text = strTime;
            tbConferenceTitle.Text = mScheduleEvent.title;
            tbConferenceOwner.Text = mScheduleEvent.ownerName;

            //界面弹出位置
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            if (IsOnScreenBottomRight)
            {
                double width = SystemParameters.WorkArea.Width;
                double height = SystemParameters.WorkArea.Height;

                // Offsets from the work area size: a 1920 by 1040 work area gives Left 1520 and
                // Top 820.
                this.Left = width - 400;
                this.Top = height - 220;
            }
        }

        /// <summary>
        /// Lets other code open the detail view; the handler ignores its sender and arguments, so
        /// nulls are passed.
        /// </summary>
        public void NotifyToClickDetailButton()
        {
            Detail_Button_Click(null, null);
        }

        /// <summary>
        /// Treats d as milliseconds since 1970-01-01 UTC. The UTC result is moved to local time for
        /// that date, so the result is local. For example, 3,600,000 gives 01:00 UTC on 1970-01-01 in local time.
        /// </summary>
        private DateTime ConvertIntDateTime(double d)
        {
            DateTime dt = DateTime.MinValue;
            dt = new System.DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(d).ToLocalTime();
            return dt;
        }

        private void WebBrowser_Navigating(NavigatingCancelEventArgs e)
        {
            // Only links with the torrera scheme are intercepted; any other navigation goes ahead
            // in the browser.
            if (e.Uri != null && e.Uri.Scheme != null && e.Uri.Scheme.Equals("torrera"))
            {
                if (e.Uri.Host.Equals("hostmeeting"))
                {

                    // Cancelling stops the browser from trying to load the custom link itself.
                    e.Cancel = true;

                    String number = NemoClient.View.Common.StringHandle.AnalysisCommon(e.Uri.Query, "number=");
                    String scheduledMeetingId = NemoClient.View.Common.StringHandle.AnalysisCommon(e.Uri.Query, "scheduledMeetingId=");
                    String title = NemoClient.View.Common.StringHandle.AnalysisCommon(e.Uri.Query, "title=");
                    String hostPwd = NemoClient.View.Common.StringHandle.AnalysisCommon(e.Uri.Query, "hostPwd=");

                    // Without both a number and a meeting id the link is swallowed and no call is
                    // prepared.
                    if (!String.IsNullOrEmpty(number) && !String.IsNullOrEmpty(scheduledMeetingId))
                    {

                        AppUIState.getIntance().IsScheduledMeeetingControl = true;
                        AppUIState.getIntance().ScheduledMeeetingId = scheduledMeetingId;
                        AppUIState.getIntance().ScheduledMeeetingTitle = title;

                        AppUIState.getIntance().CallType = NemoClient.ViewModel.UIDialType.MeetingMgr;
                        AppUIState.getIntance().CallSessionMode = NemoClient.ViewModel.UICallSessionMode.CallOnly;
                        AppUIState.getIntance().mAnonymousCall = false;

                        AppUIState.getIntance().hostPwd = hostPwd;
                        // This branch leaves the reminder window open after preparing the call.
                        AppUIState.getIntance().PrepareToMakeCall(number, false, true);
                        AppUIState.getIntance().EnterMeetingtype = NemoClient.ViewModel.ParticipateMeetingEnum.ScheduleMeeting;
                    }
                }
                else if (e.Uri.Host.Equals("call"))
                {
                    e.Cancel = true;

                    String number = NemoClient.View.Common.StringHandle.AnalysisCommon(e.Uri.Query, "number=");
                    String scheduledMeetingId = NemoClient.View.Common.StringHandle.AnalysisCommon(e.Uri.Query, "scheduledMeetingId=");
                    String password = NemoClient.View.Common.StringHandle.AnalysisCommon(e.Uri.Query, "password=");
                    String title = NemoClient.View.Common.StringHandle.AnalysisCommon(e.Uri.Query, "title=");
                    String hostPwd = NemoClient.View.Common.StringHandle.AnalysisCommon(e.Uri.Query, "hostPwd=");

                    // Written before the check, so it is stored even when the link carries no
                    // number or id.
                    AppUIState.getIntance().ScheduledPassword = password;
                    if (!String.IsNullOrEmpty(number) && !String.IsNullOrEmpty(scheduledMeetingId))
                    {

                        AppUIState.getIntance().IsScheduledMeeetingControl = true;
                        AppUIState.getIntance().ScheduledMeeetingId = scheduledMeetingId;
                        NemoClient.ViewModel.DataManager.GetInstance().CallInfo.CallBySchedule = true;
                        AppUIState.getIntance().ScheduledMeeetingTitle = title;

                        AppUIState.getIntance().CallType = NemoClient.ViewModel.UIDialType.AudioVideo;
                        AppUIState.getIntance().CallSessionMode = NemoClient.ViewModel.UICallSessionMode.CallOnly;
                        AppUIState.getIntance().mAnonymousCall = false;
                        AppUIState.getIntance().EnterMeetingtype = NemoClient.ViewModel.ParticipateMeetingEnum.ScheduleMeeting;

                        AppUIState.getIntance().hostPwd = hostPwd;
                        AppUIState.getIntance().PrepareToMakeCall(number, false, true);

                        // Closing here fires Window_Closed, which disposes the browser that raised
                        // this event.
                        this.Close();
                    }
                }
                else if (e.Uri.Host.Equals("log"))
                {
                    // Lets the page write to the client log; the query is logged as is, including
                    // its leading question mark.
                    e.Cancel = true;
                    if (e.Uri.Query != null)
                    {
                        log.Info(e.Uri.Query);
                    }
                }
            }
        }


        private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                //拖动窗体
                DragMove();
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // The main window shadow is reset only outside the content-only and video-call states.
            if (AppUIState.getIntance().ClientWindowStat != ViewModel.ClientWindowState.InContentOnly
                && AppUIState.getIntance().ClientWindowStat != ViewModel.ClientWindowState.InVideoCall)
            {
                AppUIState.getIntance().SetMainWindowShadow(1);
            }

            // Depends on Reset having created the overlay.
            CloseWebBrower();
            // Drops AppUIState's reference so it no longer points at this closed window.
            AppUIState.getIntance().mScheduledMeetingReminderWindow = null;
        }

        private void Detail_Button_Click(object sender, RoutedEventArgs e)
        {
            bdWebBrower.Visibility = Visibility.Visible;
            gridReminder.Visibility = Visibility.Collapsed;

            if (mIsOnScreenBottomRight)
            {
                double width = SystemParameters.WorkArea.Width;
                double height = SystemParameters.WorkArea.Height;

                this.Left = width - 500;
                this.Top = height - 420;
            }

            // The detail view enlarges the window to 480 by 400; with a 1920 by 1040 work area the
            // corner placement above gives Left 1420 and Top 620.
            this.Height = 400;
            this.Width = 480;
            OpenWebBrower();
        }

        private void Incall_Button_Click(object sender, RoutedEventArgs e)
        {
            // Reads the event from AppUIState at click time, not the copy taken in Reset, and sets
            // no title or host password.
            String conferenceNumber = AppUIState.getIntance().ScheduledEvent.conferenceNumber;
            String scheduledMeetingId = AppUIState.getIntance().ScheduledEvent.id;

            if (!String.IsNullOrEmpty(conferenceNumber) && !String.IsNullOrEmpty(scheduledMeetingId))
            {

                AppUIState.getIntance().IsScheduledMeeetingControl = true;
                AppUIState.getIntance().ScheduledMeeetingId = scheduledMeetingId;
                NemoClient.ViewModel.DataManager.GetInstance().CallInfo.CallBySchedule = true;

                AppUIState.getIntance().CallType = NemoClient.ViewModel.UIDialType.AudioVideo;
                AppUIState.getIntance().CallSessionMode = NemoClient.ViewModel.UICallSessionMode.CallOnly;
                AppUIState.getIntance().mAnonymousCall = false;
                AppUIState.getIntance().EnterMeetingtype = NemoClient.ViewModel.ParticipateMeetingEnum.ScheduleMeeting;

                AppUIState.getIntance().PrepareToMakeCall(conferenceNumber, false, true);
            }
            // The window closes whether or not a call was prepared.
            this.Close();
        }

        private void BtnMainClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        public void OpenWebBrower()
        {
            string url = GetWebBrowerUrl();

            // An empty URL, returned when no detail page is configured, leaves the overlay unshown
            // while the window keeps the detail layout.
            if (url.Length != 0)
            {
                mWebBrowserOverlay.Url = url;
                mWebBrowserOverlay.Show();
            }
        }

        public void CloseWebBrower()
        {
            // The inner browser is disposed before the overlay window is closed.
            mWebBrowserOverlay._wb.Dispose();
            mWebBrowserOverlay.Close();
        }

        private string GetWebBrowerUrl()
        {
            string str = "";

            // Returns an empty string when no detail page URL is configured.
            if (AppUIState.getIntance().Html5Urls.pcMeetingDetailUrl.Length != 0)
            {
                Random rd = new Random();
                // Next excludes its upper bound, so n is a four-digit value from 1000 to 9998.
                int n = rd.Next(1000, 9999);
                string query = "?random=" + n.ToString() + "&locale=" + Utils.AppUtils.sH5Locale + "&id=" + this.mScheduleEvent.id;
                // string.Format puts the query where the configured URL has its first placeholder;
                // n 4321 and id abc give ?random=4321&locale=...&id=abc.
                str = string.Format(AppUIState.getIntance().Html5Urls.pcMeetingDetailUrl, query);
            }

            return str;
        }
    }
}
