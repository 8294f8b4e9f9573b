using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using log4net;
using NemoClient.Controls.UserControl;
using NemoClient.View;
using NemoClient.View.Utils;
using VellaLix.Service;
using VellaLix.Utils.Common;
using UICommons.Base;
using WinXYSDK;

namespace NemoClient.ViewModel
{
    /// <summary>
    /// 所有类型窗口（主窗口/内容共享）父类，用于定义和处理窗口间公共部分
    /// 如：（最小化／关闭／语音呼叫）Control-UC、内容共享
    /// </summary>
    public class CommonViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(CommonViewModel).Name);
        /// <summary>
        /// Backing field of AppList; it is public, so assigning it directly skips the change
        /// notification raised by the AppList setter, while adding or removing items still notifies
        /// through the collection itself.
        /// </summary>
        public ObservableCollection<AppInfoManagedWrapped> appList = new ObservableCollection<AppInfoManagedWrapped>();
        private string stopshare;
        public delegate void UpdatePauseStatus(bool flag);

        /// <summary>
        /// Raised by UpdateStatus with the flag passed there; nothing in this class subscribes to
        /// it.
        /// </summary>
        public event UpdatePauseStatus updatePause;

        /// <summary>
        /// Starts hidden; the MsgIncallState setter opens a notification only for the two show
        /// states.
        /// </summary>
        private MsgIncallShowState mMsgIncallShowState = MsgIncallShowState.MsgIncallHide;
        /// <summary>
        /// The 00 alpha in the color string makes the default border fully transparent, the same
        /// color as Brush_transparent.
        /// </summary>
        private Brush contentSendBorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#00ffffff"));
        /// <summary>
        /// Left at the Visibility default, which is Visible, until CheckContentWhiteBoardEnable
        /// sets it.
        /// </summary>
        private Visibility contentNormalBtnVisible;
        private Visibility contentOnlyShareBtnVisible;
        private Visibility contentStopShareBtnVisible = Visibility.Collapsed;
        private Visibility contentForbiddenBtnVisible = Visibility.Collapsed;

        /// <summary>
        /// Set true when a screen share or a media file share is started here; nothing in this
        /// class sets it back to false.
        /// </summary>
        public bool mIsSharing = false;
        /// <summary>
        /// Category of the previous pick made through Action_SelectAppToShare; -1 means no pick
        /// yet, so a first application pick starts a new stream rather than taking the switch path.
        /// </summary>
        public int currentShareCategory = -1; //  current Sharing Category
        public Brush Brush_transparent = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#00ffffff"));
        public Brush Brush_capture = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#53a9df"));
        public Brush Brush_pause = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#eca330"));
        /// <summary>
        /// Window whose screen decides the working screen and that owns the in-call popup; when it
        /// is null, the primary screen and a zero handle are used instead.
        /// </summary>
        public Window srcWin;
        private bool isWindowEnabled = true;
        private WindowState windowState;
        private AppInfoManagedWrapped shareAppSelectedItem;
        private string mMsgString = string.Empty;

        /// <summary>
        /// Passed to popupNotify together with OnTimedMsgIncallCleanCallback, which hides the
        /// message when it is called.
        /// </summary>
        public static readonly int MSG_INCALL_CLEAN_INTERVAL = 6000;

        /// <summary>
        /// Conference settings read by UpdateConfMgrState; while this is null, that method returns
        /// without touching the list or the buttons.
        /// </summary>
        public ConfMgmtInfoManaged mConfInfo = null;
        /// <summary>
        /// Looked up when the object is constructed; FindResource throws if the key is absent, so
        /// the resource must exist before construction.
        /// </summary>
        private string mWorkingScreen = (string)Application.Current.FindResource("workingScreen");
        public string lastMuteState = string.Empty;
        /// <summary>
        /// Set true only on the application-switch path of Action_SelectAppToShare, and cleared at
        /// the start of each valid pick.
        /// </summary>
        public bool isReShareApp = false;
        /// <summary>
        /// Lock taken for the whole of Action_SelectAppToShare so that picks arriving from
        /// different threads run one after another.
        /// </summary>
        private System.Object objLock = new System.Object();

        #region Windows Window
        /// <summary>
        /// Handle of this client's own window, supplied through OnWindowHandleAvailable and skipped
        /// during window enumeration; it is zero until then.
        /// </summary>
        private IntPtr handle = IntPtr.Zero;
        /// <summary>
        /// Filled by Callback during one GetTopWindows call and replaced at the start of the next
        /// one, so two enumerations must not overlap.
        /// </summary>
        private List<AppInfoManagedWrapped> windows;
        public Window srcSmallWin;
        private WindowMode mwindowmode = WindowMode.NormalWindow;
        /// <summary>
        /// 用来保存主窗口（含最小化窗口）状态
        /// key = N,S,M;分别对应正常，语音，最小化窗口
        /// </summary>
        private Dictionary<string, WindowPositionStatus> historyStatus;
        private int currentpage = 1;
        #endregion

        public delegate void StateCheckEvent();

        public event StateCheckEvent checkEvent;
        public StateCheckEvent UpdateConf;
        public string StopOrEndShare
        {
            get { return stopshare; }
            set
            {
                stopshare = value;
                RaisePropertyChanged("StopOrEndShare");
            }
        }
        public System.Collections.ObjectModel.ObservableCollection<AppInfoManagedWrapped> AppList
        {
            get { return appList; }
            set
            {
                appList = value;
                RaisePropertyChanged("AppList");
            }
        }
        public MsgIncallShowState MsgIncallState
        {
            get
            {
                return mMsgIncallShowState;
            }
            set
            {
                mMsgIncallShowState = value;
                RaisePropertyChanged("MsgIncallState");
                // Only the two show states open the popup; setting MsgIncallHide, as the timed
                // callback does, only raises the change. The popup shows MsgString, so callers set
                // the text first, as HintMessageShow does.
                if (mMsgIncallShowState == MsgIncallShowState.MsgIncallShow || mMsgIncallShowState == MsgIncallShowState.MsgIncallLongInfoShow)
                {
                    AppUIState.getIntance().popupNotify(MsgString, srcWin, 224, MSG_INCALL_CLEAN_INTERVAL,
                        OnTimedMsgIncallCleanCallback, 14, 0.8, false);
                }
            }
        }
        public Brush ContentSendBorderBrush
        {
            get
            {
                return contentSendBorderBrush;
            }
            set
            {
                contentSendBorderBrush = value;
                RaisePropertyChanged("ContentSendBorderBrush");
            }
        }
        public Visibility ContentNormalBtnVisible
        {
            get { return contentNormalBtnVisible; }
            set
            {
                contentNormalBtnVisible = value;
                RaisePropertyChanged("ContentNormalBtnVisible");
            }
        }
        public Visibility ContentOnlyShareBtnVisible
        {
            get { return contentOnlyShareBtnVisible; }
            set
            {
                contentOnlyShareBtnVisible = value;
                RaisePropertyChanged("ContentOnlyShareBtnVisible");
                // The stop-share button is kept as the inverse of this one: setting Collapsed here
                // makes the stop button Visible. That is why CheckContentWhiteBoardEnable resets
                // the stop button after setting this property.
                if (contentOnlyShareBtnVisible == Visibility.Visible)
                {
                    ContentStopShareBtnVisible = Visibility.Collapsed;
                }
                else
                {
                    ContentStopShareBtnVisible = Visibility.Visible;
                }
            }
        }
        public Visibility ContentStopShareBtnVisible
        {
            get { return contentStopShareBtnVisible; }
            set
            {
                contentStopShareBtnVisible = value;
                RaisePropertyChanged("ContentStopShareBtnVisible");
            }
        }
        public Visibility ContentForbiddenBtnVisible
        {
            get { return contentForbiddenBtnVisible; }
            set
            {
                contentForbiddenBtnVisible = value;
                RaisePropertyChanged("ContentForbiddenBtnVisible");
            }
        }
        public bool IsWindowEnabled
        {
            get { return isWindowEnabled; }
            set
            {
                isWindowEnabled = value;
                RaisePropertyChanged("IsWindowEnabled");
            }
        }
        public string MsgString
        {
            get
            {
                return mMsgString;
            }
            set
            {
                // Null values and unchanged text are ignored, so setting the same message twice
                // raises no change event.
                if ((value != null) && !value.Equals(mMsgString))
                {
                    mMsgString = value;
                    RaisePropertyChanged("MsgString");
                }
            }
        }
        public WindowState WindowState
        {
            get
            {
                return windowState;
            }
            set
            {
                // Logged before the assignment, so the log shows the state that is being replaced.
                log.Info("Windowstatechanged:" + windowState.ToString());
                windowState = value;
                RaisePropertyChanged("WindowState");
                // With no history dictionary, or on minimize, only the property change is raised,
                // and the N entry keeps its last non-minimized state.
                if (historyStatus == null || windowState == WindowState.Minimized)
                {
                    return;
                }
                if (windowState == WindowState.Normal || WindowState == WindowState.Maximized)
                {
                    // Coming back from minimize while in mini mode reapplies the mini layout
                    // through the virtual hook and then notifies checkEvent subscribers.
                    if (WindowShowMode == WindowMode.MiniWindow)
                    {
                        Action_MiniWindow(WindowMode.MiniWindow); 
                        checkEvent?.Invoke();
                    }
                }
                WindowPositionStatus temp;
                // A missing N key is only logged, and the history is left unchanged.
                if (!historyStatus.TryGetValue("N", out temp))
                {
                    log.Error(" get normal key from historyStatus failed in set Height");
                }
                else
                {
                    temp.WindowState = windowState.ToString();
                    // Writing the entry back keeps the change even if WindowPositionStatus is a
                    // value type.
                    historyStatus["N"] = temp;
                }
            }
        }
        public AppInfoManagedWrapped ShareAppSelectedItem
        {
            get { return shareAppSelectedItem; }
            set
            {
                shareAppSelectedItem = value;
                // A null value clears only the local field; the copy held by AppUIState keeps the
                // previous pick.
                if (value == null)
                {
                    return;
                }
                // AppUIState receives a new object with only the listed fields copied, so later
                // changes to the list item do not reach it.
                AppUIState.getIntance().ShareAppSelectedItem = new AppInfoManagedWrapped
                {
                    AppName = shareAppSelectedItem.AppName,
                    category = shareAppSelectedItem.category,
                    categeryDescription = shareAppSelectedItem.categeryDescription,
                    HAppMainWnd = shareAppSelectedItem.HAppMainWnd,
                    monitorRect = shareAppSelectedItem.monitorRect,
                    Thumbnail = shareAppSelectedItem.Thumbnail,
                    ProcessId = shareAppSelectedItem.ProcessId
                };
            }
        }
        /// <summary>
        /// 消息栏显示时间到后自动关闭请求回调
        /// </summary>
        private void OnTimedMsgIncallCleanCallback()
        {
            // Setting the hide state through the property raises the change event but opens no
            // popup.
            MsgIncallState = MsgIncallShowState.MsgIncallHide;
        }
        public void SetWindowEnableStatus(bool isEnable)
        {
            IsWindowEnabled = isEnable;
        }
        /// <summary>
        /// 获取当前界面所在屏幕的部分区域，使应用相关窗口显示出来
        /// </summary>
        /// <returns></returns>
        private System.Drawing.Rectangle GetCurWorkScreenSpace()
        {
            // Returns the full bounds of the screen showing srcWin, taskbar area included, and
            // falls back to the primary screen's bounds when there is no window.
            if (srcWin != null)
            {
                WindowInteropHelper currentWindowInterHelp = new WindowInteropHelper(srcWin);
                if (currentWindowInterHelp != null)
                {
                    System.Windows.Forms.Screen tempWorkingScreen = System.Windows.Forms.Screen.FromHandle(currentWindowInterHelp.Handle);
                    if (tempWorkingScreen != null)
                    {
                        return tempWorkingScreen.Bounds;
                    }
                }
            }
            return System.Windows.Forms.Screen.PrimaryScreen.Bounds;
        }
        public void OpenMediaFile()
        {
            DualStreamModeManaged mScreenMode = DualStreamModeManaged.DUAL_STREAM_SHOW_ALL;
            var openFileDialog = new Microsoft.Win32.OpenFileDialog();
            // Several files may be picked; they become the playlist, with the first file marked as
            // playing and used as the shared file.
            openFileDialog.Multiselect = true;
            openFileDialog.Filter = "Media Files(*.wmv,*.mp4,*.mpeg,*.avi,*.mov,*.rmvb,*.mkv,*.3gp,*.mp3,*.wav,*.wma)|*.wmv;*.mp4;*.mpeg;*.avi;*.mov;*.rmvb;*.mkv;*.3gp;*.mp3;*.wav;*.wma|All Files(*.*)|*.*";
            openFileDialog.FilterIndex = 1;
            var result = openFileDialog.ShowDialog();
            if (result == true)
            {
                ContentSendBorderBrush = Brush_transparent;
                // Prepares local media sharing before the playlist is built; its return value is
                // not checked here.
                AppUIState.getIntance().PrePlayDualStream(UIDualStreamSharingType.MediaLocal, DualStreamModeManaged.DUAL_STREAM_SHOW_VIDEO);
                ObservableCollection<DataManager.MediaFileInfo> mobservableCollection = new ObservableCollection<DataManager.MediaFileInfo>();
                // SafeFileNames and FileNames are read with the same index, which pairs each short
                // name with its full path.
                for (int i = 0; i < openFileDialog.SafeFileNames.Length; i++)
                {
                    DataManager.MediaFileInfo rc = new DataManager.MediaFileInfo();
                    rc.mSafeFileName = openFileDialog.SafeFileNames[i];
                    rc.mFilePath = openFileDialog.FileNames[i];
                    rc.CurPlaying = "";
                    if (i == 0)
                        rc.CurPlaying = "playing";
                    mobservableCollection.Add(rc);
                }
                DataManager.GetInstance().MediaFilePlayList = mobservableCollection;
                AppUIState.getIntance().MediaSharingFileName = mobservableCollection[0].mSafeFileName;
                AppUIState.getIntance().MediaSharingFilePath = mobservableCollection[0].mFilePath;
                AppUIState.getIntance().UIDualStreamSharingType = UIDualStreamSharingType.MediaLocal;
                // FileName is the first selected file, so only that file's type and size decide
                // the mode; the stream starts with the mode that SetDualStreamMode stored in
                // AppUIState.
                if (SetDualStreamMode(openFileDialog.FileName))
                {
                    NemoServiceFactory.getNemoService()?.dualStreamStart(AppUIState.getIntance().CallIndex, AppUIState.getIntance().DualStreamMode, DualStreamTypeManaged.DUAL_STREAM_TRANSFER_MEDIA, AppUIState.getIntance().bEnableAnnotation);
                    mIsSharing = true;
                }
                else
                {
                    // On rejection, the playlist and sharing type set above stay in place and only
                    // a hint is shown.
                    HintMessageShow("MEDIA_SHARING_VIDEO_OUTOFRANGE", MsgIncallShowState.MsgIncallShow);
                }
            }
        }
        public bool SetDualStreamMode(string fileName)
        {
            MediaFileInfoManaged mediaFileInfo = NemoServiceFactory.getNemoService()?.getMediaFileType(fileName);
            // Rejected only when both sides exceed the limits: 2560x1440 returns false, while
            // 1920x1200 or 2560x1080 pass.
            if (mediaFileInfo.width > 1920 && mediaFileInfo.height > 1080)
            {
                log.Error("sharing media file resulution large than 1080p, height: " + mediaFileInfo.height.ToString() + " width: "+ mediaFileInfo.width.ToString());
                return false;
            }

            // Image files keep this default of showing all; audio, video and unknown types map to
            // the audio, content and video modes respectively.
            DualStreamModeManaged mDualStreamMode = DualStreamModeManaged.DUAL_STREAM_SHOW_ALL;
            switch (mediaFileInfo.type)
            {
                case MediaFileTypeManaged.NEMO_MEDIA_FILE_TYPE_AUDIO:
                    mDualStreamMode = DualStreamModeManaged.DUAL_STREAM_SHOW_AUDIO;
                    break;
                case MediaFileTypeManaged.NEMO_MEDIA_FILE_TYPE_IMAGE:
                    break;
                case MediaFileTypeManaged.NEMO_MEDIA_FILE_TYPE_VIDEO:
                    mDualStreamMode = DualStreamModeManaged.DUAL_STREAM_SHOW_CONTENT;
                    break;
                case MediaFileTypeManaged.NEMO_MEDIA_FILE_TYPE_UNKNOW:
                    mDualStreamMode = DualStreamModeManaged.DUAL_STREAM_SHOW_VIDEO;
                    break;
            }
            // The mode is stored in AppUIState, where OpenMediaFile reads it back for
            // dualStreamStart.
            AppUIState.getIntance().DualStreamMode = mDualStreamMode;
            return true;
        }
        /// <summary>
        /// 消息栏显示更新提示信息
        /// </summary>
        /// <param name="resource">提示信息（Resource资源key）</param>
        /// <param name="state">显示弹窗状态</param>
        public void HintMessageShow(string resource, MsgIncallShowState state, string meetingRoomOwner = "", bool findInErrorCode = false)
        {
            try
            {
                // Uses the non-short-circuit | operator, so findInErrorCode on its own also
                // selects this branch; these texts come from ErrorCode and are formatted with one
                // name argument.
                if (((resource.Equals("CHARGE:639")
                    || resource.Equals("CHARGE:640")
                    || resource.Equals("CHARGE:641"))) | findInErrorCode)
                {
                    //如果是主持人，则使用个人名称；否则使用会议室名称
                    if (AppUIState.getIntance().IsMeetingOwner)
                    {
                        MsgString =
                            string.Format(ErrorCode.GetInstance().GetErrorCodeNotifyText(resource),
                                AppUIState.getIntance().UserProfile.displayName);
                    }
                    else
                    {
                        MsgString =
                            string.Format(ErrorCode.GetInstance().GetErrorCodeNotifyText(resource),
                                meetingRoomOwner);
                    }
                }
                else
                {
                    // Any other key is looked up as an application resource; a missing key throws,
                    // and the exception is caught below.
                    MsgString = (string)Application.Current.FindResource(resource);
                }

                // Set after the text so that the popup opened by the MsgIncallState setter shows
                // the new message.
                MsgIncallState = state;
            }
            catch (ResourceReferenceKeyNotFoundException)
            {
                // A missing resource leaves the message state unchanged, so no popup appears.
                log.Error("HintMessageShow Resource: " + resource + " Not Found");
            }
        }
        /// <summary>
        /// 选择共享应用列表并触发共享，并根据不同列表类型发送信令
        /// </summary>
        /// <param name="ShareAppSelectedItem"></param>
        public void Action_SelectAppToShare(AppInfoManagedWrapped ShareAppSelectedItem)
        {
            log.Info("ShareAppSelectedItem: " + JsonUtil.toJson(ShareAppSelectedItem));
            lock (objLock)
            {
                // Without an active call or without a pick, the picker is closed and nothing is
                // started.
                if (AppUIState.getIntance().CallIndex == -1 || ShareAppSelectedItem == null)
                {
                    AppUIState.getIntance().CloseShareContentWindow();
                    return;
                }
                isReShareApp = false;
                // Content only, or content together with audio when EnableContentAudio is set;
                // this mode is used by the screen and application branches.
                DualStreamModeManaged mDualStreamMode = DualStreamModeManaged.DUAL_STREAM_SHOW_CONTENT;
                if (AppUIState.getIntance().EnableContentAudio)
                    mDualStreamMode = DualStreamModeManaged.DUAL_STREAM_SHOW_ALL;
                // Default target rectangle is the screen showing srcWin; the screen branch
                // replaces it with the chosen monitor, and the other branches keep it for
                // SetContentWindowsLocation at the end.
                System.Drawing.Rectangle actionRect = GetCurWorkScreenSpace();
                DataManager.GetInstance().Rect = actionRect;
                AppUIState.getIntance().CaptureContentWindow.SetShareCategory(ShareAppSelectedItem.category);
                AppUIState.getIntance().currentShareCategory = ShareAppSelectedItem.category;
                var tempToolbar = AppUIState.getIntance().CaptureContentWindow.FindName("uc_toolbar") as ToolBarUC;
                tempToolbar?.DisplayAnotation(true);
                bool bNeedDualStreamOption;
                switch (ShareAppSelectedItem.category)
                {
                    case 0:
                        // dualStreamStart is called only when PrePlayDualStream returns true; the
                        // rest of the screen setup below runs either way.
                        bNeedDualStreamOption = AppUIState.getIntance().PrePlayDualStream(UIDualStreamSharingType.Screen, mDualStreamMode);
                        (AppUIState.getIntance().CaptureContentWindow.FindName("uc_toolbar") as ToolBarUC).
                            DisplayAnotation(true);
                        mIsSharing = true;
                        // Recording 0 here makes a later application pick take the switch path in
                        // case 4.
                        currentShareCategory = 0;

                        DataManager.GetInstance().Rect = ShareAppSelectedItem.monitorRect;
                        actionRect = ShareAppSelectedItem.monitorRect;
                        DataManager.GetInstance().RectAnotation = actionRect;
                        AppUIState.getIntance().setContentSharingScreen(ShareAppSelectedItem.AppName);
                        // The service is given the rectangle to capture before the stream is
                        // started.
                        NemoServiceFactory.getNemoService()?.setSeleteScreenRect(DataManager.GetInstance().Rect);
                        AppUIState.getIntance().UIDualStreamSharingType = UIDualStreamSharingType.Screen;
                        ContentSendBorderBrush = Brush_capture;
                        if (bNeedDualStreamOption)
                        {
                            NemoServiceFactory.getNemoService()?.dualStreamStart(AppUIState.getIntance().CallIndex,
                                mDualStreamMode, DualStreamTypeManaged.DUAL_STREAM_TYPE_CONTENT,
                                AppUIState.getIntance().bEnableAnnotation);
                        }
                        AppUIState.getIntance().DualStreamMode = mDualStreamMode;
                        break;
                    case 1:
                        // Any running screen, application or media share is stopped before the
                        // whiteboard starts, and the sharing type is reset to NONE.
                        if (AppUIState.getIntance().UIDualStreamSharingType == UIDualStreamSharingType.Screen ||
                            AppUIState.getIntance().UIDualStreamSharingType == UIDualStreamSharingType.App)
                        {
                            NemoServiceFactory.getNemoService()?.stopScreenCapture();
                            NemoServiceFactory.getNemoService()?.dualStreamStop(AppUIState.getIntance().CallIndex, AppUIState.getIntance().DualStreamMode, DualStreamTypeManaged.DUAL_STREAM_TYPE_CONTENT);
                        }
                        if (AppUIState.getIntance().UIDualStreamSharingType == UIDualStreamSharingType.MediaLocal ||
                            AppUIState.getIntance().UIDualStreamSharingType == UIDualStreamSharingType.MediaUrl)
                        {
                            AppUIState.getIntance().CloseShareMediaWindow();
                        }
                        AppUIState.getIntance().UIDualStreamSharingType = UIDualStreamSharingType.NONE;
                        ContentSendBorderBrush = Brush_transparent;
                        currentShareCategory = 1;
                        NemoServiceFactory.getNemoService()?.startWhiteboard(AppUIState.getIntance().CallIndex, "whiteboard");
                        AppUIState.getIntance().WhiteboardOpenBySelf = true;
                        break;
                    case 2:
                        // The window is disabled before the camera dialog opens; when the dialog's
                        // result is false, the method returns early and skips the window placement
                        // and picker close at the end.
                        SetWindowEnableStatus(false);
                        if (!AppUIState.getIntance().OpenSharingCameraSettingWindow_CallSession().Value)
                        {
                            return;
                        }
                        ContentSendBorderBrush = Brush_transparent;
                        currentShareCategory = 2;
                        break;
                    case 3:
                        currentShareCategory = 3;
                        // currentShareCategory is set before the file dialog, so even a cancelled
                        // dialog leaves 3, and a later application pick then starts a fresh
                        // stream.
                        OpenMediaFile();
                        break;
                    case 4:
                        ContentSendBorderBrush = Brush_transparent;
                        AppUIState.getIntance().PrePlayDualStream(UIDualStreamSharingType.App, mDualStreamMode);
                        AppUIState.getIntance().UIDualStreamSharingType = UIDualStreamSharingType.App;
                        // The annotation rectangle is the bounds of the monitor that holds the
                        // application's main window.
                        System.Windows.Forms.Screen window_screen = System.Windows.Forms.Screen.FromHandle(ShareAppSelectedItem.HAppMainWnd);
                        DataManager.GetInstance().RectAnotation = window_screen.Bounds;
                        // Acts only for the task manager; entries built by DetermineApplist have
                        // an empty ProcessName, so for them this does nothing.
                        ShowToThisWindow(ShareAppSelectedItem);
                        // If the previous pick was a screen or an application, the running stream
                        // is stopped, IsNeedRestartTag is set to 1, the service is pointed at the
                        // new window, and the method returns before SetContentWindowsLocation.
                        // Sharing a monitor and then picking an application window goes this way;
                        // a first window pick goes to the else branch.
                        if (currentShareCategory == 4 || currentShareCategory == 0)
                        {
                            isReShareApp = true;
                            AppUtils.SetWindowToForeground(ShareAppSelectedItem.HAppMainWnd, 8);
                            ContentSendBorderBrush = Brush_transparent;
                            NemoServiceFactory.getNemoService()?.dualStreamStop(AppUIState.getIntance().CallIndex, mDualStreamMode, DualStreamTypeManaged.DUAL_STREAM_TYPE_CONTENT);
                            AppUIState.getIntance().IsNeedRestartTag = 1;
                            NemoServiceFactory.getNemoService()?.SelectAppWindowToShare(ShareAppSelectedItem.HAppMainWnd);
                            AppUIState.getIntance().CloseShareContentWindow();
                            return;
                        }
                        else
                        {
                            // This is a first application pick, or one following a whiteboard,
                            // camera or media pick: 4 is recorded and a new content stream is
                            // started.
                            currentShareCategory = 4;
                            NemoServiceFactory.getNemoService()?.dualStreamStart(AppUIState.getIntance().CallIndex, mDualStreamMode, DualStreamTypeManaged.DUAL_STREAM_TYPE_CONTENT, AppUIState.getIntance().bEnableAnnotation);
                        }
                        break;
                }
                // Reached by the screen, whiteboard, media and first-application branches; the
                // content window is placed over actionRect before the picker closes.
                AppUIState.getIntance().SetContentWindowsLocation(actionRect);
                AppUIState.getIntance().CloseShareContentWindow();
            }
        }
        public WindowState LastWindowState { get; set; }
        public void prepareContentExecute()
        {
            try
            {
                log.Info("prepareContentExecute");
                // The list is rebuilt from scratch on each call, so earlier application entries
                // are dropped here and added again by DetermineApplist.
                AppList.Clear();
                // If the window is minimized, the previously remembered state is kept, so a later
                // restore can return to normal or maximized.
                LastWindowState = windowState == WindowState.Minimized ? LastWindowState : windowState;
                // Numbers only the other monitors. With three monitors where the second is
                // current, the names are the shareContent text followed by 1, then the
                // working-screen text, then the shareContent text followed by 2.
                int curScreen = 1;
                System.Collections.Generic.Dictionary<string, System.Drawing.Rectangle> activityRegion = new System.Collections.Generic.Dictionary<string, System.Drawing.Rectangle>();
                System.Windows.Forms.Screen currentScreen = null;
                IntPtr handle = IntPtr.Zero;
                if (srcWin != null)
                {
                    handle = new WindowInteropHelper(srcWin).Handle;
                }
                // With no source window the handle stays zero, and the screen found from it
                // is used to spot the working screen.
                currentScreen = System.Windows.Forms.Screen.FromHandle(handle);
                MonitorInfoManaged[] monitorInfos = NemoServiceFactory.getNemoService()?.getMonitorList();
                if (monitorInfos != null && monitorInfos.Length > 0)
                {
                    foreach (MonitorInfoManaged monitorInfo in monitorInfos)
                    {
                        AppInfoManagedWrapped appinfoWrapped = new AppInfoManagedWrapped();
                        // The current monitor is found by matching the service's monitor name
                        // against the screen's device name.
                        if (currentScreen != null && monitorInfo.monitorName.Equals(currentScreen.DeviceName))
                        {
                            appinfoWrapped.category = 0;
                            appinfoWrapped.AppName = mWorkingScreen;
                            appinfoWrapped.Thumbnail = monitorInfo.thumbnail;
                            appinfoWrapped.monitorRect = monitorInfo.monitorRect;
                        }
                        else
                        {
                            var appInfoAppName = (string)Application.Current.FindResource("shareContent") + " " + (curScreen++).ToString();
                            appinfoWrapped.category = 0;
                            appinfoWrapped.AppName = appInfoAppName;
                            appinfoWrapped.Thumbnail = monitorInfo.thumbnail;
                            appinfoWrapped.monitorRect = monitorInfo.monitorRect;
                        }
                        AppList.Add(appinfoWrapped);
                    }
                }
                // The whiteboard entry needs both the client config flag and ShowWhiteboard.
                if (DataManager.GetInstance().ClientConfigs.enableWhiteboard && DataManager.GetInstance().ShowWhiteboard)
                {
                    AppList.Add(new AppInfoManagedWrapped
                    {
                        category = 1,
                        AppName = (string)Application.Current.FindResource("WHITE_BOARD"),
                        Thumbnail = (BitmapImage)Application.Current.FindResource("imgWhiteIcon")
                    });
                }
                // Categories 2 and 3 are always added, after the monitors and the optional
                // whiteboard, so application windows end up at the end of the list.
                AppList.Add(new AppInfoManagedWrapped
                {
                    category = 2, // 其他视频文件
                    AppName = (string)Application.Current.FindResource("OTHER_SHARING_VIDEO"),
                    Thumbnail = (BitmapImage)Application.Current.FindResource("imgOtherMediaFileIcon")
                });
                AppList.Add(new AppInfoManagedWrapped
                {
                    category = 3,
                    AppName = (string)Application.Current.FindResource("MEDIA_SHARING_FILE"),
                    Thumbnail = (BitmapImage)Application.Current.FindResource("imgMediaFileIcon")
                });
                // DetermineApplist appends the windows, then UpdateConfMgrState hides whatever the
                // conference disables before the picker opens.
                DetermineApplist();
                UpdateConfMgrState();
                AppUIState.getIntance().OpenShareContentWindow(false);
            }
            catch (Exception ex)
            {
                // Any failure while building the list is logged, and the picker is not opened.
                log.Error("prepareContentExecute error", ex);
            }
        }
        /// <summary>
        /// 检查应用列表积极消加状态
        /// </summary>
        public void DetermineApplist()
        {
            try
            {
                AppInfoManaged[] applist = NemoServiceFactory.getNemoService()?.GetTopLevelAppList();
                if (applist != null)
                {
                    List<AppInfoManaged> temp = applist.ToList();
                    // Windows are matched by main window handle; a handle that is already listed
                    // is not added again, so its name and thumbnail are not refreshed.
                    List<AppInfoManaged> added_apps = temp.Where(p => !AppList.Any(p2 => p2.HAppMainWnd == p.hAppMainWnd)).ToList();
                    foreach (AppInfoManaged app in added_apps)
                    {
                        AppList.Add(new AppInfoManagedWrapped
                        {
                            category = 4,
                            AppName = app.appName,
                            Thumbnail = app.thumbnail,
                            HAppMainWnd = app.hAppMainWnd,
                            ProcessName = string.Empty,
                            ProcessId = app.processId
                        });
                        log.Debug($"app.hwd: {app.hAppMainWnd}app.name:{app.appName}  Processname:");
                    }
                    // Fixed entries also have no matching handle, but the category 4 check below
                    // keeps the monitors, the whiteboard and the two fixed entries in the list.
                    List<AppInfoManagedWrapped> removed_apps = AppList.Where(p => !temp.Any(p2 => p2.hAppMainWnd == p.HAppMainWnd)).ToList();
                    foreach (AppInfoManagedWrapped app in removed_apps)
                    {
                        if (app.category == 4)
                        {
                            AppList.Remove(app);
                        }
                    }
                }
                // Runs even when the service returns no list.
                UpdateConfMgrState();
            }
            catch (Exception e)
            {
                log.Error(e);
            }
        }
        public void UpdateConfMgrState()
        {
            bool contentEnable = false;
            bool whiteBoardEnable = false;
            // Without conference info, or outside chairman mode, item visibility and buttons are
            // left untouched.
            if (mConfInfo == null)
            {
                return;
            }
            if (!mConfInfo.isChairmanMode)
            {
                return;
            }
            else
            {
                // Content categories 0, 2, 3 and 4 are hidden with the marker hide and shown again
                // with an empty string.
                if (mConfInfo.contentIsDisabled)
                {
                    if (AppList?.Count > 0)
                    {
                        foreach (var item in AppList)
                        {
                            if ((item.category == 0) || (item.category == 2) || (item.category == 3) || item.category == 4)
                            {
                                item.IsVisible = "hide";
                            }
                        }
                    }
                }
                else
                {
                    contentEnable = true;
                    if (AppList?.Count > 0)
                    {
                        foreach (var item in AppList)
                        {
                            if ((item.category == 0) || (item.category == 2) || (item.category == 3) || (item.category == 4))
                            {
                                item.IsVisible = "";
                            }
                        }
                    }
                }
                // The whiteboard entry, category 1, follows its own flag in the same way.
                if (mConfInfo.whiteboardIsDisabled)
                {
                    if (AppList?.Count > 0)
                    {
                        foreach (var item in AppList)
                        {
                            if (item.category == 1)
                            {
                                item.IsVisible = "hide";
                            }
                        }
                    }
                }
                else
                {
                    whiteBoardEnable = true;
                    if (AppList?.Count > 0)
                    {
                        foreach (var item in AppList)
                        {
                            if (item.category == 1)
                            {
                                item.IsVisible = "";
                            }
                        }
                    }
                }
                if (mConfInfo.recordIsDisabled)
                { }
            }
            // If content is disabled but the whiteboard is enabled, this passes false and true,
            // and the share buttons still show.
            CheckContentWhiteBoardEnable(contentEnable, whiteBoardEnable);
        }

        protected void CheckContentWhiteBoardEnable(bool contentEnable, bool whiteBoardEnable)
        {
            // All four buttons are reset first; setting ContentOnlyShareBtnVisible flips the stop
            // button, so the stop button is collapsed again on the next line.
            ContentNormalBtnVisible = Visibility.Collapsed;
            ContentForbiddenBtnVisible = Visibility.Collapsed;
            ContentOnlyShareBtnVisible = Visibility.Collapsed;
            ContentStopShareBtnVisible = Visibility.Collapsed;
            if (contentEnable | whiteBoardEnable)
            {
                // For a paused stream, the only-share button is collapsed, and its setter then
                // makes the stop button Visible; otherwise only-share shows and the stop button
                // collapses.
                if (AppUIState.getIntance().mDualStreamState != DualStreamStateManaged.DUAL_STREAM_STATE_PAUSED)
                {
                    ContentOnlyShareBtnVisible = Visibility.Visible;
                }
                else
                {
                    ContentOnlyShareBtnVisible = Visibility.Collapsed;
                }
                ContentNormalBtnVisible = Visibility.Visible;
            }
            else
            {
                // When neither is enabled, only the forbidden button shows and the share-content
                // window is switched to disabled.
                ContentForbiddenBtnVisible = Visibility.Visible;
                AppUIState.getIntance().ShareContenWindow.SwitchEnableState(false);
            }
        }

        /// <summary>
        /// 检查应用列表积极消加状态 -2017-08-21
        /// </summary>
        public void DetermineApplistV2()
        {
            try
            {
                // Same handle-based merge as DetermineApplist, but fed by direct window
                // enumeration, so ProcessName is filled and ShowToThisWindow can recognize the
                // task manager.
                List<AppInfoManagedWrapped> applist = GetTopWindows();
                if (applist != null)
                {
                    List<AppInfoManagedWrapped> temp = applist.ToList();
                    List<AppInfoManagedWrapped> added_apps =
                        temp.Where(p => !AppList.Any(p2 => p2.HAppMainWnd == p.HAppMainWnd)).ToList();
                    foreach (AppInfoManagedWrapped app in added_apps)
                    {
                        AppList.Add(new AppInfoManagedWrapped
                        {
                            category = 4,
                            AppName = app.AppName,
                            Thumbnail = app.Thumbnail,
                            HAppMainWnd = app.HAppMainWnd,
                            ProcessName = app.ProcessName,
                            ProcessId = app.ProcessId
                        });
                        log.Debug($"app.hwd: {app.HAppMainWnd},app.name:{app.AppName},Processname:");
                    }
                    List<AppInfoManagedWrapped> removed_apps =
                        AppList.Where(p => !temp.Any(p2 => p2.HAppMainWnd == p.HAppMainWnd)).ToList();
                    foreach (AppInfoManagedWrapped app in removed_apps)
                    {
                        if (app.category == 4)
                        {
                            AppList.Remove(app);
                        }
                    }
                }
                UpdateConfMgrState();
            }
            catch (Exception e)
            {
                log.Error(e);
            }
        }

        /// <summary>
        /// 获取窗口列表数据
        /// </summary>
        /// <returns></returns>
        private List<AppInfoManagedWrapped> GetTopWindows()
        {
            // A fresh list is made for each call; Callback appends to it while EnumWindows walks
            // the top-level windows on this thread.
            windows = new List<AppInfoManagedWrapped>();

            Win32.EnumWindows(Callback, 0);

            return windows;
        }
        /// <summary>
        /// 用于处理获取窗口列表后，具体数据处理
        /// </summary>
        /// <param name="hwnd">窗口句柄</param>
        /// <param name="lParam"></param>
        /// <returns></returns>
        bool Callback(IntPtr hwnd, int lParam)
        {
            // Skips this client's own window once its handle has been supplied.
            if (hwnd != handle)
            {
                // Check windows with the appropriate style
                if ((Win32.GetWindowLongA(hwnd, Win32.GWL_STYLE) & Win32.TARGETWINDOW) == Win32.TARGETWINDOW)
                {
                    // Gets the class name associated with the window handle  
                    System.Text.StringBuilder sb = new System.Text.StringBuilder(256);
                    Win32.GetClassName(hwnd, sb, sb.Capacity);

                    var capacity = 256;
                    var stringBuilder = new System.Text.StringBuilder(capacity);
                    // The window title, read into a 256-character buffer, becomes AppName.
                    Win32.GetWindowText(hwnd, stringBuilder, stringBuilder.Capacity);
                    

                    AppInfoManagedWrapped window = new AppInfoManagedWrapped();
                    window.HAppMainWnd = hwnd;
                    window.AppName = stringBuilder.ToString();
                    // The client's share picker is excluded by its title.
                    if (stringBuilder.ToString().Equals("ShareContentWindow"))
                    {
                        return true;
                    }
                    // Only windows that have a title and are visible get added; the check is
                    // computed here but applied after the icon and process lookups.
                    bool top = !string.IsNullOrEmpty(window.AppName) && Win32.IsWindowVisible(hwnd);
                    window.Thumbnail = GetImageSourceAppIcon(hwnd);
                    // Windows that have no icon at all are skipped.
                    if (window.Thumbnail == null)
                    {
                        return true;
                    }
                    UInt32 dwProcessId; Win32.GetWindowThreadProcessId(hwnd, out dwProcessId);
                    window.ProcessId = dwProcessId;
                    // The process is looked up by id to record its name, which ShowToThisWindow
                    // uses.
                    System.Diagnostics.Process p = System.Diagnostics.Process.GetProcessById((int)dwProcessId);
                    if ((p.ProcessName != null))
                    {
                        window.ProcessName = p.ProcessName;
                    }
                    if (top)
                    {
                        windows.Add(window);
                    }
                }
            }

            // Returning true keeps EnumWindows going through every remaining window.
            return true;
        }

        public BitmapSource GetImageSourceAppIcon(IntPtr hwnd)
        {
            // Tries the window's big, small and small2 icons, then the class icon and the small
            // class icon, stopping at the first non-zero handle.
            IntPtr hIcon = Win32.SendMessage(hwnd, Win32.WM_GETICON, Win32.ICON_BIG, 0);

            if (hIcon == IntPtr.Zero)
                hIcon = Win32.SendMessage(hwnd, Win32.WM_GETICON, Win32.ICON_SMALL, 0);
            if (hIcon == IntPtr.Zero)
                hIcon = Win32.SendMessage(hwnd, Win32.WM_GETICON, Win32.ICON_SMALL2, 0);
            if (hIcon == IntPtr.Zero)
                hIcon = GetClassLongPtr(new HandleRef(this, hwnd), Win32.GCL_HICON);
            if (hIcon == IntPtr.Zero)
                hIcon = GetClassLongPtr(new HandleRef(this, hwnd), Win32.GCL_HICONSM);
            // No icon at all gives null, which Callback treats as a reason to skip the window.
            if (hIcon == IntPtr.Zero)
                return null;
            System.Drawing.Icon ico = System.Drawing.Icon.FromHandle(hIcon);
            // Int32Rect.Empty converts the whole icon rather than a cropped part of it.
            BitmapSource bitmapsource = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(ico.Handle, System.Windows.Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            return bitmapsource;
        }
        public static IntPtr GetClassLongPtr(HandleRef hWnd, int nIndex)
        {
            try
            {
                // IntPtr.Size is 8 in a 64-bit process, which selects the 64-bit entry point; the
                // 32-bit result is widened into an IntPtr.
                if (IntPtr.Size > 4)
                    return Win32.GetClassLongPtr64(hWnd, nIndex);
                else
                    return new IntPtr((long)Win32.GetClassLongPtr32(hWnd, nIndex));
            }
            catch (Exception ex)
            {
                // Errors are logged and zero is returned, which the icon lookup treats as no icon.
                log.Error(ex);
                return IntPtr.Zero;
            }
        }
        internal void OnWindowHandleAvailable(IntPtr windowHandle)
        {
            // Stored for Callback so that enumeration skips this window.
            this.handle = windowHandle;
        }
        /// <summary>
        /// 控制窗口显示处于显示状态
        /// </summary>
        /// <param name="shareAppSelectedItem"></param>
        private void ShowToThisWindow(AppInfoManagedWrapped shareAppSelectedItem)
        {
            if (shareAppSelectedItem == null)
            {
                return;
            }
            if (!string.IsNullOrEmpty(shareAppSelectedItem.ProcessName))
            {
                // Only a minimized task manager is switched to; other programs are left as they
                // are.
                if (shareAppSelectedItem.ProcessName.Equals("Taskmgr"))
                {
                    log.Info("Share Taskmanager");
                    if (Win32.IsIconic(shareAppSelectedItem.HAppMainWnd))
                    {
                        Win32.SwitchToThisWindow(shareAppSelectedItem.HAppMainWnd, true);  // 窗口激活后放之前面
                    }
                }
            }
        }
        public WindowMode WindowShowMode
        {
            get { return mwindowmode; }
            set
            {
                mwindowmode = value;
                RaisePropertyChanged("WindowShowMode");
            }
        }
        /// <summary>
        /// Exposes the history dictionary without change notification; until it is set, the
        /// WindowState setter records nothing.
        /// </summary>
        public Dictionary<string, WindowPositionStatus> windowHistoryStatus
        {
            get
            {
                return historyStatus;
            }
            set
            {
                historyStatus = value;
            }
        }
        public int CurrentPage
        {
            get { return currentpage; }
            set
            {
                currentpage = value;
                RaisePropertyChanged("CurrentPage");
            }
        }
        public void UpdateStatus(bool flag)
        {
            // Forwards the flag to updatePause subscribers; with no subscribers attached, nothing
            // happens.
            updatePause?.Invoke(flag);
        }
        /// <summary>
        /// Empty here; the WindowState setter calls it to reapply mini mode, so a subclass may
        /// override it.
        /// </summary>
        public virtual void Action_MiniWindow(WindowMode mode)
        {
        }
        protected bool CanDropCall()
        {
            // Always returns true in this class.
            return true;
        }
    }
}
