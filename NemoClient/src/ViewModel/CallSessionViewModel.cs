/*
 * Holds the state and bindable surface of a call-session view: fields for call, recording, mute,
 * layout, chat and AI display state, cached references to named window elements, and properties
 * that raise PropertyChanged so the view refreshes. The constructor reads the session mode once to
 * pick the host button text, builds a reusable mouse handler, and subscribes to watermark changes
 * from the AppUIState singleton. setSrcWin fills the element fields by name lookup on the given
 * window, and they stay null until it runs. A watermark change shows a one-time
 * concealed-watermark hint and, while content is being received, switches the shared content
 * cell's watermark on or off. The Width property clamps to a minimum read from application
 * resources.
 */
using System;
using System.Text;
using System.Threading;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Interop;
using System.Timers;

using GalaSoft.MvvmLight.Command;

using log4net;
using Newtonsoft.Json;


using NemoClient.Util;
using NemoClient.View;
using NemoClient.View.Utils;
using NemoClient.View.CallWindows;
using NemoClient.View.PopupWindows;

using VellaLix.Module.RestAPI;


namespace NemoClient.ViewModel
{
    /// <summary>
    /// 呼叫会话基类。
    /// </summary>
    public partial class CallSessionViewModel : CommonViewModel
    {
        /// <summary>
        /// SDK layout result held for the current stream arrangement; it starts null, so any reader
        /// must handle the case where no layout has been stored yet.
        /// </summary>
        private WinXYSDK.UILayoutResultManaged mCurrentStreamInfo = null;

        /// <summary>
        /// Public so the view can assign and use it directly; it is null until assigned.
        /// </summary>
        public UICommons.Base.WindowResizer mResizer;

        /// <summary>
        /// DispatcherTimer raises Tick on the dispatcher's thread, so handlers for these three
        /// timers can touch UI elements without marshalling; each is null until created.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer mIncallTimer;
        private System.Windows.Threading.DispatcherTimer mRecordTimer;
        private System.Windows.Threading.DispatcherTimer mRecordIconTimer;

        /// <summary>
        /// Unlike the DispatcherTimers above, System.Timers.Timer raises Elapsed on a thread-pool
        /// thread when no SynchronizingObject is set, so any UI work done from it must be
        /// dispatched to the UI thread.
        /// </summary>
        private System.Timers.Timer mDelayCloseWinTimer = null;
        /// <summary>
        /// Built once in the constructor around LayoutBorderMouseUp, so the same delegate object is
        /// used wherever it is attached or detached.
        /// </summary>
        private MouseButtonEventHandler MouseDownEventHandle = null;

        private bool ringEnteringTone = false; // 标记入会提示音是否已经播放过。
        /// <summary>
        /// Starts empty; holds the last reason text seen for a call-mode change.
        /// </summary>
        private string lastCallModeReason = string.Empty;
        /// <summary>
        /// Starts false and is meant to flip once a codec-ability shortage has been reported.
        /// </summary>
        private bool hasNotifiedCodecAbilityShortage = false;

        /*音量（采集）*/
        private System.Windows.Threading.DispatcherTimer mAudioInputTimer;
        private int columnNemoLiveWidth = 380;

        private VideoLabel mCaptionVideoLabel;

        private ConferenceReminder mConferenceReminder;

        /// <summary>
        /// Set to true by OnWatermarkChangedEvent right after the concealed-watermark hint is
        /// shown; while it stays true that handler does not show the hint again.
        /// </summary>
        private bool IsConcealedHintShow = false;

        /// <summary>
        /// Null until a caption notification has been recorded.
        /// </summary>
        private CaptionNotify PreviousCapNotify = null;

        private const int CommonMultiple = 840;

