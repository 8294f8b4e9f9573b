/*
 * Opens, positions and parents the client's WPF windows on the AppUIState singleton, and declares
 * much of that singleton's state. The Open methods check the m-prefixed window fields for null,
 * IsVisible or IsLoaded to choose an Owner, so dialogs attach to whichever of the login, main,
 * call-session or content-only windows is present. ClientWindowStat is set as windows open (Login,
 * MainwindowShow, InVideoCall, InContentOnly), and OpenProxySetWindow reads it back to pick its
 * owner. OpenLoginWindow and OpenScheduleMeetingWindow queue their work with
 * Dispatcher.BeginInvoke and return at once; the other methods touch WPF windows directly and so
 * must run on the UI thread. Call pop-ups copy Topmost from CallSessionVM.mCallLayoutAiOn, and
 * getIntance creates the single instance lazily under a lock.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Timers;
using System.Windows.Threading;
using WinXYSDK;
using NemoClient.View;
using NemoClient.ViewModel;
using Newtonsoft.Json.Linq;
using NemoClient.View.Utils;
using Newtonsoft.Json;
using Microsoft.Win32;
using VellaLix.Module.RestAPI;
using UICommons.Model;
using GalaSoft.MvvmLight.Ioc;
using System.Collections.ObjectModel;
using NemoClient.Locator;
using GalaSoft.MvvmLight.Threading;
using VellaLix.Service;
using VellaLix.Service.Types;
using NemoClient.View.CallWindows;
using DataCenter = VellaLix.Module.DataCenter;
using System.Reflection;
using System.Windows.Interop;
using NemoClient.View.PopupWindows;
using WebSocket = VellaLix.Module.WebSocket;
using VellaLix.Module.WebSocket;

namespace NemoClient
{
    /// <summary>
    /// App界面管理
    /// </summary>
    partial class AppUIState : INemoServiceObserver, INativeMediaCallbacks, VellaLix.Module.Log.ILogUploaderCallbacks, VellaLix.Module.RestAPI.IRestAPICallBacks, DataCenter.IDatabaseMgrCallbacks, WebSocket.IAccessMgrCallbacks, IWinXYSDKCallbacks, WebSocket.IWhiteboardMgrCallbacks, WebSocket.IAnnotationMgrCallbacks, IWinNetToolCallbacks
    {
        #region 界面管理

        // App 界面
        private WindowStatistics mStatistics = null;

        /// <summary>
        /// Window references start null; the Open methods test these fields to decide ownership and
        /// state, while they call Show on the like-named properties.
        /// </summary>
        private LoginWindow mLoginWindow = null;
        private ProxySetWindow mProxySetWindow = null;
        private MainWindow mMainCtlWindow = null;
        private MeetingManagerWindow mMeetingManagerWindow = null;
        /// <summary>
        /// Public like mContentOnlyWindow; in this class a null here means there is no call window,
        /// which moves owner choice to the content-only window or leaves the owner unset.
        /// </summary>
        public CallSessionWindow mCallSessionWindow = null;
        private CallStatisticWindow mCallStatisticWindow = null;
        private ContentSendWindow mContentSendWindow = null;
        public ContentOnlyWindow mContentOnlyWindow = null;
        private UpgradeWindow mUpgradeWindow = null;
        private HostLiveWindow mHostLiveWindow = null;
        private ShareCenterPlayWindow mShareCenterPlayWindow = null;
        private SettingWindow mSettingWindow = null;
        private DTMFWindow mDTMFWindow = null;
        private InviteCallWindow mInviteCallWindow = null;
        private FeccOpWindow mFeccWindow = null;
        private ShareContentWindow mShareContentWindow = null;
        private SharingCameraSettingWindow mSharingCameraSettingWindow = null;
        private MediaFileShareWindow mShareMediaWindow = null;
        private CameraShareWindow mCameraShareWindow = null;
        private ContentSendFailHintWindow mContentSendFailHintWindow = null;
        private ScheduleMeetingWindow mScheduleMeetingWindow = null;
        private WhiteboardWindow mWhiteboardWindow = null;
        private AnnotationWindow mAnnotationWindow = null;
        private RegisterWindow mRegisterWindow = null;
        private IncomingCallWindow mIncomingCallWindow = null;
        List<PopupNotify> mNotify = new List<PopupNotify>();
        public bool bActiveUCToolBar = false;
        public Boolean bWhiteboardCloseByManuel = false;
        public bool isRegisteringBeforeLogin = false;

        /// <summary>
        /// The whole body is queued with BeginInvoke, so it runs later on the UI thread and the
        /// caller returns at once; config is not read here, and triggerAutoLogin only acts after
        /// the window is shown.
        /// </summary>
        public void OpenLoginWindow(CustomConfigs config = null, bool triggerAutoLogin = false)
        {
            App.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Collapses the custom-service entry when the address is outside the default
                // partition and shows it otherwise, before the login view is initialised.
                if (!AddressInfo.isInDefaultPartition)
                {
                    DataManager.GetInstance().CustomServiceNemoSP = Visibility.Collapsed;
                }
                else
                {
                    DataManager.GetInstance().CustomServiceNemoSP = Visibility.Visible;
                }
                // State becomes Login before the window shows, so a following OpenProxySetWindow
                // parents its dialog to the login window.
                ClientWindowStat = ClientWindowState.Login;
                LoginViewModel tempLoginVM = (LoginViewModel)LoginWindow.DataContext;
                // InitLogin receives LoginUserInfo before Show so the form is filled when it first
                // appears; triggerAutoLogin then runs on the same view model.
                tempLoginVM.InitLogin(LoginUserInfo);
                LoginWindow.Show();
                if (triggerAutoLogin)
                {
                    tempLoginVM.triggerAutoLogin();
                }
            }));
        }

        /// <summary>
        /// Picks the owner from ClientWindowStat: the login window in Login state, the main window
        /// in MainwindowShow; in any other state, or when the matching field is null, the owner is
        /// left as it was. ShowDialog blocks until the dialog closes, and any exception is only
        /// logged.
        /// </summary>
        public void OpenProxySetWindow()
        {
            try
            {
                if (null != mLoginWindow && ClientWindowStat == ClientWindowState.Login)
                {
                    this.ProxySetWindow.Owner = this.mLoginWindow;
                }
                if (null != mMainCtlWindow && ClientWindowStat == ClientWindowState.MainwindowShow)
                {
                    this.ProxySetWindow.Owner = this.mMainCtlWindow;
                }

                this.ProxySetWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                this.ProxySetWindow.ShowDialog();
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }

        }
        /// <summary>
        /// Closes and drops the reference only when the field is set, so a second call, or a call
        /// before the dialog exists, does nothing.
        /// </summary>
        public void CloseProxySetWindow()
        {
            if (null != mProxySetWindow)
            {
                mProxySetWindow.Close();
                mProxySetWindow = null;
            }
        }

        /// <summary>
        /// Anonymous sessions never get the main window; the method logs and returns before
        /// ClientWindowStat changes.
        /// </summary>
        public void OpenMainControlWindow()
        {
            if (mAnonymousLogin)
            {
                log.Info("anonymous login can not show main window");
                return;
            }

            try
            {
                ClientWindowStat = ClientWindowState.MainwindowShow;
                // Only a minimized window is restored to Normal; Maximized or Normal is kept, so
                // reopening never shrinks a maximized window.
                MainControlWindow.WindowState = (MainControlWindow.WindowState == WindowState.Minimized ? WindowState.Normal : MainControlWindow.WindowState);
                MainControlWindow.Show();
                // With no HwndSource yet, the handle falls back to IntPtr.Zero instead of
                // throwing, and that value is passed on as is.
                IntPtr handle = (PresentationSource.FromVisual(MainControlWindow) as HwndSource)?.Handle ?? IntPtr.Zero;
                AppUtils.SetWindowToForeground(handle, 1);
                MainControlWindow.ShowQRcodewhenReload(false);
                MainControlWindow.ScanCodeWindowPos();
                MainControlWindow.MsgShowClient();
            }
            catch (Exception ex)
            {
                log.Error("OpenMainControlWindow, ex:", ex);
            }
        }

        /// <summary>
        /// Does nothing until the main window field is set.
        /// </summary>
        public void RefreashConferenceJoinMeeting()
        {
            if (this.mMainCtlWindow != null) this.mMainCtlWindow.refreshConferenceJoinMeeting();
        }

        public void OpenMeetingManagerWindow()
        {
            MeetingManagerWindow.Show();

        }

        /// <summary>
        /// Logs the caller's stack trace so each entry into a call can be traced, then marks the
        /// client as in a video call before showing the window.
        /// </summary>
        public void OpenCallSessionWindow()
        {
            log.Debug(string.Format("OpenCallSessionWindow:{0}", new System.Diagnostics.StackTrace()));
            ClientWindowStat = ClientWindowState.InVideoCall;

            CallSessionWindow.Show();
        }

        /// <summary>
        /// Owner is chosen by visibility: the call window first, then the content-only window,
        /// which wins when both are visible because it is assigned last; with neither visible the
        /// owner is left unchanged.
        /// </summary>
        public void OpenRegistrationWindow()
        {
            if (null != mCallSessionWindow && mCallSessionWindow.IsVisible)
            {
                RegistrationWindow.Owner = mCallSessionWindow;
            }
            if (null != mContentOnlyWindow && mContentOnlyWindow.IsVisible)
            {
                RegistrationWindow.Owner = mContentOnlyWindow;
            }
            RegistrationWindow.Show();
        }
        public Dictionary<string, string> UserHeader = new Dictionary<string, string>();

        /// <summary>
        /// True only when the ID is a key and its stored URL is not null; for example, a map
        /// holding "a" mapped to null gives false for "a". A null remoteID makes
        /// Dictionary.ContainsKey throw ArgumentNullException.
        /// </summary>
        private bool CheckUserHeaderUrl(string remoteID)
        {
            return UserHeader.ContainsKey(remoteID) && UserHeader[remoteID] != null;
        }

        /// <summary>
        /// Unlike OpenRegistrationWindow this tests IsLoaded rather than IsVisible and uses
        /// else-if, so the call window wins whenever it is loaded.
        /// </summary>
        public void OpenQuizTipWindow()
        {
            if (null != mCallSessionWindow && mCallSessionWindow.IsLoaded)
            {
                QuizTipWindow.Owner = mCallSessionWindow;
            }
            else if (null != mContentOnlyWindow && mContentOnlyWindow.IsLoaded)
            {
                QuizTipWindow.Owner = mContentOnlyWindow;
            }
            if (null != QuizTipWindow)
            {
                QuizTipWindow.Show();
            }
        }
        /// <summary>
        /// The owner here is the call view model's TipPopWin rather than the call window, chosen
        /// whenever the call window field is non-null, whatever its visibility or load state.
        /// </summary>
        public void OpenQuizWindow()
        {
            if (null != mCallSessionWindow)
            {
                QuizWindow.Owner = Locator.ViewModelLocator.Instance.CallSessionVM.TipPopWin;
            }
            else if (null != mContentOnlyWindow)
            {
                QuizWindow.Owner = mContentOnlyWindow;
            }
            if (null != QuizWindow)
            {
                QuizWindow.Show();
            }
        }

        /// <summary>
        /// An existing statistics window is only restored from Minimized and not shown again; a new
        /// one is owned by mCallSessionWindow as it stands.
        /// </summary>
        public void OpenCallStatisticWindow()
        {
            if (null != mCallStatisticWindow)
            {
                if (mCallStatisticWindow.WindowState == WindowState.Minimized)
                {
                    mCallStatisticWindow.WindowState = WindowState.Normal;
                }
            }
            else
            {
                CallStatisticWindow.Owner = mCallSessionWindow;
                CallStatisticWindow.Show();
            }
        }

        /// <summary>
        /// Failures are logged together with which of the call and content-only window fields were
        /// null at the time.
        /// </summary>
        public void OpenContentSendWindow()
        {
            try
            {
                CaptureContentWindow.Show();
            }
            catch (Exception ex)
            {
                string callSessionWindow = mCallSessionWindow == null ? "null" : "not null";
                string contentReceiveWindow = mContentOnlyWindow == null ? " null" : "not null";
                log.Error("devuser--> open CaptureContentWindow failed ! mCallSessionWindow : " + callSessionWindow + "  mContenRecvWindow : " + contentReceiveWindow, ex);
            }
        }
        /// <summary>
        /// The null-conditional call drops the rectangle while no content-send window exists.
        /// </summary>
        public void SetContentWindowsLocation(System.Drawing.Rectangle mRect)
        {
            mContentSendWindow?.SetLocation(mRect);
        }

        /// <summary>
        /// Only the toolbar-hidden variant switches ClientWindowStat to InContentOnly; otherwise
        /// the current state is kept.
        /// </summary>
        public void OpenContentRecvWindow(bool isHideToolBar = false)
        {
            if (isHideToolBar)
                ClientWindowStat = ClientWindowState.InContentOnly;
            ContentOnlyWindow.Show(isHideToolBar);
        }

        bool haveForceUpdate = false;

        public Action<String> mActionAutoLogin = null;

        /// <summary>
        /// Init always runs first; the path then depends on whether the main window is showing.
        /// With it showing and needUpdate true, a user request gets an UpgradeTip dialog, while an
        /// automatic check starts a download into the temp folder; with needUpdate false the
        /// upgrade dialog appears only on user request. Without the main window, the dialog is
        /// shown over a loaded login window. Exceptions are logged with their full text.
        /// </summary>
        public void OpenUpgradeWindow(bool needUpdate = false)
        {
            try
            {
                bool mMainWindowIsShow = (mMainCtlWindow != null && mMainCtlWindow.mIsShow);
                log.Info($"OpenUpgradeWindow,needNotUpdate:{needUpdate},UserRequestUpgrade:{UserRequestUpgrade},mMainCtlWindowisShow:{mMainWindowIsShow}");

                UpgradeWindow.Init();

                if (mMainWindowIsShow)
                {
                    if (needUpdate)
                    {
                        if (UserRequestUpgrade)
                        {
                            // The request flag is cleared before the modal dialog opens, so the
                            // next call with needUpdate true takes the download branch unless the
                            // flag is set again.
                            UserRequestUpgrade = false;
                            UpgradeTip win = new UpgradeTip(false);
                            win.Owner = mMainCtlWindow;
                            // Hooking updateTip lets the tip dialog call back into the main
                            // window's new-version prompt.
                            win.updateTip += mMainCtlWindow.FoundNewVersionTip;
                            win.ShowDialog();
                        }
                        else
                        {
                            // GetTempPath returns the user's temp folder path ending in a
                            // directory separator, and startDownload receives it as its target.
                            var temppath = System.IO.Path.GetTempPath();
                            ((UpgradeViewModel)UpgradeWindow.DataContext).startDownload(temppath);
                        }
                    }
                    else
                    {
                        if (UserRequestUpgrade && mUpgradeWindow != null)
                        {
                            UserRequestUpgrade = false;
                            mUpgradeWindow.Owner = mMainCtlWindow;
                            mUpgradeWindow.ShowDialog();
                        }
                    }
                }
                else
                {
                    //内网升级窗口在登录界面打开
                    if (mLoginWindow != null && mLoginWindow.IsLoaded)
                    {
                        mUpgradeWindow.Owner = mLoginWindow;
                        if (mUpgradeWindow != null)
                        {
                            mUpgradeWindow.ShowDialog();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("UpgradeWindow Show error,reason: " + ex.ToString());
            }
        }

        /// <summary>
        /// The main window is hidden, not closed, after the live window shows, so
        /// OpenMainControlWindow can bring it back.
        /// </summary>
        public void OpenHostLiveWindow()
        {
            HostLiveWindow.Show();
            MainControlWindow.Hide();
        }

        /// <summary>
        /// A width of 0 keeps the window's current width; the owner is set only when the main
        /// window is visible, and the embedded browser is opened before Show.
        /// </summary>
        public void OpenShareCenterPlayWindow(int width = 0)
        {
            if (null != mMainCtlWindow && mMainCtlWindow.IsVisible)
            {
                ShareCenterPlayWindow.TheOwnerWindow = mMainCtlWindow;
            }
            if (0 != width)
            {
                ShareCenterPlayWindow.Width = width;
            }
            ShareCenterPlayWindow.OpenShareCenterPlayWebBrowser();
            ShareCenterPlayWindow.Show();
        }

        /// <summary>
        /// Creates a new guide window on each call; the main window is shaded at 0.1 and the guide
        /// is topmost, centered on it and shown without blocking.
        /// </summary>
        public void OpenEnterpriseGuideWindow()
        {
            EnterpriseGuideWindow win = new EnterpriseGuideWindow();
            SetMainWindowShadow(0.1);
            win.Owner = mMainCtlWindow;
            win.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            win.Topmost = true;
            win.Show();
        }

        /// <summary>
        /// New instance on each call, with no owner, shown without blocking.
        /// </summary>
        public void OpenPasswordExpiredCountDownWindow()
        {
            PasswordExpiredCountDownWindow win = new PasswordExpiredCountDownWindow();
            win.Show();
        }

        /// <summary>
        /// Topmost follows the call view model's mCallLayoutAiOn flag, as it does for the DTMF,
        /// invite, FECC and share-content windows.
        /// </summary>
        public void OpenSettingWindow()
        {
            SettingWindow.Owner = mCallSessionWindow;
            SettingWindow.Topmost = Locator.ViewModelLocator.Instance.CallSessionVM.mCallLayoutAiOn;
            SettingWindow.Show();
        }

        public void OpenDTMFBoardWindow()
        {
            DTMFWindow.Owner = mCallSessionWindow;
            DTMFWindow.Topmost = Locator.ViewModelLocator.Instance.CallSessionVM.mCallLayoutAiOn;
            DTMFWindow.Show();
        }

        /// <summary>
        /// Refuses to open unless the call window exists, has loaded and is visible, logging an
        /// error otherwise.
        /// </summary>
        public void OpenInviteCallWindow()
        {
            if (null == mCallSessionWindow || !mCallSessionWindow.IsLoaded || !mCallSessionWindow.IsVisible)
            {
                log.Error("OpenInviteCallWindow error");
                return;
            }
            InviteCall.Owner = mCallSessionWindow;
            InviteCall.Topmost = Locator.ViewModelLocator.Instance.CallSessionVM.mCallLayoutAiOn;
            InviteCall.Show();
        }

        /// <summary>
        /// Places the FECC panel against the call window's right edge, left of the NemoLive column
        /// and centered vertically. Example: call window Left 100, Width 1280, Top 50, Height 720,
        /// FECC 300 by 400, column 200 gives Left = 100 + 1280 − 20 − 300 − 200 = 860 and Top = 50
        /// + (720 − 400) / 2 = 210.
        /// </summary>
        public void OpenFECCWindow()
        {
            FECCWindow.Owner = mCallSessionWindow;
            const double rightMargin = 20;
            if (mCallSessionWindow != null)
            {
                CallSessionWindow window = mCallSessionWindow;
                mFeccWindow.Left = window.Left + window.Width - rightMargin - FECCWindow.Width
                    - window.ColumnNemoLive.Width.Value;
                mFeccWindow.Top = window.Top + (window.Height - FECCWindow.Height) / 2;
            }
            FECCWindow.Topmost = Locator.ViewModelLocator.Instance.CallSessionVM.mCallLayoutAiOn;
            // updatePidDevCapability runs before Show, so the window appears with its capability
            // state already updated.
            FECCWindow.updatePidDevCapability();
            FECCWindow.Show();
        }

        /// <summary>
        /// On failure the reference is cleared, the property is read back into the field and the
        /// open is retried once; reNew stops a second failure from recursing further.
        /// </summary>
        public void OpenShareContentWindow(bool reNew = false)
        {
            try
            {
                if (null != mCallSessionWindow)
                {
                    // In a call the window hangs off TipPopWin and binds to CallSessionVM with
                    // ParentWin "call"; in content-only mode it uses that window's TipPopWin,
                    // ContentRecvVM and "content". With neither window, owner and binding stay as
                    // before.
                    ShareContenWindow.Owner = Locator.ViewModelLocator.Instance.CallSessionVM.TipPopWin;
                    ShareContenWindow.DataContext = Locator.ViewModelLocator.Instance.CallSessionVM;
                    ShareContenWindow.ParentWin = "call";
                }
                else if (null != mContentOnlyWindow)
                {
                    ShareContenWindow.Owner = mContentOnlyWindow.TipPopWin;
                    ShareContenWindow.DataContext = Locator.ViewModelLocator.Instance.ContentRecvVM;
                    ShareContenWindow.ParentWin = "content";
                }
                // Topmost reads CallSessionVM in both branches, including content-only mode.
                ShareContenWindow.Topmost = Locator.ViewModelLocator.Instance.CallSessionVM.mCallLayoutAiOn;
                ShareContenWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                ShareContenWindow.Show();
                // Activate after Show brings an already open window to the front.
                ShareContenWindow.Activate();
            }

            catch (Exception ex)
            {
                mShareContentWindow = null;
                log.Error(ex.Message, ex);
                mShareContentWindow = ShareContenWindow;
                if (!reNew)
                {
                    OpenShareContentWindow(true);
                }

            }
        }

        /// <summary>
        /// Keeps whatever owner and startup location an earlier call set; ShowDialog blocks, and
        /// its nullable result is returned unchanged.
        /// </summary>
        public bool? OpenSharingCameraSettingWindow()
        {
            bool? retValue = SharingCameraSettingWindow.ShowDialog();
            return retValue;
        }

        /// <summary>
        /// The two variants below differ only in owner, the content-only window here and the call
        /// window next, each centered on its owner.
        /// </summary>
        public bool? OpenSharingCameraSettingWindow_ContentOnly()
        {
            SharingCameraSettingWindow.Owner = mContentOnlyWindow;
            SharingCameraSettingWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            bool? retValue = SharingCameraSettingWindow.ShowDialog();
            return retValue;
        }

        public bool? OpenSharingCameraSettingWindow_CallSession()
        {
            SharingCameraSettingWindow.Owner = mCallSessionWindow;
            SharingCameraSettingWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            bool? retValue = SharingCameraSettingWindow.ShowDialog();
            return retValue;
        }

        public void OpenShareMediaWindow()
        {
            ShareMediaWindow.Show();
        }

        public void OpenShareCameraWindow()
        {
            ShareCameraWindow.Show();
        }

        public void OpenContentSendFailHintWindow()
        {
            ContentSendFailHintWindow.Show();
        }

        /// <summary>
        /// Init and Show are queued together on the UI thread, so msg is applied before the window
        /// appears and the caller returns at once.
        /// </summary>
        public void OpenScheduleMeetingWindow(NamedPipeProtocol msg)
        {

            App.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                ScheduleMeetingWindow.Init(msg);
                ScheduleMeetingWindow.Show();
            }));
        }

        /// <summary>
        /// Modal: the main window is shaded at 0.1, then ShowDialog blocks until the time-error
        /// window closes.
        /// </summary>
        public void OpenTimeErrorWindow()
        {
            LocalTimeErrorWindow win = new LocalTimeErrorWindow();
            win.Owner = mMainCtlWindow;
            win.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            SetMainWindowShadow(0.1);
            win.ShowDialog();
        }

        /// <summary>
        /// Records whether the latest password dialog was opened over the main window.
        /// </summary>
        public bool mIsMainwindowOpen = true;
        /// <summary>
        /// Only when opened over the main window does the dialog get an owner, centering and a 0.3
        /// shade; otherwise it shows standalone. It is not modal in either case.
        /// </summary>
        public void OpenPasswordModifyWindow(bool isMainwindow)
        {
            mIsMainwindowOpen = isMainwindow;

            ChangePasswordWindow win = new ChangePasswordWindow();
            if (isMainwindow)
            {
                win.Owner = mMainCtlWindow;
                win.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                SetMainWindowShadow(0.3);
            }
            win.Show();
        }

        #endregion

        #region 菜单页面界面
        /// <summary>
        /// Starting routes for the main window and its conference and settings sub-pages.
        /// </summary>
        private MainWindowRoute mMainWindowRoute = MainWindowRoute.ConferencesPage;
        private ConfPageRoute mConfPageRoute = ConfPageRoute.ConfAddPage;
        private SetPageRoute mSetPageRoute = SetPageRoute.SetGereralPage;
        #endregion
        private System.Timers.Timer updateScreenTimer = null;
        #region 内部数据成员
        public DBProxyInfo ProxyInfo { get; set; } = new DBProxyInfo();
        bool mAnonNeedCall = false;
        bool anonLogin = false;
        public bool mAnonymousCall = false;
        public string mAnonFulllStr = string.Empty;
        public string mAnonCodeStr = string.Empty;
        public string mAnonAddrStr = string.Empty;
        public bool StraightJoinAnonMeeting = false;
        public bool SchemeCallHasPwd = false;
        public string mSchemeCallURLStr { get; set; } = string.Empty;
        public bool IsSchemeCallAutoLogin { get; set; } = false;
        public string SchemeCallPwd = String.Empty;
        public bool mQuitWhenCallFinish = false;
        public bool IsOnlineStartup { get; set; } = false;
        public bool IsMeetingOwner { get; set; } = false;
        public bool IsMeeting { get; set; } = false;
        public ForceTarget ForceID { get; set; } = new ForceTarget();
        public uint ForcedCap { get; set; } = 0;
        public bool ForceLayoutIsVideoMute { get; set; } = false;
        public string MaxCell { get; set; } = "";
        public uint MaxCellOri { get; set; } = 0;
        public bool MaxCellIsVideoMute { get; set; } = false;

        /// <summary>
        /// Set by the Open methods (Login, MainwindowShow, InVideoCall, InContentOnly) and read by
        /// OpenProxySetWindow to choose an owner.
        /// </summary>
        public ClientWindowState ClientWindowStat = ClientWindowState.Login;

        public bool IsLocalPreviewFlip { get; set; } = false;// 本端预览是否镜像

        public ParticipateMeetingEnum EnterMeetingtype = ParticipateMeetingEnum.None;
        public bool IsIncomingCall = false;

        //用户信息
        public string SelfUri { get; set; } = string.Empty;
        private Html5Urls mHtml5Urls = new Html5Urls();
        UserProfile mUserProfile = new UserProfile();
        UserDevice mUserDevice = new UserDevice();
        bool mUserInEnterprise = true;//需求：AD只发起属于企业的视频会议
        List<UserDevice> mUserDeviceList = new List<UserDevice>();
        private bool mIsAnnotationOpenBySelf = false;
        private LocalSetting localSetting = null;
        NemoClient.ViewModel.AppInfoManagedWrapped shareAppSelectedItem = null;
        string oldDisplayname = String.Empty;

        private UICallSessionMode mCallSessionMode = UICallSessionMode.CallOnly;

        public string AnonymousServerAddress { get; set; } = String.Empty;
        public string Topic { get; set; } = String.Empty;

        public int IsNeedRestartTag { get; set; } = -1;

        UICommons.Model.UserLoginInfo mLoginUserInfo = new UICommons.Model.UserLoginInfo();

        ScheduledEvent mScheduledEvent = new ScheduledEvent();
        CloudMeetingRoom mCloudMeetingRoom = new CloudMeetingRoom();

        //通话面板
        private DeviceInfo mSelectDevice = null;
        private int mCallIndex = -1;
        private UIDialType mCallType = UIDialType.AudioVideo;
        public CallStateManaged mCallState = CallStateManaged.CALLSTATE_UNKNOWN;
        private bool mIsScheduledMeeetingControl = false;

        //内容面板
        private UIDualStreamSharingType mUIDualStreamSharingType = UIDualStreamSharingType.NONE;
        public DualStreamStateManaged mDualStreamState = DualStreamStateManaged.DUALSTREAM_STOP;

        private string mSharingLocalCameraLink = String.Empty;
        private string mContentOnlyConnectNum = String.Empty;
        private string mMediaSharingFile = String.Empty;
        private string mMediaSharingPath = String.Empty;

        //直播相关参数
        private string mLiveConfNo = String.Empty;
        private string mHostLiveQuery = String.Empty;
        private string mLiveId = String.Empty;
        private string mLiveNumber = String.Empty;

        private string mShareCenterUrl = String.Empty;

        //召开会议相关参数
        private string mMeetingRoomDisplayName = String.Empty;
        private string mMeetingRoomNumber = String.Empty;
        private string mScheduledMeeetingId = String.Empty;
        private string mScheduledMeeetingTitle = String.Empty;
        private string mEditScheduledMeeetingUrl = String.Empty;
        private string mLiveAction = String.Empty;
        private string mLoginPassword = String.Empty;
        private string mSecurityKey = String.Empty;
        private string mDisplayName = String.Empty;

        //网络配置
        private DualStreamModeManaged mDualStreamMode = DualStreamModeManaged.DUALSTREAM_TYPE_AUTO;

        private CommonDebugConfig mCommonDebugConfig = new CommonDebugConfig();
        private DBAppSettingsInfo mAppSettngsInfo = new DBAppSettingsInfo();
        private DBAppSettingsInfo mAppSettinsHistoryInfo = new DBAppSettingsInfo();

        public DBServerRouteConfig mNetTestDBConfig = new DBServerRouteConfig();
        public NetTestServer mNetTestServer = new NetTestServer();
        public NetTestServer mNetTestServer_auto = new NetTestServer();
        private string mTempServerip = string.Empty;

        public string mCurrentCallNumber = String.Empty;
        public bool mNoCallFunction = false;//Ln-NEMO_LN打开参数
        public bool EnableContentAudio = false;//内容声音
        public bool ForbidOthersAnnotateEnable = false;//禁止他方标注
        public string CallMeetingId = String.Empty;

        //语言绑定
        public ResourceDictionary mLanguageDict = new ResourceDictionary();
        public ResourceDictionary mCountryCode = new ResourceDictionary();
        public ResourceDictionary mAppBasicDict = new ResourceDictionary();
        //多屏共享

        bool alreadyShow = false;
        #endregion

        #region 构造析构
        /// <summary>
        /// Private, so the only instance comes from getIntance.
        /// </summary>
        private AppUIState()
        {
        }

        /// <summary>
        /// Double-checked locking: the outer null test skips the lock once the instance exists, and
        /// the inner test under lockObj keeps two threads that both saw null from constructing
        /// twice.
        /// </summary>
        public static AppUIState getIntance()
        {
            if (gInstance == null)
            {
                lock (lockObj)
                {
                    if (gInstance == null)
                    {
                        gInstance = new AppUIState();
                    }
                }
            }
            return gInstance;
        }
        #endregion

        ObservableCollection<SitePath> mNetTestList = new ObservableCollection<SitePath>();
        ObservableCollection<RouteItem> mRouteItemList = new ObservableCollection<RouteItem>();
        ObservableCollection<SiteItem> mSiteItemList = new ObservableCollection<SiteItem>();
        //所有支持的语言列表
        ObservableCollection<String> mLanguageList = new ObservableCollection<String>();

        /// <summary>
        /// Read from application resources when the singleton's fields initialise; FindResource
        /// throws if the key is absent, so construction fails without it.
        /// </summary>
        private string mWorkingScreen = (string)Application.Current.FindResource("workingScreen");

        /// <summary>
        /// 获取到会议的DF的地址说明分享中心应用可用
        /// </summary>
        public string ShowResourcePlatformUrl { get; set; } = string.Empty;

        /// <summary>
        /// 多屏观看模式
        /// </summary>
        public int currentShareCategory { get; set; } = -1;
        private bool _isAudioTesting = false;
        /// <summary>
        /// 对端是否是虚拟手机 影响界面显示
        /// </summary>
        public bool IsVirtualCellPhone { get; set; } = false;

        public bool IsThirdAuth { get; set; } = false; //第三方授权

        private string waterMark = "0";

        private bool _bEnableAnnotation = true;//在有嘉宾情况下使用，只有主持人可以发消息，嘉宾不能发

        private CourseEvaluateWindow mCourseEvaluateWindow = null;
        private WebCourseEvaluate mWebCourseEvaluateWindow = null;
        #region 更新相关
        private bool isUserRequest = false;
        public string InstallAPPPath { get; set; } = String.Empty;
        public bool InstallRightNow { get; set; } = false;

        public bool isLxLogin = false;
        public bool isTokenLogin = false;
        #endregion

        //会议标记相关
        public WinXYSDK.VideoStreamInfoManagedAnnotation mAnnotationInfo = new WinXYSDK.VideoStreamInfoManagedAnnotation(); //标注消息
        int annowidth = 3;

        /// <summary>
        /// 来电点击忽略时判断是否弹出忽略提示窗口
        /// </summary>
        public PopupNotify reminderCallStatePop = null;
        private NamedPipeProtocol outlookMsgCache = null;
        public bool IsOutlookAddin { get; set; } = false;

        public bool IsUserLogined { get; set; } = false;
        public string hostPwd { get; internal set; } = String.Empty;
        public string ScheduledPassword { get; set; } = String.Empty;
        public bool isInit { get; set; } = false;
        public bool issubscribeReminder { get; set; } = false;
        //统计个性化设置
        private DBCustomerInfo cusConfig = null;

        //引导通知
        public PrivacyServiceAgreementWindow privacyWindow { get; set; } = null;
        /// <summary>
        /// A DispatcherTimer starts disabled and ticks on the dispatcher of the thread that created
        /// it; after Start these fire every 60 seconds and once a day.
        /// </summary>
        DispatcherTimer ringTimer = new DispatcherTimer() { Interval = TimeSpan.FromSeconds(60) };
        DispatcherTimer downloadErrorCodeFileTimer = new DispatcherTimer() { Interval = TimeSpan.FromDays(1) };
        public EnhancePwdConfigSource EnhancePwdConfigSource { get; set; } = EnhancePwdConfigSource.None;
        /// <summary>
        /// 企业大厅，会议来电
        /// </summary>
        public ConfMgmtAnswerPublish answerPublish { get; set; } = null;
        /// <summary>
        /// 三屏共享
        /// 记录下当前共享客户端的显示器分辨率
        /// </summary>
        private Dictionary<string, System.Drawing.Rectangle> mAllScreenRect = new Dictionary<string, System.Drawing.Rectangle>();
        private string mSharingScreen = string.Empty;

        #region 界面更新
        /// <summary> 最新版本下载地址 </summary>
        private string latestVersionUrl = string.Empty;
        /// <summary> 最新版本号 </summary>
        private string latestVersionName = string.Empty;
        /// <summary> 最新版本强制升级与否 </summary>
        private bool mandatoryUpgrade = false;
        /// <summary> 最新版本正则表达式匹配 </summary>
        private Regex verionReg = new Regex(@"^(\d+)\.(\d+)\.(\d+)\.(\d+)$");
        /// <summary>
        /// 自动检查版本更新或者用户请求下更新
        /// </summary>
        private bool mUpgradeCkeckAuto = true;
        #endregion

        private bool mSoftCallInvitation = false;
        private WinXYSDK.UILayoutResultManaged mStreamInfo = null;

        #region
        //第二期
        #region 定义计时器
        public RouteOptionsResponse routeOptions = null;

        DBAutoRecallInfo autoRecallInfo = new DBAutoRecallInfo();
        /// <summary>
        /// System.Timers timers raise Elapsed on a thread-pool thread unless SynchronizingObject is
        /// set, unlike the DispatcherTimers above, so handlers that touch windows must marshal to
        /// the UI thread.
        /// </summary>
        System.Timers.Timer mRecallRecordTimer = null;
        System.Timers.Timer callingTipTimer = null;
        bool isIncommingCall = false;//是否是呼入

        public AudioMeterInfoManaged[] audioMeterInfos = null;

        //音频测试
        System.Timers.Timer mSyncRemoteVolumeTimer = null;

        #endregion
        #endregion

        public bool withMcuDetect = false;
        private bool isStopWhiteboardHintShowing = false;
    }
}
