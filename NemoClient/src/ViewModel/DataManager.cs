/*
 * Holds, as one shared bindable object, the client's UI state: registration and password recovery,
 * the profile and branding, customer-service details, call setup and incoming calls, proxy
 * testing, recording options, feedback, AI face pop-ups, call history, the next scheduled meeting
 * and the share QR code. Data comes in through callbacks such as onUserProfileChanged,
 * onCloudMeetingListChanged, onCallUrlInfo, onIncomingCallUrlInfo and onUpdateCallhistory, and
 * through property setters. It goes out as requests on NemoServiceFactory.getNemoService() and as
 * calls into AppUIState and the view models reached through ViewModelLocator. Most setters raise
 * PropertyChanged for WPF bindings, and several of them write other properties in turn, so the
 * order of assignments matters. Field initializers and the constructor read application resources,
 * so the instance can only be built once Application.Current and its resource dictionaries exist.
 */
using NemoClient.View.Utils;
using VellaLix.Module;
using VellaLix.Module.RestAPI;
using VellaLix.Module.WebSocket;
using VellaLix.Module.WebSocket.Request;
using VellaLix.Utils;
using VellaLix.Utils.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using WinXYSDK;
using log4net;
using GalaSoft.MvvmLight.Command;
using NemoClient.View;
using NemoClient.Locator;
using System.Windows.Controls;
using System.Text.RegularExpressions; 
using System.Drawing;
using NemoClient.Common;
using VellaLix.Service;
using QRCoder;
using System.IO;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Threading;

namespace NemoClient.ViewModel
{
    /// <summary>
    /// Lazily created singleton reached through GetInstance; the constructor is private. Bound
    /// properties are expected to change on the UI thread. The CallHistoryInfo setter,
    /// CheckContains and the image download callbacks hand their work to
    /// Application.Current.Dispatcher.
    /// </summary>
    public class DataManager : ObservableObject
    {

        #region log
        /// <summary>
        /// The logger is named by the short type name, so log lines read "DataManager" without the
        /// namespace.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(DataManager).Name);
        #endregion

        #region private data

        /// <summary>
        /// Set once by GetInstance and never cleared, so every caller in the process shares the
        /// same state.
        /// </summary>
        private static DataManager mInstance = null;
        /// <summary>
        /// Lock object used only by GetInstance to guard the first construction.
        /// </summary>
        private static volatile object obj = new object();
        #endregion
        /// <summary>
        /// Signature of AccountStatusChangedEvent, which the AccountStatus setter raises only under
        /// the conditions it checks.
        /// </summary>
        public delegate void AccountStatusChanged(AccountStatus status);
        private CountryCode mSelectedCountryCode;
        private bool mResendVerificationCodeBtnEnable;
        private bool mIsRosterEnableAnno;//Receive of Roster is Anncotation
        private bool mIsCVStatEnableAnno;//Receive of CVSTAT is Anncotation

        /*********** 合成窗口 ***********/
        private int mCanBeCalledIndex;
        private String mMeetingPeopleNumber = null;
        /// <summary>
        /// Backs NotifyCreateBusiness. Nothing in this class sets it other than that property.
        /// </summary>
        bool haveNotifyCreateBusiness = false;
        private string mCloudMeetingNum;
        private String mCloudmeetingShowText;
        /// <summary>
        /// Backs CloudMeetingInfo. That setter raises no change notification, so bindings to it do
        /// not refresh on assignment.
        /// </summary>
        private CloudMeetingResource mCloudMeetingNumVO;

        /// <summary>
        /// Created on first read of ProxySocks5TestBtnCmd and reused afterwards, so every binding
        /// shares one command instance.
        /// </summary>
        private ICommand mProxySocks5TestBtnCmd;
        private string mSocks5Host;
        private string mSocks5Port;
        private bool mProxyTestEnabled;
        private bool mSocks5AuthConnec;
        private string mSocks5Username;
        private string mSocks5Password;

        private System.Windows.Input.ICommand cb_record_sub1_checked = null;
        private System.Windows.Input.ICommand cb_record_sub1_unchecked = null;

        private System.Windows.Input.ICommand cb_record_sub2_checked = null;
        private System.Windows.Input.ICommand cb_record_sub2_unchecked = null;

        private System.Windows.Input.ICommand cb_record_sub3_checked = null;
        private System.Windows.Input.ICommand cb_record_sub3_unchecked = null;

        private System.Windows.Input.ICommand cb_record_sub4_checked = null;
        private System.Windows.Input.ICommand cb_record_sub4_unchecked = null;

        #region "RegisterPage"

        private long mPasswordExpiredDays = 0;
        private ObservableCollection<CountryCode> mCountryCodeList = new ObservableCollection<CountryCode>();
        /// <summary>
        /// Non-null only while a resend countdown is running. StartResendTimer replaces it, and the
        /// tick handler nulls it when the count reaches zero.
        /// </summary>
        private DispatcherTimer mResendVertifyCodeTimer = null;
        /// <summary>
        /// Seconds left before the verification code can be requested again. StartResendTimer
        /// resets it to 60 and each tick decrements it.
        /// </summary>
        private int mCountdown = 60;
        /// <summary>
        /// Starts equal to the countdown text that StartResendTimer sets, so the first tick causes
        /// no change event.
        /// </summary>
        private string mResendVerificationCodeTime = "(60s)";
        private string mRegisterCellphone = string.Empty;
        private string mForgotPassword = string.Empty;
        private string mRegisterName = string.Empty;
        private string mRegisterPassword = string.Empty;
        private string mRegisterAccount = string.Empty;
        private string mRegisterEmail = string.Empty;
        private string mRegisterVerificationCode = string.Empty;

        private string mRegisterVerificationCodeHint = string.Empty;
        /// <summary>
        /// Selects the forgot-password branch in RegisterExecute and VerityCodeExecute. When it is
        /// false, both methods follow the registration branch.
        /// </summary>
        public bool IsForgotStat = false;
        /// <summary>
        /// In milliseconds (5 * 1000 = 5000, i.e. five seconds). It is how long CallState stays at
        /// CAllStateFailToGetUrl before the one-shot timer resets it to CallStateInit.
        /// </summary>
        private const int FAILURE_CLEAN_INTERVAL = 5 * 1000;
        #endregion "RegisterPage"

        #region CustomerInfo

        private Visibility startMeetingShareVisible = Visibility.Visible;
        private Visibility startMeetingShareWxVisible = Visibility.Visible;

        /// <summary>
        /// Starts as a non-null instance, so the first non-null assignment to CustomConfigs passes
        /// the reference check and copies its fields.
        /// </summary>
        private CustomConfigs mCustomConfigs = new CustomConfigs();
        private string mCustomServiceNemo = string.Empty;
        private string mOfficialSite = string.Empty;
        private string mCustomerServicePhone = string.Empty;
        private bool mEnableNemoLive = true;
        private bool mEnableShareCenter = true;

        private Visibility mCustomServiceNemoSP = Visibility.Visible;
        private Visibility mOfficialSiteSP = Visibility.Visible;
        private Visibility mCustomerServicePhoneSP = Visibility.Visible;
        private Visibility mQRCodeVisible = Visibility.Visible;

        private Visibility emailInfoVisible = Visibility.Visible;
        private Visibility emailOperateVisible = Visibility.Visible;
        private Visibility emailVerifyVisible = Visibility.Collapsed;
        #endregion CustomerInfo
        /*********** 合成窗口 ***********/

        /********* 我的信息 ***********/
        private string mUserDisplayName = string.Empty;
        private string mUserNumber = string.Empty;
        private string customizedEnterpriseLogo4Desktop = string.Empty;
        private string customizedEnterpriseLongLogoUrl = string.Empty;
        /// <summary>
        /// FindResource throws when the key is missing, so constructing the singleton fails if
        /// these resources are not loaded. TryFindResource, used below, returns null instead.
        /// </summary>
        private string mBusinessName = System.Windows.Application.Current.FindResource("UserWindowTitle") as string;
        private BitmapImage mRoundImage = System.Windows.Application.Current.FindResource("imgDefaultCloudBig") as BitmapImage;
        private BitmapImage mBusinessLogoSmall = System.Windows.Application.Current.FindResource("imgTitleLogo") as BitmapImage;

        /********* 我的信息 ***********/

        /*********** 会中窗口 ***********/
        public String callNumber = string.Empty;

        public bool IsContentRecv { get; set; } = false;
        public bool IsContentSnd { get; set; } = false;

        public bool IsManualOpenAnnotation { get; set; } = false;

        private bool isInCallVideoMute = false;
        public bool InCallMicMute = false;
        public bool NoCameraAvailable = false;
        public double VolumeValue = 100; // default volume
        public bool IsLayoutIsGalleryMode = false;
        public bool PauseScreenCapture = false;
        /// <summary>
        /// -1 means no content-send pid has been recorded. The CurContentSendPid setter accepts
        /// only positive values, so this cannot return to -1 through the property.
        /// </summary>
        private int mCurContentSendPid = -1;
        public bool IsLocalParallelSession = false;//是否是本地双流会中
        /*********** 会中窗口 ***********/

        /*********** 高级设置 ***********/
        public DataManager.ShareConfInfo SharedConfInfo { get; set; } = new DataManager.ShareConfInfo();
        private bool enabledAEDumper = true;
        private bool isAEDump = false;

        /*********** 媒体列表 ***********/
        private UILayoutContentRecvMode mContentRecvLayoutMode = UILayoutContentRecvMode.MULTI_PIC_CONTENT_HIGH_PRIORITY;
        /// <summary>
        /// Nullable caches: null means not yet read from the service. The getters of
        /// EnableEnteringTone and EnableShowToolbarIncall fill them on first use.
        /// </summary>
        private System.Nullable<bool> enableEnteringTone = null;
        private System.Nullable<bool> enableShowToolbarIncall = null;
        /*********** 媒体列表 ***********/

        /*********** 文件共享 ***********/
        private bool mSharingLocalContent = false;
        private UILayoutResultElementManaged mActiveLayoutInfo = null;
        private ObservableCollection<MediaFileInfo> mMediaFilePlayList = new ObservableCollection<MediaFileInfo>();
        /*********** 文件共享 ***********/

        /*********** 声音设备 ***********/
        private float mMediaVolumeValue = 50;

        /*********** 声音设备 ***********/

        private UserCallState mCallState = UserCallState.CallStateInit;
        private bool mServerConnected = true;
        private string mMyCloudMeetingName = string.Empty;
        private string mMyCloudMeetingNumber = string.Empty;
        private string mMyCloudMeetingPassword = string.Empty;

        private string mCurrentPassword = string.Empty;
        private string mNewPassword = string.Empty;
        private string mNewPasswordEnsure = string.Empty;
        /// <summary>
        /// The initial hint depends on AppUtils.s_IsPub. GetBusunessName and IsStrongPasswordMode
        /// may overwrite it later.
        /// </summary>
        private String mPasswordInputBoxHint = AppUtils.s_IsPub ? (string)System.Windows.Application.Current.FindResource("newPasswordBitHint") : "请输入当前密码";
        private String mPasswordFormatErrorHint = (string)System.Windows.Application.Current.FindResource("newPasswordHint");
        private bool mIsStrongPasswordMode = false;
        private bool mHaveNewConf = false;
        private bool mHaveNewLive = false;
        private bool mHaveNewSchedule = false;
        private string mCloudMeetingCallPassword = string.Empty;
        private string mCloudMeetingHostPassword = string.Empty;
        /// <summary>
        /// Matches the height that Socks5AuthConnec sets when authentication is off; with
        /// authentication on, the window height becomes 645.
        /// </summary>
        private double mProxySettingWindowHeight = 487;

        private String mFeedback = String.Empty;
        private String mCustomNemoNumberHint = (string)System.Windows.Application.Current.FindResource("feedbackNemoNumber");
        private String mLogUploadProgress = String.Empty;
        public EDeviceType DeviceType = EDeviceType.EDTNemo;
        public CallInfoPureManaged CallInfo { get; set; } = new CallInfoPureManaged();
        private BitmapImage mIncomingDeviceImage = System.Windows.Application.Current.FindResource("imageDefaulContact104") as BitmapImage;
        private String mIncomingDeviceName = String.Empty;
        private ClientConfigs mClientConfigs = new ClientConfigs();
        private bool mRecordSettingVisible = true;
        public bool IsMainWindowCheck = true;

        private Visibility serviceInfoVisible = Visibility.Visible;
        private Visibility setProxyVisible = Visibility.Visible;
        /// <summary>
        /// Initial width only. GetBusunessName replaces it with 624 or 514, depending on
        /// EmailOperateVisible.
        /// </summary>
        private double eMailtextWidth = 469;

        private bool mShowShareScreen = true;
        private bool mShowRecordInCall = false;
        private bool mShowWhiteboard = false;
        private System.Windows.Visibility mShowRecordTip = System.Windows.Visibility.Visible;
        private bool mEnableChangeName = true;
        private bool mEnableChangePassword = true;
        private bool mEnableChangeMail = true;
        private bool mEnableHrRecord = false;
        private System.Windows.Visibility mHRECORD_Visible = System.Windows.Visibility.Collapsed;
        private System.Windows.Visibility allowMulRecord = Visibility.Collapsed;
        private System.Windows.Visibility sepRecord = Visibility.Collapsed;
        private System.Windows.Visibility audioSepRecord = Visibility.Collapsed;
        private System.Windows.Visibility forceRecord = Visibility.Collapsed;
        private bool mHRECORD_Checked = false;

        private bool mShowShareCenter;
        private bool mShowJoinMeeting;
        private bool mShowInviteMeeting;
        private bool mShowHostMeeting;
        private bool mShowScheduleMeeting;
        private bool mShowCalendar;
        private bool showResoutcePlat;
        private bool mShowInviteCall;
        private bool mShowImageShare;
        private bool mShowUserName;
        private bool mShowPassword;
        private bool mShowMailbox;
        private bool mEnableCreateLive;
        private bool mEnableCreateMeeting;
        private bool mEnableWindowSizeFollowup;
        private AccountStatus mAccountStatus;
        private System.Windows.Visibility showModify;

        /// <summary>
        /// Set by registerCloudMeetingSettingPage. EnableHrRecord calls back into it when
        /// high-resolution recording is turned off, and skips the call while it is null.
        /// </summary>
        private SettingsCloudMeetingPage page = null;
        public bool MediaListIsExpand { get; set; } = true;//是否展开了所有媒体列表

        /// <summary>
        /// Public so the call layer can set it. onIncomingCallUrlInfo reads it to decide whether
        /// the incoming-call window opens in the in-call form.
        /// </summary>
        public CallSession ActiveCallSession = null;
        public CallSession IncomingCallSession = null;
        private string softwareCloudVersion = string.Empty;
        private string clientIm = string.Empty;
        public ServerConfigResponse ServerConfigInfo{ get; set; } = null;
        private string webServerUrl = string.Empty;

        /*********** AI ***********/
        private bool showFaceDetect = false;
        /// <summary>
        /// AI face-user cache keyed by face/user id. UpdateAiUserInfo fills it, and FindAiUserInfo
        /// returns null for ids that are not present.
        /// </summary>
        public Dictionary<int, AiUserInfoResponse> mAiUserInfo = new Dictionary<int, AiUserInfoResponse>();
        /// <summary>
        /// Latest AI parameters per call URI. UpdateAiParam overwrites an existing entry for the
        /// same URI.
        /// </summary>
        public Dictionary<string, AIParamManaged> mAiParam = new Dictionary<string, AIParamManaged>();
        /// <summary>
        /// Scratch list reused by CheckAiParamExpire to collect the popups to remove after its loop
        /// finishes.
        /// </summary>
        private List<AiDisplayPopWin> temp = new List<AiDisplayPopWin>();
        /*********** AI ***********/

        private String wbOweruser = String.Empty;
        private ObservableCollection<CallHistoryData> callhistory = new ObservableCollection<CallHistoryData>();
        private CallHistoryData selectitem = null;
        /// <summary>
        /// The list last parsed by onUpdateCallhistory. It is copied into a new
        /// ObservableCollection for CallHistoryInfo.
        /// </summary>
        private List<CallHistoryData> lstHistroy = new List<CallHistoryData>();
        private bool popIsopen = false;
        private Visibility showNetserverConnected = Visibility.Collapsed;
        private Visibility pageRouteNetserverStatus = Visibility.Collapsed;
        private Visibility firstPageNetserverStatus = Visibility.Collapsed;
        private bool needShowUpgrade = false;
        private Visibility showUpgrade = Visibility.Collapsed;
        private Visibility pageRouteShowUpgradeTip = Visibility.Collapsed;
        private Visibility firstLevelPageShowUptip= Visibility.Collapsed;
        /// <summary>
        /// TryFindResource yields null if the key is absent. The ImageAvatar188 and ImageAvatar288
        /// setters refuse null, so a missing resource stays null until a real image is assigned.
        /// </summary>
        private BitmapImage imgAvatar188 = System.Windows.Application.Current.TryFindResource("imgAvatar188") as BitmapImage;
        private BitmapImage imgAvatar288 = System.Windows.Application.Current.TryFindResource("imgAvatar288") as BitmapImage;