        #region CANARYBIRD_WPF_CODE
        /// <summary>
        /// Each field in this block refers to a named element of the call window and is assigned in
        /// setSrcWin; the `as` casts leave a field null when no element with that name exists or
        /// its type differs.
        /// </summary>
        private Window CallingPopWin;
        private Border bdNemoLive;
        private System.Windows.Controls.ColumnDefinition toolBarDropCallColumn;
        private System.Windows.Controls.ColumnDefinition ColumnNemoLive;
        private System.Windows.Controls.Grid gCallingView;
        private System.Windows.Controls.Button EndLiveBtn;
        private System.Windows.Controls.Button QuitLiveBtn;
        private System.Windows.Controls.Button DropCallBtn;
        private TextBlock CallOnlyTitle;
        private TextBlock deviceNo;
        private TextBlock NemoLiveTitle;
        private Button StartRecordForbiddenBtn;
        private Grid CallSessionContent;
        private Border callSessionGToolBar;
        private TextBlock OnholdStateMsgTB;
        private Grid videoGrid;
        private Button StartRecordBtn;
        private Button StopRecordBtn;
        private Button StopRecordForbiddenBtn;
        private Popup RecordOperatePopup;
        private Border OnholdGrid;
        private PasswordBox passwordBox;
        private RowDefinition layoutVideoGrid;
        private RowDefinition layoutBootomGrid;
        private Button fullScreenBtn;
        private Popup pop_more;
        private Popup SharingPupup;
        private Button BtnMainMax;
        private Button quitFullScreenBtn;
        private ColumnDefinition GridRecordBtn;
        private ColumnDefinition GridRecordTxt;
        private Button EndSpeakerBtn;
        private Button HandsDownBtn;
        private Button HandsUpBtn;
        private Button Mute;
        private Button UnMute;
        private Grid layoutGrid;
        private RowDefinition windowTopBar;
        private TextBlock tbTimer;
        private TextBlock tbRecordTimer;
        private StackPanel spRecordTimer;
        private System.Windows.Controls.Image recordIcon;
        private System.Windows.Controls.ListBox screenListBox;
        private TextBlock tb_MeetingMgrPeopleNumber;
        private Border OutgoingCallBd;
        private MeetingChatWindow meetchat_Window;
        private Button btn_open_facedetect;
        private Button btn_close_facedetect;
        private Border requestSpeakBorder;
        private string toolBarTitleVar;
        /// <summary>
        /// Backing fields for the bound visibility, title and mode properties; the setters below
        /// write them and raise the change notification.
        /// </summary>
        private Visibility startRecordForbiddenBtnVisible;
        private bool topmost;
        private Visibility meetingMgrBtnVisible;
        private Visibility recordIconVisible;
        private string mTb_Timer_Text;
        private string mTb_RecordTimer_Text;
        private Visibility mOpenVolumeBtn_Visibility;
        private Visibility mCloseVolumeBtn_Visibility;
        private UICallSessionMode mCallSessionMode;
        private Visibility closeCameraVisible;
        /// <summary>
        /// Backing fields for bound commands; each is null until a command object is assigned, and
        /// a binding to a null command does nothing.
        /// </summary>
        private ICommand mHandleCloseFaceDetect;
        private ICommand mHandleOpenFaceDetect;
        private ICommand mHandleInviteCall;
        private ICommand btnChat_Click;
        private ICommand btnFullScreen_Click;
        private ICommand btnQuitFullScreen_Click;
        private ICommand endMeeting;
        private ICommand selectAppToShare;
        private ICommand screenListBox_selete;
        private ICommand settingBtn_Click;
        private ICommand requestSpeakBtn_Click;
        private ICommand startRecordBtn_Click;
        private ICommand stopRecordBtn_Click;
        private ICommand pauseRecordBtn_Click;
        private ICommand resumeRecordBtn_Click;
        private ICommand switchLayoutModeBtn_Click;
        private ICommand dropCall;
        private ICommand rejectCall;
        private ICommand answerCall;
        private ICommand btnMainMinimize_Click;
        private ICommand btnMainMaximize_Click;
        private ICommand btnMainClose_Click;

        // cmd of event
        private ICommand mLoadedCommand;
        private ICommand mUnLoadedCommand;

        private ICommand prepareContent;

        private ICommand openMeetingMgr;
        private ICommand openCamera;
        private ICommand closeCamera;
        private ICommand openVolumeBtn_Click;
        private ICommand closeVolumeBtn_Click;
        private ICommand unMuteMic;
        private ICommand muteMic;
        private ICommand handsUpCmd;
        private ICommand handsDownCmd;
        private ICommand endSpeakerBtn_Click;
        private ICommand validatePassword;

        private ICommand incallTime_MouseLeftDown;
        private ICommand incallTime_MouseRightDown;

        // Window Event Handle Functions
        private ICommand window_Deactivated;
        private ICommand window_Activated;
        private ICommand window_LocationChanged;
        private ICommand window_SizeChanged;
        private ICommand window_Closed;
        private ICommand window_SourceInitialized;
        private ICommand openMediaFileShare;
        private ICommand windowStateChanged;
        /// <summary>
        /// Typed as RelayCommand&lt;MouseEventArgs&gt; rather than ICommand, so the handler
        /// receives the mouse event arguments directly.
        /// </summary>
        private RelayCommand<MouseEventArgs> titleBar_MouseMove;
        private ICommand layoutGrid_SizeChanged;


        /// <summary>
        /// Starts at 0.
        /// </summary>
        private int mPreLayoutNumber = 0;
        /// <summary>
        /// Public constants: being const, their values are copied into any code that reads them at
        /// compile time, so changing them requires rebuilding that code.
        /// </summary>
        public const int defaultMaxDisplayVideo = 9;
        public const int MaxRecvStreamLimit = 55;
        //定义视频大小调整元数据
        private ICommand resize;
        private ICommand displayResizeCursor;
        private ICommand resetCursor;

        //定义视频窗位移坐标变量
        private double left;
        private double top;

        /*小窗口*/
        private double smallwindowTop;
        private double smallwindowLeft;

        private ICommand btnSmallwindow_click;
        private RelayCommand<MouseEventArgs> smWindow_MouseMove;
        // 当前放大显示的视频控件
        private FrameworkElement MiniElement;
        /// <summary>
        /// Public delegates filled in by other code; invoking one while it is still null throws
        /// NullReferenceException, so callers must check before invoking.
        /// </summary>
        public UpdateSmallWindow<FrameworkElement> updateSmallVideo;
        public UpdateSmallWindow<WindowPositionStatus> showSmallwindow;
        public Action removeChild;

