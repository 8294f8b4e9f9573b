/*
 * Hosts a settings screen with a side menu of button pairs, one idle and one highlighted per
 * section, and a Frame that shows one of seven sub-pages. The sub-pages are created once and
 * reused. Each click handler stores its section in the shared AppUIState.SetPageLabel, resets all
 * button pairs, highlights its own pair, records the sub-page in pageObj and navigates the frame
 * to it. Every section except cloud meeting and about also runs an initialisation method on its
 * sub-page. Init replays the stored label, so the screen reopens at the last section. Outside
 * callbacks are forwarded to the sub-pages that use them, and the general page's logout event is
 * re-raised.
 */
using NemoClient.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using log4net;
namespace NemoClient.View
{
    public partial class SettingPage : Page
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(ConferencePage).Name);

        /// <summary>
        /// Raised only by forwarding the general sub-page's own LogoutClicked event, and it carries
        /// no arguments.
        /// </summary>
        public delegate void delLogoutClicked();
        public event delLogoutClicked LogoutClicked;

        /// <summary>
        /// Set by the owner and invoked with false from UpgradeMouseLeftButtonUp. While it is null,
        /// that handler does nothing.
        /// </summary>
        public MainWindow.UpdateUpgradeTip updateTip;

        /// <summary>
        /// Each sub-page instance lives as long as this page, so switching sections keeps its
        /// state. The forwarding methods below reach a sub-page even while another section is
        /// shown.
        /// </summary>
        private SettingsGeneralPage mSetGeneralPage = new SettingsGeneralPage();
        private SettingsCloudMeetingPage mSetCloudMeetingPage = new SettingsCloudMeetingPage();
        private SettingsVideoSetPage mSetVideoPage = new SettingsVideoSetPage();
        private SettingsAudioSetPage mSetAudioPage = new SettingsAudioSetPage();
        private SettingsFeedbackPage mSetFeedbackPage = new SettingsFeedbackPage();
        private SettingsAboutPage mSetAboutPage = new SettingsAboutPage();
        private NemoClient.View.MainWindows.SettingManagePage mManagePage = new MainWindows.SettingManagePage();
        /// <summary>
        /// The sub-page that was last selected. It is set by every section switch, including the
        /// general one the constructor triggers, and EndAudioTest reads it.
        /// </summary>
        private object pageObj = null;
     
        public SettingPage()
        {
            InitializeComponent();
            this.DataContext = DataManager.GetInstance();
            // Links the general page's logout to this page's LogoutClicked through
            // LogoutDlgYesClicked.
            mSetGeneralPage.LogoutClicked += LogoutDlgYesClicked;
            // The click handlers read neither sender nor args, so passing nulls is enough to show
            // the general section at start.
            GeneralSetBtn_Click(null, null);
        }

        /// <summary>
        /// Restores the section stored in AppUIState.SetPageLabel. SetManagePage has no case here,
        /// so a stored manage section falls to the default and shows the general page.
        /// </summary>
        public void Init() {

            switch (AppUIState.getIntance().SetPageLabel)
            {
                case SetPageRoute.SetGereralPage:
                    GeneralSetBtn_Click(null, null);
                    break;
                case SetPageRoute.SetCloudPage:
                    CloudConferenceBtn_Click(null, null);
                    break;
                case SetPageRoute.SetAudioPage:
                    AudioBtn_Click(null, null);
                    break;
                case SetPageRoute.SetVideoPage:
                    VideoBtn_Click(null, null);
                    break;
                case SetPageRoute.SetFeedbackPage:
                    FeedbackBtn_Click(null, null);
                    break;
                case SetPageRoute.SetAboutPage:
                    AboutBtn_Click(null, null);
                    break;
                default:
                    GeneralSetBtn_Click(null, null);
		            break;
            }
        }

        /// <summary>
        /// The null check skips raising when nothing has subscribed.
        /// </summary>
        private void LogoutDlgYesClicked()
        {
            if (LogoutClicked != null)
                LogoutClicked();
        }

        /// <summary>
        /// These REST and mail results matter only to the general sub-page, so they go straight to
        /// it whichever section is showing.
        /// </summary>
        public void onRestCheckRegisterFormatResult(VellaLix.Module.RestAPI.RestAPIResults result)
        {
            mSetGeneralPage.onRestCheckRegisterFormatResult(result);
        }

        public void onRestBindEmailResult(VellaLix.Module.RestAPI.RestAPIResults result)
        {
            mSetGeneralPage.onRestBindEmailResult(result);
        }

        public void onAccessServerValidateMailSuccessed()
        {
            mSetGeneralPage.onAccessServerValidateMailSuccessed();
        }

        /// <summary>
        /// Uninitialises the video sub-page to release the camera. VideoBtn_Click calls Init again
        /// the next time that section is chosen.
        /// </summary>
        public void ReleaseLocalCamera() {
            mSetVideoPage.Uninit();
        }

        /// <summary>
        /// Profile changes reach the general, audio and video pages. The cloud meeting, feedback,
        /// about and manage pages do not get them.
        /// </summary>
        public void onUserProfileChanged(VellaLix.Module.RestAPI.UserProfile profile)
        {
            mSetGeneralPage.onUserProfileChanged(profile);
            mSetAudioPage.onUserProfileChanged(profile);
            mSetVideoPage.onUserProfileChanged(profile);
        }

        /// <summary>
        /// Device add and remove events concern only the audio and video pages.
        /// </summary>
        public void onMediaDeviceChanged(WinXYSDK.MediaDevTypeManaged type, WinXYSDK.MediaDevEventManaged evt)
        {
            mSetAudioPage.onMediaDeviceChanged(type, evt);
            mSetVideoPage.onMediaDeviceChanged(type,evt);
        }

        /// <summary>
        /// Returns every pair to its idle look, with idle buttons Visible and highlighted ones
        /// Hidden. Each click handler calls this first and then collapses its own idle button and
        /// shows its highlighted one, so exactly one pair ends up highlighted. It also resets the
        /// general page's text on every switch.
        /// </summary>
        private void reset_status()
        {
            GeneralSetBtn.Visibility = Visibility.Visible;
            GeneralSetOnBtn.Visibility = Visibility.Hidden;
            CloudConferenceBtn.Visibility = Visibility.Visible;
            CloudConferenceOnBtn.Visibility = Visibility.Hidden;
            AudioBtn.Visibility = Visibility.Visible;
            AudioOnBtn.Visibility = Visibility.Hidden;
            VideoBtn.Visibility = Visibility.Visible;
            VideoOnBtn.Visibility = Visibility.Hidden;
            FeedbackBtn.Visibility = Visibility.Visible;
            FeedbackOnBtn.Visibility = Visibility.Hidden;
            AboutBtn.Visibility = Visibility.Visible;
            AboutOnBtn.Visibility = Visibility.Hidden;
            manageBtn.Visibility = Visibility.Visible;
            manageOnBtn.Visibility = Visibility.Hidden;

            mSetGeneralPage.ResetText();
        }

        #region 点击按钮切换页面
        private void GeneralSetBtn_Click(object sender, RoutedEventArgs e)
        {
            AppUIState.getIntance().SetPageLabel = SetPageRoute.SetGereralPage;    
            reset_status();
            GeneralSetBtn.Visibility = Visibility.Collapsed;
            GeneralSetOnBtn.Visibility = Visibility.Visible;
            pageObj = mSetGeneralPage;
            PageFrame.NavigationService.Navigate(mSetGeneralPage);
            // Settings are reloaded on every visit, including the one made from the constructor.
            mSetGeneralPage.InitAppSettingsInfo();
        }

        private void CloudConferenceBtn_Click(object sender, RoutedEventArgs e)
        {
            AppUIState.getIntance().SetPageLabel = SetPageRoute.SetCloudPage;
            reset_status();
            CloudConferenceBtn.Visibility = Visibility.Collapsed;
            CloudConferenceOnBtn.Visibility = Visibility.Visible;
            pageObj = mSetCloudMeetingPage;
            // This is the only section that refreshes the frame's current content before
            // navigating away from it.
            PageFrame.NavigationService.Refresh();
            PageFrame.NavigationService.Navigate(mSetCloudMeetingPage);
        }

        private void AudioBtn_Click(object sender, RoutedEventArgs e)
        {
            AppUIState.getIntance().SetPageLabel = SetPageRoute.SetAudioPage;
            reset_status();
            AudioBtn.Visibility = Visibility.Collapsed;
            AudioOnBtn.Visibility = Visibility.Visible;
            pageObj = mSetAudioPage;
            PageFrame.NavigationService.Navigate(mSetAudioPage);
            // Init runs on every visit, after the frame shows the page.
            mSetAudioPage.Init();
        }

        private void VideoBtn_Click(object sender, RoutedEventArgs e)
        {
            AppUIState.getIntance().SetPageLabel = SetPageRoute.SetVideoPage;
            reset_status();
            VideoBtn.Visibility = Visibility.Collapsed;
            VideoOnBtn.Visibility = Visibility.Visible;
            pageObj = mSetVideoPage;
            PageFrame.NavigationService.Navigate(mSetVideoPage);
            // Init runs on each visit and reverses what ReleaseLocalCamera's Uninit did.
            mSetVideoPage.Init();
        }

        private void FeedbackBtn_Click(object sender, RoutedEventArgs e)
        {
            AppUIState.getIntance().SetPageLabel = SetPageRoute.SetFeedbackPage;
            reset_status();
            FeedbackBtn.Visibility = Visibility.Collapsed;
            FeedbackOnBtn.Visibility = Visibility.Visible;
            pageObj = mSetFeedbackPage;
            PageFrame.NavigationService.Navigate(mSetFeedbackPage);
            mSetFeedbackPage.Init();
        }

        /// <summary>
        /// The about page gets no initialisation call, unlike most sections.
        /// </summary>
        private void AboutBtn_Click(object sender, RoutedEventArgs e)
        {
            AppUIState.getIntance().SetPageLabel = SetPageRoute.SetAboutPage;
            reset_status();
            AboutBtn.Visibility = Visibility.Collapsed;
            AboutOnBtn.Visibility = Visibility.Visible;
            pageObj = mSetAboutPage;
            PageFrame.NavigationService.Navigate(mSetAboutPage);
        }
        public void UpdateServerRouteSelected()
        {
            mSetGeneralPage.UpdateServerRouteSelected();
        }

        /// <summary>
        /// Stops the audio test only when the audio sub-page was the last section chosen. With any
        /// other section current, this does nothing.
        /// </summary>
        public void EndAudioTest()
        {
            if (pageObj != null)
            {
                if (pageObj is NemoClient.View.SettingsAudioSetPage)
                {
                    (pageObj as NemoClient.View.SettingsAudioSetPage).EndTest();
                }
            }
        }
        public void updateCloudMeetingConfig(List<VellaLix.Module.RestAPI.CloudMeetingRoom> rooms)
        {
            mSetCloudMeetingPage.updateMeetingRoomItems(rooms);
        }

        public void reloadDisplayname(string displayname)
        {
            mSetGeneralPage.ReloadDisplayname(displayname);
        }
        #endregion

        /// <summary>
        /// Follows the same steps as the other sections. Its SetManagePage label is not restored by
        /// Init.
        /// </summary>
        private void ManageBtn_Click(object sender, RoutedEventArgs e)
        {
            AppUIState.getIntance().SetPageLabel = SetPageRoute.SetManagePage;
            reset_status();
            manageBtn.Visibility = Visibility.Collapsed;
            manageOnBtn.Visibility = Visibility.Visible;
            pageObj = mManagePage;
            PageFrame.NavigationService.Navigate(mManagePage);
            mManagePage.Init();
        }

        /// <summary>
        /// Passes false to the owner's updateTip callback, and does nothing when none is set.
        /// </summary>
        private void UpgradeMouseLeftButtonUp(object sender, RoutedEventArgs e)
        {
            if (updateTip != null)
            {
                updateTip(false);
            }
        }

        /// <summary>
        /// The row height is v in device-independent pixels. For example, 0 gives the status row no
        /// height.
        /// </summary>
        public void SetGridHeight(int v)
        {
            GridRowStatusHeight.Height = new GridLength(v);
        }

        /// <summary>
        /// Scheduled-call settings belong to the cloud meeting page only.
        /// </summary>
        public void onAllowScheduledCallChanged(VellaLix.Module.RestAPI.MeetingRoomScheduledCallData meetingroomsData)
        {
           mSetCloudMeetingPage.updateScheduledCall(meetingroomsData);
        }

        public void OnRestoreConferenceConfig()
        {
            mSetCloudMeetingPage.OnRestoreConferenceConfig();
        }
    }
}