        private Visibility qrTiptext = Visibility.Collapsed;
        private ImageSource qrCodeimage;
        private BitmapImage pic = System.Windows.Application.Current.FindResource("imageDefaulConference") as BitmapImage;
        private ShareCodeVO mShareCode;
        private ScheduledEvent scheduled = null;
        private bool schshow;
        private string scName = string.Empty;
        private string schTime = string.Empty;
        /// <summary>
        /// Backs RetryLogon.
        /// </summary>
        private bool mRetryLogin = false;
        private bool isEnAdmin;
        private String mJoinmeetingNumber = null;
        private string qrString;
        private ImageSource weChatQRcode;
        private bool allowAppointments;

        //构造
        private DataManager()
        {
            // Builds the country list and selects the default entry, then copies branding and
            // feature visibility from AppUIManager. This runs inside GetInstance before mInstance
            // is assigned.
            InitCountryCodeList();
            GetBusunessName();
        }

        /// <summary>
        /// Copies the business name, logo and a set of visibility flags from AppUIManager into
        /// bindable properties, then applies overrides for certain customer keys. It returns the
        /// resulting BusinessName. The BusinessName setter calls back into this method when it is
        /// given an empty name and AppUIManager has a non-empty one.
        /// </summary>
        public string GetBusunessName()
        {
            BusinessName = AppUIManager.GetManager().BusinessName;
            ImgBusinessLogoSmall = AppUIManager.GetManager().MainSmallLogo;
            ServiceInfoVisible = AppUIManager.GetManager().FeedbackServiceInfoVisible;

            ShowServerAddress = AppUIManager.GetManager().LoginMenuSetServerVisible;
            SetProxyVisible = AppUIManager.GetManager().LoginMenuSetProxyVisible;

            EmailInfoVisible = AppUIManager.GetManager().EmailInfoVisible;
            EmailOperateVisible = AppUIManager.GetManager().EmailOperateVisible;
            EmailVerifyVisible = AppUIManager.GetManager().EmailVerifyVisible;
            // The e-mail input gets the room left by the operate button. For example, operate
            // Collapsed gives 624, and Visible gives 514.
            EMailInputtextWidth = (EmailOperateVisible == Visibility.Collapsed ? 624 : 514);

            ShowScheduleMeeting = AppUIManager.GetManager().IsShowScheduleMeeting;
            ShowLive = AppUIManager.GetManager().IsShowLive;
            // These two come from static AppUIManager helpers rather than the manager instance.
            StartMeetingShareVisible = AppUIManager.GetInviteMeetingShareVisible();
            StartMeetingShareWxVisible = AppUIManager.GetWxShareVisible();

            // The password hints, the QR code and the 400 number are changed only for specific
            // customer keys. Every key except "torrera" gets the feedback hint and the
            // modify-password visibility.
            if (VersionUtil.CustomerizedKey != "torrera")
            {
                CustomNemoNumberHint = Res.GetString("CUSTOM_HINT_FEEDBACK_NUMBER");
                if (VersionUtil.CustomerizedKey == "lanvonor")
                {
                    PasswordInputBoxHint = Res.GetString("newPasswordEnhancementBitHint");
                    PasswordFormatErrorHint = Res.GetString("newPasswordEnhancementHint");
                }
                else if (VersionUtil.CustomerizedKey == "valsaza")
                {
                    CustomNemoNumberHint = Res.GetString("deviceNumber");
                }
                else if (VersionUtil.CustomerizedKey == "synoto")
                {
                    QRCodeVisible = Visibility.Collapsed;
                }
                else if (VersionUtil.CustomerizedKey == "ouc")
                {
                    Show400number = System.Windows.Visibility.Collapsed;
                }
                // Modify-password controls are collapsed when AppUIState reports IsThirdAuth, and
                // shown otherwise. The outer key check limits this to keys other than the excluded
                // one.
                ShowModifyPasswords = AppUIState.getIntance().IsThirdAuth ? Visibility.Collapsed : Visibility.Visible;
            }
            // Returns the property, not AppUIManager's value, so any fallback applied by the
            // BusinessName setter is included.
            return BusinessName;
        }

        /// <summary>
        /// Double-checked creation. The outer test avoids taking the lock once the instance exists.
        /// The inner test stops a second thread that waited on the lock from building another
        /// instance.
        /// </summary>
        public static DataManager GetInstance()
        {
            if (mInstance == null)
            {
                lock (obj)
                {
                    if (mInstance == null)
                    {
                        mInstance = new DataManager();
                    }
                }
            }
            return mInstance;
        }

        /// <summary>
        /// Raises a change on every assignment, including one with an equal value.
        /// </summary>
        public long PasswordExpiredDays
        {
            get
            {
                return mPasswordExpiredDays;
            }
            set
            {
                mPasswordExpiredDays = value;
                RaisePropertyChanged("PasswordExpiredDays");
            }
        }

        /// <summary>
        /// Like the other Register* string properties, null and unchanged values are ignored and
        /// raise no event. The backing field therefore never becomes null.
        /// </summary>
        public string RegisterCellphone
        {
            get
            {
                return mRegisterCellphone;
            }
            set
            {
                if (value != null && !value.Equals(mRegisterCellphone))
                {
                    mRegisterCellphone = value;
                    RaisePropertyChanged("RegisterCellphone");
                }
            }
        }

        /// <summary>
        /// New password for the forgot-password path. VerityCodeExecute sends it only when its
        /// length is between 6 and 16 inclusive.
        /// </summary>
        public string ForgotPassword
        {
            get
            {
                return mForgotPassword;
            }

            set
            {
                if (value != null && !value.Equals(mForgotPassword))
                {
                    mForgotPassword = value;
                    RaisePropertyChanged("ForgotPassword");
                }
            }
        }

        public string RegisterName
        {
            get
            {
                return mRegisterName;
            }
            set
            {
                if (value != null && !value.Equals(mRegisterName))
                {
                    mRegisterName = value;
                    RaisePropertyChanged("RegisterName");
                }
            }
        }

        public string RegisterPassword
        {
            get
            {
                return mRegisterPassword;
            }
            set
            {
                if (value != null && !value.Equals(mRegisterPassword))
                {
                    mRegisterPassword = value;
                    RaisePropertyChanged("RegisterPassword");
                }
            }
        }

        /// <summary>
        /// Setting the account also rebuilds the verification hint, which is the account placed
        /// between two text resources. The hint is updated before RegisterAccount's own change
        /// event is raised.
        /// </summary>
        public string RegisterAccount
        {
            get
            {
                return mRegisterAccount;
            }
            set
            {
                if (value != null && !value.Equals(mRegisterAccount))
                {
                    mRegisterAccount = value;

                    RegisterVerificationCodeHint = (string)System.Windows.Application.Current.FindResource("TextVerifyCodeHint1") + value + (string)System.Windows.Application.Current.FindResource("TextVerifyCodeHint2");

                    RaisePropertyChanged("RegisterAccount");
                }
            }
        }
        public string RegisterEmailInfo
        {
            get
            {
                return mRegisterEmail;
            }
            set
            {
                if (value != null && !value.Equals(mRegisterEmail))
                {
                    mRegisterEmail = value;
                    RaisePropertyChanged("RegisterEmailInfo");
                }
            }
        }

        public string RegisterVerificationCode
        {
            get
            {
                return mRegisterVerificationCode;
            }
            set
            {
                if (value != null && !value.Equals(mRegisterVerificationCode))
                {
                    mRegisterVerificationCode = value;
                    RaisePropertyChanged("RegisterVerificationCode");
                }
            }
        }

        public string RegisterVerificationCodeHint
        {
            get
            {
                return mRegisterVerificationCodeHint;
            }
            set
            {
                if (value != null && !value.Equals(mRegisterVerificationCodeHint))
                {
                    mRegisterVerificationCodeHint = value;
                    RaisePropertyChanged("RegisterVerificationCodeHint");
                }
            }
        }

        public string ResendVerificationCodeTime
        {
            get
            {
                return mResendVerificationCodeTime;
            }
            set
            {
                if (value != null && !value.Equals(mResendVerificationCodeTime))
                {
                    mResendVerificationCodeTime = value;
                    RaisePropertyChanged("ResendVerificationCodeTime");
                }
            }
        }

        /// <summary>
        /// A bool compared with Equals; the change is raised only when the enabled state actually
        /// flips.
        /// </summary>
        public bool ResendVerificationCodeBtnEnable
        {
            get
            {
                return mResendVerificationCodeBtnEnable;
            }
            set
            {
                if (!value.Equals(mResendVerificationCodeBtnEnable))
                {
                    mResendVerificationCodeBtnEnable = value;
                    RaisePropertyChanged("ResendVerificationCodeBtnEnable");
                }
            }
        }

        /// <summary>
        /// Null is ignored. InitCountryCodeList adds to the existing collection rather than
        /// replacing it.
        /// </summary>
        public ObservableCollection<CountryCode> CountryCodeList
        {
            get
            {
                return mCountryCodeList;
            }
            set
            {
                if (value != null)
                {
                    mCountryCodeList = value;
                    RaisePropertyChanged("CountryCodeList");
                }
            }
        }

        /// <summary>
        /// Null is ignored, so once a code has been chosen the selection cannot be cleared through
        /// this property.
        /// </summary>
        public CountryCode SelectedCountryCode
        {
            get
            {
                return mSelectedCountryCode;
            }
            set
            {
                if (value != null)
                {
                    mSelectedCountryCode = value;
                    RaisePropertyChanged("SelectedCountryCode");
                }
            }
        }

        /// <summary>
        /// Each "CountryCodes" resource entry is split on commas. The first two parts become a
        /// CountryCode, and any further parts are ignored. An entry with no comma makes
        /// countryCode[1] throw IndexOutOfRangeException. If the resource is not a string array,
        /// the as-cast yields null and the foreach throws.
        /// </summary>
        private void InitCountryCodeList()
        {
            string[] countryCodes = System.Windows.Application.Current.FindResource("CountryCodes") as String[];
            foreach (String one in countryCodes)
            {
                string[] countryCode = one.Split(',');
                CountryCode newOne = new CountryCode(countryCode[0], countryCode[1]);
                CountryCodeList.Add(newOne);
            }
            // The default selection is fixed at index 42, the 43rd entry. The resource must hold
            // at least 43 entries, or ElementAt throws ArgumentOutOfRangeException.
            SelectedCountryCode = CountryCodeList.ElementAt(42);
        }

        /// <summary>
        /// Starts the 60-second lock on the resend button. Any timer already running is stopped
        /// first, so only one countdown ticks. DispatcherTimer ticks on the dispatcher of the
        /// thread that creates it, so this should be called on the UI thread.
        /// </summary>
        public void StartResendTimer()
        {
            if (mResendVertifyCodeTimer != null)
            {
                mResendVertifyCodeTimer.Stop();
                mResendVertifyCodeTimer = null;
            }
            ResendVerificationCodeBtnEnable = false;
            mCountdown = 60;
            ResendVerificationCodeTime = "(60s)";
            mResendVertifyCodeTimer = new DispatcherTimer();
            mResendVertifyCodeTimer.Interval = new TimeSpan(0, 0, 1);
            mResendVertifyCodeTimer.Tick += new EventHandler(ReGetVerificationCodeTimerEvent);
            mResendVertifyCodeTimer.Start();
        }

        /// <summary>
        /// The count is post-decremented, so the text shows the value from before the tick. Trace:
        /// tick 1 shows "(60s)" and leaves 59, and tick 60 shows "(1s)" and leaves 0. The timer
        /// then stops, the text is cleared and the button is re-enabled about 60 seconds after the
        /// start.
        /// </summary>
        private void ReGetVerificationCodeTimerEvent(object sender, EventArgs e)
        {
            ResendVerificationCodeTime = "(" + mCountdown-- + "s)";
            if (mCountdown <= 0)
            {
                mResendVertifyCodeTimer.Stop();
                mResendVertifyCodeTimer = null;
                ResendVerificationCodeTime = "";
                ResendVerificationCodeBtnEnable = true;
            }
        }

        /// <summary>
        /// Sends a verification-code request for the country code joined to the phone number. The
        /// boolean is true for registration and false for password recovery. Nothing is sent when
        /// the phone fails AppUtils.IsMobNum or is empty.
        /// </summary>
        private void RegisterExecute()
        {
            log.Info("===register===: mRegisterCellphone: " + mRegisterCellphone);

            // mRegisterCellphone cannot be null here, because it starts empty and its setter
            // rejects null.
            if (AppUtils.IsMobNum(mRegisterCellphone) && mRegisterCellphone.Length > 0)
            {
                // The account is built as SelectedCountryCode.Code, then '-', then the phone.
                // onUserProfileChanged later strips the part up to the first '-'.
                RegisterAccount = mSelectedCountryCode.Code + "-" + mRegisterCellphone;

                if (IsForgotStat)
                    NemoServiceFactory.getNemoService()?.restVerficationCode(mRegisterAccount, false);
                else
                    NemoServiceFactory.getNemoService()?.restVerficationCode(mRegisterAccount ,true);
            }
        }

        /// <summary>
        /// Always true, so the button stays enabled; all validation happens inside RegisterExecute.
        /// </summary>
        private bool CanRegister()
        {
            return true;
        }

        /// <summary>
        /// A new RelayCommand is built on each read of the property. The same pattern is used for
        /// VerityCode, RegisterUserInfo, RegisterEmail, AnswerIncomingCall and DropIncomingCall.
        /// </summary>
        public ICommand Register
        {
            get
            {
                return new RelayCommand(RegisterExecute, CanRegister);
            }
        }

        /// <summary>
        /// On the recovery path, resets the password with an empty old password, the account and
        /// the code. On the registration path, only checks the code. Both paths do nothing when
        /// their conditions fail.
        /// </summary>
        private void VerityCodeExecute()
        {
            log.Info("===VerityCodeExecute===: verficationCode:" + mRegisterVerificationCode);
            if (IsForgotStat)
            {
                // Length bounds are inclusive. For example, a 5-character password is not sent,
                // while 6 and 16 characters are.
                if (mRegisterVerificationCode.Length > 0 && mForgotPassword.Length >= 6 && mForgotPassword.Length <= 16)
                    NemoServiceFactory.getNemoService()?.restModifyPassword("", mForgotPassword, mRegisterAccount, mRegisterVerificationCode);
            }
            else
            {
                if (mRegisterVerificationCode.Length > 0)
                    NemoServiceFactory.getNemoService()?.restVerifyVerficationCode(mRegisterAccount, mRegisterVerificationCode);
            }
        }

        private bool CanVerityCode()
        {
            return true;
        }

        public ICommand VerityCode
        {
            get
            {
                return new RelayCommand(VerityCodeExecute, CanVerityCode);
            }
        }

        /// <summary>
        /// Submits the registration only if the name and password are non-empty and the name
        /// contains none of the characters in the pattern. The e-mail may be empty.
        /// </summary>
        private void RegisterUserInfoExecute()
        {
            log.Info("===RegisterUserInfoExecute===: mRegisterName: " + mRegisterName);
            // The class rejects any of ; : , = - ( ) @ # * \ CR LF tab ] [ } {. For example,
            // "Ann-Lee" is refused because of the hyphen.
            Regex regex = new Regex(@"[\;\:\,\=\-\(\)\@\#*\\\r\n\t\]\[\}\{]+");

            if ( !(mRegisterName.Length <= 0 || mRegisterPassword.Length <=0 || regex.IsMatch(mRegisterName) ))
            { 
                NemoServiceFactory.getNemoService()?.restRegisterAccountCode(mRegisterAccount, mRegisterName, mRegisterPassword, mRegisterEmail, mRegisterVerificationCode);
            }
        }

        private bool CanRegisterUserInfo()
        {
            return true;
        }

        public ICommand RegisterUserInfo
        {
            get
            {
                return new RelayCommand(RegisterUserInfoExecute, CanRegisterUserInfo);
            }
        }

        private void RegisterEmailExecute()
        {
            log.Info("===RegisterEmailExecute===: account: " + mRegisterEmail);
            if (mRegisterEmail.Length > 0)
            {
            }
        }

        private bool CanRegisterEmail()
        {
            return true;
        }

        public ICommand RegisterEmail
        {
            get
            {
                return new RelayCommand(RegisterEmailExecute, CanRegisterEmail);
            }
        }

        public System.Windows.Visibility StartMeetingShareVisible
        {
            get { return startMeetingShareVisible; }
            set 
            { 
                startMeetingShareVisible = value;
                RaisePropertyChanged("StartMeetingShareVisible");
            }
        }


        public System.Windows.Visibility StartMeetingShareWxVisible
        {
            get { return startMeetingShareWxVisible; }
            set
            {
                startMeetingShareWxVisible = value;
                RaisePropertyChanged("StartMeetingShareWxVisible");
            }
        }