        private ICommand btnsmallMiniChanged_click;
        private ICommand msmallLoadedCommand;
        private ICommand reInitTimerCount;
        #endregion

        /// <summary>
        /// 呼叫会话状态
        /// </summary>
        private CallSessionState mState = CallSessionState.eCallInit;

        /// <summary>
        /// 下拉列表中当前选中的共享屏幕
        /// </summary>
        public ScreenInfo ScreenListSelectedItem { get; set; } = null;

        /// <summary>
        /// Default Point, which is (0, 0).
        /// </summary>
        private Point p = new Point();
        private WebBrowserOverlay mWebBrowserOverlay = null;
        /// <summary>
        /// Dictionary with the default string comparer, so keys match case-sensitively; Add with an
        /// existing key throws, and reading a missing key through the indexer throws
        /// KeyNotFoundException, so TryGetValue or ContainsKey is needed for lookups.
        /// </summary>
        private Dictionary<String, VideoLabel> mVideoLabList = new Dictionary<string, VideoLabel>();
        /// <summary>
        /// Created eagerly, so it is never null for this instance.
        /// </summary>
        private CustomLayoutMgr mCustomLayoutMgr = new CustomLayoutMgr();
        /// <summary>
        /// Starts false until the session is marked connected.
        /// </summary>
        private bool mIsConnected = false;

        private CallUrlInfoResponse mCurrentCallInfo = null;//2.0新增
        public int interval_hide_toolbar_time = 5000;   // 视频工具条隐藏时间
        /// <summary>
        /// Starts at 0 for each new view model instance.
        /// </summary>
        private int mPasswordRetryCount = 0;   // 密码重试次数
        private bool mVideoMuteState = false;   // 关闭视频状态
        private bool mAudioMuteState = false;   // 开启麦克风
        private bool mVideoMuteStateBak = false;   // 记录音频操作前的视频状态
        /// <summary>
        /// Private auto-property rather than a field; it raises no change notification, so the view
        /// cannot bind to it.
        /// </summary>
        private bool IsRecording { get; set; } = false;   // 记录状态。
        private bool mIsOnholdState = false;//记录是否保持状态
        /// <summary>
        /// Counter stored as long; it starts at 0.
        /// </summary>
        private long mRecordTimerCounter = 0;
        /// <summary>
        /// Both flags start false.
        /// </summary>
        private bool mIsOtherOperateRecord = false; // 其他人操作录制。true:是；
        private bool mIsOtherStartRecord = false; //是否其他人开始录制

        /// <summary>
        /// Default false, meaning recording controls are not permitted until this flag is set.
        /// </summary>
        private bool mIsHasPermissionToRecord = false;  //是否拥有录制权限
        private bool mLimitSharing = false; //是否允许共享窗口

        private WinXYSDK.UILayoutResultManaged mNewLayoutInfo = null;//最新的布局信息
        private bool mPreLayoutHandled = true;//标识上一个布局是否处理过
        private int mRefreshLayoutT = 0;//刷新布局延时控制

        /// <summary>
        /// Initialized to the local time at construction, so until the session connects and it is
        /// overwritten it holds the creation time rather than a connection time.
        /// </summary>
        private DateTime mCallConnectedTime = DateTime.Now; // 入会时间
        /// <summary>
        /// Null until the label-refresh timer is created.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer mVideoLableUpdateTimer = null;//定时更新所有标签

        /// <summary>
        /// Created with the instance, unlike the other DispatcherTimers, so it is never null; a new
        /// DispatcherTimer is not running until Start is called.
        /// </summary>
        System.Windows.Threading.DispatcherTimer notifyTimer = new System.Windows.Threading.DispatcherTimer();

        // 当前共享相关信息
        private Border mContentRecvViewBorder = null;

        private ObservableCollection<RequestInfo> mInformations;
        private PopupNotify requestSpeakPop;
        private RequestSpeakWindow mRequestSpeakWindow;
        #region CANARYBIRD_WPF_CODE

        private bool mFullScreenState = false;  // 记录是否全屏状态
        private string mUserDisplayName = string.Empty;  // 会话显示的名称
        private string mUserNumber = string.Empty;  //记录用户Uri，以便用于render event事件处理。
        private string mTitle = string.Empty;    // 呼叫会话标题
        private string mDeviceNumber = string.Empty;  // 记录设备编号
        private string password = string.Empty;  //保存密码
        /// <summary>
        /// FindResource throws when a key is missing, and field initializers run before the
        /// constructor body, so constructing this view model needs Application.Current with these
        /// resource keys already loaded.
        /// </summary>
        private string mErrorString = (string)Application.Current.FindResource("DefaultErrorTip");//锁会议连续错误时的错误类型，第一次为密码错误，后续为网络超时
        private string mMsgString = string.Empty;
        private string recording = (string)Application.Current.FindResource("recording");
        private string recordPausing = (string)Application.Current.FindResource("RecordPausing");
        private string mHostBtnTxt = (string)Application.Current.FindResource("CtlParticipatefBtnTxt");//视频会议主持人转让按钮文本
        private string mCallUrl = string.Empty;
        private bool isRejectCall = false;   // 记录是否拒绝呼入
        /// <summary>
        /// Starts empty.
        /// </summary>
        private string mRecordingUrl = string.Empty; // 会话已接受或者是已远程录制时，为与会人保存录制地址

