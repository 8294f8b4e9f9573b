/*
 * Drives the content-only conference window through a call-session state machine held in State.
 * The call callbacks (onValidatPassword, onPasswordResult, onCalling, onCallConnected,
 * onCallUrlInfo, onContentRecving, reset) move it between init, password-required, calling,
 * connected, content-receiving, dropping and failure, and fill in the display name, number and
 * title that the view binds to. Entering either failure state pops up the error text and starts a
 * one-shot 5000 ms timer. That timer returns the session to eCallInit on the dispatcher and may
 * shut the application down. Commands end or drop the call, share a screen from ScreenList, stop
 * sharing, check a password and open meeting management, mostly through the AppUIState singleton
 * and the service from NemoServiceFactory. Caption pushes build an outlined text label over the
 * window. Vote, quiz and answer events pass through IsCurrentConference before their tip window
 * opens.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using NemoClient.View;
using NemoClient.View.Utils;
using UICommons.Base;
using WinXYSDK;
using EDeviceType = NemoClient.ViewModel.EDeviceType;
using log4net;
using NemoClient.Locator;
using CaptionNotify = VellaLix.Module.RestAPI.CaptionNotify;
using ConfMgmtAnswerPublish = VellaLix.Module.RestAPI.ConfMgmtAnswerPublish;
using ConfMgmtVoteSignature = VellaLix.Module.RestAPI.ConfMgmtVoteSignature;
using ConfMgmtVoteSignatureUser = VellaLix.Module.RestAPI.ConfMgmtVoteSignatureUser;

namespace NemoClient.ViewModel
{
    /// <summary>
    /// ContentOnlyViewobj绑定的VM，会议窗口VM
    /// </summary>
    public class ContentOnlyViewModel : CommonViewModel
    {
        /// <summary>
        /// 失败界面超时退出间隔
        /// </summary>
        private int FAILURE_CLEAN_INTERVAL = 5000;

        /// <summary>
        /// 密码验证重试次数
        /// </summary>
        private int mPasswordRetryCount = 0;

        /// <summary>
        /// 控制是否设置验证密码出错
        /// </summary>
        private bool mPasswordError = false;

        /// <summary>
        /// 当前呼叫用户的显示名
        /// </summary>
        private string mUserDisplayName = string.Empty;

        /// <summary>
        /// 当前呼叫用户的号码
        /// </summary>   
        private string mUserNumber = string.Empty;

        /// <summary>
        /// 界面显示的会议标题
        /// </summary>  
        private string mTitle = string.Empty;

        /// <summary>
        /// 入会密码
        /// </summary>
        private string password = string.Empty;

        /// <summary>
        /// 显示错误反馈提示
        /// </summary>   
        private string mErrorString = (string)Application.Current.FindResource("DefaultErrorTip");

        private string mMsgString = string.Empty;

        /// <summary>
        /// 记录当前会议的Url，在验证密码之后要使用
        /// </summary> 
        private string mCallUrl = string.Empty;

        /// <summary>
        /// 会议窗口对象
        /// </summary>
        private Window mWindow = null;

        /// <summary>
        /// 当前会议窗口内容布局grid
        /// </summary>
        private Grid layoutGrid = null;

        /// <summary>
        /// 当前呼叫的呼叫信息，获取会议密码是否存在
        /// </summary>
        private VellaLix.Module.RestAPI.CallUrlInfoResponse mCurrentCallInfo = null;


        /// <summary>
        /// 当前设备类型
        /// </summary>
        private EDeviceType mDeviceType = EDeviceType.EDTNemo;

        /// <summary>
        /// 会议会话的状态
        /// </summary>  
        private CallSessionState mState = CallSessionState.eCallInit;

        /// <summary>
        /// 内容流图片显示
        /// </summary>   
        private BitmapSource mContentImage = null;

        /// <summary>
        /// 设备类型图标显示
        /// </summary> 
        private BitmapImage mDeviceIcon = (BitmapImage)Application.Current.FindResource("meetingRoomIcon");

        /// <summary>
        /// 远端用户图像显示
        /// </summary> 
        private BitmapImage mRemoteHeaderImage = (BitmapImage)Application.Current.FindResource("imgDefaultContactBig");

        /// <summary>
        /// 远端网络状态图标
        /// </summary>
        private BitmapImage mNetworkStImg = (BitmapImage)Application.Current.FindResource("imageNetworkst04");

        /// <summary>
        /// 可以共享的屏幕列表
        /// </summary>  
        private ObservableCollection<ScreenInfo> mScreenList = new ObservableCollection<ScreenInfo>();

        /// <summary>
        /// 呼叫失败退出电视墙定时器
        /// </summary>
        private System.Timers.Timer mDelayCloseWinTimer = null;


        /// <summary>
        /// 主持人按钮显示
        /// </summary>
        private string mHostMeetingText = (string)Application.Current.FindResource("CtlParticipatefBtnTxt");


        /// <summary>
        /// 显示窗口共享提示边框色
        /// </summary>
        private Brush shareWindowTipBg = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2394dc"));

        /*********状态栏*********/
        private String toolBarTitleVar;

        /*********Command*********/
        private ICommand mLoadedCommand;    //加载窗口
        private ICommand mUnLoadedCommand;    //退出界面

        /// <summary>
        /// 当前会议开始录制
        /// </summary>
        private Visibility startRecordBtnVisible = Visibility.Collapsed;

        /// <summary>
        /// 会控状态管理按钮
        /// </summary>
        private Visibility meetingMgrForbiddenBtn = Visibility.Collapsed;

        /// <summary>
        /// 举手发言按钮
        /// </summary>
        private Visibility handsUpBtnVisible = Visibility.Collapsed;
        /// <summary>
        /// 取消发言按钮
        /// </summary>
        private Visibility handsDownBtnVisible = Visibility.Collapsed;

        /// <summary>
        /// 正在发言按钮
        /// </summary>
        private Visibility endSpeakerBtnVisible = Visibility.Collapsed;

        /// <summary>
        /// 已经申请发言按钮
        /// </summary>
        private Visibility handsUpDisableBtnVisible = Visibility.Collapsed;

        /// <summary>
        /// Public field that starts at -1; nothing in this class reads or writes it after
        /// initialisation.
        /// </summary>
        public int curCategory = -1; //当前分享设备

        /// <summary>
        /// 构造方法
        /// </summary>
        public ContentOnlyViewModel()
        {
            
        }

        /// <summary>
        /// 从默认呼叫信息设置界面显示的设备图像
        /// </summary>   
        public void SetDefaultRemoteHeaderImage(EDeviceType type = EDeviceType.EDTAPP)
        {
            // Maps the remote device type to a default large avatar resource. The parameter
            // defaults to EDTAPP, and types without their own case (for example EDTUnknown) get
            // the same contact image as EDTAPP. FindResource throws if a key is missing, so every
            // key named here must exist in the application resources. The result goes through
            // RemoteHeaderImage, which raises its change notification because a looked-up image is
            // non-null.
            switch (type)
            {
                case EDeviceType.EDTNemo:
                    RemoteHeaderImage = (BitmapImage)Application.Current.FindResource("imgDefaultNEBig");
                    break;
                case EDeviceType.EDTCloudMeetingRoom:
                    RemoteHeaderImage = (BitmapImage)Application.Current.FindResource("imgDefaultCloudBig");
                    break;
                case EDeviceType.EDTGroup:
                    RemoteHeaderImage = (BitmapImage)Application.Current.FindResource("imgDefaultGroupBig");
                    break;
                case EDeviceType.EDTH323:
                    RemoteHeaderImage = (BitmapImage)Application.Current.FindResource("imgDefaultH323Big");
                    break;
                case EDeviceType.EDTBRUCE:
                    RemoteHeaderImage = (BitmapImage)Application.Current.FindResource("imgDefaultMEBig");
                    break;
                case EDeviceType.EDTTVBOX:
                    RemoteHeaderImage = (BitmapImage)Application.Current.FindResource("imgDefaultCEBig");
                    break;
                case EDeviceType.EDTAPP:
                    RemoteHeaderImage = (BitmapImage)Application.Current.FindResource("imgDefaultContactBig");
                    break;
                default:
                    RemoteHeaderImage = (BitmapImage)Application.Current.FindResource("imgDefaultContactBig");
                    break;
            }
        }

        /// <summary>
        /// 远端网络状态图标
        /// </summary>
        public BitmapImage NetworkStImg
        {
            get
            {
                // Plain backing-field property; the initial value is the "imageNetworkst04"
                // resource, and each assignment raises a notification even when the value is
                // unchanged.
                return mNetworkStImg;
            }

            set
            {
                mNetworkStImg = value;
                RaisePropertyChanged("NetworkStImg");
            }
        }

        /// <summary>
        /// 用于界面显示的远端头像
        /// </summary>   
        public BitmapImage RemoteHeaderImage
        {
            get
            {
                return mRemoteHeaderImage;
            }
            set
            {
                // A null assignment is silently ignored, so the view always keeps some avatar. The
                // field starts as the default contact image, and SetDefaultRemoteHeaderImage can
                // only replace it with another non-null resource.
                if (value != null)
                {
                    mRemoteHeaderImage = value;
                    RaisePropertyChanged("RemoteHeaderImage");
                }

            }
        }

        /// <summary>
        /// 设置的会议呼叫的呼叫设备类型
        /// </summary>
        public EDeviceType DeviceType
        {
            get
            {
                return mDeviceType;
            }
            set
            {
                // Notifies only on a real change. onCallUrlInfo writes mDeviceType directly
                // instead of going through this setter, so that update raises no DeviceType
                // notification.
                if (!value.Equals(mDeviceType))
                {
                    mDeviceType = value;                    
                    RaisePropertyChanged("DeviceType");
                }
            }
        }

        /// <summary>
        /// Backing field that the getter below overwrites on every read; a value stored through the
        /// setter never survives to the next get.
        /// </summary>
        private Visibility mTipshow;
        public Visibility callTipHardDevice
        {
            get
            {
                // The result depends only on the locally configured device type in DataManager:
                // hidden for a cloud meeting room or app, visible for every other type. The setter
                // therefore only serves to raise a notification so bindings re-read this computed
                // value.
                EDeviceType type = DataManager.GetInstance().DeviceType;
                if (type == EDeviceType.EDTCloudMeetingRoom || type == EDeviceType.EDTAPP)
                {
                    mTipshow = Visibility.Collapsed;
                }
                else
                {
                    mTipshow = Visibility.Visible;
                }
                return mTipshow;
            }
            set
            {
                mTipshow = value;
                RaisePropertyChanged("callTipHardDevice");
            }
        }

        /// <summary>
        /// Same pattern as mTipshow with the opposite result; the getter recomputes it on every
        /// read.
        /// </summary>
        private Visibility tipshow;
        public Visibility callTipMeetingRoom
        {
            get
            {
                // Exact inverse of callTipHardDevice. Visible only for a cloud meeting room or app
                // device, so at any moment exactly one of the two tips is visible.
                EDeviceType type = DataManager.GetInstance().DeviceType;
                if (type == EDeviceType.EDTCloudMeetingRoom || type == EDeviceType.EDTAPP)
                {
                    tipshow = Visibility.Visible;
                }
                else
                {
                    tipshow = Visibility.Collapsed;
                }
                return tipshow;
            }
            set
            {
                tipshow = value;
                RaisePropertyChanged("callTipMeetingRoom");
            }
        }


        /// <summary>
        /// 控制会议窗口的最大化显示
        /// </summary>
        public Window Window
        {
            get
            {
                // Set by the view. State and PasswordError use it as the anchor element for
                // popups, and onUpdateScreenList casts it to ContentOnlyWindow, so it must be a
                // ContentOnlyWindow before a screen list arrives.
                return mWindow;
            }
            set
            {
                mWindow = value;
            }
        }
    
        public void onConfMgmtStateChanged(ConfMgmtInfoManaged info)
        {
            // The stored info is replaced before the null check, so a null notification also
            // clears the previous state. Only non-null info refreshes the control state and fires
            // UpdateConf to the other in-meeting views.
            this.mConfInfo = info;
            if (info == null)
            {
                log.Error("onConfMgmtStateChanged info is null");
                return;
            }
            UpdateConfMgrState();
            //监听消息,通知会议中的各界面
            UpdateConf?.Invoke();
        }

        public ObservableCollection<ScreenInfo> ScreenList
        {
            get
            {
                // The instance is normally kept and refilled in place by onUpdateScreenList.
                // Assigning a new collection here raises a notification so bindings switch to it.
                return mScreenList;
            }
            set
            {
                mScreenList = value;
                RaisePropertyChanged("ScreenList");
            }
        }

        public string Password
        {
            get
            {
                return password;
            }
            set
            {
                // Nulls and unchanged values are ignored. Flows reset the field by assigning
                // string.Empty, never null, so Password.Length in validatePasswordExecute can
                // always be read.
                if (value != null && !value.Equals(password))
                {
                    password = value;
                    RaisePropertyChanged("Password");
                }
            }
        }

        /// <summary>
        /// 拨打界面的显示名
        /// </summary>
        public string UserDisplayName
        {
            get
            {
                return mUserDisplayName;
            }
            set
            {
                // Null and identical values are dropped without notification, which keeps repeated
                // callbacks with the same name from re-rendering.
                if (value != null && !value.Equals(mUserDisplayName))
                {
                    mUserDisplayName = value;
                    RaisePropertyChanged("UserDisplayName");
                }
            }
        }

        /// <summary>
        /// 拨打界面的拨打号码
        /// </summary>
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
                    // The number is also copied to ToolBarTitle, so every accepted number change
                    // updates the status bar as well.
                    ToolBarTitle = value;
                    RaisePropertyChanged("UserNumber");
                }
            }
        }
        /// <summary>
        /// 界面显示的会议标题
        /// </summary>
        public string Title
        {
            get
            {
                return mTitle;
            }
            set
            {
                // Callers build the title as "name(number)", for example "Room A(1234)"; null or
                // unchanged titles are ignored.
                if (value != null && !value.Equals(mTitle))
                {
                    mTitle = value;
                    RaisePropertyChanged("Title");
                }
            }
        }

        /// <summary>
        /// 会议会话状态
        /// </summary>
        public CallSessionState State
        {
            get
            {
                return mState;
            }
            set
            {
                // Side effects run only on a real transition. Setting eCallFailure twice in a row
                // pops up the error once and does not restart the timer the second time.
                if (mState != value)
                {
                    mState = value;
                    RaisePropertyChanged("State");
                    // Both failure states show the current ErrorString anchored to the window for
                    // FAILURE_CLEAN_INTERVAL ms. reset assigns ErrorString before State, so the
                    // popup shows that disconnect reason's text.
                    if (mState == CallSessionState.eCallFailure || mState==CallSessionState.eCallLongInfoFailure)
                    {
                        AppUIState.getIntance().popupNotify(
                            ErrorString,
                            mWindow as FrameworkElement,
                            250,
                            FAILURE_CLEAN_INTERVAL,
                            null,14,0.8);

                        // The timer and its Elapsed subscription are created once per view model.
                        // Later failures reuse it, so the handler is attached only once and never
                        // fires twice for one expiry.
                        if (mDelayCloseWinTimer == null)
                        {
                            //创建呼叫失败界面5s超时退出定时器            
                            mDelayCloseWinTimer = new System.Timers.Timer();
                            // AutoReset false makes it one-shot. It fires once, 5000 ms after the
                            // last Start, and waits for the next failure transition to be started
                            // again.
                            mDelayCloseWinTimer.AutoReset = false;
                            mDelayCloseWinTimer.Interval = FAILURE_CLEAN_INTERVAL;//5000;
                            mDelayCloseWinTimer.Enabled = true;
                            // Elapsed runs on a thread-pool thread, not the UI thread.
                            // OnTimedFailureCleanCallBack therefore moves its work onto the
                            // dispatcher.
                            mDelayCloseWinTimer.Elapsed += new System.Timers.ElapsedEventHandler(OnTimedFailureCleanCallBack);
                        }
                        // Runs for both a fresh and a reused timer, re-arming the single 5000 ms
                        // expiry on each failure transition.
                        mDelayCloseWinTimer.Start();
                    }
                }

            }
        }

        /// <summary>
        /// 呼叫失败提示
        /// </summary>
        public string ErrorString
        {
            get
            {
                return mErrorString;
            }
            set
            {
                if (value != null && !value.Equals(mErrorString))
                {
                    mErrorString = value;
                    RaisePropertyChanged("ErrorString");
                }
            }
        }

        /// <summary>
        /// 控制是否设置验证密码出错
        /// </summary> 
        public bool PasswordError
        {
            get
            {
                // Read only by the binding. Writes go through the setter below, whose popup logic
                // depends on true/false transitions.
                return mPasswordError;
            }
            set
            {
                if (!value.Equals(mPasswordError))
                {
                    mPasswordError = value;
                    RaisePropertyChanged("PasswordError");

                    // The popup fires only on a false-to-true change. Its close callback resets
                    // the flag to false, and validatePasswordExecute also clears it, so the next
                    // wrong password can raise it to true and show the message again.
                    if (mPasswordError)
                    {
                        string errorStr = (string)Application.Current.FindResource("MeetingPasswordError");
                        AppUIState.getIntance().popupNotify(
                            errorStr,
                            mWindow as FrameworkElement,
                            224,
                            FAILURE_CLEAN_INTERVAL,
                            OnPasswordFailureCleanCallback, 14, 0.8);
                    }
                }
            }
        }

        /// <summary>
        /// 主持人按钮显示，加入会议或创建会议
        /// </summary>
        public string HostBtnTxt
        {
            get
            {
                return mHostMeetingText;
            }
            set
            {
                // Assigned by onCallConnected and onCallUrlInfo: the create-meeting text when the
                // number is the user's own cloud meeting number, otherwise the join text.
                mHostMeetingText = value;
                RaisePropertyChanged("HostBtnTxt");
            }
        }


        /// <summary>
        /// 状态栏显示Title
        /// </summary>
        public String ToolBarTitle
        {
            get
            {
                return toolBarTitleVar;
            }
            set
            {
                // Written both directly and through UserNumber, and raised on every assignment.
                toolBarTitleVar = value;
                RaisePropertyChanged("ToolBarTitle");
            }
        }

        /*********Command*********/
        public ICommand LoadedCommand
        {
            get
            {
                // Created once and cached. The view passes its Window as the parameter.
                return mLoadedCommand ??
                    (mLoadedCommand = new RelayCommand<Window>((e) =>
                    {

                        // Keeps the loaded window for the caption label and its positioning. The
                        // "as" cast leaves layoutGrid null if the window has no element of that
                        // name or it is not a Grid.
                        srcWin = e;

                        layoutGrid = srcWin.FindName("layoutGrid") as Grid;

                    }));
            }
        }
        /// <summary>
        /// 关闭当前会议窗口
        /// </summary>
        public ICommand UnLoadedCommand
        {
            get
            {
                return mUnLoadedCommand ??
                    (mUnLoadedCommand = new RelayCommand(() =>
                    {
                        // Unloading the window clears the global dual-stream sharing type, so
                        // other views no longer see this window as sharing.
                        AppUIState.getIntance().UIDualStreamSharingType = UIDualStreamSharingType.NONE;
                    }));
            }
        }

        /// <summary>
        /// 显示窗口共享提示边框色
        /// </summary>
        public Brush ShareWindowTipBg
        {
            get
            {
                return shareWindowTipBg;
            }
            set
            {
                shareWindowTipBg = value;
                RaisePropertyChanged("ShareWindowTipBg");
            }

        }

        public string BusinessName
        {
            get
            {
                // Read-only pass-through to DataManager; it raises no change notification of its
                // own.
                return DataManager.GetInstance().BusinessName;
            }
        }

        /// <summary>
        /// 当前会议开始录制控制
        /// </summary>
        public Visibility StartRecordBtnVisible
        {
            get
            {
                // This and the following Visibility properties are plain backing-field pairs. Each
                // setter raises its notification on every assignment, even with an unchanged
                // value.
                return startRecordBtnVisible;
            }
            set
            {
                startRecordBtnVisible = value;
                RaisePropertyChanged("StartRecordBtnVisible");
            }
        }

        /// <summary>
        /// 会控状态管理按钮显示
        /// </summary>
        public Visibility MeetingMgrForbiddenBtn
        {
            get
            {
                return meetingMgrForbiddenBtn;
            }
            set
            {
                meetingMgrForbiddenBtn = value;
                RaisePropertyChanged("MeetingMgrForbiddenBtn");
            }
        }

        /// <summary>
        /// 一键发言控制
        /// </summary>
        public Visibility HandsUpBtnVisible
        {
            get
            {
                return handsUpBtnVisible;
            }
            set
            {
                handsUpBtnVisible = value;
                RaisePropertyChanged("HandsUpBtnVisible");
            }
        }

        /// <summary>
        /// 取消发言控制
        /// </summary>
        public Visibility HandsDownBtnVisible
        {
            get
            {
                return handsDownBtnVisible;
            }
            set
            {
                handsDownBtnVisible = value;
                RaisePropertyChanged("HandsDownBtnVisible");
            }
        }

        /// <summary>
        /// 正在发言控制
        /// </summary>
        public Visibility EndSpeakerBtnVisible
        {
            get
            {
                return endSpeakerBtnVisible;
            }
            set
            {
                endSpeakerBtnVisible = value;
                RaisePropertyChanged("EndSpeakerBtnVisible");
            }
        }

        /// <summary>
        /// 已经申请发言控制
        /// </summary>
        public Visibility HandsUpDisableBtnVisible
        {
            get
            {
                return handsUpDisableBtnVisible;
            }
            set
            {
                handsUpDisableBtnVisible = value;
                RaisePropertyChanged("HandsUpDisableBtnVisible");
            }
        }

        /// <summary>
        /// 内容流图像显示
        /// </summary>   
        public BitmapSource ContentImage
        {
            get
            {
                // Cleared to null by clearContentImage and whenever content reception starts in
                // onContentRecving.
                return mContentImage;
            }
            set
            {
                mContentImage = value;
                RaisePropertyChanged("ContentImage");
            }
        }

        /// <summary>
        /// 呼叫设置了验证密码，处理验证密码响应
        /// </summary>       
        public void onValidatPassword(DeviceInfo target, string callUrl)
        {
            // Entry point when the callee requires a password. It only records the call and
            // switches the UI; no call is placed until onPasswordResult(true).
            log.Info("onValidatPassword " + target.Number +"callurl: "+ callUrl);
            //记录呼叫信息
            mCallUrl = callUrl;
            //记录界面显示呼叫信息  
            UserDisplayName = target.DisplayName;
            UserNumber = target.Number;
            Title = string.Format("{0}({1})", target.DisplayName, target.Number);
            // The title is built straight from the target, for example DisplayName "Room A" and
            // Number "1234" give "Room A(1234)".
            DeviceType = target.Type;

            //设置呼叫界面可设置密码
            Password = string.Empty;
            // eCallRequirePassword is not a failure state, so the State setter shows no popup and
            // starts no timer here.
            State = CallSessionState.eCallRequirePassword;
        }

        /// <summary>
        /// 用户完成验证密码结果
        /// </summary>         
        public bool onPasswordResult(bool succeed)
        {
            // The bool result tells the caller whether to keep the password page: true means the
            // page stays (success, or a failure that may still retry), and false means retries are
            // exhausted.
            log.Info("onPasswordResult " + succeed);
            if (succeed)
            {
                //开始发起呼叫
                AppUIState.getIntance().MakeCall(mCallUrl,
                                                  CallModeManaged.MODE_VIDEO_VIEWONLY,
                                                  "", "", "", "", Password,"");                                                 
                // The calling state follows the user's in-call video mute preference, so a muted
                // user starts in eAudioCalling.
                if (DataManager.GetInstance().InCallVideoMute)
                {
                    State = CallSessionState.eAudioCalling;
                }
                else
                {
                    State = CallSessionState.eCalling;
                }

                return true;
            }
            else
            {
                // A failure clears the box and keeps the password-required state. If State already
                // equals eCallRequirePassword, the setter does nothing.
                Password = string.Empty;
                State = CallSessionState.eCallRequirePassword;

                // Counts failures across attempts. On the third, the counter resets to 0 and false
                // is returned without the error popup. For example, failures 1 and 2 set
                // PasswordError and return true, and failure 3 returns false.
                mPasswordRetryCount++;
                if (mPasswordRetryCount >= 3)
                {
                    mPasswordRetryCount = 0;
                    return false;
                }

                PasswordError = true;
                return true;
            }
        }
        /// <summary>
        /// 退出当前界面之后委托主界面恢复状态
        /// </summary>  
        private void OnTimedFailureCleanCallBack(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Elapsed fires on a thread-pool thread, so all UI state changes are marshalled to the
            // application dispatcher.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Returns the state machine to its initial state before the global cleanup runs,
                // so views observing State reset first.
                State = CallSessionState.eCallInit;
                AppUIState.getIntance().onCallErrorClean() ;        

                //在线时一直保持界面窗口打开状态
                if (!AppUIState.getIntance().IsOnlineStartup &&
                    AppUIState.getIntance().mQuitWhenCallFinish &&
                    !AppUIState.getIntance().IsSchemeCallAutoLogin)
                {
                    // Shutdown happens only when the app was not started online, is configured to
                    // quit when a call finishes, and was not started by an automatic scheme-call
                    // login. Otherwise the window stays open.
                    Application.Current.Shutdown();
                }
            }));
        }/// <summary>
         /// 退出验证密码界面之后状态回调，不做恢复需求
         /// </summary>  
        private void OnPasswordFailureCleanCallback()
        {
            // Called when the password error popup closes. Lowering the flag re-arms PasswordError
            // so the next wrong password shows the popup again.
            PasswordError = false;
        }
        /// <summary>
        /// 根据呼叫状态重设会话，状态设定为初始化，发起呼叫等
        /// </summary>   
        public bool reset(string disconnectReason)
        {
            // The global call index is invalidated first on every path. After reset,
            // endCallExecute takes its no-call branch and shareContentExecute refuses to share.
            AppUIState.getIntance().CallIndex = -1;
            log.Info("reset disconnect reason: " + disconnectReason + " State: " + State);
            // Only an active call (calling or connected) counts as a failure needing an error
            // message. Every other state simply returns to eCallInit and reports true.
            if (CallSessionState.eCalling == State ||
                       CallSessionState.eCallConnected == State)
            {
                string errStr = string.Empty;
                try
                {
                    // These three codes have notify text with a format placeholder, filled with
                    // the meeting room number. All other codes use their text as is.
                    if (disconnectReason.Equals("CHARGE:636") ||
                        disconnectReason.Equals("CHARGE:637") ||
                        disconnectReason.Equals("CHARGE:638"))
                    {
                        errStr = string.Format(VellaLix.Utils.Common.ErrorCode.GetInstance()
                            .GetErrorCodeNotifyText(disconnectReason), AppUIState.getIntance().MeetingRoomNumber);
                    }
                    else
                    {
                        errStr = VellaLix.Utils.Common.ErrorCode.GetInstance()
                           .GetErrorCodeNotifyText(disconnectReason);
                    }
                }
                catch (System.Windows.ResourceReferenceKeyNotFoundException e)
                {
                    // If the formatted lookup throws because a resource key is missing, the plain
                    // lookup for the same code is retried and its result used.
                    log.Error("reset Resource: " + disconnectReason + " Not Found, Use Default" + e);
                    errStr = VellaLix.Utils.Common.ErrorCode.GetInstance()
                       .GetErrorCodeNotifyText(disconnectReason);
                }
                // ErrorString must be set before State, because the failure transition immediately
                // pops up ErrorString.
                ErrorString = errStr;
                // The codes listed here pick eCallLongInfoFailure and any other reason picks
                // eCallFailure. Both states trigger the same popup and the 5000 ms close timer in
                // the State setter.
                if (disconnectReason != null && (disconnectReason.Equals("CHARGE:452") || disconnectReason.Equals("CHARGE:453") || disconnectReason.Equals("CHARGE:457") || disconnectReason.Equals("CHARGE:458") || disconnectReason.Equals("CHARGE:459") || disconnectReason.Equals("CHARGE:473") || disconnectReason.Equals("CHARGE:474") || disconnectReason.Equals("CHARGE:475") || disconnectReason.Equals("CHARGE:476") || disconnectReason.Equals("CHARGE:477") || disconnectReason.Equals("CHARGE:601") || disconnectReason.Equals("CHARGE:606") || disconnectReason.Equals("CHARGE:644")))
                    State = CallSessionState.eCallLongInfoFailure;
                else State = CallSessionState.eCallFailure;

                // False tells the caller an active call ended with an error page; true means the
                // session was simply reset.
                return false;
            }
            else
            {
                State = CallSessionState.eCallInit;
                return true;
            }
        }

        #region 字幕管理

        /// <summary>
        /// The single caption overlay window. RestCaptionNotifyPopWin replaces it on every caption
        /// notification, and CloseCaptionNotifyPopWin sets it back to null.
        /// </summary>
        private NemoClient.View.Utils.VideoLabel mCaptionVideoLabel;

        public void RestCaptionNotifyPopWin()
        {
            try
            {
                // Closes any previous label before creating a new one, so at most one caption
                // label exists per window. Exceptions are only logged.
                if (mCaptionVideoLabel != null)
                {
                    mCaptionVideoLabel.Close();
                }
                // When srcWin is still null, the closed label reference is kept and no new label
                // is created.
                if (srcWin != null)
                {
                    mCaptionVideoLabel = new NemoClient.View.Utils.VideoLabel(srcWin);
                }
            }
            catch (Exception e)
            {
                log.Error(e.StackTrace);
            }
        }
        public void OnCaptionNotify(CaptionNotify caption)
        {
            try
            {
                // Captions need a host window. If the loaded window was never recorded, the global
                // content-only window is adopted; without either, the notification is dropped.
                if (srcWin == null)
                {
                    if (AppUIState.getIntance().mContentOnlyWindow != null)
                        srcWin = AppUIState.getIntance().mContentOnlyWindow;
                    else
                        return;
                }
                // The label is recreated before the action is checked, so every notification,
                // including an empty or non-push one, removes the caption currently shown.
                RestCaptionNotifyPopWin();
                // Notifications with a null or empty action or content only leave the freshly
                // created, unshown label in place.
                if (caption != null && caption.action != null && caption.action.Length > 0 && caption.content != null && caption.content.Length > 0)
                {
                    log.Info("---caption---: cation: " + caption.action + ", content: " + caption.content + ", location: " + caption.location + ", scroll: " + caption.scroll);
                    // Only "push" shows a caption; any other non-empty action closes the label and
                    // sets it to null.
                    if (caption.action.Equals("push"))
                    {
                        UICommons.CustomControl.OutlineTextView captioContent = new UICommons.CustomControl.OutlineTextView();
                        // The text stays hidden until the dispatched step below has positioned and
                        // possibly animated it, so it never flashes at a wrong place.
                        captioContent.Visibility = Visibility.Hidden;
                        string[] spLits = { "\r\n" };
                        // Height is budgeted as one line more than the CRLF-separated parts. For
                        // example, "a\r\nb" splits into 2 parts, giving line = 3 and MaxTextHeight
                        // = 90 at 30 px per line.
                        var line = 1 + (caption.content.Split(spLits, StringSplitOptions.None)?.Length ?? 0);
                        captioContent.Text = caption.content;
                        captioContent.Font = new FontFamily("Microsoft YaHei Bold");
                        captioContent.FontSize = 20;
                        // The text may be as wide as the host window, and the label passed to
                        // SetPosition below gets that width too.
                        captioContent.MaxTextWidth = srcWin.Width;
                        captioContent.MaxTextHeight = 30*line;
                        captioContent.Bold = true;//字体加粗               
                        captioContent.Fill = System.Windows.Media.Brushes.White;
                        captioContent.Stroke = (Brush)Application.Current.FindResource("WindowContentFontColor"); //设置轮廓的颜色
                        captioContent.StrokeThickness = 1;//设置轮廓的粗细，以便模糊的两部分区分开来

                        captioContent.VerticalAlignment = VerticalAlignment.Center;
                        captioContent.HorizontalAlignment = HorizontalAlignment.Center;

                        // Scrolling captions are left-aligned so the margin animation below moves
                        // them from the label's right edge; static captions are centred.
                        if (caption.scroll > 0)
                            captioContent.HorizontalAlignment = HorizontalAlignment.Left;
                        else
                            captioContent.HorizontalAlignment = HorizontalAlignment.Center;

                        mCaptionVideoLabel.Background = Brushes.Transparent;
                        mCaptionVideoLabel.Opacity = 1;

                        mCaptionVideoLabel.SetChild(captioContent);
                        // Content is non-empty at this point because of the check above, so in
                        // practice the label is shown.
                        if (!string.IsNullOrEmpty(captioContent.Text))
                        {
                            mCaptionVideoLabel.Show();
                        }
                        else
                        {
                            mCaptionVideoLabel.Hide();
                        }
                        // The vertical anchor comes from location: "top" puts the label 20 px
                        // below the top, "bottom" uses -76 px from the bottom, and anything else
                        // centres it with a -56 px offset.
                        if (caption.location == "top")
                            mCaptionVideoLabel.SetPosition(0, 20, (int)srcWin.Width, (int)captioContent.MaxTextHeight,
                                HorizontalAlignment.Center, VerticalAlignment.Top, srcWin);
                        else if (caption.location == "bottom")
                            mCaptionVideoLabel.SetPosition(0, -76, (int)srcWin.Width, (int)captioContent.MaxTextHeight,
                                HorizontalAlignment.Center, VerticalAlignment.Bottom, srcWin);
                        else
                            mCaptionVideoLabel.SetPosition(0, -56, (int)srcWin.Width, (int)captioContent.MaxTextHeight,
                                HorizontalAlignment.Center, VerticalAlignment.Center, srcWin);
                        log.Debug("OnCaptionNotify0");
                        // Queued on the window's dispatcher so it runs after this method returns;
                        // the label and text ActualWidth values are read at that later point.
                        srcWin.Dispatcher.BeginInvoke(new Action(() => {
                            log.Debug("OnCaptionNotify");
                            // A scrolling caption snaps the label to the window's left edge and
                            // animates the content margin.
                            if (caption.scroll > 0)
                            {
                                captioContent.HorizontalAlignment = HorizontalAlignment.Left;
                                mCaptionVideoLabel.Left = srcWin.Left;
                                var thickness = new ThicknessAnimation();
                                // The margin runs from the label's full width to minus the text
                                // width, taking the text from just past the right edge until it
                                // has left on the left. For example, a 1280 px label and 400 px
                                // text go from 1280 to -400 every 30 s, repeating forever.
                                thickness.From = new Thickness(mCaptionVideoLabel.ActualWidth, 0, 0, 0);
                                thickness.To = new Thickness(-1 * captioContent.ActualWidth, 0, 0, 0);
                                thickness.Duration = new Duration(TimeSpan.FromSeconds(30));
                                thickness.RepeatBehavior = RepeatBehavior.Forever;
                                mCaptionVideoLabel.RunGridThicknessAnimation(thickness);
                            }
                            // Revealed only after any animation is set up, then the label is
                            // repositioned for its final size.
                            captioContent.Visibility = Visibility.Visible;
                            mCaptionVideoLabel.UpdatePosition();
                        }));
                    }
                    else
                        CloseCaptionNotifyPopWin();
                }
            }
            catch (Exception e)
            {

                log.Error(e);
            }
        }
        public void CloseCaptionNotifyPopWin()
        {
            // Safe to call repeatedly: once closed the reference is null, and later calls do
            // nothing.
            if (mCaptionVideoLabel != null)
            {
                mCaptionVideoLabel.Close();
                mCaptionVideoLabel = null;
            }
        }
        #endregion

        /// <summary>
        /// 呼叫状态切换为 正在呼叫... 
        /// </summary>   
        public void onCalling(int callIndex, DeviceInfo target)
        {
            
            try
            {
                // A missing target is treated as an immediate call failure, which shows the popup
                // and starts the 5000 ms cleanup timer.
                if (target == null)
                {
                    log.Info("callSessionVM target is null ");
                    State = CallSessionState.eCallFailure;
                    return;
                }
                log.Info("onCalling " + callIndex + target.Number);
                //记录界面显示呼叫信息  
                SetDefaultRemoteHeaderImage(target.Type);
                // The type-based default avatar is set first, then AppUIState is asked to load the
                // portrait from the URL.
                AppUIState.getIntance().SetRemoteHeaderImage(target.PortrailUrl);
                // Publishing the call index is what later lets endCallExecute reject this call and
                // shareContentExecute start sharing.
                AppUIState.getIntance().CallIndex = callIndex;
                UserDisplayName = target.DisplayName;
                UserNumber = target.Number;
                Title = string.Format("{0}({1})", UserDisplayName, UserNumber);
                DeviceType = target.Type;
                State = CallSessionState.eCalling;
            }
            catch (Exception e)
            {
                log.Error("ContentOnlyViewModel - onCalling - " + e.Message);
                log.Error("ContentOnlyViewModel - onCalling - " + e.StackTrace);
            }
        }

        /// <summary>
        /// 呼叫已连接，调整状态机至已连接
        /// </summary>      
        public void onCallConnected(int callIndex, string vcNumber)
        {
            log.Info("onCallConnected: " + callIndex + " vcNumber: " + vcNumber);
            // A connected number that differs from the dialled one, for example a conference
            // number, replaces UserNumber and the toolbar title. It also requests call-URL info
            // for that number, which is the response type onCallUrlInfo consumes.
            if (vcNumber != null && vcNumber != string.Empty && UserNumber != vcNumber)
            {
                UserNumber = vcNumber;
                ToolBarTitle = UserNumber;
                VellaLix.Service.NemoServiceFactory.getNemoService()?.restGetCallUrlInfo(vcNumber);
            }
            // The call-session view model's toolbar gets vcNumber on every connect, even when it
            // is null or empty.
            ViewModelLocator.Instance.CallSessionVM.ToolBarTitle = vcNumber;
            // The meeting and owner flags are set only when the dialled device is a cloud meeting
            // room. Ownership means vcNumber equals the user's own cloud meeting number, which
            // also switches the host button to the create text.
            if (DeviceType == EDeviceType.EDTCloudMeetingRoom)
            {
                AppUIState.getIntance().IsMeeting = true;

                object strJoinMeeting = Application.Current.FindResource("CtlParticipatefBtnTxt");
                object strCreateMeeting = Application.Current.FindResource("CtlConfBtnTxt");
                if (vcNumber.Equals(DataManager.GetInstance().MyCloudMeetingNumber))
                {
                    HostBtnTxt = (string)strCreateMeeting;
                    AppUIState.getIntance().IsMeetingOwner = true;
                }
                else
                {
                    HostBtnTxt = (string)strJoinMeeting;
                    AppUIState.getIntance().IsMeetingOwner = false;
                }
            }
            else
            {
                AppUIState.getIntance().IsMeeting = false;
            }
            // The index is stored again before moving to connected, so the connected state always
            // has a usable call index.
            AppUIState.getIntance().CallIndex = callIndex;
            State = CallSessionState.eCallConnected;
            
            //加入主流共享图像
            ViewModelLocator.Instance.ContentRecvVM.prepareContentExecute();

        }

        public void onCallUrlInfo(VellaLix.Module.RestAPI.CallUrlInfoResponse info, VellaLix.Module.RestAPI.RestAPIResults err)
        {
            // A response without a display name is only logged; nothing displayed changes.
            if (info == null || info.displayName == null)
            {
                log.Error("onCallUrlInfo info is null, err: " + err);
            }
            else
            {
                EDeviceType remoteDeviceType = EDeviceType.EDTUnknown;
                // The number is the part of callUrl before '@'; for example "1234@host" gives
                // "1234". analysisDeviceType then refines the number and the device type by
                // reference.
                string tmpNumber = info.callUrl.Substring(0, info.callUrl.IndexOf('@'));
                AppUtils.analysisDeviceType(info, ref tmpNumber, ref remoteDeviceType);
                // Written to the field directly, so no DeviceType notification is raised for this
                // update.
                mDeviceType = remoteDeviceType;

                // Kept so IsCurrentConference can compare later vote and quiz events against this
                // call's URL.
                mCurrentCallInfo = info;

                UserDisplayName = info.displayName;
                // The title uses the new display name with the current UserNumber, not the number
                // parsed from the URL.
                Title = string.Format("{0}({1})", UserDisplayName, UserNumber);

                if(remoteDeviceType == EDeviceType.EDTCloudMeetingRoom)
                {
                    AppUIState.getIntance().IsMeeting = true;
                    
                    object strJoinMeeting = Application.Current.FindResource("CtlParticipatefBtnTxt");
                    object strCreateMeeting = Application.Current.FindResource("CtlConfBtnTxt");
                    // Same owner rule as onCallConnected, compared on callNumber, with
                    // null-tolerant conversion of the button text resources.
                    if (info.callNumber.Equals(DataManager.GetInstance().MyCloudMeetingNumber))
                    {
                        HostBtnTxt = strCreateMeeting?.ToString() ?? "";
                        AppUIState.getIntance().IsMeetingOwner = true;
                    }
                    else
                    {
                        HostBtnTxt = strJoinMeeting?.ToString() ?? "";
                        AppUIState.getIntance().IsMeetingOwner = false;
                    }
                }
                else
                {
                    AppUIState.getIntance().IsMeeting = false;
                }
            }
        }

        public void clearContentImage()
        {
            // Only drops the displayed frame and leaves the session state unchanged.
            ContentImage = null;
        }
        /// <summary>
        /// 业务请求终端贴内容流图片
        /// </summary>   
        public void onContentRecving(bool inRecving)
        {
            // Starting reception enters eCallInContentRecv and drops any stale frame.
            if (inRecving)
            {
                State = CallSessionState.eCallInContentRecv;
                ContentImage = null;
            }
            else
            {
                // Ending reception returns to connected only if the session is still receiving, so
                // a failure or drop that happened meanwhile is not overwritten.
                if (State == CallSessionState.eCallInContentRecv)
                {
                    State = CallSessionState.eCallConnected;
                }
            }
        }

        /// <summary>
        /// 处理挂断会议请求
        /// </summary>         
        private void endCallExecute(string reason)
        {
            log.Info("endCall  State:" + State);
            // With no live call (failure page or password page), ending only resets the UI;
            // nothing is sent to the remote side.
            if (CallSessionState.eCallFailure == State || CallSessionState.eCallRequirePassword == State)
            {
                State = CallSessionState.eCallInit;
            }
            else
            {
                // A valid call index means a call exists: it is rejected with the given reason and
                // the session waits in eDropping. Without one, a warning is logged and the session
                // resets to eCallInit.
                if (-1 != AppUIState.getIntance().CallIndex)
                {
                    AppUIState.getIntance().RejectCall(reason, AppUIState.getIntance().CallIndex, string.Empty);
                    State = CallSessionState.eDropping;
                }
                else
                {
                    log.Warn("endCall invalid AppState.getIntance().CallIndex ");
                    State = CallSessionState.eCallInit;
                }
            }
            //尝试主动关闭子界面
            AppUIState.getIntance().bWhiteboardCloseByManuel = true;
            // The manual-close flag is set just before the whiteboard is closed so that close is
            // marked as user-initiated. Every child window of the meeting is then closed whatever
            // path was taken above.
            AppUIState.getIntance().CloseWhiteboardWindow();
            AppUIState.getIntance().CloseSettingWindow();
            AppUIState.getIntance().CloseSharingCameraSettingWindow();
            AppUIState.getIntance().CloseShareMediaWindow();
            AppUIState.getIntance().CloseMeetingManagerWindow();
            AppUIState.getIntance().CloseContentRecvWindow();
            AppUIState.getIntance().CloseContentSendWindow();
            AppUIState.getIntance().CloseQuizTipWindow();
            AppUIState.getIntance().CloseCourseEvaluateTipWin();
            AppUIState.getIntance().CloseRegistrationWindow();
            AppUIState.getIntance().CloseQuizWindow();
            // Content-only calls return the user to the main control window after hanging up.
            if (AppUIState.getIntance().CallType == UIDialType.ContentOnly)
                AppUIState.getIntance().OpenMainControlWindow();

            // Clears the shared participant count so the next meeting does not start with this
            // meeting's value.
            DataManager.GetInstance().MeetingPeopleNumber = string.Empty;
        }

        /// <summary>
        /// 结束会议Command
        /// </summary>
        public ICommand EndMeeting
        {
            get
            {
                // A new command is built on every read, ending the call with "STATE:200"; whether
                // it is enabled comes from CanDropCall.
                return new RelayCommand(
                    () => endCallExecute("STATE:200"),
                    () => CanDropCall());
            }
        }
        public void endCall()
        {
            // Same path as the EndMeeting command, for callers outside the view.
            endCallExecute("STATE:200");
        }

        private ICommand dropCall;
        public ICommand DropCall
        {
            get
            {
                // Created once and cached; it ends the call with reason "SIG:486" and is always
                // enabled.
                return dropCall ??
                    (dropCall = new RelayCommand(
                        Action_DropCall));
            }
        }
        public void Action_DropCall()
        {
            endCallExecute("SIG:486");
        }

        /// <summary>
        /// 更新可共享屏幕列表
        /// </summary>     
        public void onUpdateScreenList(Dictionary<string, System.Drawing.Rectangle> scs)
        {
            // The list is rebuilt in place. Physical screens come first in dictionary order,
            // followed by fixed entries, so indexes from the view map straight onto these
            // positions. The finished list is handed to the window cast as ContentOnlyWindow,
            // which must already be assigned.
            ScreenList.Clear();
            foreach (KeyValuePair<string, System.Drawing.Rectangle> item in scs)
            {
                ScreenInfo screen = new ScreenInfo();
                screen.name = item.Key;
                screen.rect = item.Value;

                // Screens and the media and video entries are marked "1"; the whiteboard entry
                // below never gets that mark.
                screen.IsOriginal = "1";

                ScreenList.Add(screen);
            }

            // The media-file and other-video entries have no rectangle, so their rect keeps its
            // default value.
            var media = new ScreenInfo
            {
                IsOriginal = "1"
            };
            media.name = (string)Application.Current.FindResource("MEDIA_SHARING_FILE");
            ScreenList.Add(media);

            var videoID = new ScreenInfo
            {
                IsOriginal = "1"
            };
            videoID.name = (string)Application.Current.FindResource("OTHER_SHARING_VIDEO");
            ScreenList.Add(videoID);

            //是否显示白板
            if (DataManager.GetInstance().ClientConfigs.enableWhiteboard)
            {
                // The whiteboard entry is added last and only when the client configuration
                // enables it.
                ScreenInfo board = new ScreenInfo();
                board.name = (string)Application.Current.FindResource("WHITE_BOARD");
                ScreenList.Add(board);
            }
            ((ContentOnlyWindow)this.Window).dealWithScreenList(ScreenList );
        }

        /// <summary>
        /// 发起内容共享请求，index置为跟界面linux屏幕列表index一致
        /// </summary>   
        public void shareContentExecute(int index)
        {
            log.Info("shareContentExecute callIndex: " + AppUIState.getIntance().CallIndex + ", screen count: " + ScreenList.Count + ",index: " + index);
            // Sharing needs a live call and an index from 0 to Count - 2, so the last entry is
            // never accepted here. For example, with 2 screens plus media, video and whiteboard (5
            // entries), indexes 0 to 3 pass.
            if (-1 != AppUIState.getIntance().CallIndex && index < ScreenList.Count -1 && index >= 0 )
            {
                // The selected entry's rectangle tells the service which screen area to capture,
                // and its name is recorded as the sharing screen.
                System.Drawing.Rectangle rect = ScreenList.ElementAt<ScreenInfo>(index).rect;
                AppUIState.getIntance().setContentSharingScreen(ScreenList.ElementAt<ScreenInfo>(index).name);
                VellaLix.Service.NemoServiceFactory.getNemoService()?.setSeleteScreenRect(rect);
                AppUIState.getIntance().UIDualStreamSharingType = UIDualStreamSharingType.Screen;

                // Content audio turns the send/receive mode into the variant with audio; the
                // source is always screen capture, with the global annotation flag passed through.
                DualStreamModeManaged DualStreamMode = DualStreamModeManaged.DUALSTREAM_MODE_SEND_RECV;
                if (AppUIState.getIntance().EnableContentAudio)
                    DualStreamMode = DualStreamModeManaged.DUALSTREAM_MODE_SEND_RECV_WITH_AUDIO;//ucf的条线
                VellaLix.Service.NemoServiceFactory.getNemoService()?.dualStreamStart(
                    AppUIState.getIntance().CallIndex,
                    DualStreamMode,
                    DualStreamTypeManaged.DUALSTREAM_SOURCE_SCREENCAP,
                    AppUIState.getIntance().bEnableAnnotation);
            }
            else
            {
                log.Warn("endCall invalid AppState.getIntance().CallIndex ");
            }
        }

        private bool CanPrepareContent()
        {
            // Always true, so PrepareContent is always enabled.
            return true;
        }

        /// <summary>
        /// 打开内容共享界面Command
        /// </summary>
        public ICommand PrepareContent
        {
            get
            {
                // A new command is built on each read and runs prepareContentExecute.
                return new RelayCommand(prepareContentExecute, CanPrepareContent);
            }
        }

        /// <summary>
        /// 停止内容共享
        /// </summary>
        public ICommand StopShare
        {
            get
            {
                return new RelayCommand(StopShareContent);
            }
        }
        private void StopShareContent()
        {
            // Sharing stops first. Then, for a content-only call from a local device that is
            // neither an app nor a cloud meeting room, the whole call is ended through
            // ContentRecvVM.
            AppUIState.getIntance().StopShare();
            if (AppUIState.getIntance().CallType == UIDialType.ContentOnly)
            {
                if (DataManager.GetInstance().DeviceType != EDeviceType.EDTAPP 
                    && DataManager.GetInstance().DeviceType != EDeviceType.EDTCloudMeetingRoom)
                {
                    //非云会议室挂断当前会议
                    ViewModelLocator.Instance.ContentRecvVM.endCall();
                }
            }
        }

        /// <summary>
        /// 打开当前会议控制界面
        /// </summary>
        private void openMeetingMgrExecute()
        {
            log.Info("openMeetingMgrExecute number: " + mUserNumber);
            // Does nothing without a current number. Otherwise the display name and room number
            // are passed on before the management window opens with the stored owner flag.
            if (mUserNumber.Length > 0)
            {
                AppUIState.getIntance().SetMeetingMgrDisplayName(mUserDisplayName);
                AppUIState.getIntance().SetMeetingRoomNumber(mUserNumber);
                AppUIState.getIntance().OpenMeetingMgrWindow(false, AppUIState.getIntance().IsMeetingOwner);
            }
        }

        private bool CanOpenMeetingMgr()
        {
            return true;
        }

        /// <summary>
        /// 打开会议控制界面Command
        /// </summary>
        public ICommand OpenMeetingMgr
        {
            get
            {
                return new RelayCommand(openMeetingMgrExecute, CanOpenMeetingMgr);
            }
        }

        /// <summary>
        /// 验证密码Command
        /// </summary>
        private void validatePasswordExecute()
        {
            // Clearing the flag first lets a later failure make a false-to-true change, so
            // PasswordError shows its popup again.
            PasswordError = false;
            //读取用户输入的密码并发起呼叫验证
            if (Password.Length > 0)
            {
                // Each double quote gets a backslash before it, for example ab"c becomes ab\"c,
                // before the password is sent with UserNumber for checking.
                string strPassword = Password.Replace("\"", "\\\"");// escape quotes;
                VellaLix.Service.NemoServiceFactory.getNemoService()?.restValidateCalleePassword(UserNumber, strPassword);
            }
        }

        private bool CanValidatePassword()
        {
            return true;
        }

        /// <summary>
        /// 验证密码Command
        /// </summary>
        public ICommand ValidatePassword
        {
            get
            {
                // A new command is built on each read and is always enabled.
                return new RelayCommand(validatePasswordExecute, CanValidatePassword);
            }
        }

        private ICommand selectAppToShare;
        public ICommand SelectAppToShare
        {
            get
            {
                // Created once and cached; it forwards to the overload that takes the current
                // ShareAppSelectedItem.
                return selectAppToShare ??
                    (selectAppToShare = new RelayCommand(
                        Action_SelectAppToShare));
            }
        }
        public void Action_SelectAppToShare()
        {
            Action_SelectAppToShare(this.ShareAppSelectedItem);
        }

        public void ShowToolBarWithAnimation()
        {

        }

        public void HideToolBarWithAnimation()
        {

        }

        public bool IsCurrentConference(String conferenceNo)//碰撞检查是否是当前会议
        {
            log.Info("get in IsCurrentConference, mCurrentCallInfo.callUrl=" + mCurrentCallInfo?.callUrl + ", conferenceNo=" + conferenceNo);
            // With no call info stored yet, every conference number is accepted as current.
            if (mCurrentCallInfo == null)
            {
                return true;
            }
            
            // Otherwise only an exact, case-sensitive match between the stored callUrl and
            // conferenceNo counts. For example, "1234@host" does not match "1234".
            if(!mCurrentCallInfo.callUrl.Equals(conferenceNo))
            {
                return false;
            }
            return true;
        }

        public void StartVote(ConfMgmtVoteSignature voteVo)
        {            
            // Events for other conferences are ignored.
            if (!IsCurrentConference(voteVo.conferenceNo))
                return;
            // Dispatches on voteType: 0 and any value other than 1 to 3 do nothing. 1 opens the
            // course evaluation tip, 2 opens registration and 3 opens the quiz tip, each handed
            // the vote data.
            switch (voteVo.voteType)
            {
                case 0://完全会议
                    break;
                case 1://课程评价
                    {
                        // Each case closes its window before opening it, so a window from an
                        // earlier vote is dismissed before the open call and receives this vote's
                        // data.
                        AppUIState.getIntance().CloseCourseEvaluateTipWin();
                        AppUIState.getIntance().OpenCourseEvaluateTipWin();
                        AppUIState.getIntance().CourseEvaluateWindow.SetVo(voteVo);
                        break;
                    }
                case 2://报名
                    {
                        AppUIState.getIntance().CloseRegistrationWindow();
                        AppUIState.getIntance().OpenRegistrationWindow();
                        AppUIState.getIntance().RegistrationWindow.SetVo(voteVo);
                        break;
                    }
                case 3://课程抢答
                    {
                        // The quiz window is closed as well, so only the quiz tip window is left
                        // open to receive the vote.
                        AppUIState.getIntance().CloseQuizTipWindow();
                        AppUIState.getIntance().CloseQuizWindow();
                        AppUIState.getIntance().OpenQuizTipWindow();
                        AppUIState.getIntance().QuizTipWindow.SetVo(voteVo);
                        break;
                    }
            }
        }

        public void StopVote(ConfMgmtVoteSignature voteVo)
        {
            if (!IsCurrentConference(voteVo.conferenceNo))
                return;
            // Same dispatch as StartVote. For a stopped course evaluation it also shows the
            // commit-quiz sign answer popup before handing over the vote data.
            switch (voteVo.voteType)
            {
                case 0://完全会议
                    break;
                case 1://课程评价
                    {
                        AppUIState.getIntance().CloseCourseEvaluateTipWin();
                        AppUIState.getIntance().OpenCourseEvaluateTipWin();
                        AppUIState.getIntance().ShowSignAnswerPop(VellaLix.Module.RestAPI.VoteQuizStatus.commitQuiz);
                        AppUIState.getIntance().CourseEvaluateWindow.SetVo(voteVo);
                        break;
                    }
                case 2://报名
                    {
                        AppUIState.getIntance().CloseRegistrationWindow();
                        AppUIState.getIntance().OpenRegistrationWindow();
                        AppUIState.getIntance().RegistrationWindow.SetVo(voteVo);
                        break;
                    }
                case 3://课程抢答
                    {
                        AppUIState.getIntance().CloseQuizTipWindow();
                        AppUIState.getIntance().CloseQuizWindow();
                        AppUIState.getIntance().OpenQuizTipWindow();
                        AppUIState.getIntance().QuizTipWindow.SetVo(voteVo);
                        break;
                    }
            }
        }

        public void VoteSignatureUser(ConfMgmtVoteSignatureUser user)
        {
            if (!IsCurrentConference(user.conferenceNo))
                return;
            // A sign-in update for this conference closes both quiz windows and reopens the tip
            // window with the user data.
            AppUIState.getIntance().CloseQuizTipWindow();
            AppUIState.getIntance().CloseQuizWindow();
            AppUIState.getIntance().OpenQuizTipWindow();
            AppUIState.getIntance().QuizTipWindow.SetVo(user);
        }

        public void AnswerPublish(ConfMgmtAnswerPublish result)
        {
            if (!IsCurrentConference(result.conferenceNo))
                return;
            // A published answer goes through the same close-and-reopen sequence, then the result
            // is passed to the quiz tip window.
            AppUIState.getIntance().CloseQuizTipWindow();
            AppUIState.getIntance().CloseQuizWindow();
            AppUIState.getIntance().OpenQuizTipWindow();
            AppUIState.getIntance().QuizTipWindow.AnswerPublish(result);
        }

        private Visibility spaceVisib;
        public Visibility SpaceVisibility
        {
            get
            {
                // Visible only when the language setting is exactly "EN"; it is recomputed on
                // every read, so the stored field has no lasting effect.
                if (AppUtils.slanguage.Equals("EN"))
                {
                    spaceVisib = Visibility.Visible;
                }
                else
                {
                    spaceVisib = Visibility.Collapsed;
                }
                return spaceVisib;
            }
            set
            {
                spaceVisib = value;
                RaisePropertyChanged("SpaceVisibility");
            }
        }

        /// <summary>
        /// One static logger shared by all instances, named after the class.
        /// </summary>
        private static ILog log = LogManager.GetLogger(typeof(ContentOnlyViewModel).Name);
    }
}