        /// <summary>
        /// Ignores null and the same instance. Otherwise it copies the service number, phone, site
        /// and live flag through their setters, which keep the old value when the new one is empty.
        /// A config with a blank phone therefore leaves the previous phone in place.
        /// </summary>
        public CustomConfigs CustomConfigs
        {
            get
            {
                return mCustomConfigs;
            }
            set
            {
                if ((value != mCustomConfigs) && (value != null))
                {
                    mCustomConfigs = value;
                    CustomServiceNemo = mCustomConfigs.customerServiceNemo;
                    CustomerServicePhone = mCustomConfigs.customerServicePhone;
                    OfficialSite = mCustomConfigs.officialSite;
                    EnableNemoLive = mCustomConfigs.enableLive;
                    // Written to the field rather than the property, so EnableShareCenter raises
                    // no change here.
                    mEnableShareCenter = mCustomConfigs.enableShareCenter;

                    // For one customer key, rows whose values are still empty are collapsed. The
                    // checks read the properties, so an earlier non-empty value keeps its row
                    // shown.
                    if (VersionUtil.CustomerizedKey == "synoto")
                    {
                        if (string.IsNullOrEmpty(CustomServiceNemo))
                        {
                            CustomServiceNemoSP = Visibility.Collapsed;
                        }
                        if (string.IsNullOrEmpty(OfficialSite))
                        {
                            OfficialSiteSP = Visibility.Collapsed;
                        }
                        if (string.IsNullOrEmpty(CustomerServicePhone))
                        {
                            CustomerServicePhoneSP = Visibility.Collapsed;
                        }
                    }
                    // Runs after the key check, so inside the default partition it sets the
                    // service-number row Visible even if the block above collapsed it.
                    if(!AppUIState.getIntance().AddressInfo.isInDefaultPartition)
                    {
                        CustomServiceNemoSP = Visibility.Collapsed;
                    }
                    else
                    {
                        CustomServiceNemoSP = Visibility.Visible;
                    }

                }
            }
        }

        /// <summary>
        /// Empty and null are ignored, so once set this value cannot be cleared through the
        /// property. OfficialSite and CustomerServicePhone behave the same way.
        /// </summary>
        public string CustomServiceNemo
        {
            get
            {
                return mCustomServiceNemo;
            }
            set
            {
                if ((value != String.Empty) && (value != null))
                {
                    mCustomServiceNemo = value;
                    RaisePropertyChanged("CustomServiceNemo");
                }
            }
        }

        /// <summary>
        /// Both the getter and the setter force Collapsed whenever the address is outside the
        /// default partition. The stored value matters only inside that partition, and the
        /// partition is re-read on every access.
        /// </summary>
        public Visibility CustomServiceNemoSP
        {
            get
            {

                if (!AppUIState.getIntance().AddressInfo.isInDefaultPartition)
                {
                    mCustomServiceNemoSP = Visibility.Collapsed;
                }
                return mCustomServiceNemoSP; 
            }
            set
            {
                mCustomServiceNemoSP = value;
                if (!AppUIState.getIntance().AddressInfo.isInDefaultPartition)
                {
                    mCustomServiceNemoSP = Visibility.Collapsed;
                }
                // The expression overload of RaisePropertyChanged takes the property name from the
                // lambda, so renaming the property keeps the notification correct.
                RaisePropertyChanged(() => CustomServiceNemoSP);
            }
        }

        public string OfficialSite
        {
            get
            {
                return mOfficialSite;
            }
            set
            {
                if ((value != String.Empty) && (value != null))
                {
                    mOfficialSite = value;
                    RaisePropertyChanged("OfficialSite");
                }
            }
        }

        public Visibility OfficialSiteSP
        {
            get { return mOfficialSiteSP; }
            set 
            {
                mOfficialSiteSP = value;

                RaisePropertyChanged(() => OfficialSiteSP);
            }
        }

        public string CustomerServicePhone
        {
            get
            {
                return mCustomerServicePhone;
            }
            set
            {
                if ((value != String.Empty) && (value != null))
                {
                    mCustomerServicePhone = value;
                    RaisePropertyChanged("CustomerServicePhone");
                }
            }
        }

        public Visibility CustomerServicePhoneSP
        {
            get { return mCustomerServicePhoneSP; }
            set 
            { 
                mCustomerServicePhoneSP = value;
                RaisePropertyChanged("CustomerServicePhoneSP");
            }
        }

        public Visibility QRCodeVisible
        {
            get { return mQRCodeVisible; }
            set 
            { 
                mQRCodeVisible = value;
                RaisePropertyChanged("QRCodeVisible");
            }
        }

        public Visibility EmailInfoVisible
        {
            get { return emailInfoVisible; }
            set
            {
                emailInfoVisible = value;
                RaisePropertyChanged("EmailInfoVisible");
            }
        }

        public Visibility EmailOperateVisible
        {
            get { return emailOperateVisible; }
            set
            {
                emailOperateVisible = value;
                RaisePropertyChanged("EmailOperateVisible");
            }
        }

        public Visibility EmailVerifyVisible
        {
            get { return emailVerifyVisible; }
            set
            {
                emailVerifyVisible = value;
                RaisePropertyChanged("EmailVerifyVisible");
            }
        }

        public bool EnableNemoLive
        {
            get { return mEnableNemoLive; }
            set
            {
                mEnableNemoLive = value;
                RaisePropertyChanged("EnableNemoLive");
            }
        }

        public bool EnableShareCenter
        {
            get { return mEnableShareCenter; }
            set
            {
                mEnableShareCenter = value;
                RaisePropertyChanged("EnableShareCenter");
            }
        }

        public BitmapImage RoundImage
        {
            get
            {
                return mRoundImage;
            }
            set
            {
                if (value != null)
                {
                    mRoundImage = value;
                    RaisePropertyChanged("RoundImage");
                }
            }
        }

        public BitmapImage ImgBusinessLogoSmall
        {
            get
            {
                return mBusinessLogoSmall;
            }
            set
            {
                if (value != null)
                {
                    mBusinessLogoSmall = value;
                    RaisePropertyChanged("ImgBusinessLogoSmall");
                }
            }
        }

        /// <summary>
        /// Null is ignored. Every other assignment raises BusinessName, including the fallback
        /// cases handled below.
        /// </summary>
        public string BusinessName
        {
            get
            {
                return mBusinessName;
            }
            set
            {
                if (value != null)
                {
                    mBusinessName = value;
                    // An empty name falls back to the title resource for "TorreRaClient". Other
                    // keys reload it from AppUIManager, which sets this property again; an empty
                    // name there is kept, so the two don't call each other.
                    if(String.IsNullOrEmpty(value))
                    {
                        if (VersionUtil.CustomerizedKey == "TorreRaClient")
                        {
                            mBusinessName = System.Windows.Application.Current.FindResource("UserWindowTitle") as string;
                        }
                        else if (!String.IsNullOrEmpty(AppUIManager.GetManager().BusinessName))
                        {
                            GetBusunessName();
                        }
                    }
                    RaisePropertyChanged("BusinessName");
                }
            }
        }

        public string UserDisplayName
        {
            get
            {
                return mUserDisplayName;
            }
            set
            {
                if (value != null && !value.Equals(mUserDisplayName))
                {
                    mUserDisplayName = value;
                    RaisePropertyChanged("UserDisplayName");
                }
            }
        }

        public string UserNumber
        {
            get
            {
                return mUserNumber;
            }
            set
            {
                if (value != null && !value.Equals(mUserNumber))
                {
                    mUserNumber = value;
                    RaisePropertyChanged("UserNumber");
                }
            }
        }