        /// <summary>
        /// ColorConverter.ConvertFromString returns object, hence the cast to Color; the brush is
        /// created per instance and can be replaced through ShareWindowTipBg.
        /// </summary>
        private System.Windows.Media.Brush shareWindowTipBg =
                new SolidColorBrush((System.Windows.Media.Color)ColorConverter.ConvertFromString("#2394dc"));

        #region Member Variables
        #region OnHoldGrid
        /// <summary>
        /// Starts true.
        /// </summary>
        private bool mShowNow = true;
        #endregion
        #region UC photo
        // -------- Begin of 界面数据绑定，包括选项是否显示、状态控制类的成员变量集 --------
        private System.Windows.Visibility handsUpBtnVisible = Visibility.Collapsed;   // 举手按钮是否显示
        private System.Windows.Visibility handsDownBtnVisible = Visibility.Collapsed; // 放下举手按钮是否显示
        private System.Windows.Visibility endSpeakerBtnVisible = Visibility.Collapsed;   // 结束发言按钮是否显示
        private System.Windows.Visibility handsUpDisableBtnVisible = Visibility.Collapsed; // 按钮Disable状态——举手按钮是否显示
        private System.Windows.Visibility stopRecordForbiddenBtnVisible = Visibility.Collapsed;
        private System.Windows.Visibility muteMicVisible = Visibility.Visible;
        private System.Windows.Visibility unMuteVisible = Visibility.Collapsed;
        private System.Windows.Visibility spRecordTimerVisible = Visibility.Collapsed;
        private System.Windows.Visibility stopRecordBtnVisible = Visibility.Collapsed;
        private System.Windows.Visibility pauseRecordBtnVisibility = Visibility.Visible;   // 暂停按钮显示
        private System.Windows.Visibility resuemRecordBtnVisibility = Visibility.Collapsed;  // 继续录制按钮显示
        private System.Windows.Visibility startRecordBtnVisible = Visibility.Collapsed;
        private System.Windows.Visibility _disableCameraVisible = Visibility.Collapsed;
        private System.Windows.Visibility switchLayoutModeForbiddenBtnVisible = Visibility.Collapsed;
        private System.Windows.Visibility switchLayoutModeBtnVisible = Visibility.Visible;
        private System.Windows.Visibility mInviteCallUrlVisible = Visibility.Collapsed; // “邀请”位置显示呼梆状态
        /// <summary>
        /// Read from DataManager once, at construction; a later change of the face-detection
        /// setting only reaches the UI if BtnFaceDetectVisible is set again.
        /// </summary>
        private System.Windows.Visibility mBtnFaceDetectVisible = DataManager.GetInstance().ShowFaceDetect ?
            Visibility.Visible: Visibility.Collapsed;   // “开启人脸检测/关闭人脸检测”按钮是否显示
        /// <summary>
        /// The resources are cast to double, so a resource stored under these keys with any other
        /// type throws InvalidCastException during construction.
        /// </summary>
        private double width = (double)Application.Current.FindResource("minCallSessionWindowWidth");
        private double height = (double)Application.Current.FindResource("minCallSessionWindowHeight");
        /// <summary>
        /// Starts collapsed.
        /// </summary>
        private Visibility meetingMgrForbiddenBtn = Visibility.Collapsed;  // 会议管理按钮是否可见：默认不可见

        // 设备类型
        private EDeviceType mDeviceType = EDeviceType.EDTNemo;

        // 网络状态图片资源
        private BitmapImage mNetworkStImg = (BitmapImage)Application.Current.FindResource("imageNetworkst04");

        /// <summary>
        /// Both images come from the same resource key, and FindResource returns the shared
        /// resource object, so both fields initially refer to one BitmapImage.
        /// </summary>
        private System.Windows.Media.Imaging.BitmapImage mRemoteHeaderImage = (BitmapImage)Application.Current.FindResource("imgDefaultContactBig");
        private System.Windows.Media.Imaging.BitmapImage mholdStateIconImg = (BitmapImage)Application.Current.FindResource("imgDefaultContactBig");

        // 当前共享图像资源
        private BitmapSource mContentImage = null;
        #endregion Member Variable
        #endregion

        /// <summary>
        /// Starts enabled.
        /// </summary>
        private Boolean mConfMgFeccEnable = true;
        /// <summary>
        /// 是否开启精简云台-
        /// </summary>
        private Boolean mIsFeccEnable = false;

        /// <summary>
        /// Starts disabled.
        /// </summary>
        private Boolean mIsRecvAnnoEnable = false;

