/*
 * Main application window: it hosts the conference, contacts, share-center and settings pages in
 * one Frame and switches between them from a menu of paired normal and highlighted buttons. It
 * also owns floating helper windows (the QR scan window, the header popup, the re-login and
 * password-expiry windows) and one WebBrowserOverlay that the web-based pages share. Service
 * callbacks arrive as public methods and are passed to a page or to the DataManager singleton.
 * Status-bar heights follow the tip visibilities kept in DataManager. Closing either shuts the
 * application down or logs out, depending on exitAppOnClosed and the kick-out flag.
 */
using log4net;
using NemoClient.View.PopupWindows;
using NemoClient.View.Utils;
using NemoClient.ViewModel;
using VellaLix.Module.RestAPI;
using VellaLix.Service;
using VellaLix.Service.Types;
using VellaLix.Utils;
using VellaLix.Utils.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using WinXYSDK;

namespace NemoClient.View
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        public delegate void UpdateUpgradeTip(bool show);
        /// <summary>
        /// The logger is named after the class's short name, not its full namespace.
        /// </summary>
        private static ILog log = LogManager.GetLogger(typeof(MainWindow).Name);
        //解决状态栏显示异常
        private const long CheckAccountStatusTimeUnit = 82800000; //23h
        private System.Windows.Forms.NotifyIcon notifyIcon;
        /// <summary>
        /// Created on first dismissal of the upgrade tip in FoundNewVersionTip and stopped in
        /// Window_Closed.
        /// </summary>
        private DispatcherTimer timer;
        /// <summary>
        /// Moment the upgrade tip was last dismissed; the timer measures the seven-day re-show
        /// delay from here.
        /// </summary>
        private DateTime notifyTime;
        private QRTipWindow qrTipWindow;
        /// <summary>
        /// Null until ShowQRcodeWindow runs from Window_Loaded, so every use before then must go
        /// through a null check or ?.
        /// </summary>
        private ScanQrCodeWindow ScanqrcodeWindow;
        /// <summary>
        /// Null whenever no header popup is open; its Closed handler resets this field, so the next
        /// click creates a new one.
        /// </summary>
        private HeaderPopupWindow headerPopupWindow;
        /// <summary>
        /// Last value passed to UpdateEnterpriseInfo; copied into the header popup each time a
        /// popup is created.
        /// </summary>
        private EnterpriseInfo mEnterpriseInfo;
        /// <summary>
        /// Created once by ShowReLoginWindow and reused on later calls.
        /// </summary>
        private ReLoginWindow mReLoginWindow;

        /// <summary>
        /// Each page is built once per main window and reused on every switch, so page state
        /// survives navigation.
        /// </summary>
        private ConferencePage conferencePage = new ConferencePage();
        private ContactsH5Page contactsH5Page = new ContactsH5Page();
        private ShareCenterPage shareCenterPage = new ShareCenterPage();
        private SettingPage settingPage = new SettingPage();
        /// <summary>
        /// Set by every page switch to the page just navigated to.
        /// </summary>
        private object pageObj = null;

        /// <summary>
        /// When true and the user was not kicked out, Window_Closed shuts the application down; the
        /// logout path sets it to false so the window closes into a logout instead.
        /// </summary>
        public bool exitAppOnClosed = true;
        /// <summary>
        /// Set through SetKitoutFlag; when true, closing logs out instead of shutting down.
        /// </summary>
        private bool mBKickout = false;
        /// <summary>
        /// Window_Closed can be entered twice on logout, once directly and once from the Closed
        /// event raised by its own Close() call; this flag makes the second entry return at once.
        /// </summary>
        private bool mClosedHandled = false;
        public bool mIsShow = false;
        /// <summary>
        /// Set as soon as closing starts; it stops the re-login and password-expiry windows from
        /// opening on a window that is going away.
        /// </summary>
        public bool mIsClosed = false;
        private WebBrowserOverlay mWebBrowserOverlay = null;
        /// <summary>
        /// Owned windows that were visible when Hide() ran; MsgShowClient shows them again and
        /// empties the list.
        /// </summary>
        private List<Window> mHiddenOwnedWindows = new List<Window>();

        public MainWindow()
        {
            InitializeComponent();
            // Bindings in the XAML resolve against the shared DataManager instance, not against
            // this window.
            DataContext = DataManager.GetInstance();
            // The conference page is the start page; the menu state set by Switch2ConferencePage
            // is not applied here.
            PageFrame.NavigationService.Navigate(conferencePage);
            // Logout from the settings page takes the same close-and-logout path as the re-login
            // window's logout button.
            settingPage.LogoutClicked += LogoutDlgYesClicked;

            // The window title is replaced only for the listed customisation keys. "torrera" and
            // any other key keep the title from XAML.
            if (!VersionUtil.CustomerizedKey.Equals("torrera"))
            {
                if (VersionUtil.CustomerizedKey.Equals("lanvonor"))
                    Title = (string)Application.Current.FindResource("CUSTOM_YSX_TITLE");
                else if (VersionUtil.CustomerizedKey.Equals("vmeeting"))
                    Title = (string)Application.Current.FindResource("CUSTOM_VMEETING_TITLE");
                else if (VersionUtil.CustomerizedKey.Equals("rflink"))
                    Title = (string)Application.Current.FindResource("CUSTOM_RFLINK_TITLE");
                else if (VersionUtil.CustomerizedKey.Equals("caslink"))
                    Title = (string)Application.Current.FindResource("CUSTOM_CASLINK_TITLE");
            }
            // When the app was started from a scheme URL with auto-login, the call is replayed
            // only after the window is loaded, because the call flow needs the main window to
            // exist.
            Loaded += (s, e) =>
            {
                if (!AppUIState.getIntance().IsSchemeCallAutoLogin)
                {
                    return;
                }
                AppUIState.getIntance().SchemeCall(AppUIState.getIntance().mSchemeCallURLStr, AppUtils.s_IsPub, false);
            };

            // Delay2RunAction runs once, one second after the window becomes visible; it is
            // checked when visibility changes and invoked again with ?. because it can be cleared
            // during the delay.
            IsVisibleChanged += (s, e) =>
            {
                if (Visibility == Visibility.Visible && Delay2RunAction != null)
                {
                    // The one-second wait runs on a pool thread so the UI thread is not blocked;
                    // the action itself is marshalled back to the dispatcher.
                    Task.Run(() =>
                    {
                        Thread.Sleep(1000);
                        Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                        {
                            Delay2RunAction?.Invoke();
                            // Cleared after running so later visibility changes do not repeat it.
                            Delay2RunAction = null;
                        }));
                    });
                }
            };

            this.LocationChanged += MainWindow_LocationChanged;
            UpgradeViewModel.InstallApp += NotifyInstall;
            this.IsVisibleChanged += MainWindow_IsVisibleChanged;
            // The overlay hosts a web browser above PageFrame; the contacts and share-center pages
            // open their content in it.
            mWebBrowserOverlay = new WebBrowserOverlay(PageFrame, this, "MainPagWebBrowser");
            // A navigation that follows a Backspace press in the browser is cancelled, so
            // Backspace cannot navigate the page back; the flag is used up by that single
            // navigation.
            mWebBrowserOverlay.DelegateNavigating += delegate(System.Windows.Navigation.NavigatingCancelEventArgs e)
            {
                if (backCalled)
                {
                    e.Cancel = true;
                    backCalled = false;
                }
            };
            // Only Backspace arms the flag; any other key disarms it, so a later navigation goes
            // through.
            mWebBrowserOverlay.PreviewKeyDown += delegate(object sender, System.Windows.Input.KeyEventArgs e)
            {
                if (e.Key == System.Windows.Input.Key.Back)
                {
                    backCalled = true;
                }else
                {
                    backCalled = false;
                }
            };
            // Tip bars are recomputed after each browser load, because the page-level tip state
            // depends on which page is now active.
            mWebBrowserOverlay.DelegateWbLoadCompleted += delegate(System.Windows.Navigation.NavigationEventArgs e)
            {
                SetTipBarVisible();
            };
            mWebBrowserOverlay.Name = "MainBrowserOverlay";
            // This overload gives the conference page a reference to this window; later switches
            // call the parameterless Init().
            conferencePage.Init(this);
            conferencePage.updateTip += UpgradeNotify;
            settingPage.updateTip += UpgradeNotify;
            // Account-status pushes can open the re-login or password-expiry window (see
            // MainWindow_AccountStatusChangedEvent).
            DataManager.GetInstance().AccountStatusChangedEvent += MainWindow_AccountStatusChangedEvent;
        }

        private void MainWindow_AccountStatusChangedEvent(AccountStatus status)
        {
            // Clears the flag that CheckMultiConfig set before it sent its request, so any status
            // change ends that check.
            DataManager.GetInstance().IsMainWindowCheck = false;
         
            // A null status is ignored. retryLogin takes priority over the error code; errorCode
            // 201 without retryLogin opens the password-expiry window.
            if(status != null)
            {
                if (status.retryLogin)
                {
                    if(!mIsClosed)
                    {
                        ShowReLoginWindow();
                    }
                }else
                {
                    if (status.errorCode == 201)
                    {
                        if (!mIsClosed)
                        {
                            ShowPasswordWillExpireWindow();
                        }
                    }
                }
            }
        }

        private void MainWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Keeps the overlay and the QR scan window in step with the main window's visibility.
            mWebBrowserOverlay.VisibleChanged();
            ScanqrcodeWindow?.VisibleChanged();
        }

        public void ShowQRcodewhenReload(bool show = false)
        {
            // Does nothing until the scan window exists. The show parameter does not affect the
            // result.
            if (ScanqrcodeWindow != null)
            {

                // The scan window is hidden while the main window is hidden or minimized, or while
                // the address is outside the default partition.
                if(!IsVisible || WindowState == WindowState.Minimized ||!AppUIState.getIntance().AddressInfo.isInDefaultPartition)
                {
                    ScanqrcodeWindow.Hide();
                    return;
                }

                // An already loaded scan window is hidden. Only a scan window that was never
                // loaded gets a new one from ShowQRcodeWindow.
                if(ScanqrcodeWindow.IsLoaded)
                {
                    ScanqrcodeWindow.Hide();
                    return;
                }

                ShowQRcodeWindow();
            }
        }

        private void MainWindow_LocationChanged(object sender, EventArgs e)
        {
            // Lets the conference page reposition whatever it places relative to the main window.
            conferencePage.OnLocationChanged();
        }


        /// <summary>
        /// REST results about registration and email are handled by the settings page, which owns
        /// those forms.
        /// </summary>
        public void onRestCheckRegisterFormatResult(RestAPIResults result)
        {
            settingPage.onRestCheckRegisterFormatResult(result);
        }

        public void onRestBindEmailResult(RestAPIResults result)
        {
            settingPage.onRestBindEmailResult(result);
        }

        public void onRestUploadProfilePictureResult(RestAPIResults result, string headerURL)
        {
            // Upload results are only logged here; headerURL is not used.
            log.Info(String.Format("onRestUploadProfilePictureResult:{0}", result));
        }

        public void onAccessServerValidateMailSuccessed()
        {
            settingPage.onAccessServerValidateMailSuccessed();
        }
        public void ReleaseLocalCamera()
        {
            settingPage.ReleaseLocalCamera();
        }
        public void CleanFolersWeb()
        {
            shareCenterPage.CleanWebCache();
        }

        /// <summary>
        /// Runs on Loaded because ShowQRcodeWindow calls PointToScreen on ImageBtn, which needs the
        /// button to be connected to a presentation source.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            #region 判断是否显示第一次进入子账号帮助界面
            if (AppUIManager.IsShowFirstUseGuide())
            {
                AppUIState.getIntance().OpenFirstExperienceGuideWindow();
            }
            #endregion
            #region 初始化各个状态下 各自的 Border 背景
            ShowQRcodeWindow();
            // If the mask is already visible at load, the route label is set to the conference
            // page so that later tip-bar and scan-window logic treat it as the active page.
            if (Maskeffect.Visibility == Visibility.Visible)
                AppUIState.getIntance().MainWindowLabel = MainWindowRoute.ConferencesPage;

            // Both checks are throttled to once per 23 hours by CheckAccountStatusTimeUnit.
            CheckMultiConfig();
            CheckAndUpdateTimingConfig();
            #endregion
        }

        public void ShowQRcodeWindow()
        {
            // The scan window is placed from the top-left screen point of ImageBtn.
            Point buttonPosition = ImageBtn.PointToScreen(new Point(0, 0));
            ScanqrcodeWindow = new ScanQrCodeWindow(buttonPosition);//手动点击的就显示，点最小化最大化再显示
            ScanqrcodeWindow.Topmost = true;
            ScanqrcodeWindow.Owner = this;

            // Each main-window move recomputes the button's screen point and moves the scan window
            // with it.
            LocationChanged += (s, args) =>
            {
                Point offset = ImageBtn.PointToScreen(new Point(0, 0));
                ScanqrcodeWindow.SetWindowLocation(offset);
            };

            if (AppUIState.getIntance().AddressInfo.isInDefaultPartition)
            {
                ScanqrcodeWindow.Hide();
            }
        }

        /// <summary>
        /// Hides Window.Show, so it runs only through a MainWindow-typed reference. Setting Topmost
        /// on, showing, then setting it off brings the window to the front without keeping it above
        /// other windows.
        /// </summary>
        public new void Show()
        {
            mIsShow = true;
            Topmost = true;
            Focus();
            base.Show();
            Topmost = false;
        }
        /// <summary>
        /// The main window is shown again: the owned popups that Hide() hid with it come back.
        /// </summary>
        public void MsgShowClient()
        {
            foreach (var window in mHiddenOwnedWindows)
            {
                window.Show();
            }
            // Emptied so the same windows are not shown again by a later call.
            mHiddenOwnedWindows.Clear();
        }

        public new void Hide()
        {
            foreach (var window in OwnedWindows)
            {
                // Only windows visible at this moment are remembered; owned windows that were
                // already hidden stay hidden when MsgShowClient runs.
                if ((window as Window)?.IsVisible == true) mHiddenOwnedWindows.Add((Window)window);
                (window as Window)?.Hide();
                // These resets sit inside the loop, so they run once per owned window and not at
                // all when the window owns none.
                Opacity = 1.0;
                IsEnabled = true;
            }

            base.Hide();

        }
        #region 控制最大化 最小化过程中，不能操作Title栏下的子控件


        /// <summary>
        /// 消息处理WindowProc，hook掉WM_GETMINMAXINFO消息
        /// 主要处理程序主界面在最大化和复原的时候底部界面遮盖问题（工作区域和全屏状态的区别）
        /// </summary>
        /// <param name="hwnd"></param>
        /// <param name="msg"></param>
        /// <param name="wParam"></param>
        /// <param name="lParam"></param>
        /// <param name="handled"></param>
        /// <returns></returns>
        private void Window_SourceInitialized(object sender, EventArgs e)
        {
            // The native handle first exists at SourceInitialized, so the message hook is attached
            // here.
            IntPtr handle = (new WindowInteropHelper(this)).Handle;
            HwndSource.FromHwnd(handle).AddHook(new HwndSourceHook(WindowProc));
        }
        /// <summary>
        /// Intercepts 0x24 and then returns zero without setting handled, so default processing
        /// still runs for every message.
        /// </summary>
        IntPtr WindowProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                case 0x24:/* WM_GETMINMAXINFO */
                    WmGetMinMaxInfo(hwnd, lParam);
                    break;
            }
            return IntPtr.Zero;
        }

        private void WmGetMinMaxInfo(IntPtr hwnd, IntPtr lParam)
        {
        }
        #endregion

        #region 标题栏 及 突出字体
        /// <summary>
        /// 鼠标按住拖拉界面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            // DragMove throws unless the left button is down, so it is called only while the
            // button is pressed.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        /// <summary>
        /// The close button does not close the window: it marks the window hidden, removes it from
        /// the taskbar and hides the scan window, so the application keeps running.
        /// </summary>
        private void BtnMainClose_Click(object sender, RoutedEventArgs e)
        {
            try
            {
            }
            catch (Exception)
            {
                log.Error("System Toast Failed!");
            }
          
            AppUIState.getIntance().ClientWindowStat = ClientWindowState.MainwindowHide;
            this.ShowInTaskbar = false;
            this.Visibility = Visibility.Hidden;
            ScanqrcodeWindow?.HideWindow(false);
        }
        private void BtnMainMinimize_Click(object sender, RoutedEventArgs e)
        {
            // The scan window is a separate topmost window and would otherwise stay on screen
            // after minimizing.
            WindowState = WindowState.Minimized;
            ScanqrcodeWindow?.HideWindow(false);
        }
        #endregion

        #region 菜单栏变换
        /// <summary>
        /// 改变图片按钮模板中图片的源
        /// </summary>
        /// <param name="button">图片按钮</param>
        /// <param name="imageName">控件模板中图片名</param>
        /// <param name="sourceName">图片资源名称</param>
        private void changeButtonImageSource(Button button, string imageName, string sourceName)
        {
            // When the template has no element with that name, or it is not an Image, the button
            // is left unchanged.
            Image image = button.Template.FindName(imageName, button) as Image;
            if (image != null)
            {
                image.Source = Application.Current.FindResource(sourceName) as BitmapImage;
            }
        }

        /// <summary>
        /// 单击会议图标 切换到 会议界面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Conference_Click(object sender, RoutedEventArgs e)
        {
            Switch2ConferencePage();
        }

        public void Switch2ConferencePage(bool switch2LaunchConference = false)
        {
            // The route label must be set before reset_status, because SetTipBarVisible inside
            // reset_status reads it to choose the first-level or secondary tip fields.
            AppUIState.getIntance().MainWindowLabel = MainWindowRoute.ConferencesPage;
            reset_status();
            // The conference page does not use the web overlay, so it is hidden.
            mWebBrowserOverlay?.Hide();
            Conference.Visibility = Visibility.Collapsed;
            ConferenceOn.Visibility = Visibility.Visible;
            pageObj = conferencePage;
            PageFrame.NavigationService.Navigate(conferencePage);
            conferencePage.Init();
            // When a meeting is active and its session window exists, that window is brought
            // forward instead of launching another conference.
            if(switch2LaunchConference)
            {
                if(AppUIState.getIntance().IsMeeting && AppUIState.getIntance().mCallSessionWindow != null)
                {
                    AppUIState.getIntance().mCallSessionWindow.Activate();
                }else
                {
                    conferencePage.LaunchConference(switch2LaunchConference);
                }
            }
            // Re-applies the scan-window visibility rules for the new route.
            ScanCodeWindowPos();
        }
        public void GotoContactPage()
        {

            AppUIState.getIntance().MainWindowLabel = MainWindowRoute.ContactsPage;
            reset_status();
            Contact.Visibility = Visibility.Collapsed;
            ContactOn.Visibility = Visibility.Visible;
            pageObj = contactsH5Page;
            // The overlay is opened before navigation so the page shows the browser content once
            // it appears.
            contactsH5Page.OpenContactsH5WebBrowser(mWebBrowserOverlay);
            PageFrame.NavigationService.Navigate(contactsH5Page);
            // Entering contacts clears the create-business notification flag.
            DataManager.GetInstance().NotifyCreateBusiness = false;
            ScanCodeWindowPos();
        }
        private void Contact_Click(object sender, RoutedEventArgs e)
        {
            GotoContactPage();
        }

        /// <summary>
        /// Same switch as GotoContactPage, but it does not clear NotifyCreateBusiness and does not
        /// re-run ScanCodeWindowPos.
        /// </summary>
        private void ContactOn_Click(object sender, RoutedEventArgs e)
        {
            AppUIState.getIntance().MainWindowLabel = MainWindowRoute.ContactsPage;
            reset_status();
            Contact.Visibility = Visibility.Collapsed;
            ContactOn.Visibility = Visibility.Visible;
            pageObj = contactsH5Page;
            contactsH5Page.OpenContactsH5WebBrowser(mWebBrowserOverlay);
            PageFrame.NavigationService.Navigate(contactsH5Page);
        }

        private void ShareCenter_Click(object sender, RoutedEventArgs e)
        {
            AppUIState.getIntance().MainWindowLabel = MainWindowRoute.FoldersPage;
            reset_status();
            ShareCenter.Visibility = Visibility.Collapsed;
            ShareCenterOn.Visibility = Visibility.Visible;
            pageObj = shareCenterPage;

            shareCenterPage.OpenShareCenterWebBrowser(mWebBrowserOverlay);
            PageFrame.NavigationService.Navigate(shareCenterPage);
            // The reply arrives in onRestVodFolderInfoResult, which can hide the scan window.
            NemoServiceFactory.getNemoService()?.restGetVodFolderInfo();
            ScanCodeWindowPos();
        }

        public void SwitchToSettingPage(SetPageRoute route)
        {
            AppUIState.getIntance().MainWindowLabel = MainWindowRoute.SettingsPage;
            reset_status();
            mWebBrowserOverlay?.Hide();
            Setting.Visibility = Visibility.Collapsed;
            SettingOn.Visibility = Visibility.Visible;
            pageObj = settingPage;

            PageFrame.NavigationService.Navigate(settingPage);
            // SetGereralPage leaves SetPageLabel unchanged; any other route is stored so the
            // settings page can open on it.
            if(route != SetPageRoute.SetGereralPage)
            {
                AppUIState.getIntance().SetPageLabel = route;
            }
            settingPage.Init();
            ScanCodeWindowPos();
        }

        private void Setting_Click(object sender, RoutedEventArgs e)
        {
            SwitchToSettingPage(SetPageRoute.SetGereralPage);
        }


        /// <summary>
        /// Puts every menu pair back to its normal state; the caller then highlights its own pair.
        /// It also recomputes the scan window, clears ScheduledData and refreshes the tip bars.
        /// </summary>
        private void reset_status()
        {
            Conference.Visibility = Visibility.Visible;
            ConferenceOn.Visibility = Visibility.Collapsed;
            Contact.Visibility = Visibility.Visible;
            ContactOn.Visibility = Visibility.Collapsed;
            ShareCenter.Visibility = Visibility.Visible;
            ShareCenterOn.Visibility = Visibility.Collapsed;
            Setting.Visibility = Visibility.Visible;
            SettingOn.Visibility = Visibility.Collapsed;

            ShowQRcodewhenReload(false);
            DataManager.GetInstance().ScheduledData = null;
            SetTipBarVisible();
        }

        /// <summary>
        /// Copies the global tip visibilities into the page-level fields for the active route:
        /// secondary fields for conference and settings, first-level fields for contacts and
        /// folders.
        /// </summary>
        private void SetTipBarVisible()
        {
            switch (AppUIState.getIntance().MainWindowLabel)
            {
                case MainWindowRoute.ConferencesPage:
                case MainWindowRoute.SettingsPage:
                    DataManager.GetInstance().SecondaryPageNetserverStatus = DataManager.GetInstance().ShowNetserverconnectedTip;
                    // A visible network tip takes priority, and the upgrade value is then not
                    // copied, so the page keeps its previous upgrade-tip value.
                    if (DataManager.GetInstance().ShowNetserverconnectedTip == Visibility.Visible)
                    {
                        break;
                    }
                    DataManager.GetInstance().SecondaryPageShowUpgradeTip = DataManager.GetInstance().ShowUpgradeTip;
                    break;
                case MainWindowRoute.ContactsPage:
                case MainWindowRoute.FoldersPage:
                    // Contacts and folders also get the non-enterprise background before their
                    // status fields are set.
                    SetColorWithoutEnterprise(); //在文件柜的时候非会议界面的StatusBar区域方法调用
                    DataManager.GetInstance().FirstLevelPageNetserverStatus = DataManager.GetInstance().ShowNetserverconnectedTip;
                    if (DataManager.GetInstance().ShowNetserverconnectedTip == Visibility.Visible)
                    {
                        break;
                    }
                    DataManager.GetInstance().FirstLevelPageShowUpgradeTip = DataManager.GetInstance().ShowUpgradeTip;
                    break;
            }
            // Heights are recomputed from the page-level fields just written.
            SetStatusBarHeight();
        }


        #endregion

        #region 处理会议

        public void OpenConferenceJoinWebBrowser()
        {
            conferencePage.OpenConferenceJoinWebBrowser();
        }

        public void refreshConferenceJoinMeeting()
        {
            conferencePage.refreshConferenceJoinWebBrowser();
        }
        #endregion

        #region 处理联系人

        public void onEnterContactsEvent(EntContResponse enterpriseContacts,
            RestAPIResults err)
        {
        }

        public void onCloudMeetingListChanged(List<CloudMeetingRoom> rooms, RestAPIResults err)
        {
            // The list goes both to the shared data and to the settings page's cloud-meeting
            // configuration.
            DataManager.GetInstance().onCloudMeetingListChanged(rooms, err);
            settingPage.updateCloudMeetingConfig(rooms);
        }

        #endregion

        #region 其他

        public void setServerConnected(bool bConnected)
        {
            DataManager.GetInstance().ServerConnected = bConnected;
            if(bConnected)
            {
                // After a reconnect the share code, which is the QR data, is fetched again for the
                // current user number.
                NemoServiceFactory.getNemoService()?.restGetShareCodeInfo(DataManager.GetInstance().UserNumber);
            }
            SetStatusBarHeight();
        }


        //添加升级信息 （后来添加的NewVersionIcon）
        public void FoundNewVersionTip(bool showNewVersionTipBar)
        {
            // true shows the upgrade tip. false dismisses it and starts a five-minute timer whose
            // tick shows the tip again once seven days have passed since dismissal. For example, a
            // tip dismissed at time T comes back on the first tick at or after T plus seven days,
            // which is at most five minutes late.
            DataManager.GetInstance().NeedShowUpgradeTip = showNewVersionTipBar;
            DataManager.GetInstance().ShowUpgradeTip = showNewVersionTipBar ? Visibility.Visible : Visibility.Collapsed;
            SetStatusBarHeight();
            if (!showNewVersionTipBar) //关闭提示
            {
                notifyTime = DateTime.Now;
                if (timer == null)
                {
                    timer = new DispatcherTimer();
                    timer.Interval = TimeSpan.FromMinutes(5);
                }
                timer.Start();
                timer.Tick += (s, arg) =>
                {
                    var a = DateTime.Now - notifyTime;
                    if (a.TotalDays >= 7)
                    {
                        FoundNewVersionTip(true);
                    }
                };
            }
        }

        /// <summary>
        /// 条件判断，高度
        /// </summary>
        private void SetStatusBarHeight()
        {
           // The first-level row is 30 px when either first-level tip is visible and the user is
           // in an enterprise. Users outside an enterprise only get a log entry, and the row keeps
           // its current height.
           if(DataManager.GetInstance().FirstLevelPageShowUpgradeTip == Visibility.Visible || DataManager.GetInstance().FirstLevelPageNetserverStatus == Visibility.Visible)
           {
               if(AppUIState.getIntance().UserInEnterprise)
               {
                    WebSocketStatusHeight.Height = new GridLength(30);
               }else
               {
                    log.Info(string.Format("UserInEnterprise?,{0}", AppUIState.getIntance().UserInEnterprise));
               }


           }else
           {
               WebSocketStatusHeight.Height = new GridLength(0);
           }

           // Secondary pages use different heights: 30 px for settings and 50 px for conference,
           // and both are 0 when neither secondary tip is visible.
           if(DataManager.GetInstance().SecondaryPageNetserverStatus == Visibility.Visible || DataManager.GetInstance().SecondaryPageShowUpgradeTip == Visibility.Visible)
           {
                settingPage.SetGridHeight(30);
                conferencePage.SetGridHeight(50);
           }else
           {
                settingPage.SetGridHeight(0);
                conferencePage.SetGridHeight(0);
           }
       }

        private void UpgradeMouseLeftButtonUp(object sender, RoutedEventArgs e)
        {
            try
            {

                // The dialog is modal. Its updateTip event is wired to FoundNewVersionTip, so the
                // dialog can show or dismiss the tip bar. Any exception is logged and not
                // rethrown.
                UpgradeTip upgradeTipDialog = new UpgradeTip(false);
                upgradeTipDialog.Owner = this;
                upgradeTipDialog.updateTip += FoundNewVersionTip;
                upgradeTipDialog.ShowDialog();
            }catch(Exception ex)
            {
                log.Error(string.Format("UpgradeMouseLeftButtonUp error:{0}", ex));
            }
        }

        public void NotifyInstall(string par)
        {
            // A ready installer forces the tip visible and stores the installer path for the
            // upgrade flow.
            FoundNewVersionTip(true);
            AppUIState.getIntance().InstallAPPPath = par;
        }

        public void onCallUrlInfo(CallUrlInfoResponse urlInfo, RestAPIResults err)
        {
            // The call type comes from AppUIState, not from the response.
            DataManager.GetInstance().onCallUrlInfo(urlInfo, AppUIState.getIntance().CallType, err);
        }

        public void onUserProfileChanged(UserProfile userProfile)
        {
            DataManager.GetInstance().onUserProfileChanged(userProfile);
            settingPage.onUserProfileChanged(userProfile);
        }

        public void onMediaDeviceChanged(MediaDevTypeManaged type, MediaDevEventManaged evt)
        {
	        settingPage.onMediaDeviceChanged(type, evt);
        }
        public void SetKitoutFlag(bool isKickout)
        {
            // When true, Window_Closed logs out instead of shutting down the application.
            mBKickout = isKickout;
        }
        #endregion
        /// <summary>
        /// Reached from the Closed event and from LogoutDlgYesClicked with a null sender. On
        /// logout, exitAppOnClosed is false, Close() raises Closed, and the re-entry returns at the
        /// guard. Logout then runs once.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            if (mClosedHandled)
            {
                return;
            }
            mClosedHandled = true;
            conferencePage.ClosePage();
            if (timer != null)
            {
                timer.Stop();
            }
            mIsShow = false;
            mIsClosed = true;
            
            // Application settings are written back before the window state is torn down.
            NemoServiceFactory.getNemoService()?.dbUpdateAppSettings(AppUIState.getIntance().AppSettingsInfo);
            AppUIState.getIntance().CloseUpgradeWindow();
            if(mReLoginWindow != null && mReLoginWindow.IsShowing)
            {
                mReLoginWindow.Close();
            }

            // A normal close ends the process. A logout or kick-out keeps it running, and Close()
            // is called only when the window was not already closing, which is the null-sender
            // path.
            if (exitAppOnClosed && !mBKickout)
            {
                Application.Current.Shutdown();
            }
            else
            {
                
                if (sender == null)
                {
                    Close();
                }
                AppUIState.getIntance().Logout();
            }
        }

        private void LogoutDlgYesClicked()
        {
            // Must be cleared before Window_Closed so the close turns into a logout instead of a
            // shutdown.
            exitAppOnClosed = false;
            Window_Closed(null, null);
        }

        private void TitleBar_MouseRightBtnDown(object sender, MouseButtonEventArgs e)
        {
            // A double right-click on the title bar opens the statistics window.
            if (e.ClickCount == 2)
            {
                AppUIState.getIntance().ShowStatisticsWindow();
            }
        }
        public void onRestChangedPasswordResult(RestAPIResults result)
        {
            log.Info("onRestChangedPasswordResult RestAPIResults: " + result.ToString());
            // The notification is built on the UI thread through BeginInvoke; the text is chosen
            // by whether the result equals NoError.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                PopupNotify notify1 = new PopupNotify();
                if (result == RestAPIResults.NoError)
                {
                    notify1.SetParameter("修改密码成功!", this, 120, 3000, null, 14, 0.9, false);
                }
                else
                    notify1.SetParameter("修改密码失败!", this, 120, 3000, null, 14, 0.9, false);
            }));
        }

        private void TitleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {            
            // A triple left-click on the title bar opens the AEC debug window.
            if (e.ClickCount == 3)
            {
                AppUIState.getIntance().OpenAecDebugWindow();
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Set at Closing, before Closed, so relogin and password windows are refused during
            // shutdown; the browser is disposed before its overlay is closed.
            mIsClosed = true;
            mWebBrowserOverlay._wb.Dispose();
            mWebBrowserOverlay.Close();
        }
        public void UpdateServerRouteSelected()
        {
            settingPage.UpdateServerRouteSelected();
        }
        public void EndAudioTest()
        {
            settingPage.EndAudioTest();
        }
        public void callHistoryUpdate(Object resp)
        {
            // Call-history updates go to the share-screen component of the conference page.
            conferencePage.mlauchShareScreen.onUpdateCallhistory(resp);
        }
        public void ReloadDisplayname(string name)
        {
            // The name is forwarded to the settings page.
            if (settingPage != null)
                settingPage.reloadDisplayname(name);
        }
        private void ImageQR_MouseEnter(object sender, MouseEventArgs e)
        {
            //检查二维码code与服务器是否一致
            var storedTime = (DateTime.Now - DataManager.GetInstance().ShareCode?.storedTime)?.TotalSeconds;
            // Allows a 60-second margin before the stored duration ends, but only when the
            // duration exceeds 60. For example, a duration of 300 and an age of 250 s give 250 -
            // 240 = 10 > 0, so a refresh is sent. A duration of 50 and an age of 40 give no
            // refresh.
            var adjustTime = (DataManager.GetInstance()?.ShareCode?.storeDuration ?? 0) - 60 > 0 ? (DataManager.GetInstance()?.ShareCode?.storeDuration) - 60 : DataManager.GetInstance()?.ShareCode?.storeDuration;
            // With no stored share code both sides are null, the comparison is false, and no
            // refresh is sent.
            if (storedTime - adjustTime > 0)
            {
                NemoServiceFactory.getNemoService()?.restGetShareCodeInfo(DataManager.GetInstance().UserNumber);//刷新二维码数据
            }
            // An open QR tip window is closed through its own button handler.
            if (qrTipWindow != null && qrTipWindow.IsVisible)
            {
                qrTipWindow.Button_Click(null,null);
            }
        }


        public void onRestVodFolderInfoResult(object response, RestAPIResults result)
        {
            // The response is logged in Base64 form.
            log.Info($"onRestVodFolderInfoResult:Data:{LogUtil.Base64Log((string)response)},result{result}");
            if (result == RestAPIResults.NoError)
            {
                if (response != null)
                {
                    // The response is a JSON string. A failed parse gives null, and nothing
                    // changes.
                    VodFolderData vodFolderData = JsonUtil.toObject((string)response, typeof(VodFolderData)) as VodFolderData;
                    if (vodFolderData != null)
                    {
                        VodFolderinfo folderinfo = vodFolderData?.data;
                        if (folderinfo != null)
                        {
                            int count = folderinfo.nemos?.Count ?? 0;
                            // With six or more entries in nemos the scan window is hidden on the
                            // UI thread. Fewer entries, or a null list (counted as 0), leave it as
                            // it is.
                            if(count >= 6)//如果会议室数量小于6个，不隐藏二维码按钮
                            {
                                Application.Current.Dispatcher.BeginInvoke((Action)(() => 
                                {
                                    ScanqrcodeWindow.Hide();//隐藏二维码按钮
                                }));
                            }
                        }
                    }
                }
            }
        }

        public void HideQRcodeWindow()
        {
            // Hides the scan window when it exists; does nothing before ShowQRcodeWindow has run.
            ScanqrcodeWindow?.HideWindow(false);
        }

        private void UpgradeNotify(bool v)
        {
            // The bool from the page events is ignored; any such event opens the upgrade dialog.
            UpgradeMouseLeftButtonUp(null, null);
        }

        public void SetOpacity(double value)
        {
            // Exactly 1 hides the mask. Any other value, such as 0.3, shows the mask at that
            // opacity.
            if(value != 1)
            {
                Maskeffect.Visibility = Visibility.Visible;
                Maskeffect.Opacity = value;
            }else
            {
                Maskeffect.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 在文件柜的时候非会议界面的StatusBar区域
        /// </summary>
        internal void SetColorWithoutEnterprise()
        {
            // Only users outside an enterprise get the main-window background on these menus;
            // enterprise users keep the current backgrounds.
            if (!AppUIState.getIntance().UserInEnterprise)
            {
                SecondaryMenu.Background = (System.Windows.Media.Brush)Application.Current.TryFindResource("mainWindowBG");
                BorderInSecondaryThirdMenu.Background = (System.Windows.Media.Brush)Application.Current.TryFindResource("mainWindowBG");
            }
        }

        /// <summary>
        /// ScancodeWindow窗口位置
        /// </summary>
        public void ScanCodeWindowPos()
        {
            // Acts only on a visible scan window. It caches the native handles of the overlay and
            // the scan window on first use, and returns with an error log if either has no
            // HwndSource yet.
            if (ScanqrcodeWindow != null && ScanqrcodeWindow.IsVisible)//ScanCodeWindow前获取一下窗口句柄，多个窗口使用
            {
                if (mWebBrowserOverlay?.Handle == IntPtr.Zero)
                {
                    HwndSource hwndSource = PresentationSource.FromVisual(mWebBrowserOverlay) as HwndSource;
                    if (hwndSource == null)
                    {
                        log.Error("Find mWebBrowserOverlay hwndSource error:hwndSource==null");
                        return;
                    }
                    mWebBrowserOverlay.Handle = hwndSource.Handle;
                }

                if (ScanqrcodeWindow?.Handle == IntPtr.Zero)
                {
                    HwndSource hwndSource = PresentationSource.FromVisual(ScanqrcodeWindow) as HwndSource;
                    if (hwndSource == null)
                    {
                        log.Error("Find ScanCodeWindow hwndSource error:hwndSource==null");
                        return;
                    }
                    ScanqrcodeWindow.Handle = hwndSource.Handle;
                }
                


                // Runs only after both handles are known.
                SetCodeWindowTop();

            }
        }

        private void SetCodeWindowTop() //是否在默认分区  
        {
            // Outside the default partition the scan window is hidden on every route.
            if (!AppUIState.getIntance().AddressInfo.isInDefaultPartition)
            {
                ScanqrcodeWindow.HideWindow(false);
            }

            switch (AppUIState.getIntance().MainWindowLabel)
            {
                case MainWindowRoute.ContactsPage:
                case MainWindowRoute.FoldersPage:
                    // On contacts and folders it is also hidden for users outside an enterprise;
                    // conference and settings add no rule here.
                    if (!AppUIState.getIntance().UserInEnterprise)
                    {
                        ScanqrcodeWindow.HideWindow(false);
                    }
                    break;
                case MainWindowRoute.ConferencesPage:
                case MainWindowRoute.SettingsPage:
                    break;
            }
        }


        #region 企业切换 && 第三气泡菜单
        #region 头部菜单显示隐藏策略
        /// <summary>
        /// 获取企业信息并显示
        ///1、一级页面、三级菜单：未登录状态下与已登录状态下，都要显示企业名称；
        ///2、二级页面：未登录状态下不显示企业名称,已登录状态下，未加入企业不显示企业信息，加入企业后恢复企业信息的显示
        /// </summary>
        /// <param name="enterpriseInfo"></param>
        #endregion
        private void ImageBtnNew_OnClick(object sender, RoutedEventArgs e)
        {
            // The button toggles the popup. The first click creates it at the button's screen
            // position, and a click while it exists closes it.
            if (headerPopupWindow == null)
            {
                Point buttonPosition = ImageBtnNew.PointToScreen(new Point(0, 0));
                headerPopupWindow = new HeaderPopupWindow(buttonPosition) { Owner = this };

                // Keeps the popup aligned with the button when the main window moves; ?. covers a
                // closed popup, whose field is null.
                LocationChanged += (o, args) =>
                {
                    Point offset = ImageBtnNew.PointToScreen(new Point(0, 0));
                    headerPopupWindow?.SetLocation(offset);
                };

                headerPopupWindow.Closed += (o, args) => headerPopupWindow = null;

                // The enterprise name is shown only when info with a non-empty name has been
                // received.
                if (mEnterpriseInfo != null && !string.IsNullOrEmpty(mEnterpriseInfo.enterpriseName))
                {
             
                    headerPopupWindow.EnterpriseName.Text = mEnterpriseInfo?.enterpriseName;
                }
                headerPopupWindow.Show();
            }
            else
            {
                if (!headerPopupWindow.IsClosed)
                {
                    headerPopupWindow.Close();
                }
            }
        }

        public void UpdateEnterpriseInfo(EnterpriseInfo info)
        {
            mEnterpriseInfo = info;
            // The open popup is updated at once; a popup created later picks up the stored info on
            // creation.
            if (headerPopupWindow != null && mEnterpriseInfo != null && !string.IsNullOrEmpty(mEnterpriseInfo.enterpriseName))
            {

                headerPopupWindow.EnterpriseName.Text = mEnterpriseInfo?.enterpriseName;
            }
        }
        #endregion

        #region 重新登录
        public void ShowReLoginWindow()
        {
            // Refused while any re-login window is showing, before a successful login, or once
            // this window is closing.
            if (ReLoginWindow.IsWindowShowing || AppUIState.mIsLoginSuccessed == false || mIsClosed)
            {
                return;
            }
            if (mReLoginWindow == null)
            {
                mReLoginWindow = new ReLoginWindow();
                // The re-login window's right button logs out through the same close-and-logout
                // path as the settings page.
                mReLoginWindow.RightClickedEvent += LogoutDlgYesClicked;
                mReLoginWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                mReLoginWindow.Owner = this;
            }
            mReLoginWindow.Show();
        }
        #endregion
        #region 密码修改过期提示
        private void ShowPasswordWillExpireWindow()
        {
            // Skipped when the user turned off this reminder, before a successful login, or once
            // closing has started.
            if ((AppUIState.getIntance().mLocalSetting.isNotHintPwdWillExpireChecked || AppUIState.mIsLoginSuccessed == false) || mIsClosed)
            {
                return;
            }
            var window = new PasswordWillExpireWindow();
            // The main window is dimmed before the non-modal expiry window opens over it.
            AppUIState.getIntance().SetMainWindowShadow(0.3);
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            window.Owner = this;
            // The hint configuration is updated before the window is shown.
            AppUIState.getIntance().UpdatePwdWillExpireHintConfig(true, AppUIState.getIntance().mLocalSetting.isNotHintPwdWillExpireChecked);
            window.Show();
        }
        private void CheckMultiConfig()
        {
            // Checks only when the reminder is not turned off and password expiry handling is
            // enabled, and only with a non-empty login identity.
            if (AppUIState.getIntance().mLocalSetting.isNotHintPwdWillExpireChecked || !AppUIState.getIntance().mLocalSetting.isNeedHandlePwdExpire)
            {
                return;
            }
            var identity = AppUIState.getIntance().mLoginResponse?.indentity;
            if (string.IsNullOrEmpty(identity))
            {
                return;
            }
            long timestamp = AppUIState.getIntance().mLocalSetting.lastCheckPwdWillExpireTime; //上次查询的时间
            // Queries when more than 23 hours have passed or the expiry hint has not been shown
            // yet. For example, a last check 24 hours ago gives 86,400,000 > 82,800,000, so the
            // timestamps are in milliseconds.
            if (DateTimeUtil.CurrentTimeStamp() - timestamp > CheckAccountStatusTimeUnit || AppUIState.getIntance().mLocalSetting.isPasswordWillExpireHinted == false)
            {
                //大于一天查询一次
                DataManager.GetInstance().IsMainWindowCheck = true;
                // The new check time is saved before the request; the request still receives the
                // previous timestamp.
                AppUIState.getIntance().mLocalSetting.lastCheckPwdWillExpireTime = DateTimeUtil.CurrentTimeStamp();
                StringDbManager.GetInstance().UpdateLocalSetting();
                NemoServiceFactory.getNemoService()?.restGetMultiConfig(identity, timestamp, "all");
            }
        }
        private void CheckAndUpdateTimingConfig()
        {
            // The call base info is refreshed when more than 23 hours have passed since its stored
            // update time; this method does not write that time itself.
            if (DateTimeUtil.CurrentTimeStamp() - AppUIState.getIntance().mLocalSetting.LastUpdateMakeCallBaseInfoTime > CheckAccountStatusTimeUnit)
            {
                NemoServiceFactory.getNemoService()?.restMakeCallBaseInfo();
            }
        }
        public void onAllowScheduledCallChanged(MeetingRoomScheduledCallData meetingroomsData)
        {
            // Forwarded to the settings page.
            settingPage.onAllowScheduledCallChanged(meetingroomsData);
        }

        public void OnRestoreConferenceConfig()
        {
            settingPage.OnRestoreConferenceConfig();
        }
        #endregion

        /// <summary>
        /// Any caller can set this; the visibility handler in the constructor runs it once, one
        /// second after the window is next shown, and then clears it.
        /// </summary>
        public Action Delay2RunAction = null;
        /// <summary>
        /// Set by a Backspace press in the overlay and used up by the next browser navigation,
        /// which is cancelled.
        /// </summary>
        private bool backCalled = false;
    }
}