        /// <summary>
        /// Only a new, non-null URL triggers a fetch. The image returned at once is applied
        /// straight away. When the download completes, onCustomizedLogoDownloadCompleted decodes
        /// the file and applies it again.
        /// </summary>
        public string CustomizedEnterpriseLogoUrl
        {
            get
            {
                return customizedEnterpriseLogo4Desktop;
            }
            set
            {
                if (value != null)
                {
                    if (customizedEnterpriseLogo4Desktop != value)
                    {
                        customizedEnterpriseLogo4Desktop = value;
                        BitmapImage image = PortraitMgr.getInstance().getPortaitCustomization(customizedEnterpriseLogo4Desktop, onCustomizedLogoDownloadCompleted, false);
                        this.setLogo(image);
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the short logo, there is no unchanged-value check, so setting the same URL
        /// fetches again. The image goes to AboutVM.LoginLogo rather than to a property of this
        /// class.
        /// </summary>
        public string CustomizedEnterpriseLongLogoUrl
        {
            get
            {
                return customizedEnterpriseLongLogoUrl;
            }
            set
            {
                if (value != null)
                {
                    customizedEnterpriseLongLogoUrl = value;
                    BitmapImage image = PortraitMgr.getInstance().getPortaitCustomization(customizedEnterpriseLongLogoUrl, OnCustomizedLongLogoDownloadCompleted, false);
                    SetLongLogo(image);
                }
            }
        }

        /// <summary>
        /// Dispatcher.Invoke runs the decode and the assignment on the UI thread and blocks the
        /// calling thread until they finish.
        /// </summary>
        private void OnCustomizedLongLogoDownloadCompleted(string url, string localFileName)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                BitmapImage image = decodeImage(localFileName);
                SetLongLogo(image);
            });
        }

        /// <summary>
        /// Static because it only touches the AboutVM through ViewModelLocator. A failed assignment
        /// is logged rather than thrown.
        /// </summary>
        private static void SetLongLogo(BitmapImage image)
        {
            try
            {
                Locator.ViewModelLocator.Instance.AboutVM.LoginLogo = image;
            }
            catch (Exception e)
            {
                log.Warn("bad portrait image " + e);
            }
        }

        private void onCustomizedLogoDownloadCompleted(String arg1, String localFileName)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                BitmapImage image = decodeImage(localFileName);
                this.setLogo(image);
            });
        }

        private void setLogo(BitmapImage image)
        {
            try
            {
                ImgBusinessLogoSmall = image;
            }
            catch (Exception e)
            {
                log.Warn("bad portrait image " + e);
            }
        }


        /// <summary>
        /// The log's image field prints True when no image came back at once; the download callback
        /// may supply it later.
        /// </summary>
        public void updateProfilePicture(String url)
        {
            BitmapImage image = PortraitMgr.getInstance().getPortait(url, onUserIamgeDownloadCompleted, true);

            log.Info(String.Format("updateProfilePicture, url={0}, image:{1}", url, image == null));

            this.setUserPortrait(image);

        }

        /// <summary>
        /// Copies the display name and the phone without its prefix, then loads the avatar. It then
        /// asks for the share-code info using the full phone number with prefix, and ShareCode
        /// receives that reply.
        /// </summary>
        public void onUserProfileChanged(UserProfile userProfile)
        {
            if (userProfile != null)
            {
                this.UserDisplayName = userProfile.displayName;
                String tmp = userProfile.cellPhone;
                // Strips everything up to the first '-'. For example, "44-12345" becomes "12345",
                // and a number without '-' is kept whole. A null cellPhone makes IndexOf throw.
                int index = tmp.IndexOf('-');
                if (-1 != index)
                {
                    tmp = tmp.Substring(index + 1);

                }
                this.UserNumber = tmp;
                BitmapImage image = PortraitMgr.getInstance().getPortait(userProfile.profilePicture, onUserIamgeDownloadCompleted, true);
                this.setUserPortrait(image);//把他的头像进行了加载放到round里面        
            }
            if (userProfile != null)
            {
                NemoServiceFactory.getNemoService()?.restGetShareCodeInfo(userProfile.cellPhone);
            }
        }


        /// <summary>
        /// A logout request is sent only when a user number is known. Local state is reset in
        /// either case.
        /// </summary>
        public void logout()
        {

            if (!mUserNumber.Equals(String.Empty))
            {
                log.Info("logout for " + mUserNumber);
                NemoServiceFactory.getNemoService()?.restLogout(mUserNumber);
            }
            else
            {
                log.Warn("logout error due to empty user name");
            }
            this.reset();
        }


        private void onUserIamgeDownloadCompleted(String url, string localFileName)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                BitmapImage image = decodeImage(localFileName);
                this.setUserPortrait(image);
            });
        }

        /// <summary>
        /// Returns the default contact image when the path is blank, the file is missing or the
        /// file is empty. Otherwise it builds a BitmapImage from the absolute path and falls back
        /// to the default if construction throws.
        /// </summary>
        private BitmapImage decodeImage(string fileName)
        {
            BitmapImage image = (BitmapImage)Application.Current.FindResource("imageDefaulContact104");
            // The file is read in full twice just to test its length, so large files are read two
            // extra times before decoding.
            if (!string.IsNullOrWhiteSpace(fileName)
                && File.Exists(fileName)
                && File.ReadAllBytes(fileName) != null
                && File.ReadAllBytes(fileName).Length > 0)
            {
                try
                {
                    image = new BitmapImage();
                    image.BeginInit();
                    image.UriSource = new Uri(fileName, UriKind.Absolute);
                    image.EndInit();
                }
                catch (System.Exception e)
                {
                    log.Warn("fail to decode image after download " + fileName,e);
                    image = (BitmapImage)Application.Current.FindResource("imageDefaulContact104");
                }
            }

            return image;
        }

        /// <summary>
        /// RoundImage ignores null, so a failed lookup keeps the current portrait.
        /// </summary>
        private void setUserPortrait(BitmapImage image)
        {
            try
            {
                this.RoundImage = image;

            }
            catch (Exception e)
            {
                log.Warn("bad portrait image " + e);
            }
        }

        /// <summary>
        /// No change notification, so bindings to this value do not refresh when it is set.
        /// </summary>
        public bool InCallVideoMute
        {
            get
            {
                return isInCallVideoMute;
            }
            set
            {
                isInCallVideoMute = value;
            }
        }
        /// <summary>
        /// Each set, even an unchanged one, asks CallSessionVM to recompute the receive-annotation
        /// button. IsCVStatEnableAnno does the same.
        /// </summary>
        public bool IsRosterEnableAnno
        {
            get
            {
                return mIsRosterEnableAnno;
            }
            set
            {
                mIsRosterEnableAnno = value;
                ViewModelLocator.Instance.CallSessionVM.TriggerUpdateRecvAnnoButtonState();
            }
        }
        public bool IsCVStatEnableAnno
        {
            get
            {
                return mIsCVStatEnableAnno;
            }
            set
            {
                mIsCVStatEnableAnno = value;
                ViewModelLocator.Instance.CallSessionVM.TriggerUpdateRecvAnnoButtonState();
            }
        }
        public int NetWorkIndicateLevel { get; set; }
        /// <summary>
        /// Only positive pids are stored. Moving from one positive pid to a different one first
        /// switches the annotation toolbar. For example, -1→5 just stores, 5→7 switches and then
        /// stores, and 7→0 is ignored.
        /// </summary>
        public int CurContentSendPid
        {
            get
            {
                return mCurContentSendPid;
            }
            set
            {
                if (value > 0)
                {
                    if (mCurContentSendPid != value)
                    {
                        if (mCurContentSendPid > 0)
                        {
                            AppUIState.getIntance().AnnotationWindow.SwitchToobar();
                        }
                        mCurContentSendPid = value;
                    }
                }

            }
        }

        public Rectangle Rect { get; set; }
        public Rectangle RectAnotation { get; set; }

        /// <summary>
        /// Stops the primary local camera, clears the dual-stream sharing type, closes the
        /// registration window and clears both content flags.
        /// </summary>
        public void ResetCallSessionSta()
        {
            NemoServiceFactory.getNemoService()?.StopCamera(WinXYSDK.VideoCaptureOrdinalManaged.kLocalPrimary);
            AppUIState.getIntance().UIDualStreamSharingType = UIDualStreamSharingType.NONE;
            AppUIState.getIntance().CloseRegistrationWindow();

            IsContentRecv = IsContentSnd = false;
        }


        public int CanBeCalledIndex
        {
            get
            {
                return mCanBeCalledIndex;
            }
            set
            {
                mCanBeCalledIndex = value;
                RaisePropertyChanged(() => CanBeCalledIndex);
            }
        }

        public String MeetingPeopleNumber
        {
            get
            {
                return this.mMeetingPeopleNumber;
            }
            set
            {
                mMeetingPeopleNumber = value;
                RaisePropertyChanged("MeetingPeopleNumber");
            }
        }

        #region "Advanced Settings"
        /// <summary>
        /// Plain flags with no change notification, read and written by settings code.
        /// </summary>
        public bool EnabledAEDumper
        {
            get
            {
                return this.enabledAEDumper;
            }
            set
            {
                this.enabledAEDumper = value;
            }
        }

        public bool IsAEDump
        {
            get
            {
                return this.isAEDump;
            }
            set
            {
                this.isAEDump = value;
            }
        }

        /// <summary>
        /// Built from AppPathUtils.GetAppDataPath() plus a fixed subfolder. For example, a data
        /// path "D:\d" gives "D:\d\AEDumper".
        /// </summary>
        public string AEDumperPath
        {
            get
            {
                return AppPathUtils.GetAppDataPath() + "\\AEDumper";
            }
        }

        public string AEDumperUploadPath
        {
            get
            {
                return AppPathUtils.GetAppDataPath() + "\\AEDumperUpload";
            }
        }

        public string AEDumperSavePath
        {
            get
            {
                // Ends with a separator, so file names can be appended directly. Continuing the
                // example, this gives "D:\d\AEDumper\audiodump.save\".
                return AEDumperPath + "\\audiodump.save\\";
            }
        }

        #endregion "Advanced Settings"

        #region "MediaList"

        /// <summary>
        /// Logged on every set but not raised, so bindings to this value do not refresh.
        /// </summary>
        public UILayoutContentRecvMode ContentRecvLayoutMode
        {
            get
            {
                return this.mContentRecvLayoutMode;
            }
            set
            {
                this.mContentRecvLayoutMode = value;
                log.Info("ContentRecvLayoutMode : " + mContentRecvLayoutMode.ToString());
            }
        }

        #endregion "MediaList"

        #region "File Sharing"
        /// <summary>
        /// Every set, even with an unchanged value, is pushed to the service through
        /// setActiveContent.
        /// </summary>
        public bool SharingLocalContent
        {
            get
            {
                return this.mSharingLocalContent;
            }
            set
            {
                this.mSharingLocalContent = value;
                
                NemoServiceFactory.getNemoService()?.setActiveContent(value);
            }
        }


        #endregion "File Sharing"

        #region "Desktop Sharing"
        /// <summary>
        /// Each new layout asks the FECC window to refresh the device capability of the current
        /// pid, so AppUIState.FECCWindow must exist when this is set.
        /// </summary>
        public UILayoutResultElementManaged ActiveLayoutInfo
        {
            get
            {
                return mActiveLayoutInfo;
            }
            set
            {
                mActiveLayoutInfo = value;
                AppUIState.getIntance().FECCWindow.updatePidDevCapability();
            }
        }
        /// <summary>
        /// Read from the service on first access and cached. If no service is available, the cache
        /// stays null and reading Value throws InvalidOperationException.
        /// </summary>
        public bool EnableEnteringTone
        {
            get
            {
                if( enableEnteringTone == null)
                    enableEnteringTone = NemoServiceFactory.getNemoService()?.getEnteringTone();
                return enableEnteringTone.Value;

            }
            set
            {
                // A bool compared with a null cache counts as different, so a set before any read
                // writes to the database.
                if (value != enableEnteringTone)
                    NemoServiceFactory.getNemoService()?.dbUpdateEnteringTone(value);
                this.enableEnteringTone = value;
            }
        }


        /// <summary>
        /// Stored through the service as the string form of a bool. A missing, unparsable or
        /// unreachable value parses to false, so after the first read the cache is non-null.
        /// </summary>
        public bool EnableShowToolbarIncall
        {
            get
            {
                if (enableShowToolbarIncall == null)
                {
                    bool _state = false;
                    string _str = NemoServiceFactory.getNemoService()?.dbGetCommonStringInfo("enableShowToolbarIncall");
                    bool.TryParse(_str, out _state);
                    enableShowToolbarIncall = _state;
                }
                return enableShowToolbarIncall.Value;
            }
            set
            {
                // Writes "True" or "False" only when the value differs from the cache. As with the
                // entering tone, a set before any read is written.
                if (value != enableShowToolbarIncall)
                    NemoServiceFactory.getNemoService()?.dbUpdateCommonStringInfo("enableShowToolbarIncall", value.ToString());

                enableShowToolbarIncall = value;
                log.Info("enableShowToolbarIncall: " + value.ToString());
            }
        }

        #endregion "Desktop Sharing"

        /// <summary>
        /// The endpoint scalar runs from 0 to 1 and is shown as a percentage truncated toward zero;
        /// for example, 0.537 reads as 53. With no service the value reads as 0.
        /// </summary>
        public int SpkVolumnValue
        {      
            get
            {
                float? value = NemoServiceFactory.getNemoService()?.GetSpeakerEndpointVolumeScaler();
                return value.HasValue ? (int)(value * 100) : 0;
            }

            set
            {
                // The reverse mapping: for example, 53 becomes 0.53f. The setter raises nothing;
                // OnAudioVolumeChanged raises the change when the device reports it.
                NemoServiceFactory.getNemoService()?.SetSpeakerEndpointVolumeScaler((float)(value / 100D));
            }
   
        }
    
        public int MicVolumnValue
        {
            get
            {
                float? value = NemoServiceFactory.getNemoService()?.GetMicEndpointVolumeScaler();
                return value.HasValue ? (int)(value * 100) : 0;
            }

            set
            {
                NemoServiceFactory.getNemoService()?.SetMicEndpointVolumeScaler((float)(value / 100D));
            }

        }

        /// <summary>
        /// Recording devices refresh the microphone value. Every other device type refreshes the
        /// speaker value.
        /// </summary>
        public void OnAudioVolumeChanged(AudioDeviceTypeManaged devType)
        {
            if (devType == AudioDeviceTypeManaged.kAudioRecording)
            {
                this.RaisePropertyChanged("MicVolumnValue");
            }
            else
            {
                this.RaisePropertyChanged("SpkVolumnValue");
            }
        }

        public ObservableCollection<MediaFileInfo> MediaFilePlayList
        {
            get
            {
                return mMediaFilePlayList;
            }
            set
            {
                mMediaFilePlayList = value;
                RaisePropertyChanged("MediaFilePlayList");
            }
        }

        public void UpdateMediaFilePlayList()
        {
        }

        public float MeidaVolumeValue
        {
            get
            {
                return mMediaVolumeValue;
            }
            set
            {
                mMediaVolumeValue = value;
                RaisePropertyChanged("MeidaVolumeValue");
            }
        }

        /// <summary>
        /// Sets both password hints at the same time. In the non-strong branch both hints use the
        /// same resource text.
        /// </summary>
        public bool IsStrongPasswordMode
        {
            get
            {
                return this.mIsStrongPasswordMode;
            }
            set
            {
                this.mIsStrongPasswordMode = value;
                PasswordInputBoxHint = mIsStrongPasswordMode ? Res.GetString("StrongPwdRuleHintForChangePwd") :Res.GetString("inputPasswordEnhancementHint2");
                PasswordFormatErrorHint = mIsStrongPasswordMode ? Res.GetString("StrongPwdRuleHint") : Res.GetString("inputPasswordEnhancementHint2");
                this.RaisePropertyChanged("IsStrongPasswordMode");
            }
        }

        public String PasswordInputBoxHint
        {
            get
            {
                return this.mPasswordInputBoxHint;
            }
            set
            {
                this.mPasswordInputBoxHint = value;
                this.RaisePropertyChanged("PasswordInputBoxHint");
            }

        }

        public String PasswordFormatErrorHint
        {
            get
            {
                return this.mPasswordFormatErrorHint;
            }
            set
            {
                this.mPasswordFormatErrorHint = value;
                this.RaisePropertyChanged("PasswordFormatErrorHint");
            }
        }

        public string CurrentPassword
        {
            get
            {
                return this.mCurrentPassword;
            }
            set
            {
                this.mCurrentPassword = value;
                RaisePropertyChanged("CurrentPassword");
            }
        }

        public string NewPassword
        {
            get
            {
                return this.mNewPassword;
            }
            set
            {
                this.mNewPassword = value;
                RaisePropertyChanged("NewPassword");
            }
        }
        public string NewPasswordEnsure
        {
            get
            {
                return this.mNewPasswordEnsure;
            }
            set
            {
                this.mNewPasswordEnsure = value;
                RaisePropertyChanged("NewPasswordEnsure");
            }
        }

        /// <summary>
        /// A new conference also sets HaveNewSchedule and ScheduCanShow. HaveNewLive writes
        /// HaveNewSchedule too, so whichever is set last wins; for example, HaveNewConf=true
        /// followed by HaveNewLive=false leaves HaveNewSchedule false.
        /// </summary>
        public bool HaveNewConf
        {
            get
            {
                return this.mHaveNewConf;
            }
            set
            {
                this.mHaveNewConf = value;
                this.HaveNewSchedule = value;
                ScheduCanShow = value;
                RaisePropertyChanged("HaveNewConf");
            }
        }
        public bool HaveNewLive
        {
            get
            {
                return this.mHaveNewLive;
            }
            set
            {
                this.mHaveNewLive = value;
                this.HaveNewSchedule = value;
                RaisePropertyChanged("HaveNewLive");
            }
        }
        public bool HaveNewSchedule
        {
            get
            {
                return this.mHaveNewSchedule;
            }
            set
            {
                this.mHaveNewSchedule = value;
                RaisePropertyChanged("HaveNewSchedule");
            }
        }

        public bool NotifyCreateBusiness
        {
            get
            {
                return this.haveNotifyCreateBusiness;
            }
            set
            {
                this.haveNotifyCreateBusiness = value;
                RaisePropertyChanged("NotifyCreateBusiness");
            }
        }

        /// <summary>
        /// Raises on every set, including an unchanged value.
        /// </summary>
        public string CloudMeetingNum
        {
            get
            {
                return mCloudMeetingNum;
            }
            set
            {
                mCloudMeetingNum = value;
                RaisePropertyChanged("CloudMeetingNum");
            }
        }

        public string CloudMeetingShowText
        {

            get
            {
                return mCloudmeetingShowText;
            }
            set
            {
                mCloudmeetingShowText = value;
                RaisePropertyChanged("CloudMeetingShowText");
            }
        }

        /// <summary>
        /// Holds the cloud meeting resource without notifying bindings.
        /// </summary>
        public CloudMeetingResource CloudMeetingInfo
        {
            get
            {
                return mCloudMeetingNumVO;
            }
            set
            {
                mCloudMeetingNumVO = value;
            }
        }

        public string CloudMeetingCallPassword
        {
            get
            {
                return mCloudMeetingCallPassword;
            }
            set
            {
                if (value != null && !value.Equals(mCloudMeetingCallPassword))
                {
                    mCloudMeetingCallPassword = value;
                    RaisePropertyChanged("CloudMeetingCallPassword");
                }
            }
        }

        public string CloudMeetingHostPassword
        {
            get
            {
                return mCloudMeetingHostPassword;
            }
            set
            {
                if (value != null && !value.Equals(mCloudMeetingHostPassword))
                {
                    mCloudMeetingHostPassword = value;
                    RaisePropertyChanged("CloudMeetingHostPassword");
                }
            }
        }

        /// <summary>
        /// Tests the SOCKS5 settings. The port must parse as an int, or only a warning is logged.
        /// Loading is shown on the proxy window before the trimmed host, the port and the
        /// credentials are sent to validateSocksProxy.
        /// </summary>
        public ICommand ProxySocks5TestBtnCmd
        {

            get
            {
                if (mProxySocks5TestBtnCmd == null)
                    mProxySocks5TestBtnCmd = new RelayCommand(() =>
                    {
                        int port;
                        if (!int.TryParse(Socks5Port, out port))
                        {
                            log.Warn("invalid socks5 port");
                            return;
                        }
                        AppUIState.getIntance().ProxySetWindow.BeginLoading();

                        // A non-numeric or out-of-range port is not tested. The button is enabled only
                        // when both host and port are non-empty.
                        NemoServiceFactory.getNemoService()?.validateSocksProxy(Socks5Host.Trim(), port, Socks5Username, Socks5Password);
                    });
                return mProxySocks5TestBtnCmd;
            }
        }

        public string Socks5Host
        {

            get
            {
                return mSocks5Host;
            }
            set
            {
                mSocks5Host = value;
                CheckTextBtnEnable();
            }
        }

        public string Socks5Port
        {
            get
            {
                return mSocks5Port;
            }
            set
            {
                mSocks5Port = value;
                CheckTextBtnEnable();
            }
        }

        /// <summary>
        /// Enables the test button only when both the host and port strings are non-empty. A host
        /// of spaces counts as non-empty here and is trimmed only when the test runs.
        /// </summary>
        private void CheckTextBtnEnable()
        {
            if (!String.IsNullOrEmpty(Socks5Port) && !string.IsNullOrEmpty(Socks5Host))
            {
                ProxyTestEnabled = true;
            }
            else
            {
                ProxyTestEnabled = false;
            }
        }

        public bool ProxyTestEnabled
        {
            get
            {
                return mProxyTestEnabled;
            }
            set
            {
                mProxyTestEnabled = value;
                RaisePropertyChanged("ProxyTestEnabled");
            }
        }

        /// <summary>
        /// The proxy window grows to 645 when the credential fields are shown and returns to 487
        /// when they are hidden, a difference of 158.
        /// </summary>
        public bool Socks5AuthConnec
        {
            get
            {
                return mSocks5AuthConnec;
            }
            set
            {
                mSocks5AuthConnec = value;
                if (mSocks5AuthConnec)
                {
                    ProxySettingWindowHeight = 645;
                }
                else
                {
                    ProxySettingWindowHeight = 487;
                }
                RaisePropertyChanged("Socks5AuthConnec");
            }
        }

        public string Socks5Username
        {

            get
            {
                return mSocks5Username;
            }
            set
            {
                mSocks5Username = value;
                RaisePropertyChanged("Socks5Username");
            }
        }

        public string Socks5Password
        {

            get
            {
                return mSocks5Password;
            }
            set
            {
                mSocks5Password = value;
                RaisePropertyChanged("Socks5Password");
            }
        }

        public double ProxySettingWindowHeight
        {
            get
            {
                return mProxySettingWindowHeight;
            }
            set
            {
                mProxySettingWindowHeight = value;
                RaisePropertyChanged("ProxySettingWindowHeight");
            }
        }

        #region "Record"
        public ICommand Cb_record_sub1_checked
        {
            get
            {
                if (cb_record_sub1_checked == null)
                    cb_record_sub1_checked = new RelayCommand(() =>
                    {
                        int ca = 111;
                    });

                return cb_record_sub1_checked;
            }
        }

        public ICommand Cb_record_sub1_unchecked
        {
            get
            {
                if (cb_record_sub1_unchecked == null)
                {
                    cb_record_sub1_unchecked = new RelayCommand(() =>
                    {
                        int ca = 111;
                    });
                }
                return cb_record_sub1_unchecked;
            }
        }

        public ICommand Cb_record_sub2_checked
        {
            get
            {
                if (cb_record_sub2_checked == null)
                    cb_record_sub2_checked = new RelayCommand(() =>
                    {
                        int ca = 111;
                    });
                return cb_record_sub2_checked;
            }
        }

        public ICommand Cb_record_sub2_unchecked
        {
            get
            {
                if (cb_record_sub2_unchecked == null)
                {
                    cb_record_sub2_unchecked = new RelayCommand(() =>
                    {
                        int ca = 111;
                    });
                }
                return cb_record_sub2_unchecked;
            }
        }

        public ICommand Cb_record_sub3_checked
        {
            get
            {
                if (cb_record_sub3_checked == null)
                    cb_record_sub3_checked = new RelayCommand(() =>
                    {
                        int ca = 111;
                    });
                return cb_record_sub3_checked;
            }
        }

        public ICommand Cb_record_sub3_unchecked
        {
            get
            {
                if (cb_record_sub3_unchecked == null)
                {
                    cb_record_sub3_unchecked = new RelayCommand(() =>
                    {
                        int ca = 111;
                    });
                }
                return cb_record_sub3_unchecked;
            }
        }

        public ICommand Cb_record_sub4_checked
        {
            get
            {
                if (cb_record_sub4_checked == null)
                    cb_record_sub4_checked = new RelayCommand(() =>
                    {
                        int ca = 111;
                    });
                return cb_record_sub4_checked;
            }
        }

        public ICommand Cb_record_sub4_unchecked
        {
            get
            {
                if (cb_record_sub4_unchecked == null)
                {
                    cb_record_sub4_unchecked = new RelayCommand(() =>
                    {
                        int ca = 111;
                    });
                }
                return cb_record_sub4_unchecked;
            }
        }

        #endregion "Record"

        #region "Feedback"

        public String Feedback
        {
            get
            {
                return this.mFeedback;
            }
            set
            {
                if (value != null && !value.Equals(this.mFeedback))
                {
                    this.mFeedback = value;
                    this.RaisePropertyChanged("Feedback");
                }
            }
        }

        /// <summary>
        /// Null and unchanged values are ignored. GetBusunessName sets this to a resource text for
        /// most customer keys.
        /// </summary>
        public String CustomNemoNumberHint
        {
            get
            {
                return this.mCustomNemoNumberHint;
            }
            set
            {
                if (value != null && !value.Equals(this.mCustomNemoNumberHint))
                {
                    this.mCustomNemoNumberHint = value;
                    this.RaisePropertyChanged("CustomNemoNumberHint");
                }
            }
        }

        public String LogUploadProgress
        {
            get
            {
                return this.mLogUploadProgress;
            }
            set
            {
                this.mLogUploadProgress = value;
                this.RaisePropertyChanged("LogUploadProgress");
            }
        }

        /// <summary>
        /// Sends the feedback text with the log upload. The text is cut to its first 1024
        /// characters, and every '#' is then removed. For example, 1500 characters containing ten
        /// '#' in the first 1024 send 1014 characters. Empty feedback sends nothing.
        /// </summary>
        public void UploadLog()
        {
            if (this.Feedback.Length > 0)
            {
                string comment = Feedback;
                if (this.Feedback.Length > 1024)
                {
                    comment = Feedback.Substring(0, 1024);
                }
                // Removal happens after the cut, so the sent comment can be shorter than 1024
                // characters.
                comment = comment.Replace("#", "");
                log.Info("send feedback with comment " + comment);
                NemoServiceFactory.getNemoService()?.restUploadLog(comment);
            }
        }

        #endregion "Feedback"

        public string MyCloudMeetingName
        {
            get
            {
                return mMyCloudMeetingName;
            }
            set
            {
                if (value != null && !value.Equals(mMyCloudMeetingName))
                {
                    mMyCloudMeetingName = value;
                    RaisePropertyChanged("MyCloudMeetingName");
                }
            }
        }

        public string MyCloudMeetingNumber
        {
            get
            {
                return mMyCloudMeetingNumber;
            }
            set
            {
                if (value != null && !value.Equals(mMyCloudMeetingNumber))
                {
                    mMyCloudMeetingNumber = value;
                    RaisePropertyChanged("MyCloudMeetingNumber");
                }
            }
        }

        /// <summary>
        /// Acts only on a real change. Entering CAllStateFailToGetUrl starts the five-second reset
        /// timer, shows an error tip near the control of the current page and may log out an
        /// anonymous session. Any other new state stops the timer.
        /// </summary>
        public UserCallState CallState
        {
            get
            {
                return this.mCallState;
            }
            set
            {
                if (value != this.mCallState)
                {
                    this.mCallState = value;
                    this.RaisePropertyChanged("CallState");
                    if (this.mCallState == UserCallState.CAllStateFailToGetUrl)
                    {
                        startFailureStartTimer();

                        String str = System.Windows.Application.Current.TryFindResource("numberErrorTip") as String;
                        FrameworkElement popupTarget = null;
                        // Only the share-screen, add and host page routes have a tip target. On
                        // other routes the tip is skipped.
                        if (AppUIState.getIntance().ConfPageLabel == ConfPageRoute.ConfShareScreen)
                        {
                            popupTarget = AppUtils.FindChild<ComboBox>(AppUIState.getIntance().MainControlWindow, "comboCallHistory")?.FirstOrDefault();
                        }
                        else if (AppUIState.getIntance().ConfPageLabel == ConfPageRoute.ConfAddPage)
                        {
                            popupTarget = AppUtils.FindChild<ListBox>(AppUIState.getIntance().MainControlWindow, "ListBoxHistory")?.FirstOrDefault();
                        }
                        else if (AppUIState.getIntance().ConfPageLabel == ConfPageRoute.ConfHostPage)
                        {
                            popupTarget = AppUtils.FindChild<Border>(AppUIState.getIntance().MainControlWindow,
                                "LocationBdHost")?.SingleOrDefault();
                        }

                        if (popupTarget != null)
                        {
                            AppUIState.getIntance().popupNotify(str, popupTarget, 250, 3000, null, 14, 0.8, false);
                        }
                        // An anonymous session that is not an isLxLogin session is logged out when
                        // the number lookup fails, and the anonymous error hint is turned off.
                        if(AppUIState.getIntance().mAnonymousLogin && !AppUIState.getIntance().isLxLogin)
                        {
                            AppUIState.getIntance().Logout();
                            AppUIState.getIntance().SetAnonymousCallErrorHint(false);
                        }
                    }
                    else
                    {
                        stopFailureStartTimer();
                    }
                }
            }
        }

        /// <summary>
        /// A System.Timers.Timer with no SynchronizingObject raises Elapsed on a thread-pool
        /// thread. The reset of CallState and its change event therefore run off the UI thread.
        /// </summary>
        private System.Timers.Timer failureCleanTimer = null;

        /// <summary>
        /// Starts a one-shot timer unless one is already pending. The setter acts only on change,
        /// so the failure state cannot be entered again without first leaving it, and leaving it
        /// stops this timer.
        /// </summary>
        private void startFailureStartTimer()
        {
            if (failureCleanTimer == null)
            {
                failureCleanTimer = new System.Timers.Timer();
                failureCleanTimer.Elapsed += new System.Timers.ElapsedEventHandler(OnTimedFailureCleanEvent);
                failureCleanTimer.Interval = FAILURE_CLEAN_INTERVAL;
                // With AutoReset false, Elapsed fires once. Setting Enabled and calling Start both
                // start the same timer.
                failureCleanTimer.AutoReset = false;
                failureCleanTimer.Enabled = true;
                failureCleanTimer.Start();
            }
        }

        /// <summary>
        /// Returning to CallStateInit goes through the setter, which then calls
        /// stopFailureStartTimer, disposing the timer from within its own handler.
        /// </summary>
        private void OnTimedFailureCleanEvent(Object source, System.Timers.ElapsedEventArgs e)
        {
            this.CallState = UserCallState.CallStateInit;
        }

        /// <summary>
        /// Stops and disposes the timer and nulls the field, so the next failure creates a fresh
        /// timer.
        /// </summary>
        private void stopFailureStartTimer()
        {
            if (failureCleanTimer != null)
            {
                failureCleanTimer.Stop();
                failureCleanTimer.Close();
                failureCleanTimer = null;
            }
        }

        /// <summary>
        /// Acts only on a change. The connection tip is visible while disconnected. A disconnect
        /// hides the upgrade tip; a reconnect shows it only when NeedShowUpgradeTip is set and
        /// otherwise leaves it as it was.
        /// </summary>
        public bool ServerConnected
        {
            get
            {
                return mServerConnected;
            }
            set
            {
                if (value != this.mServerConnected)
                {
                    this.mServerConnected = value;
                    log.Info("ServerConnected " + this.ServerConnected.ToString());
                    this.RaisePropertyChanged("ServerConnected");
                    // This setter routes the value to the first-level or secondary page flag
                    // according to the current main-window page.
                    this.ShowNetserverconnectedTip = mServerConnected ? Visibility.Collapsed : Visibility.Visible;

                    if (!this.mServerConnected) // check server conn first
                    {
                        ShowUpgradeTip = Visibility.Collapsed;
                    }
                    else
                    {
                        if (this.NeedShowUpgradeTip)
                        {
                            ShowUpgradeTip = Visibility.Visible;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Takes the first permanent room in the list as the user's own meeting room. It copies the
        /// room's name, number and password and maps the room's recording options to visibilities.
        /// Null entries are skipped. If no room is permanent, nothing changes.
        /// </summary>
        public void onCloudMeetingListChanged(List<CloudMeetingRoom> rooms, RestAPIResults err)
        {
            if (rooms == null)
            {
                log.Error("onCloudMeetingListChanged rooms is nul, error: " + err);
            }
            else
            {
                foreach (CloudMeetingRoom room in rooms)
                {
                    if (room == null)
                        continue;
                    // The loop breaks after the first permanent room, so any later permanent rooms
                    // are ignored. room.configDisplays is read without a null check.
                    if (room.permanent)
                    {
                        this.MyCloudMeetingName = room.displayName;
                        this.MyCloudMeetingNumber = room.meetingNumber;
                        mMyCloudMeetingPassword = room.password;
                        //设置录制
                        ShowAllowMultipleRecord = room.configDisplays.multipleRecord?Visibility.Visible: Visibility.Collapsed;
                        AllSeparateRecord = room.configDisplays.allowSeparateRecord ? Visibility.Visible : Visibility.Collapsed;
                        AllAudioSeparateRecord = room.configDisplays.separateRecordAudio ? Visibility.Visible : Visibility.Collapsed;
                        ShowForceRecord = room.configDisplays.forceRecord ? Visibility.Visible : Visibility.Collapsed;

                        break;
                    }
                }
            }
        }

        public CallUrlInfoResponse CallUrlInfo{ get; set; }
        /// <summary>
        /// Handles the number lookup that follows a dial. A failed lookup sets the failure state. A
        /// content-only share to a soft client shows a message. A meeting-manager dial opens the
        /// manager window. Any other dial places the call, taking a room password from local
        /// sources or prompting for one.
        /// </summary>
        public void onCallUrlInfo(CallUrlInfoResponse info, UIDialType dialType, RestAPIResults err)
        {
            // A null reply means the lookup failed. In live mode the main control window is
            // reopened as well.
            if (info == null)
            {
                log.Error("onCallUrlInfo info is null, err: " + err);
                this.CallState = UserCallState.CAllStateFailToGetUrl;
                if (AppUIState.getIntance().CallSessionMode == UICallSessionMode.NemoLive)
                {
                    AppUIState.getIntance().OpenMainControlWindow();
                }
            }
            else
            {
                // A soft-client target cannot receive a content-only share, so a message is shown
                // and no call is placed. If the history combo box is not found, the message is
                // anchored to the window.
                if (info.deviceType.Equals("SOFT") && dialType == UIDialType.ContentOnly)
                {
                    String header = System.Windows.Application.Current.TryFindResource("shareContent").ToString().Replace("？", "");
                    String content = System.Windows.Application.Current.TryFindResource("notSupportContentOnlyPhone").ToString();
                    var target = AppUtils.FindChild<ComboBox>(AppUIState.getIntance().MainControlWindow, "comboCallHistory")?.FirstOrDefault();
                    if (target != null)
                    {
                        CustomMessageBox.Show(header, content, target, false, -200);
                    }
                    else
                    {
                        CustomMessageBox.Show(header, content, AppUIState.getIntance().MainControlWindow, false, 300);
                    }
                }
                else if (info.numberType != null && !"UNKNOWN".Equals(info.numberType))
                {
                    // Takes the part before '@'; for example, "12345@host" gives "12345". A
                    // callUrl with no '@' makes IndexOf return -1, and Substring then throws.
                    string number = info.callUrl.Substring(0, info.callUrl.IndexOf('@'));
                    EDeviceType type = EDeviceType.EDTUnknown;
                    // May rewrite both the number and the device type from the reply; the results
                    // are used for the rest of this method.
                    AppUtils.analysisDeviceType(info, ref number, ref type);
                    this.DeviceType = type;

                    // Anonymous sessions may not call app or unknown devices. The state goes to
                    // failure and nothing is dialed.
                    if (AppUIState.getIntance().mAnonymousLogin && (type == EDeviceType.EDTAPP || type == EDeviceType.EDTUnknown))
                    {
                        this.CallState = UserCallState.CAllStateFailToGetUrl;
                        log.Warn("anonymous login mode can not call app !");
                        return;
                    }
                    // A meeting-manager dial is accepted only for a conference-number reply. Any
                    // other type shows an invalid-number tip, anchored to the combo box only on
                    // the host page.
                    if (dialType == UIDialType.MeetingMgr)
                    {
                        if (!info.deviceType.Equals("CONFNO"))
                        {
                            String content = (string)System.Windows.Application.Current.TryFindResource("INVALID_NEMONO");
                            FrameworkElement popupTarget = null;
                            if (AppUIState.getIntance().ConfPageLabel == ConfPageRoute.ConfHostPage)
                            {
                                popupTarget = AppUtils.FindChild<ComboBox>(AppUIState.getIntance().MainControlWindow, "comboCallHistory")?.FirstOrDefault();
                            }

                            AppUIState.getIntance().popupNotify(content, popupTarget, 250, 3000, null, 14, 0.8, false);
                            return;
                        }

                        // The user owns the meeting when the reply's number equals their own
                        // permanent room number.
                        if (info.callNumber.Equals(GetInstance().MyCloudMeetingNumber))
                        {
                            AppUIState.getIntance().IsMeetingOwner = true;
                        }
                        else
                        {
                            AppUIState.getIntance().IsMeetingOwner = false;
                        }

                        AppUIState.getIntance().SetMeetingMgrDisplayName(info.displayName);
                        AppUIState.getIntance().SetMeetingRoomNumber(number);
                        AppUIState.getIntance().OpenMeetingMgrWindow(false, AppUIState.getIntance().IsMeetingOwner);
                    }
                    else
                    {
                        // The device id is formatted to a string. The reply's number is used when
                        // present, otherwise its callNumber.
                        AppUIState.getIntance().SelectedDevice = new DeviceInfo(String.Format("{0}", info.deviceId), info.displayName, (string.IsNullOrEmpty(info.number) ? info.callNumber : info.number), info.avatar, type, "", info.enablePwd);
                        // AudioVideo dials use audio-video mode. Every other dial type here is
                        // placed as content-only.
                        CallModeManaged mode = CallModeManaged.kAudioVideo;
                        if (dialType == UIDialType.AudioVideo)
                            mode = CallModeManaged.kAudioVideo;
                        else
                            mode = CallModeManaged.kContentOnly;

                        //bug 10298 allow pc window send short live id.
                        string shortLiveId = string.Empty;
                        // A live start or join sends the current live id. A call being recovered
                        // to the same number resends the live JSON stored for that recovery.
                        // Otherwise the value stays empty.
                        if (AppUIState.getIntance().CallSessionMode == UICallSessionMode.NemoLive && (AppUIState.getIntance().LiveAction.Equals("start") || AppUIState.getIntance().LiveAction.Equals("join")))
                        {
                            shortLiveId = AppUIState.getIntance().NemoLiveId;
                        }
                        else if ((AppUIState.getIntance().mAutoRecallInfo?.mRecoveryingCall ?? false) && callNumber == AppUIState.getIntance().mAutoRecallInfo?.mVcNumber)
                        {
                            shortLiveId = AppUIState.getIntance().mAutoRecallInfo?.mLiveInfoJson;
                        }

                        // For a password-protected room the password comes from, in order: the
                        // user's own room, a known cloud room with the same number, a
                        // scheduled-meeting password. If none is available, the user is prompted
                        // and no call is placed here.
                        if (info.enablePwd)
                        {

                            // The ?. guards a null room list; in that case target is null and the
                            // lookup falls through to the later sources.
                            List<CloudMeetingRoom> l = AppUIState.getIntance().cloudMeetingRooms;
                            CloudMeetingRoom target = l?.Where(r => r.meetingNumber.Equals(number)).FirstOrDefault();
                            if (mMyCloudMeetingNumber.Equals(number))
                            {
                                AppUIState.getIntance().MakeCall(info.callUrl, mode, "", shortLiveId, "", "", AppUIState.getIntance().CloudMeetingRoom.password, info.number);
                            }
                            else if (target != null)
                            {
                                AppUIState.getIntance().MakeCall(info.callUrl, mode, "", shortLiveId, "", "", target.password, info.number);
                            }
                            else if (!string.IsNullOrEmpty(AppUIState.getIntance().ScheduledPassword))
                            {
                                AppUIState.getIntance().MakeCall(info.callUrl, mode, "", shortLiveId, "", "", AppUIState.getIntance().ScheduledPassword, info.number);
                            }
                            else
                            {
                                AppUIState.getIntance().onValidatePassword(AppUIState.getIntance().SelectedDevice, info.callUrl);
                            }
                        }
                        else
                        {
                            // The display name is the reply's callNumber only for a conference
                            // number reached from a contact. In every other case it is the number
                            // the user dialed.
                            string displayName = (AppUIState.getIntance().EnterMeetingtype == ParticipateMeetingEnum.Contact) ? info.deviceType == "CONFNO" ? info.callNumber : GetInstance().callNumber : GetInstance().callNumber;
                            // These two dialed numbers are shown as typed, overriding the choice
                            // above.
                            if (callNumber == "188188" || callNumber == "288288")
                            {
                                displayName = callNumber;
                            }
                            AppUIState.getIntance().MakeCall(info.callUrl, mode, "", shortLiveId, "", "", "", displayName);
                        }
                    }
                }
                else
                {
                    // A null or "UNKNOWN" number type is treated as a failed lookup.
                    log.Error("onCallUrlInfo numberType: " + info.numberType + " is error");
                    this.CallState = UserCallState.CAllStateFailToGetUrl;

                }
            }
        }
 
        public BitmapImage IncomingDeviceImage
        {
            get
            {
                return this.mIncomingDeviceImage;
            }
            set
            {
                if (value != null)
                {
                    this.mIncomingDeviceImage = value;
                    this.RaisePropertyChanged("IncomingDeviceImage");
                }

            }
        }

        public String IncomingDeviceName
        {
            get
            {
                return this.mIncomingDeviceName;
            }
            set
            {
                if (value != null)
                {
                    this.mIncomingDeviceName = value;
                    this.RaisePropertyChanged("IncomingDeviceName");
                }

            }
        }

        /// <summary>
        /// Null is ignored and no change is raised, so bindings read the configs only when they
        /// next query the property.
        /// </summary>
        public ClientConfigs ClientConfigs
        {
            get
            {
                return mClientConfigs;
            }
            set
            {
                if (value != null)
                {
                    mClientConfigs = value;
                }
            }
        }

        public bool RecordSettingVisible
        {
            get
            {
                return this.mRecordSettingVisible;
            }
            set
            {
                this.mRecordSettingVisible = value;
                this.RaisePropertyChanged("RecordSettingVisible");
            }
        }

        public bool ShowLive
        {
            get
            {
                return this.mShowLive;
            }
            set
            {
                this.mShowLive = value;
                this.RaisePropertyChanged("ShowLive");
            }
        }

        public Visibility ServiceInfoVisible
        {
            get
            {
                return this.serviceInfoVisible;
            }
            set
            {
                this.serviceInfoVisible = value;
                this.RaisePropertyChanged("ServiceInfoVisible");
            }
        }

        private bool mShowLive;
        /// <summary>
        /// The default Visibility value is Visible, so the server-address and 400-number options
        /// start shown unless set otherwise.
        /// </summary>
        private Visibility mShowServerAddress;
        public Visibility ShowServerAddress
        {
            get
            {
                return this.mShowServerAddress;
            }
            set
            {
                this.mShowServerAddress = value;
                this.RaisePropertyChanged("ShowServerAddress");
            }
        }

        public Visibility SetProxyVisible
        {
            get
            {
                return this.setProxyVisible;
            }
            set
            {
                this.setProxyVisible = value;
                this.RaisePropertyChanged("SetProxyVisible");
            }
        }

        public double EMailInputtextWidth
        {
            get
            {
                return this.eMailtextWidth;
            }
            set
            {
                this.eMailtextWidth = value;
                this.RaisePropertyChanged("EMailInputtextWidth");
            }
        }

        private Visibility mShow400Number;
        /// <summary>
        /// For three customer keys the getter forces Collapsed on every read, whatever was last
        /// set; for other keys it returns the stored value.
        /// </summary>
        public Visibility Show400number
        {
            get
            {
                if (VersionUtil.CustomerizedKey.Equals("renledex"))
                {
                    this.mShow400Number = Visibility.Collapsed;
                }
                else if (VersionUtil.CustomerizedKey.Equals("Welratix")
                 || VersionUtil.CustomerizedKey.Equals("melmerix"))
                {
                    mShow400Number = Visibility.Collapsed;
                }
                return this.mShow400Number;
            }
            set
            {
                this.mShow400Number = value;
                this.RaisePropertyChanged("Show400number");
            }
        }

        public bool ShowShareCenter
        {
            get
            {
                return this.mShowShareCenter;
            }
            set
            {
                this.mShowShareCenter = value;
                this.RaisePropertyChanged("ShowShareCenter");
            }
        }

        public bool ShowJoinMeeting
        {
            get
            {
                return this.mShowJoinMeeting;
            }
            set
            {
                this.mShowJoinMeeting = value;
                this.RaisePropertyChanged("ShowJoinMeeting");
            }
        }

        public bool ShowShareScreen
        {
            get
            {
                return this.mShowShareScreen;
            }
            set
            {
                this.mShowShareScreen = value;
                this.RaisePropertyChanged("ShowShareScreen");
            }
        }

        public bool ShowInviteMeeting
        {
            get
            {
                return this.mShowInviteMeeting;
            }
            set
            {
                // For "synoto" the value is dropped and no change is raised.
                if (VersionUtil.CustomerizedKey == "synoto")
                {

                }
                else
                {
                    this.mShowInviteMeeting = value;
                    this.RaisePropertyChanged("ShowInviteMeeting");
                }
            }
        }

        public bool ShowHostMeeting
        {
            get
            {
                return this.mShowHostMeeting;
            }
            set
            {
                this.mShowHostMeeting = value;
                this.RaisePropertyChanged("ShowHostMeeting");
            }
        }

        public bool ShowScheduleMeeting
        {
            get
            {
                return this.mShowScheduleMeeting;
            }
            set
            {
                // Behaves like ShowInviteMeeting: for one customer key the value is dropped and
                // nothing is raised.
                if (VersionUtil.CustomerizedKey == "synoto")
                {

                }
                else
                {
                    this.mShowScheduleMeeting = value;
                    this.RaisePropertyChanged("ShowScheduleMeeting");
                }
            }
        }


        public bool ShowCalendar
        {
            get
            {
                return this.mShowCalendar;
            }
            set
            {
                this.mShowCalendar = value;
                this.RaisePropertyChanged("ShowCalendar");
            }
        }

        public bool ShowResourcePlatform
        {
            get
            {
                return showResoutcePlat;
            }
            set
            {
                this.showResoutcePlat = value;
                this.RaisePropertyChanged("ShowResourcePlatform");
            }
        }

        /// <summary>
        /// No change notification is raised. ShowWhiteboard behaves the same way.
        /// </summary>
        public bool ShowRecordInCall
        {
            get
            {
                return this.mShowRecordInCall;
            }
            set
            {
                this.mShowRecordInCall = value;
            }
        }

        public bool ShowInviteCall
        {
            get
            {
                return this.mShowInviteCall;
            }
            set
            {
                this.mShowInviteCall = value;
                this.RaisePropertyChanged("ShowInviteCall");
            }
        }

        public bool ShowWhiteboard
        {
            get
            {
                return this.mShowWhiteboard;
            }
            set
            {
                this.mShowWhiteboard = value;
            }
        }

        public Visibility ShowRecordTip  //Client 10.1.0 clean this tip
        {
            get
            {
                return this.mShowRecordTip;
            }
            set
            {
            }
        }

        public bool ShowImageShare
        {
            get
            {
                return mShowImageShare;
            }
            set
            {
                mShowImageShare = value;
                RaisePropertyChanged("ShowImageShare");
            }
        }

        public bool ShowUserName
        {
            get
            {
                return this.mShowUserName;
            }
            set
            {
                this.mShowUserName = value;
                this.RaisePropertyChanged("ShowUserName");
            }
        }

        public bool ShowPassword
        {
            get
            {
                return this.mShowPassword;
            }
            set
            {
                this.mShowPassword = value;
                this.RaisePropertyChanged("ShowPassword");
            }
        }

        public bool ShowMailbox
        {
            get
            {
                return this.mShowMailbox;
            }
            set
            {
                this.mShowMailbox = value;
                this.RaisePropertyChanged("ShowMailbox");
            }
        }

        /// <summary>
        /// Stores the negation of what is assigned. For example, setting true makes the getter
        /// return false. EnableChangePassword and EnableChangeMail follow the same rule.
        /// </summary>
        public bool EnableChangeName
        {
            get
            {
                return this.mEnableChangeName;
            }
            set
            {
                this.mEnableChangeName = !value;
                this.RaisePropertyChanged("EnableChangeName");
            }
        }

        public bool EnableChangePassword
        {
            get
            {
                return this.mEnableChangePassword;
            }
            set
            {
                this.mEnableChangePassword = !value;
                this.RaisePropertyChanged("EnableChangePassword");
            }
        }

        public bool EnableChangeMail
        {
            get
            {
                return this.mEnableChangeMail;
            }
            set
            {
                this.mEnableChangeMail = !value;
                this.RaisePropertyChanged("EnableChangeMail");
            }
        }

        public bool EnableCreateLive
        {
            get
            {
                return mEnableCreateLive;
            }
            set
            {
                this.mEnableCreateLive = value;
                this.RaisePropertyChanged("EnableCreateLive");
            }
        }

        public bool EnableCreateMeeting
        {
            get
            {
                return mEnableCreateMeeting;
            }
            set
            {
                this.mEnableCreateMeeting = value;
                this.RaisePropertyChanged("EnableCreateMeeting");
            }
        }

        public bool EnableWindowSizeFollowup
        {
            get
            {
                return mEnableWindowSizeFollowup;
            }
            set
            {
                this.mEnableWindowSizeFollowup = value;
                this.RaisePropertyChanged("EnableWindowSizeFollowup");
            }
        }
     
        /// <summary>
        /// Turning high-resolution recording on shows its option. Turning it off hides and unchecks
        /// the option and asks the registered settings page to reapply its cloud-meeting
        /// configuration.
        /// </summary>
        public bool EnableHrRecord
        {
            get
            {
                return this.mEnableHrRecord;
            }
            set
            {
                this.mEnableHrRecord = value;
                HRECORD_Visible = System.Windows.Visibility.Visible;
                if (!value)
                {
                    HRECORD_Visible = System.Windows.Visibility.Collapsed;
                    HRECORD_Checked = false;
                    page?.SetCloudMeetingConfig();
                }
                   
                this.RaisePropertyChanged("EnableHrRecord");
            }
        }

        public System.Windows.Visibility HRECORD_Visible
        {
            get
            {
                return this.mHRECORD_Visible;
            }
            set
            {
                this.mHRECORD_Visible = value;
                this.RaisePropertyChanged("HRECORD_Visible");
            }
        }

        public bool HRECORD_Checked
        {
            get
            {
                return this.mHRECORD_Checked;
            }
            set
            {
                this.mHRECORD_Checked = value;
                this.RaisePropertyChanged("HRECORD_Checked");
            }
        }

        public Visibility ShowAllowMultipleRecord
        {
            get
            {
                return this.allowMulRecord;
            }
            set
            {
                this.allowMulRecord = value;
                this.RaisePropertyChanged("ShowAllowMultipleRecord");
            }   
        }
 
        public Visibility AllSeparateRecord
        {
            get
            {
                return this.sepRecord;
            }
            set
            {
                this.sepRecord = value;
                this.RaisePropertyChanged("AllSeparateRecord");
            }
        }

        public Visibility AllAudioSeparateRecord
        {
            get
            {
                return audioSepRecord;
            }
            set
            {
                audioSepRecord = value;
                RaisePropertyChanged("AllAudioSeparateRecord");
            }
        }
 
        public Visibility ShowForceRecord
        {
            get
            {
                return forceRecord;
            }
            set
            {
                this.forceRecord = value;
                this.RaisePropertyChanged("ShowForceRecord");
            }
        }

        /// <summary>
        /// Holds one page at a time; a later registration replaces the earlier one.
        /// </summary>
        public void registerCloudMeetingSettingPage(SettingsCloudMeetingPage p)
        {
            page = p;
        }
        /// <summary>
        /// Raised by the AccountStatus setter only when both of its checks pass.
        /// </summary>
        public event AccountStatusChanged AccountStatusChangedEvent;
        /// <summary>
        /// Every set is raised to bindings. The event fires only when IsMainWindowCheck is true and
        /// the local settings call for password-expiry handling.
        /// </summary>
        public AccountStatus AccountStatus
        {
            get
            {
                return this.mAccountStatus;
            }
            set
            {
                mAccountStatus = value;
                RaisePropertyChanged("AccountStatus");
                if (IsMainWindowCheck)
                {
                    if (AppUIState.getIntance().mLocalSetting.isNeedHandlePwdExpire)
                    {
                        AccountStatusChangedEvent?.Invoke(value);
                    }
                }
            }
        }

        /// <summary>
        /// Maps a number type to a default incoming-call picture. Any unmatched type, including
        /// null, gets the contact picture, because Equals on a literal with null returns false.
        /// </summary>
        public void SetDefaultIncomingImage(string numberType = "APP")
        {
            if ("NEMO".Equals(numberType))
            {
                IncomingDeviceImage = Application.Current.FindResource("imageNemoBG") as BitmapImage;
            }
            else if ("CONFERENCE".Equals(numberType))
            {
                IncomingDeviceImage = Application.Current.FindResource("imageDefaulConference") as BitmapImage;

            }
            else if ("H323".Equals(numberType))
            {
                IncomingDeviceImage = Application.Current.FindResource("imageH323BG") as BitmapImage;
            }
            else if ("BRUCE".Equals(numberType))
            {
                IncomingDeviceImage = Application.Current.FindResource("imageBruceBG") as BitmapImage;
            }
            else if ("TVBOX".Equals(numberType))
            {
                IncomingDeviceImage = Application.Current.FindResource("imageTvboxBG") as BitmapImage;
            }
            else if ("APP".Equals(numberType))
            {
                /* 本身不会有这个类型，为了保持习惯还是加上 */
                IncomingDeviceImage = Application.Current.FindResource("imageDefaulContact104") as BitmapImage;
            }
            else
            {
                IncomingDeviceImage = Application.Current.FindResource("imageDefaulContact104") as BitmapImage;
            }
        }

        /// <summary>
        /// A failed lookup or a null reply returns without opening any window. Otherwise the
        /// incoming-call window opens in its in-call form when a call is already active. The name,
        /// picture and remote avatar are then filled in.
        /// </summary>
        public void onIncomingCallUrlInfo(CallUrlInfoResponse urlInfo, RestAPIResults result)
        {
            if (result != RestAPIResults.NoError || urlInfo == null)
            {
                log.Info("onIncomingCallUrlInfo urlInfo is null or restApiResult is error : " + result);
                return;
            }
            else
            {
                if (GetInstance().ActiveCallSession != null)
                    AppUIState.getIntance().OpenIncomingCallWindow(true);
                else
                    AppUIState.getIntance().OpenIncomingCallWindow(false);

                // The session's own display name wins when it is non-empty; otherwise the reply's
                // name is used.
                IncomingDeviceName = string.IsNullOrEmpty(this.IncomingCallSession?.CallDisplayName) ? urlInfo.displayName : this.IncomingCallSession?.CallDisplayName;
                SetDefaultIncomingImage(urlInfo.numberType);
                AppUIState.getIntance().SetRemoteHeaderImage(urlInfo.avatar);
            }
        }

        /// <summary>
        /// Answers only a session that has managed call info and a call index other than -1;
        /// anything else is logged and ignored.
        /// </summary>
        private void AnswerIncomingCallExecute()
        {
            log.Info("AnswerIncomingCallExecute");
            // The field is read once, so the checks and the answer act on the same session even if
            // the property is reassigned meanwhile.
            CallSession incomingCallSession = this.IncomingCallSession;
            if (incomingCallSession != null && incomingCallSession.mCallInfoManaged != null && incomingCallSession.mCallIndex != -1)
            {
                AppUIState.getIntance().AnswerCall(incomingCallSession, true);
            }
            else
            {
                log.Warn("AnswerIncomingCallExecute invalid callIndex ");
            }
        }

        private bool CanAnswerIncomingCall()
        {
            return true;
        }

        public ICommand AnswerIncomingCall
        {
            get
            {
                return new RelayCommand(AnswerIncomingCallExecute, CanAnswerIncomingCall);
            }
        }

        /// <summary>
        /// Rejects the incoming call with the "SIG:486" reason when its index is valid, and logs
        /// otherwise. The incoming session is cleared in both cases.
        /// </summary>
        public void DropIncomingCallExecute()
        {
            log.Info("DropIncomingCallExecute");
            CallSession incomingCallSession = this.IncomingCallSession;
            if (incomingCallSession != null && incomingCallSession.mCallIndex != -1)
            {
                AppUIState.getIntance().RejectCall("SIG:486",
                    incomingCallSession.mCallIndex,
                    incomingCallSession?.mCallInfoManaged?.remoteURI,
                    incomingCallSession?.mCallInfoManaged?.append,
                    true,
                    false);
            }
            else
            {
                log.Warn("DropIncomingCallExecute invalid callIndex ");
            }
            this.IncomingCallSession = null;
        }

        private bool CanDropIncomingCall()
        {
            return true;
        }

        public ICommand DropIncomingCall
        {
            get
            {
                return new RelayCommand(DropIncomingCallExecute, CanDropIncomingCall);
            }
        }

        #region "AI"
        /// <summary>
        /// Acts only on a change. It toggles the face-detect button in CallSessionVM and raises no
        /// change of its own.
        /// </summary>
        public bool ShowFaceDetect
        {
            get
            {
                return this.showFaceDetect;
            }
            set
            {
                if (this.showFaceDetect == value)
                {
                    return;
                }
                else
                {
                    this.showFaceDetect = value;
                    if (this.showFaceDetect)
                    {
                        Locator.ViewModelLocator.Instance.CallSessionVM.BtnFaceDetectVisible = Visibility.Visible;
                    }
                    else
                    {
                        Locator.ViewModelLocator.Instance.CallSessionVM.BtnFaceDetectVisible = Visibility.Collapsed;
                    }
                }
            }
        }
        #endregion "AI"
        public string SoftWareVersion
        {
            get
            {
                return this.softwareCloudVersion;
            }
            set
            {
                this.softwareCloudVersion = value;
                RaisePropertyChanged("SoftWareVersion");
            }
        }

        /// <summary>
        /// Null is ignored and no change is raised. WebServerUrl behaves the same way.
        /// </summary>
        public string ClientIm
        {
            get
            {
                return this.clientIm;
            }
            set
            {
                if (value != null)
                    this.clientIm = value;
            }
        }

        public string WebServerUrl
        {
            get
            {
                return webServerUrl;
            }
            set
            {
                if (value != null)
                    this.webServerUrl = value;
            }
        }

        /// <summary>
        /// The CallState and ServerConnected setters run their side effects: the failure timer
        /// stops, and the connection tip is hidden if it was shown. The meeting number is set to
        /// empty, which its setter accepts.
        /// </summary>
        private void reset()
        {
            this.CallState = UserCallState.CallStateInit;
            this.ServerConnected = true;
            this.MyCloudMeetingNumber = string.Empty;
            // ClearDataManagerData writes fields directly, so bound history, selection and
            // schedule views get no change notification.
            this.ClearDataManagerData();
        }


        #region "AI"
        /// <summary>
        /// Ages each shown AI popup by one per call. A popup whose countdown has reached zero is
        /// hidden, reset to an expire of 3 and a session id of -1, and moved to the hidden pool.
        /// </summary>
        public void CheckAiParamExpire()
        {
            // Removal from the shown list is deferred to a second loop; removing inside the index
            // loop would shift the entries and skip one.
            temp.Clear();
            for (int i = 0; i < Locator.ViewModelLocator.Instance.CallSessionVM.mCurShowAiDisplayPopList.Count; i++)
            {
                AiDisplayPopWin display = Locator.ViewModelLocator.Instance.CallSessionVM.mCurShowAiDisplayPopList[i];
                // Post-decrement: a popup with expire 3 passes calls 1 to 3 (3→2→1→0) and is
                // hidden on call 4, unless something refreshes its expire first.
                if (display.expire-- <= 0)
                {
                    display.expire = 3;
                    display.callUri = string.Empty;
                    display.sessionId = -1;
                    display.FaceAreaPostion = null;
                    display.Hide();
                    temp.Add(display);
                    Locator.ViewModelLocator.Instance.CallSessionVM.mCurHideAiDisplayPop.Add(display);
                }
            }

            foreach (AiDisplayPopWin display in temp)
            {
                Locator.ViewModelLocator.Instance.CallSessionVM.mCurShowAiDisplayPopList.Remove(display);
            }

        }

        /// <summary>
        /// Hides at most one popup, the first that matches both the session id and the call URI,
        /// and resets it the same way as an expired one.
        /// </summary>
        public void ClearAiPopWindow(int sessionId, string callUri)
        {
            AiDisplayPopWin display = Locator.ViewModelLocator.Instance.CallSessionVM.mCurShowAiDisplayPopList.Where(r => r.sessionId == sessionId && r.callUri == callUri).FirstOrDefault();
            if (display != null)
            {
                display.expire = 3;
                display.callUri = string.Empty;
                display.sessionId = -1;
                display.FaceAreaPostion = null;
                display.Hide();
                Locator.ViewModelLocator.Instance.CallSessionVM.mCurHideAiDisplayPop.Add(display);
                Locator.ViewModelLocator.Instance.CallSessionVM.mCurShowAiDisplayPopList.Remove(display);
            }
        }
        /// <summary>
        /// Stores the parameters by call URI and requests user info for each detected face whose
        /// cached info is missing or marked needUpdate. It then refreshes all AI user displays,
        /// even while those requests are still pending.
        /// </summary>
        public void UpdateAiParam(AIParamManaged info)
        {
            if (info == null)
            {
                return;
            }
            mAiParam[info.callUri] = info;
            foreach (FacePositionInfo posInfo in info.positionVec)
            {
                // A faceId of -1 marks a position with no identified face, so no lookup is made
                // for it.
                if (posInfo.faceId != -1)
                {
                    AiUserInfoResponse aiUser = FindAiUserInfo(posInfo.faceId);
                    if (aiUser == null || aiUser.needUpdate)
                    {
                        NemoServiceFactory.getNemoService()?.restGetAiUserInfo(posInfo.faceId);
                        continue;
                    }
                }
            }
            Locator.ViewModelLocator.Instance.CallSessionVM.UpdateAllAiUserInfo(info);
        }
        
        public List<string> AiFaceDetecedPidList { get; set; }
        /// <summary>
        /// Asks CallSessionVM to refresh the face-detect pid list and then returns
        /// AiFaceDetecedPidList, whatever was last assigned to that property.
        /// </summary>
        public List<string> GetFaceDetectPids()
        {
            Locator.ViewModelLocator.Instance.CallSessionVM.UpdateFaceDetectdPids();
            return this.AiFaceDetecedPidList;
        }

        public bool CallLayoutAiOn
        {
            get
            {
                return Locator.ViewModelLocator.Instance.CallSessionVM.mCallLayoutAiOn;
            }
        }

        /// <summary>
        /// Returns null for an unknown id; UpdateAiParam treats null as a reason to fetch.
        /// </summary>
        public AiUserInfoResponse FindAiUserInfo(int userId)
        {
            if (mAiUserInfo.ContainsKey(userId))
            {
                return mAiUserInfo[userId];
            }
            else
                return null;
        }

        public AIParamManaged FindAiParam(string calluri)
        {
            if (mAiParam.ContainsKey(calluri))
            {
                return mAiParam[calluri];
            }
            else
                return null;
        }
        /// <summary>
        /// Overwrites any earlier entry with the same userId.
        /// </summary>
        public void UpdateAiUserInfo(AiUserInfoResponse info)
        {
            if (info == null || mAiUserInfo == null)
            {
                return;
            }
            else
                mAiUserInfo[info.userId] = info;
        }
        #endregion "AI"

        public String WhiteBoardownerName
        {
            get
            {
                return wbOweruser;
            }
            set
            {
                if (value != null && !value.Equals(wbOweruser))
                {
                    wbOweruser = value;
                    RaisePropertyChanged("WhiteBoardownerName");
                }
            }
        }

        /// <summary>
        /// Parses the whiteboard state JSON and shows its owner name. A missing or empty owner name
        /// shows empty. A parse exception is logged and skips the clearing step, so the previous
        /// name stays.
        /// </summary>
        internal void onWhiteboardStateChanged(WhiteboardStateInfoManaged info)
        {
            try
            {
                WhiteboardUrlData jsondata = JsonUtil.toObject(info.data, typeof(WhiteboardUrlData)) as WhiteboardUrlData;
                WhiteBoardownerName = string.Empty;
                if (jsondata != null)
                {
                    if (!string.IsNullOrEmpty(jsondata.ownerName))
                    {
                        WhiteBoardownerName = jsondata.ownerName;
                    }
                }
            }
            catch (Exception e)
            {
             log.Error("onWhiteboardStateChanged error,reason:" + e?.ToString());
            }
        }

        public System.Windows.Visibility ShowModifyPasswords
        {
            get
            {
                return this.showModify;
            }
            set
            {
                this.showModify = value;
                this.RaisePropertyChanged("ShowModifyPasswords");
            }

        }
  
        /// <summary>
        /// The existing comment covers the key-specific entry. The setter then assigns the
        /// collection, raises the change at once and decorates each row later on the dispatcher, so
        /// the first render may lack pictures and date text.
        /// </summary>
        public ObservableCollection<CallHistoryData> CallHistoryInfo
        {
            get
            {
                return callhistory;
            }
            set
            {
                if (VersionUtil.CustomerizedKey.Equals("valsaza"))
                {
                    // For the "valsaza" key a customer-center entry numbered 400100 is added when
                    // one is missing. An existing 188188 or 288288 entry is reused for it, so that
                    // entry's number and name are overwritten. The Add assumes value is not null.
                    CallHistoryData imgsec = value?.Where(r => r?.number.Equals("400100") ?? false)?.FirstOrDefault();
                    if (imgsec == null)
                    {
                        CallHistoryData sec = value?.Where(r => r?.number.Equals("188188") == true || r?.number.Equals("288288") == true).FirstOrDefault();
                        if (sec == null)
                        {
                            sec = new CallHistoryData();
                            sec.numberType = "CONFNO";
                            sec.callTime = (long)AppUtils.ConvertToUnixTimestamp(DateTime.Now);
                        }
                        sec.number = "400100";
                        string customCenter = System.Windows.Application.Current.TryFindResource("customCenter") as String;
                        sec.displayName = customCenter;
                        value.Add(sec);
                    }
                }
                callhistory = value;
                // callTime is in milliseconds since the Unix epoch in UTC. For example, 86400000
                // is midnight UTC on the second day after the epoch, shown in local time.
                DateTime start = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                // BeginInvoke queues the work, and the lambda reads the field when it runs. It
                // therefore decorates whatever collection is current at that moment, or nothing if
                // the field was cleared.
                System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (callhistory == null)
                        return;
                    foreach (CallHistoryData data in callhistory)
                    {
                        data.PeoplePicture = PortraitJH.getInstance().getPortait(data.avatar, data.id, onUserIamgeDownloadCompleted, true);
                        DateTime dt = start.AddMilliseconds(data.callTime).ToLocalTime();
                        // Calls from today show the short time; calls from yesterday show the
                        // "Yesterday" resource text; older calls show month and day, in a pattern
                        // chosen by the language setting.
                        if (dt.Date == DateTime.Today)
                        {
                            data.DateTime = dt.ToShortTimeString();
                        }
                        else if (dt.Date == DateTime.Today.AddDays(-1))
                        {
                            data.DateTime = System.Windows.Application.Current.TryFindResource("Yesterday") as string;
                        }
                        else
                        {
                            if (AppUtils.slanguage.Equals("EN"))
                            {
                                data.DateTime = dt.ToString("MM'/'dd");
                            }
                            else
                            {
                                data.DateTime = dt.ToString("M月dd日");
                            }

                        }
                        // These two numbers follow AppUIManager's service visibility. Only the
                        // first also gets the 188 avatar image.
                        if (!String.IsNullOrEmpty(data.number))
                        {
                            if (data.number.Equals("188188"))
                            {
                                data.HistoryVisiablity = AppUIManager.IsShowService188();
                                data.PeoplePicture = this.ImageAvatar188;
                            }
                            else if (data.number.Equals("288288"))
                            {
                                data.HistoryVisiablity = AppUIManager.IsShowService288();
                            }
                        }
                    }
                }));

                RaisePropertyChanged("CallHistoryInfo");
            }
        }

        /// <summary>
        /// Overload used for history rows. BeginInvoke queues the decode, unlike the Invoke used by
        /// the profile-picture callback.
        /// </summary>
        private void onUserIamgeDownloadCompleted(String url, string id, String localFileName)
        {
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                BitmapImage image = decodeImage(localFileName);
                this.setUserPortrait(url, id, image);
            }));
        }

        /// <summary>
        /// Finds the row for a downloaded avatar. It first matches both url and id, then url on
        /// rows with no id, then id alone. Only the first match receives the image.
        /// </summary>
        private void setUserPortrait(string url, string id, BitmapImage image)
        {
            CallHistoryData info = this.CallHistoryInfo?.Where(r => r.avatar != null && r.avatar.Equals(url) && r.id != null && r.id.Equals(id))?.FirstOrDefault();

            if (info == null) info = this.CallHistoryInfo?.Where(r => r.avatar != null && r.avatar.Equals(url) && r.id == null)?.FirstOrDefault();

            if (info == null) info = this.CallHistoryInfo?.Where(r => r.id != null && r.id.Equals(id))?.FirstOrDefault();

            if (info != null)
            {
                info.PeoplePicture = image;
            }
        }
        /// <summary>
        /// Parses the history JSON and puts the user's own meeting room first. An existing entry
        /// for the room is moved to the top; otherwise a new entry with a first-join button is
        /// created. The result replaces CallHistoryInfo, so the setter's decoration runs.
        /// </summary>
        public void onUpdateCallhistory(object resp)
        {
           

            if (resp != null)
            {
                // The response is cast to a string before parsing, so a non-string response throws
                // InvalidCastException.
                lstHistroy = (List<CallHistoryData>)JsonUtil.toObject((string)resp, typeof(List<CallHistoryData>));
                if (lstHistroy != null)
                {
                    log.Debug("onUpdateCallhistory:" + VellaLix.Utils.LogUtil.Base64Log(JsonUtil.toJson(lstHistroy)));
                       
                    CallHistoryData data = lstHistroy.Where(r => r.number == AppUIState.getIntance().CloudMeetingRoom.meetingNumber)?.FirstOrDefault();
                    
                    if (data != null)
                    {
                        lstHistroy.Remove(data);
                    }
                    else
                    {
                        data = new CallHistoryData();
                        data.number = AppUIState.getIntance().CloudMeetingRoom?.meetingNumber;
                        data.displayName = AppUIState.getIntance().CloudMeetingRoom?.displayName;
                        data.ShowFirstJoinButton = true;
                    }
                    data.IsMeetingRoomOwner = true;
                    // An entry is inserted only when the room number is known; a synthesized entry
                    // for a missing room is dropped.
                    if (data.number != null)
                    {
                        lstHistroy.Insert(0, data);
                    }
                    
                    CallHistoryInfo = new ObservableCollection<CallHistoryData>(lstHistroy);
                }
            }

        }
        /// <summary>
        /// Selecting a row copies its number into JoinMeetingNumber. Clearing the selection leaves
        /// the last number in place.
        /// </summary>
        public CallHistoryData SelectHistory
        {
            get
            {
                return selectitem;
            }
            set
            {
                selectitem = value;
                RaisePropertyChanged("SelectHistory");

                if (selectitem != null)
                {
                    JoinMeetingNumber = selectitem.number;
                }

            }
        }


        public String JoinMeetingNumber
        {
            get
            {
                return mJoinmeetingNumber;
            }
            set
            {
                mJoinmeetingNumber = value;
                RaisePropertyChanged("JoinMeetingNumber");
            }
        }
        /// <summary>
        /// Filters the history rows by visibility on the dispatcher. An empty filter shows every
        /// row, except that the two service numbers follow AppUIManager. Otherwise rows whose name
        /// and number both lack the text are hidden, and rows containing it are shown.
        /// </summary>
        public void CheckContains(string tempNumber)
        {
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                 // In this branch data.number is read without a null check, so a row with no
                 // number throws when Equals is called.
                 if (string.IsNullOrEmpty(tempNumber))
                {
                    if (CallHistoryInfo == null || CallHistoryInfo?.Count <= 0)
                    {
                        log.Warn("CallHistoryInfo is null");
                        return;
                    }
                    foreach (CallHistoryData data in CallHistoryInfo)
                    {
                        if (data.number.Equals("188188"))
                        {
                            data.HistoryVisiablity = AppUIManager.IsShowService188();
                        }
                        else if (data.number.Equals("288288"))
                        {
                            data.HistoryVisiablity = AppUIManager.IsShowService288();
                        }
                        else
                            data.HistoryVisiablity = true;
                    }
                }
                else
                {
                    // Rows with a null displayName or number are left out of both passes and keep
                    // their visibility. The pass that shows matches runs even when nothing is
                    // hidden.
                    var tempValue = CallHistoryInfo?.Where(r => r.displayName != null && !r.displayName.Contains(tempNumber) && r.number != null && !r.number.Contains(tempNumber))?.ToList();
                    if (tempValue == null || tempValue?.Count <= 0)
                    {
                        log.Warn("tempValue is null");
                    }
                    else
                    {
                        foreach (CallHistoryData data in tempValue)
                        {
                            data.HistoryVisiablity = false;
                        }
                    }
                    // && binds tighter than ||, so a row matches when a non-null name contains the
                    // text or a non-null number does. Contains is case-sensitive; for example,
                    // "12" matches the number "5123".
                    var tempInvalue = CallHistoryInfo?.Where(r => r.displayName != null && r.displayName.Contains(tempNumber) || r.number != null && r.number.Contains(tempNumber))?.ToList();
                    if (tempInvalue == null || tempInvalue?.Count <= 0)
                    {
                        log.Warn("tempInvalue is null");
                        return;
                    }
                    foreach (CallHistoryData data in tempInvalue)
                    {
                        data.HistoryVisiablity = true;
                    }
                }
            }));

        }
        /// <summary>
        /// Fixes the call type to audio-video before preparing the call.
        /// </summary>
        public void JoinMeeting(string number)
        {
            AppUIState.getIntance().CallType = UIDialType.AudioVideo;
            AppUIState.getIntance().PrepareToMakeCall(number, false, true);
        }
        public bool PopisOpend
        {
            get
            {
                return this.popIsopen;
            }
            set
            {
                this.popIsopen = value;
                RaisePropertyChanged("PopisOpend");
            }
        }
    
        /// <summary>
        /// Mirrors the value to the flag of the current page: secondary pages for conferences and
        /// settings, first-level pages for contacts and folders. Changing page later does not
        /// re-route the value.
        /// </summary>
        public Visibility ShowNetserverconnectedTip
        {
            get
            {

                return this.showNetserverConnected;
            }
            set
            {
                switch (AppUIState.getIntance().MainWindowLabel)
                {
                    case MainWindowRoute.ConferencesPage:
                    case MainWindowRoute.SettingsPage:
                        SecondaryPageNetserverStatus = value;
                        break;
                    case MainWindowRoute.ContactsPage:
                    case MainWindowRoute.FoldersPage:
                        FirstLevelPageNetserverStatus = value;
                        break;
                    default:
                        break;
                }
                this.showNetserverConnected = value;
                this.RaisePropertyChanged("ShowNetserverconnectedTip");
            }

        }

        /// <summary>
        /// The two page-level flags are exclusive. Setting one Visible collapses the other. For
        /// example, showing the tip on the contacts page clears the secondary-page tip.
        /// </summary>
        public Visibility SecondaryPageNetserverStatus
        {
            get
            {
                return this.pageRouteNetserverStatus;
            }
            set
            {
                this.pageRouteNetserverStatus = value;
                if (pageRouteNetserverStatus == Visibility.Visible)
                {
                    FirstLevelPageNetserverStatus = Visibility.Collapsed;
                }
                this.RaisePropertyChanged("SecondaryPageNetserverStatus");
            }

        }

        public Visibility FirstLevelPageNetserverStatus
        {
            get
            {
                return this.firstPageNetserverStatus;
            }
            set
            {
                this.firstPageNetserverStatus = value;
                if (firstPageNetserverStatus == Visibility.Visible)
                {
                    SecondaryPageNetserverStatus = Visibility.Collapsed;
                }
                this.RaisePropertyChanged("FirstLevelPageNetserverStatus");
            }
        }

        /// <summary>
        /// No change notification is raised. ServerConnected reads this flag on reconnect to decide
        /// whether the upgrade tip returns.
        /// </summary>
        public bool NeedShowUpgradeTip
        {
            get
            {
                return this.needShowUpgrade;
            }
            set
            {
                this.needShowUpgrade = value;
            }
        }

        /// <summary>
        /// Routed to the page flags the same way as the connection tip, and the page flags exclude
        /// each other in the same way.
        /// </summary>
        public Visibility ShowUpgradeTip
        {
            get
            {

                return this.showUpgrade;
            }
            set
            {
                switch (AppUIState.getIntance().MainWindowLabel)
                {
                    case MainWindowRoute.ConferencesPage:
                    case MainWindowRoute.SettingsPage:
                        SecondaryPageShowUpgradeTip = value;
                        break;
                    case MainWindowRoute.ContactsPage:
                    case MainWindowRoute.FoldersPage:
                        FirstLevelPageShowUpgradeTip = value;
                        break;
                    default:
                        break;
                }
                this.showUpgrade = value;
                this.RaisePropertyChanged("ShowUpgradeTip");
            }
        }
        public Visibility SecondaryPageShowUpgradeTip
        {
            get
            {
                return this.pageRouteShowUpgradeTip;
            }
            set
            {
                this.pageRouteShowUpgradeTip = value;
                if (pageRouteShowUpgradeTip == Visibility.Visible)
                {
                    FirstLevelPageShowUpgradeTip = Visibility.Collapsed;
                }
                this.RaisePropertyChanged("SecondaryPageShowUpgradeTip");
            }

        }

        public Visibility FirstLevelPageShowUpgradeTip
        {
            get
            {
                return this.firstLevelPageShowUptip;
            }
            set
            {
                this.firstLevelPageShowUptip = value;
                if (firstLevelPageShowUptip == Visibility.Visible)
                {
                    SecondaryPageShowUpgradeTip = Visibility.Collapsed;
                }
                this.RaisePropertyChanged("FirstLevelPageShowUpgradeTip");
            }
        }
 
        public ImageSource QRDynImage
        {
            get
            {
                return this.qrCodeimage;
            }
            set
            {
                this.qrCodeimage = value;
                RaisePropertyChanged("QRDynImage");
            }
        }
     
        /// <summary>
        /// For a non-null code, stamps the time it was stored, copies leftTime as the stored
        /// duration and makes sure the content ends in '?'. It then renders the QR image and shows
        /// its tip text. Setting null keeps the previous image and tip.
        /// </summary>
        public ShareCodeVO ShareCode
        {
            get
            {
                return mShareCode;
            }
            set
            {
                mShareCode = value;
                if (mShareCode != null)
                {
                    mShareCode.storedTime = DateTime.Now;
                    mShareCode.storeDuration = mShareCode.leftTime;
                    // Appends '?' only when missing; for example, "x" becomes "x?" and "x?" stays
                    // as it is.
                    if (!mShareCode.content.EndsWith("?"))
                    {
                        mShareCode.content = mShareCode.content + "?";
                    }
                    log.Info("qrcodeurl:" + VellaLix.Utils.LogUtil.Base64Log(VellaLix.Utils.Common.JsonUtil.toJson(mShareCode) ?? ""));
                    QRDynImage = CreateQrCode(mShareCode.content, true, 20);
                    showqrTipText = System.Windows.Visibility.Visible;
                }
            }
        }
 
        public Visibility showqrTipText
        {
            get
            {
                return qrTiptext;
            }
            set
            {
                this.qrTiptext = value;
                this.RaisePropertyChanged("showqrTipText");
            }
        }

        /// <summary>
        /// Renders content as a QR image, with dark modules on a transparent background. The image
        /// is encoded as PNG into memory and converted to a WPF ImageSource. Any failure is logged
        /// and null is returned.
        /// </summary>
        public ImageSource CreateQrCode(string content, bool drawQuietZone = true, int defaultBoder = 20)
        {
            try
            {
                QRCodeGenerator qrGenerator = new QRCodeGenerator();
                // ECC level L, the lowest error-correction level that QRCoder offers, keeps the
                // symbol as small as possible for the content.
                QRCodeData qrCodeData = qrGenerator.CreateQrCode(content, QRCodeGenerator.ECCLevel.L);
                QRCode qrCode = new QRCode(qrCodeData);
                System.Drawing.Color FrontColor = System.Drawing.ColorTranslator.FromHtml("#393946");
                // The integer is QRCoder's pixels per module; for example, 20 makes each module
                // 20×20 pixels, plus the quiet zone when drawQuietZone is set.
                Bitmap bitmapQrCode = qrCode.GetGraphic(defaultBoder, FrontColor, System.Drawing.Color.Transparent, drawQuietZone);

                MemoryStream ms = new MemoryStream();
                bitmapQrCode.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                ImageSourceConverter imgsour = new ImageSourceConverter();
                return (ImageSource)imgsour.ConvertFrom(ms);
            }
            catch (Exception ex)
            {
                log.Error("CreateQrCode, content: " + content + ", e: " + ex);
                return null;
            }
        }

        /// <summary>
        /// Replaces the next scheduled meeting, formats its title and time range, and sets a timer
        /// that asks the scheduler again shortly after the meeting ends. While a held meeting has
        /// not ended, a new non-null value is not stored; a re-query is set for the held meeting's
        /// end instead.
        /// </summary>
        public ScheduledEvent ScheduledData
        {
            get
            {
                return scheduled;
            }
            set
            {
         
                    if (scheduled != null && value != null)
                    {
                        // Milliseconds from now until the held meeting's end. A positive value
                        // means it is still running, and the refetch fires five seconds after it
                        // ends.
                        double diff = scheduled.endTime - DateTime.Now.ToUniversalTime().Subtract(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
                        if (diff > 0)
                        {
                            DispatcherTimer timers = new DispatcherTimer()
                            { Interval = TimeSpan.FromMilliseconds(diff + 5000) };
                            timers.Start();
                            timers.Tick += (object sender, EventArgs args) =>
                            {
                                CallSchedule();
                                timers.Stop();
                            };
                            return;
                        }
                    }
                    // Null clears the meeting and hides the schedule entry.
                    scheduled = value;
                    RaisePropertyChanged("ScheduledData");
               
                    if (scheduled != null)
                    {
                        ScheduMeetingName = scheduled.title;
                        DateTime start = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                        DateTime dt1 = start.AddMilliseconds(ScheduledData.startTime).ToLocalTime();
                        DateTime dt2 = start.AddMilliseconds(ScheduledData.endTime).ToLocalTime();
                        string str1 = dt1.ToString("yyyy-MM-dd HH:mm");
                        string str2 = dt2.ToString("HH:mm");
                        ScheduTime = str1 + "~" + str2;
                        // Adds "+1" and the days resource only when the end falls on the next
                        // calendar day. For example, 23:00~01:00 gets the suffix, while an end two
                        // days later does not.
                        if (dt1.Day != dt2.Day)
                        {
                            DateTime temp = dt1.AddDays(1);
                            if (temp.Day == dt2.Day)
                            {
                                ScheduTime = ScheduTime + "+1" + System.Windows.Application.Current.TryFindResource("days");
                            }
                        }
                        ScheduCanShow = true;
                        // The end timer is created only when the end is in the future and under
                        // Int32.MaxValue milliseconds away, about 24.8 days. It fires three
                        // seconds after the end.
                        double diff = ScheduledData.endTime - DateTime.Now.ToUniversalTime().Subtract(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
                        if (diff > 0 && diff < Int32.MaxValue)
                        {
                            DispatcherTimer timer = new DispatcherTimer()
                            { Interval = TimeSpan.FromMilliseconds(diff + 3000) };
                            timer.Start();
                            timer.Tick += (object sender, EventArgs args) =>
                            {
                                CallSchedule();
                                timer.Stop();
                            };
                        }
                    }
                    else
                    {
                        ScheduCanShow = false;
                    }
                

            }
        }

        /// <summary>
        /// Asks the scheduler for meetings from the current Unix timestamp; the reply is expected
        /// to reach ScheduledData.
        /// </summary>
        private static void CallSchedule()
        {
            var time = AppUtils.ConvertToUnixTimestamp(DateTime.Now);
            NemoServiceFactory.getNemoService()?.getmeetingSchduler(time);
        }
        public bool ScheduCanShow
        {
            get
            {
                return schshow;
            }
            set
            {
                schshow = value;
                this.RaisePropertyChanged("ScheduCanShow");
            }
        }
    
        public string ScheduMeetingName
        {
            get
            {
                return scName;
            }
            set
            {
                scName = value;
                this.RaisePropertyChanged("ScheduMeetingName");
            }
        }
   
        public string ScheduTime
        {
            get
            {
                return schTime;
            }
            set
            {
                schTime = value;
                this.RaisePropertyChanged("ScheduTime");
            }
        }
        
        public bool enterpriseAdmin
        {
            get
            {
                return isEnAdmin;
            }
            set
            {
                isEnAdmin = value;
                this.RaisePropertyChanged("enterpriseAdmin");
            }
        }

        public BitmapImage ImageAvatar188
        {
            get { return imgAvatar188; }
            set
            {
                if (value != null)
                {
                    imgAvatar188 = value;
                    RaisePropertyChanged("ImageAvatar188");
                }
            }
        }

        public BitmapImage ImageAvatar288
        {
            get { return imgAvatar288; }
            set
            {
                if (value != null)
                {
                    imgAvatar288 = value;
                    RaisePropertyChanged("ImageAvatar288");
                }  
            }
        }

        public string QRString
        {
            get { return qrString; }
            set
            {
                qrString = value;
                RaisePropertyChanged("QRString");
            }
        }

        public BitmapImage CloudMeetingPicture
        {
            get { return pic; }
            set
            {
                pic = value;
                RaisePropertyChanged("CloudMeetingPicture");
            }
        }

    
        public ImageSource WeChatShareRCdode
        {
            get { return weChatQRcode; }
            set
            {
                weChatQRcode = value;
                RaisePropertyChanged("WeChatShareRCdode");
            }
        }

        /// <summary>
        /// Writes the fields directly, so no bound view is told the history, selection, schedule or
        /// join number were cleared.
        /// </summary>
        public void ClearDataManagerData()
        {
            this.selectitem = null;
            this.callhistory = null;

            this.scheduled = null;
            this.mJoinmeetingNumber = null;
            
        }

        public bool RetryLogon
        {
            get
            {
                return this.mRetryLogin;
            }
            set
            {
                this.mRetryLogin = value;
                RaisePropertyChanged("RetryLogon");
            }
        }


        public bool enableOnlyAllowAppointments
        {
            get
            {
                return this.allowAppointments;
            }
            set
            {
                this.allowAppointments = value;
                RaisePropertyChanged("enableOnlyAllowAppointments");
            }
        }

        #region "ShareConfInfo"
        /// <summary>
        /// Bindable share details for the current conference. Base64 values for the password and
        /// display name are decoded as they are stored.
        /// </summary>
        public class ShareConfInfo : ObservableObject
        {
            private string _number;
            private string _password;
            private string mHWPassword;
            private string _shareUrl;
            private string _inviteUrl;
            private string _invokSchema;
            private string _displayName;
            private string _linkNumber;
            private string _pstnNumber;
            private string _voiceNumber;

            public string number
            {
                get
                {
                    return _number;
                }
                set
                {
                    _number = value;
                    RaisePropertyChanged("number");
                }
            }
            /// <summary>
            /// Every assignment updates HWPassword. The password itself changes, and raises its
            /// event, only for a non-empty value that AppUtils.IsBase64Formatted accepts. For
            /// example, "MTIzNA==" stores "1234", while a plain value leaves the previous password.
            /// </summary>
            public string password
            {
                get
                {
                    return _password;
                }
                set
                {
                    HWPassword = value;
                    if (!String.IsNullOrEmpty(value) && AppUtils.IsBase64Formatted(value))
                    {
                        HWPassword = value;
                        string s = AppUtils.Base64ToString(value);
                        _password = s;
                        RaisePropertyChanged("password");
                    }
                }
            }

            /// <summary>
            /// A Base64 value is decoded and shown after a fixed prefix. Any other value, including
            /// null or empty, is stored as given.
            /// </summary>
            public string HWPassword
            {
                get
                {
                    return mHWPassword;
                }
                set
                {
                    mHWPassword = value;
                    if (!String.IsNullOrEmpty(value) && AppUtils.IsBase64Formatted(value))
                    {
                        string s = AppUtils.Base64ToString(value);
                        mHWPassword = "入会密码:" + s;
                    }
                    RaisePropertyChanged("HWPassword");
                }
            }

            public string shareUrl
            {
                get
                {
                    return _shareUrl;
                }
                set
                {
                    _shareUrl = value;
                    RaisePropertyChanged("shareUrl");
                }
            }

            public string inviteUrl
            {
                get
                {
                    return _inviteUrl;
                }
                set
                {
                    _inviteUrl = value;
                    RaisePropertyChanged("inviteUrl");
                }
            }

            public string invokSchema
            {
                get
                {
                    return _invokSchema;
                }
                set
                {
                    _invokSchema = value;
                    RaisePropertyChanged("invokSchema");
                }
            }

            /// <summary>
            /// Decodes the name when it passes the Base64 check, and otherwise stores it as given.
            /// Either way the change is raised.
            /// </summary>
            public string displayName
            {
                get
                {
                    return _displayName;
                }
                set
                {
                    if (!String.IsNullOrEmpty(value) && AppUtils.IsBase64Formatted(value))
                    {
                        _displayName = AppUtils.Base64ToString(value);
                    }
                    else
                    {
                        _displayName = value;
                    }
                    RaisePropertyChanged("displayName");
                }
            }

            public string linkNumber
            {
                get
                {
                    return _linkNumber;
                }
                set
                {
                    _linkNumber = value;
                    RaisePropertyChanged("linkNumber");
                }
            }

            public string pstnNumber
            {
                get
                {
                    return _pstnNumber;
                }
                set
                {
                    _pstnNumber = value;
                    RaisePropertyChanged("pstnNumber");
                }
            }

            public string voiceNumber
            {
                get
                {
                    return _voiceNumber;
                }
                set
                {
                    _voiceNumber = value;
                    RaisePropertyChanged("voiceNumber");
                }
            }
        }
        #endregion "ShareConfInfo"

        #region "MediaFileInfo"
        /// <summary>
        /// A play-list entry for file sharing. Only CurPlaying raises a change, so renaming the
        /// file or path fields does not refresh bindings.
        /// </summary>
        public class MediaFileInfo : ObservableObject
        {
            public string mSafeFileName { get; set; }
            public string mFilePath { get; set; }

            private string mCurPlaying;

            public string CurPlaying
            {
                get
                {
                    return mCurPlaying;
                }
                set
                {
                    mCurPlaying = value;
                    RaisePropertyChanged("CurPlaying");
                }
            }
        }
        #endregion "MediaFileInfo"

        #region "EventType"
        /// <summary>
        /// The scheduled meetings of the user, as the last schedule response listed them.
        /// </summary>
        public List<EventType> EventTypeList { get; } = new List<EventType>();

        /// <summary>
        /// Plain data for one scheduled event, with no change notification, filled from the
        /// schedule response.
        /// </summary>
        public class EventType
        {
            public string eventId { get; set; }
            public string eventRepeatType { get; set; }
            public long beginTime { get; set; }
            public long endTime { get; set; }
            public string dialNumber { get; set; }
            public string eventname { get; set; }
            public string channelId { get; set; }
            public string extendMeetingDto { get; set; }
        }
        #endregion "EventType"

    }
}