        #region CANARYBIRD_WPF_CODE

        // 屏幕选择
        private ObservableCollection<ScreenInfo> mScreenList = new ObservableCollection<ScreenInfo>();//当前可共享的屏幕
        /// <summary>
        /// Initial volume value of 80.
        /// </summary>
        private double mVolumnValue = 80;
        private Visibility watermarkLogoVisible = Visibility.Collapsed;
        /// <summary>
        /// Starts false.
        /// </summary>
        private bool mPasswordError = false;
        /// <summary>
        /// Open-volume button starts hidden and close-volume button visible.
        /// </summary>
        private Visibility mOpenVolumnBtnVisible = System.Windows.Visibility.Collapsed;
        private Visibility mCloseVolumeBtnVisible = System.Windows.Visibility.Visible;

        /// <summary>
        /// Starts collapsed.
        /// </summary>
        private Visibility openCameraVisible = Visibility.Collapsed;

        /// <summary>
        /// Initial open and visibility states of the chat message popups and counters.
        /// </summary>
        private bool pop_ChatMsgOpen = true;
        private bool pop_MsgCountOpen = true;
        private bool pop_MsgCountStayopen = true;
        private Visibility grid_msgCountVisible = Visibility.Visible;
        private Visibility path_msgCountMaxVisible = Visibility.Collapsed;
        private Visibility btn_msgCountHVisible = Visibility.Collapsed;
        private Visibility canvas_msgCountLVisible = Visibility.Collapsed;

        /// <summary>
        /// No access modifier, so these fields are private; the three strings start empty and the
        /// count at 0.
        /// </summary>
        string sender = "";
        string receiver = "";
        string content = "";
        int msgCount = 0;
        /// <summary>
        /// Hidden keeps the chat window's layout space reserved, unlike Collapsed.
        /// </summary>
        private Visibility meetChatWinVisibility = Visibility.Hidden;
        private WindowState meetChatWinWindowState = WindowState.Normal;
        private Visibility gridChatVisibility = Visibility.Visible;
        /// <summary>
        /// The chat button starts enabled.
        /// </summary>
        private bool btnChatIsEnable = true;
        /// <summary>
        /// Starts false.
        /// </summary>
        private bool srcwinIsActive = false;
        #endregion

        /// <summary>
        /// 记录网络状态
        /// </summary>
        private string netWorkString = (string)Application.Current.TryFindResource("NetworkQualityWell");


        /// <summary>
        /// Starts true.
        /// </summary>
        private bool mIsRequestSpeaker = true;

        /// <summary>
        /// The request button starts visible and the cancel button collapsed.
        /// </summary>
        private Visibility mRequestSpeakBtnVisible = Visibility.Visible;
        private Visibility mCancelSpeakBtnVisible = Visibility.Collapsed;
        /// <summary>
        /// Initial text of the speak-request entry, read from the string resources at construction.
        /// </summary>
        private string mSpeakStateName = Res.GetString("more_request_speak");
        /// <summary>
        /// Starts collapsed; the constructor then replaces it with the value from
        /// AppUIManager.GetApplySpeakVisible.
        /// </summary>
        private Visibility requestSpeakFunVisible = Visibility.Collapsed;
        /// <summary>
        /// Both dialog results start as CANCEL until a dialog returns another choice.
        /// </summary>
        private HintWindowResult CloseCameraMicResult = HintWindowResult.CANCEL;
        private EndCallWindowResult EndCallWindowResult = EndCallWindowResult.CANCEL;

        #region 会议AI
        /// <summary>
        /// AI display state: the public lists start empty, never null, and are shared with any code
        /// holding this instance.
        /// </summary>
        public bool mCallLayoutAiOn = false;
        private int aiWinCnt = 0;
        public List<AiDisplayPopWin> mCurHideAiDisplayPop = new List<AiDisplayPopWin>();
        public List<AiDisplayPopWin> mCurShowAiDisplayPopList = new List<AiDisplayPopWin>();
        string mAiMode = "";
        /// <summary>
        /// Starts false.
        /// </summary>
        bool mTmpEnableLocalFD = false;      //会控AI模式为无半场模式需要开启本地人脸检测
        string mLecturePid = "";//临时存储的有AI流的人
        GridLength mSpeakerValue = new GridLength(0);
        #endregion

        /// <summary>
        /// 标识是否等待开启双流
        /// </summary>
        private bool mWaitRestartDualStream = false;

        /// <summary>
        /// Starts at -1; the area list starts empty and is never null.
        /// </summary>
        private int mMaxELemNum = -1;
        private List<LayoutElemArea> mlayoutAreaList = new List<LayoutElemArea>();

        /// <summary>
        /// Starts false.
        /// </summary>
        private bool mBCameraMax = false;
        /// <summary>
        /// Starts at 1, with an empty layout mode string.
        /// </summary>
        private int mLayoutNumber = 1;
        private string mLayoutMode = string.Empty;
        /// <summary>
        /// Both literals are float, so this is float division: 16/9 gives about 1.7778, not integer
        /// 1.
        /// </summary>
        private float mRatioTemplate = 16.0f / 9.0f;

        // 标识长度为 MaxDisplayVideo + 4，是为了解决布局异常显示时，数组越界问题
        private bool[] mBUpdateList = new bool[MaxDisplayVideo + 4];

        //多宫格进入会议添加动画
        private readonly double DURATION = 1000;

        /// <summary>
        /// Small-window view starts visible and the mini-window view collapsed.
        /// </summary>
        private Visibility smallWindowVisibility = Visibility.Visible;

        private Visibility isminiWindowsViaibility = Visibility.Collapsed;

        /// <summary>
        /// Starts empty.
        /// </summary>
        private string activeSpeakername = "";
        #endregion

        /// <summary>
        /// Win32 POINT starting at (0, 0).
        /// </summary>
        UICommons.Base.Win32.POINT prePoint = new UICommons.Base.Win32.POINT(0, 0);
        /// <summary>
        /// Field initializers have already run by the time this body executes, so the
        /// resource-based defaults are in place before the mode check.
        /// </summary>
        public CallSessionViewModel()
        {
            // The session mode is read once here; live mode swaps the host button text for the
            // live variant, and any other mode leaves the initial participant text.
            if (AppUIState.getIntance().CallSessionMode == UICallSessionMode.NemoLive)
                HostBtnTxt = (string)Application.Current.FindResource("CtlLiveBtnTxt");

            // Constructed once so every attachment uses this one handler instance.
            MouseDownEventHandle = new MouseButtonEventHandler(LayoutBorderMouseUp);

            // The AppUIState singleton now holds a delegate to this instance, which keeps it
            // reachable for as long as the handler stays attached.
            AppUIState.getIntance().WatermarkChangedEvent += OnWatermarkChangedEvent;
            RequestSpeakFunVisible = AppUIManager.GetApplySpeakVisible();
        }

        /// <summary>
        /// Types "2" and "3" show a hint before the content check; only types "0" to "3" change the
        /// shared cell, and only while content is being received. Example: type "3" arriving twice
        /// while content is received shows the hint only the first time, and both times sets the
        /// cell's watermark text.
        /// </summary>
        private void OnWatermarkChangedEvent(string newtype)
        {
            // Runs even when no content is being received, so the hint can appear while no shared
            // cell exists.
            if (newtype == "2" || newtype == "3")
            {
                if (!IsConcealedHintShow)
                {
                    // The flag is set right after showing, which limits the hint to one time per
                    // instance.
                    HintMessageShow("ConcealedWatermarkHint", MsgIncallShowState.MsgIncallLongInfoShow, "", false);
                    IsConcealedHintShow = true;
                }
            }

            // Without received content there is no shared cell to update, so the method stops
            // after the hint step.
            if (!DataManager.GetInstance().IsContentRecv)
                return;

            // 更新当前共享显示控件的水印
            LayoutCell sharedCell = FindContentRecvCell();
            // Computed once before the switch, even for the types that clear the watermark.
            string txt = WatermarkUtil.GetApparentWatermarkText(true);
            switch (newtype)
            {
                // Types "0" and "2" pass null to clear the watermark; "1" and "3" pass the text;
                // any other value leaves the cell unchanged.
                case "0":
                    if (sharedCell != null)
                        sharedCell.UpdateWatermarkState(null);
                    break;
                case "1":
                    if (sharedCell != null)
                        sharedCell.UpdateWatermarkState(txt);
                    break;
                case "2":
                    if (sharedCell != null)
                        sharedCell.UpdateWatermarkState(null);
                    break;
                case "3":
                    if (sharedCell != null)
                        sharedCell.UpdateWatermarkState(txt);
                    break;
                default:
                    break;
            }
        }


        public System.Windows.Threading.Dispatcher MyProperty { get; set; }

        /// <summary>
        /// IntPtr defaults to IntPtr.Zero until a handle is assigned.
        /// </summary>
        public IntPtr ShareAppHwnd { get; set; }

        /// <summary>
        /// FindName searches the window's name scope, so elements defined inside templates are not
        /// found and their fields stay null; calling this again with another window replaces every
        /// reference.
        /// </summary>
        public void setSrcWin(Window win)
        {
            // Assigned first, because every lookup below goes through srcWin; a null window makes
            // the first FindName call throw.
            srcWin = win;
            bdNemoLive = srcWin.FindName("bdNemoLive") as Border;
            toolBarDropCallColumn = srcWin.FindName("toolBarDropCallColumn") as ColumnDefinition;
            ColumnNemoLive = srcWin.FindName("ColumnNemoLive") as ColumnDefinition;
            gCallingView = srcWin.FindName("gCallingView") as Grid;
            EndLiveBtn = srcWin.FindName("EndLiveBtn") as Button;
            QuitLiveBtn = srcWin.FindName("QuitLiveBtn") as Button;
            DropCallBtn = srcWin.FindName("DropCallBtn") as Button;
            CallOnlyTitle = srcWin.FindName("CallOnlyTitle") as TextBlock;
            deviceNo = srcWin.FindName("deviceNo") as TextBlock;
            NemoLiveTitle = srcWin.FindName("NemoLiveTitle") as TextBlock;
            StartRecordForbiddenBtn = srcWin.FindName("StartRecordForbiddenBtn") as Button;
            CallSessionContent = srcWin.FindName("CallSessionContent") as Grid;
            callSessionGToolBar = srcWin.FindName("callSessionGToolBar") as Border;
            OnholdStateMsgTB = srcWin.FindName("OnholdStateMsgTB") as TextBlock;
            videoGrid = srcWin.FindName("videoGrid") as Grid;
            StartRecordBtn = srcWin.FindName("StartRecordBtn") as Button;
            StopRecordBtn = srcWin.FindName("StopRecordBtn") as Button;
            StopRecordForbiddenBtn = srcWin.FindName("StopRecordForbiddenBtn") as Button;
            RecordOperatePopup = srcWin.FindName("RecordOperatePopup") as Popup;
            OnholdGrid = srcWin.FindName("OnholdGrid") as Border;
            passwordBox = srcWin.FindName("passwordBox") as PasswordBox;
            layoutVideoGrid = srcWin.FindName("layoutVideoGrid") as RowDefinition;
            fullScreenBtn = srcWin.FindName("fullScreenBtn") as Button;
            pop_more = srcWin.FindName("pop_more") as Popup;
            SharingPupup = srcWin.FindName("SharingPupup") as Popup;
            BtnMainMax = srcWin.FindName("BtnMainMax") as Button;
            quitFullScreenBtn = srcWin.FindName("quitFullScreenBtn") as Button;
            layoutBootomGrid = srcWin.FindName("layoutBootomGrid") as RowDefinition;
            GridRecordBtn = srcWin.FindName("GridRecordBtn") as ColumnDefinition;
            GridRecordTxt = srcWin.FindName("GridRecordTxt") as ColumnDefinition;
            toolBarDropCallColumn = srcWin.FindName("toolBarDropCallColumn") as ColumnDefinition;
            EndSpeakerBtn = srcWin.FindName("EndSpeakerBtn") as Button;
            HandsDownBtn = srcWin.FindName("HandsDownBtn") as Button;
            HandsUpBtn = srcWin.FindName("HandsUpBtn") as Button;
            Mute = srcWin.FindName("Mute") as Button;
            UnMute = srcWin.FindName("UnMute") as Button;
            layoutGrid = srcWin.FindName("layoutGrid") as Grid;
            windowTopBar = srcWin.FindName("windowTopBar") as RowDefinition;
            tbTimer = srcWin.FindName("tbTimer") as TextBlock;
            tbRecordTimer = srcWin.FindName("tbRecordTimer") as TextBlock;
            spRecordTimer = srcWin.FindName("spRecordTimer") as StackPanel;
            screenListBox = srcWin.FindName("screenListBox") as System.Windows.Controls.ListBox;
            recordIcon = srcWin.FindName("recordIcon") as System.Windows.Controls.Image;
            tb_MeetingMgrPeopleNumber = srcWin.FindName("tb_MeetingMgrPeopleNumber") as TextBlock;
            OutgoingCallBd = srcWin.FindName("OutgoingCallBd") as Border;
            btn_open_facedetect = srcWin.FindName("btn_open_facedetect") as Button;
            btn_close_facedetect = srcWin.FindName("btn_close_facedetect") as Button;
        }

        /// <summary>
        /// Read through from DataManager on every get; it raises no change notification, so a
        /// binding only sees a new value when it re-reads.
        /// </summary>
        public string BusinessName
        {
            get { return DataManager.GetInstance().BusinessName;}
        }

        #region NotifyProperties
        /// <summary>
        /// Static, so one dictionary is shared by every instance of this class; the setter replaces
        /// it for all of them and raises no change notification.
        /// </summary>
        public static Dictionary<String, BitmapImage> LatoutCellUserImagelist
        {
            get
            {
                return mLatoutCellUserImagelist;
            }

            set
            {
                mLatoutCellUserImagelist = value;
            }
        }

        /// <summary>
        /// Like the other properties in this region, the setter stores the value and raises
        /// PropertyChanged even when it is unchanged, so bindings refresh on every assignment.
        /// </summary>
        public Visibility BtnFaceDetectVisible
        {
            get { return mBtnFaceDetectVisible; }
            set
            {
                mBtnFaceDetectVisible = value;
                RaisePropertyChanged("BtnFaceDetectVisible");
            }
        }

        public Visibility InviteCallUrlVisible
        {
            get { return mInviteCallUrlVisible; }
            set
            {
                mInviteCallUrlVisible = value;
                RaisePropertyChanged("InviteCallUrlVisible");
            }
        }

        public Visibility HandsUpBtnVisible
        {
            get { return handsUpBtnVisible; }
            set
            {
                handsUpBtnVisible = value;
                RaisePropertyChanged("HandsUpBtnVisible");
            }
        }
        public Visibility HandsDownBtnVisible
        {
            get { return handsDownBtnVisible; }
            set
            {
                handsDownBtnVisible = value;
                RaisePropertyChanged("HandsDownBtnVisible");
            }
        }
        public Visibility EndSpeakerBtnVisible
        {
            get { return endSpeakerBtnVisible; }
            set
            {
                endSpeakerBtnVisible = value;
                RaisePropertyChanged("EndSpeakerBtnVisible");
            }
        }
        public Visibility HandsUpDisableBtnVisible
        {
            get { return handsUpDisableBtnVisible; }
            set
            {
                handsUpDisableBtnVisible = value;
                RaisePropertyChanged("HandsUpDisableBtnVisible");
            }
        }


        /// <summary>
        /// Replaces the tip background brush; raising the notification lets the bound element pick
        /// up the new brush.
        /// </summary>
        public System.Windows.Media.Brush ShareWindowTipBg
        {
            get { return shareWindowTipBg; }
            set
            {
                shareWindowTipBg = value;
                RaisePropertyChanged("ShareWindowTipBg");
            }
        }

        /// <summary>
        /// Backing field starts null, so the title is empty in the view until it is set.
        /// </summary>
        public string ToolBarTitle
        {
            get { return toolBarTitleVar; }
            set
            {
                toolBarTitleVar = value;
                RaisePropertyChanged("ToolBarTitle");
            }
        }

        public Visibility StartRecordForbiddenBtnVisible
        {
            get { return startRecordForbiddenBtnVisible; }
            set
            {
                startRecordForbiddenBtnVisible = value;
                RaisePropertyChanged("StartRecordForbiddenBtnVisible");
            }

        }

        public Visibility StopRecordForbiddenBtnVisible
        {
            get { return stopRecordForbiddenBtnVisible; }
            set
            {
                stopRecordForbiddenBtnVisible = value;
                RaisePropertyChanged("StopRecordForbiddenBtnVisible");
            }
        }

        public Visibility MuteMicVisible
        {
            get { return muteMicVisible; }
            set
            {
                muteMicVisible = value;
                RaisePropertyChanged("MuteMicVisible");
            }
        }
        public Visibility UnMuteVisible
        {
            get { return unMuteVisible; }
            set
            {
                unMuteVisible = value;
                RaisePropertyChanged("UnMuteVisible");
            }
        }

        public Visibility SpRecordTimerVisible
        {
            get { return spRecordTimerVisible; }
            set
            {
                spRecordTimerVisible = value;
                RaisePropertyChanged("SpRecordTimerVisible");
            }
        }

        public Visibility StopRecordBtnVisible
        {
            get { return stopRecordBtnVisible; }
            set
            {
                stopRecordBtnVisible = value;
                RaisePropertyChanged("StopRecordBtnVisible");
            }
        }

        public Visibility PauseRecordBtnVisibility
        {
            get { return pauseRecordBtnVisibility; }
            set
            {
                pauseRecordBtnVisibility = value;
                RaisePropertyChanged("PauseRecordBtnVisibility");
            }
        }

        public Visibility ResumeRecordBtnVisibility
        {
            get { return resuemRecordBtnVisibility; }
            set
            {
                resuemRecordBtnVisibility = value;
                RaisePropertyChanged("ResumeRecordBtnVisibility");
            }
        }

        public Visibility StartRecordBtnVisible
        {
            get { return startRecordBtnVisible; }
            set
            {
                startRecordBtnVisible = value;
                RaisePropertyChanged("StartRecordBtnVisible");
            }
        }

        /// <summary>
        /// The notification string must match this lower-case property name exactly, or bindings to
        /// it would not refresh.
        /// </summary>
        public Visibility disableCameraVisible
        {
            get { return _disableCameraVisible; }
            set
            {
                _disableCameraVisible = value;
                RaisePropertyChanged("disableCameraVisible");
            }
        }

        public Visibility SwitchLayoutModeForbiddenBtnVisible
        {
            get { return switchLayoutModeForbiddenBtnVisible; }
            set
            {
                switchLayoutModeForbiddenBtnVisible = value;
                RaisePropertyChanged("SwitchLayoutModeForbiddenBtnVisible");
            }
        }

        public Visibility SwitchLayoutModeBtnVisible
        {
            get { return switchLayoutModeBtnVisible; }
            set
            {
                switchLayoutModeBtnVisible = value;
                RaisePropertyChanged("SwitchLayoutModeBtnVisible");
            }
        }



        /// <summary>
        /// Values below the minimum are raised to it. Example: with a minimum of 800, setting 640
        /// stores 800, while setting 1024 stores 1024.
        /// </summary>
        public double Width
        {
            get { return width; }
            set
            {
                // The minimum is re-read from resources on every set, so a replaced resource value
                // applies to the next assignment; a missing key throws here.
                double w = (double)Application.Current.FindResource("minCallSessionWindowWidth");
                if (value < w)
                {
                    value = w;
                }
                width = value;
                RaisePropertyChanged("Width");
            }
        }
        #endregion
    }
}
