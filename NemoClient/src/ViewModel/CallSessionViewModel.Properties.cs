/*
 * Holds the bindable state and commands of the call window's view model. Most properties store a
 * backing field and raise PropertyChanged under the property's own name so WPF bindings refresh;
 * several skip the notification when the value is null or unchanged. Some setters have side
 * effects: Topmost saves itself into the normal-window history, VolumnValue mutes and sets the
 * speaker through the Nemo service, and State drives the call lifecycle (camera preview and
 * calling popup, join notice, failure popup and timed cleanup). The ICommand properties wrap
 * RelayCommands around Action_* methods that close popups, call the service and toggle view
 * elements. Shared state lives in the AppUIState and DataManager singletons and in the Nemo
 * service, which is reached through null-conditional calls.
 */
using GalaSoft.MvvmLight.Command;
using log4net;
using NemoClient.Locator;
using NemoClient.View.CallWindows;
using VellaLix.Module.RestAPI;
using VellaLix.Service;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Shell;
using WinXYSDK;
using GalaSoft.MvvmLight.Messaging;
using System.Collections.Concurrent;
using UICommons.Base;
using VellaLix.Utils.Common;
using NemoClient.View.Utils;
using Microsoft.Win32;
using System.Windows.Threading;

namespace NemoClient.ViewModel
{
    public partial class CallSessionViewModel : CommonViewModel
    {
        public double Height 
        {
            get
            {
                return height;
            }
            set
            {
                height = value;
                RaisePropertyChanged("Height");
            }
        }
        /// <summary>
        /// Besides notifying, the setter copies the flag into the saved normal-window status, so
        /// restoring the normal window brings the topmost choice back with it.
        /// </summary>
        public bool Topmost {
            get
            {
                return topmost;
            }
            set
            {
                topmost = value;
                RaisePropertyChanged("Topmost");
                // Only normal window mode records the flag in history; in other modes the value
                // changes and is announced, but nothing is saved.
                if (this.WindowShowMode == WindowMode.NormalWindow)
                {
                    WindowPositionStatus winPosStatus;
                    // If the "N" entry is missing, the error is logged and the property keeps the
                    // new value; only the history update is skipped.
                    if (!windowHistoryStatus.TryGetValue("N", out winPosStatus))
                    {
                        log.Error(" get normal key from historyStatus failed");
                    }
                    else
                    {
                        // The value is changed on the local out variable and then stored back
                        // under "N". With a value type that write-back is what updates the
                        // dictionary; with a reference type it reassigns the same object.
                        winPosStatus.Topmost = Topmost;
                        windowHistoryStatus["N"] = winPosStatus;
                    }
                }
            }
        }
        public Visibility MeetingMgrBtnVisible
        {
            get
            {
                return meetingMgrBtnVisible;
            }
            set
            {
                meetingMgrBtnVisible = value;
                RaisePropertyChanged("MeetingMgrBtnVisible");
            }
        }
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
        /// Raises DeviceType only when the value really changes, so setting the same device type
        /// twice does not rebind.
        /// </summary>
        public EDeviceType DeviceType
        {
            set
            {
                if (value != mDeviceType)
                {
                    mDeviceType = value;
                    RaisePropertyChanged("DeviceType");
                }
            }
            get
            {
                return mDeviceType;
            }
        }
        public Visibility RecordIconVisible
        {
            set
            {
                recordIconVisible = value;
                RaisePropertyChanged("RecordIconVisible");
            }
            get
            {
                return recordIconVisible;
            }
        }
        public BitmapImage NetworkStImg
        {
            get
            {
                return mNetworkStImg;
            }
            set
            {
                mNetworkStImg = value;
                RaisePropertyChanged("NetworkStImg");
            }
        }

        public BitmapImage RemoteHeaderImage
        {
            get
            {
                return mRemoteHeaderImage;
            }
            set
            {
                // A null value is ignored, so the last header image stays on screen; this setter
                // cannot clear it.
                if (value != null)
                {
                    mRemoteHeaderImage = value;
                    RaisePropertyChanged("RemoteHeaderImage");
                }
            }
        }


        public BitmapImage holdStateIconImg
        {
            get
            {
                return mholdStateIconImg;
            }
            set
            {
                // As with RemoteHeaderImage, null is ignored and the previous hold icon stays. The
                // notification name keeps the property's lowercase spelling, which bindings must
                // match.
                if (value != null)
                {
                    mholdStateIconImg = value;
                    RaisePropertyChanged("holdStateIconImg");
                }
            }
        }

        public BitmapSource ContentImage
        {
            get
            {
                return mContentImage;
            }
            set
            {
                mContentImage = value;
                RaisePropertyChanged("ContentImage");
            }
        }

        /// <summary>
        /// This setter raises no PropertyChanged, so a binding reads the value once and does not
        /// see later changes.
        /// </summary>
        public bool ConfMgFeccEnable
        {
            get
            {
                return mConfMgFeccEnable;
            }
            set
            {
                mConfMgFeccEnable = value;
            }
        }

        public bool IsFeccEnable
        {
            get
            {
                return mIsFeccEnable;
            }
            set
            {
                mIsFeccEnable = value;
                RaisePropertyChanged("IsFeccEnable");
            }
        }

        /// <summary>
        /// Read-only for bindings; the value changes only through TriggerUpdateRecvAnnoButtonState.
        /// </summary>
        public bool IsRecvAnnoEnable
        {
            get
            {
                return mIsRecvAnnoEnable;
            }
        }
        /// <summary>
        /// Recomputes receive-annotation availability as the AND of two DataManager flags and
        /// notifies. For example, IsCVStatEnableAnno true and IsRosterEnableAnno false gives false.
        /// Call this after either flag changes, because the getter does not read them.
        /// </summary>
        public void TriggerUpdateRecvAnnoButtonState() {
            mIsRecvAnnoEnable = DataManager.GetInstance().IsCVStatEnableAnno && DataManager.GetInstance().IsRosterEnableAnno;
            RaisePropertyChanged("IsRecvAnnoEnable");
        }

        public ObservableCollection<ScreenInfo> ScreenList
        {
            get
            {
                return mScreenList;
            }
            set
            {
                mScreenList = value;
                RaisePropertyChanged("ScreenList");
            }
        }

        public string HostBtnTxt
        {
            get
            {
                return mHostBtnTxt;
            }
            set
            {
                // The notification is skipped when the text is unchanged; null is accepted here,
                // unlike Password and Title.
                if (value != mHostBtnTxt)
                {
                    mHostBtnTxt = value;
                    RaisePropertyChanged("HostBtnTxt");
                }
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
                // Null values and equal values are dropped. Calling Equals on the non-null
                // incoming value means a null current password needs no special handling.
                if (value != null && !value.Equals(password))
                {
                    password = value;
                    RaisePropertyChanged("Password");
                }
            }
        }
        public string Tb_Timer_Text
        {
            get
            {
                return mTb_Timer_Text;
            }
            set
            {
                mTb_Timer_Text = value;
                RaisePropertyChanged("Tb_Timer_Text");
            }
        }
        public string Tb_RecordTimer_Text
        {
            get
            {
                return mTb_RecordTimer_Text;
            }
            set
            {
                mTb_RecordTimer_Text = value;
                RaisePropertyChanged("Tb_RecordTimer_Text");
            }
        }
        /// <summary>
        /// Zero volume shows the open-volume button, hides the close one and mutes the speaker. Any
        /// other value unmutes and reverses the buttons. Note that it drives OpenVolumnBtnVisible
        /// and CloseVolumeBtnVisible, not the *_Visibility properties.
        /// </summary>
        public double VolumnValue
        {
            get
            {
                return mVolumnValue;
            }
            set
            {
                mVolumnValue = value;
                if (mVolumnValue == 0)
                {
                    CloseVolumeBtnVisible = Visibility.Collapsed;
                    OpenVolumnBtnVisible = Visibility.Visible;
                    VellaLix.Service.NemoServiceFactory.getNemoService()?.SetSpeakerMute(true);
                }
                else
                {
                    CloseVolumeBtnVisible = Visibility.Visible;
                    OpenVolumnBtnVisible = Visibility.Collapsed;
                    VellaLix.Service.NemoServiceFactory.getNemoService()?.SetSpeakerMute(false);
                    // Zero is never stored here, so DataManager keeps the last audible level, for
                    // example 60 after the user drags 60 and then 0.
                    DataManager.GetInstance().VolumeValue = value;
                }
                // This runs for both branches. The cast truncates, so 37.8 reaches the service as
                // 37.
                VellaLix.Service.NemoServiceFactory.getNemoService()?.SetSpeakerVolume((int)mVolumnValue);
                RaisePropertyChanged("VolumnValue");
            }
        }
        public Visibility OpenVolumeBtn_Visibility
        {
            get
            {
                return mOpenVolumeBtn_Visibility;
            }
            set
            {
                mOpenVolumeBtn_Visibility = value;
                RaisePropertyChanged("OpenVolumeBtn_Visibility");
            }
        }
        public Visibility CloseVolumeBtn_Visibility
        {
            get
            {
                return mCloseVolumeBtn_Visibility;
            }
            set
            {
                mCloseVolumeBtn_Visibility = value;
                RaisePropertyChanged("CloseVolumeBtn_Visibility");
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
                // Null and unchanged names are ignored. The name is appended to the join notice
                // built in startNotifyTimer.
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
        public Visibility WatermarkLogoVisible
        {
            get
            {
                return watermarkLogoVisible;
            }
            set
            {
                watermarkLogoVisible = value;
                RaisePropertyChanged("WatermarkLogoVisible");
            }
        }
        public string Title
        {
            get
            {
                return mTitle;
            }
            set
            {
                if (value != null && !value.Equals(mTitle))
                {
                    mTitle = value;
                    RaisePropertyChanged("Title");
                }
            }
        }
        public string DeveiceNumber
        {
            get
            {
                return mDeviceNumber;
            }
            set
            {
                // The property and its notification keep the spelling DeveiceNumber; a binding
                // must use that exact name.
                if (value != null && !value.Equals(mDeviceNumber))
                {
                    mDeviceNumber = value;
                    RaisePropertyChanged("DeveiceNumber");
                }
            }
        }
        public UICallSessionMode CallSessionMode
        {
            get
            {
                return mCallSessionMode;
            }
            set
            {
                // Always notifies, even for the same mode. State re-reads this value from
                // AppUIState on every change.
                mCallSessionMode = value;
                RaisePropertyChanged("CallSessionMode");
            }
        }
        public CallSessionState State
        {
            get
            {
                return mState;
            }
            set
            {
                // Everything below runs only on a real state change, so assigning the current
                // state again triggers no popups, timers or camera work.
                if (mState != value)
                {
                    mState = value;
                    RaisePropertyChanged("State");
                    // The mode is copied from AppUIState before the checks below, which also read
                    // AppUIState's mode.
                    CallSessionMode = AppUIState.getIntance().CallSessionMode;
                    //在此状态开始显示提示
                    if (State == CallSessionState.eCallConnected)
                    {
                        // On connect, a single join notice is scheduled three seconds out; see
                        // startNotifyTimer.
                        startNotifyTimer();
                    }
                    //在此状态开始显示提示
                    if (mState == CallSessionState.eCallFailure || mState == CallSessionState.eCallLongInfoFailure)
                    {
                        // The popup shows ErrorString, so ErrorString has to be set before State
                        // moves to a failure state. The popup and the close timer both use
                        // FAILURE_CLEAN_INTERVAL, so the notice and the cleanup end together.
                        AppUIState.getIntance().popupNotify(ErrorString, srcWin, 250,
                            FAILURE_CLEAN_INTERVAL);
                        // 根据界面，要求此处界面自动关闭
                        if (mDelayCloseWinTimer == null)
                        {
                            // The one-shot timer is created once and reused. The Elapsed handler
                            // is attached only at creation, so repeated failures do not stack
                            // handlers; each failure restarts the same countdown.
                            mDelayCloseWinTimer = new System.Timers.Timer();
                            mDelayCloseWinTimer.AutoReset = false;
                            mDelayCloseWinTimer.Interval = FAILURE_CLEAN_INTERVAL;
                            mDelayCloseWinTimer.Enabled = true;
                            //绑定到期执行的方法
                            mDelayCloseWinTimer.Elapsed += new System.Timers.ElapsedEventHandler(OnTimedFailureCleanCallBack);
                        }
                        //开始执行
                        mDelayCloseWinTimer.Start();
                    }
                    //在此状态开始显示激活摄像头
                    if (mState == CallSessionState.eCalling)
                    {
                        //激活摄像头
                        {
                            // 获取配置的视频设备并开启预览
                            ChooseDevParamManaged param = new ChooseDevParamManaged();
                            // The capture device is chosen from the configured videoInID before
                            // the primary camera starts, so the preview uses the device set in
                            // settings.
                            param.devType = MediaDevTypeManaged.VIDEO_CAPTURER;
                            param.symbolicLink = AppUIState.getIntance().AppSettingsInfo.videoInID;
                            param.vidCapOrdinal = VideoCaptureOrdinalManaged.PRIMARY;
                            NemoServiceFactory.getNemoService()?.ChooseMediaDev(param);
                            NemoServiceFactory.getNemoService()?.StartCamera(VideoCaptureOrdinalManaged.PRIMARY);
                            // 获取元素并设置为Window布局的元素
                            var localVideoElement = NemoServiceFactory.getNemoService()?.getVideoElement4Camera(VideoCaptureOrdinalManaged.PRIMARY);
                            // A WPF element can have only one parent, so the shared camera element
                            // is detached from any Border that holds it. An HWND-based video
                            // element resets its native parent instead, before it is placed again
                            // below.
                            if (localVideoElement.Parent != null && localVideoElement.Parent is Border)
                            {
                                (localVideoElement.Parent as Border).Child = null;
                            }
                            else if (localVideoElement is VideoHWND)
                            {
                                VideoHWND hwndElement = localVideoElement as VideoHWND;
                                hwndElement?.ResetParent();
                            }
                            // The same camera element becomes the mini-window content, labeled
                            // with the local display name, and it fills OutgoingCallBd when that
                            // border exists.
                            MiniWindowElement = localVideoElement;
                            MiniWindowActiveSpeakername = AppUIState.getIntance().DisplayName;
                            if (OutgoingCallBd != null)
                            {
                                OutgoingCallBd.Child = localVideoElement;
                            }
                        }
                        // NemoLive sessions show no calling popup. In other modes the popup is
                        // owned by srcWin, stays out of the taskbar and is centered on screen.
                        if (AppUIState.getIntance().CallSessionMode != UICallSessionMode.NemoLive)
                        {
                            CallingPopWin = new CallingWindow();
                            CallingPopWin.Owner = srcWin;
                            CallingPopWin.ShowInTaskbar = false;
                            CallingPopWin.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                            CallingPopWin.Show();
                        }
                    }
                    if (mState == CallSessionState.eCallConnected)
                    {
                        // The calling popup opened in eCalling is closed once the call connects.
                        if (CallingPopWin != null)
                        {
                            CallingPopWin.Close();
                        }
                    }
                    // Every state change, whatever its value, asks the service to refresh the call
                    // history.
                    VellaLix.Service.NemoServiceFactory.getNemoService()?.restGetCallHistory();
                }
            }
        }

        /// <summary>
        /// Waits three seconds, then shows one notice made of the firstJoinMeeting1 resource
        /// followed by UserDisplayName, for 3000 ms. Stopping the timer inside Tick makes it fire
        /// once per start.
        /// </summary>
        public void startNotifyTimer()
        {
            notifyTimer.Interval = TimeSpan.FromSeconds(3);
            notifyTimer.Tick += new EventHandler((s, e) =>
            {
                notifyTimer.Stop();

                PopupNotify pop = new PopupNotify();
                // FindResource throws if a key is absent; the ?. on the result only covers a
                // resource that resolves to null.
                var firstJoinMeetingRes1 = Application.Current.FindResource(@"firstJoinMeeting1");
                var firstJoinMeetingRes2 = Application.Current.FindResource(@"firstJoinMeeting2");
                // When the call window is minimized or in mini mode, the notice gets no owner
                // window, so it does not depend on a window the user cannot see.
                if (WindowState == WindowState.Minimized ||
                    WindowShowMode == WindowMode.MiniWindow)
                {
                    pop.SetParameter(firstJoinMeetingRes1?.ToString() + UserDisplayName, null,
                       300, 3000);
                }
                else
                {
                    pop.SetParameter(firstJoinMeetingRes1?.ToString() + UserDisplayName, srcWin,
                       300, 3000);
                }
            });
            notifyTimer.Start();
        }

        /// <summary>
        /// Elapsed fires on a thread-pool thread, so the work is marshalled to the UI dispatcher;
        /// the State setter and the cleanup touch windows.
        /// </summary>
        void OnTimedFailureCleanCallBack(object sender, System.Timers.ElapsedEventArgs e)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Going back to eCallInit counts as a real state change. It notifies, refreshes
                // history and lets a later failure go through the failure branch again.
                State = CallSessionState.eCallInit;
                AppUIState.getIntance().onCallErrorClean();

                // 主备线路场景下CallSessionVm.State通知后，此时还没有收到IsOnlineStartup的消息，导致无法退出。
                if (!AppUIState.getIntance().IsOnlineStartup 
                    && AppUIState.getIntance().mQuitWhenCallFinish
                    && !AppUIState.getIntance().IsSchemeCallAutoLogin)
                {
                    // The application exits only when it was not started online, is set to quit
                    // when the call ends, and was not logged in automatically from a scheme call.
                    Application.Current.Shutdown();
                }
            }));
        }

        /// <summary>
        /// Given to popupNotify as the end-of-popup callback. Resetting the flag lets a later
        /// password failure set true again and show a new notice, because the setter acts only on
        /// change.
        /// </summary>
        void OnPasswordFailureCleanCallback()
        {
            PasswordError = false;
        }

        /// <summary>
        /// Stores the hint text and its display state. If either setter throws
        /// ResourceReferenceKeyNotFoundException, the key is logged and the exception is not passed
        /// on.
        /// </summary>
        public void HintResourceStringShow(string resourceStr, MsgIncallShowState state)
        {
            try
            {
                MsgString = resourceStr;
                MsgIncallState = state;
            }
            catch (ResourceReferenceKeyNotFoundException)
            {
                log.Error("HintMessageShow Resource: " + resourceStr + " Not Found");
            }
        }

        public string ErrorString
        {
            get
            {
                return mErrorString;
            }
            set
            {
                // Null and unchanged text are ignored. The failure branch of State shows this
                // text.
                if (value != null && !value.Equals(mErrorString))
                {
                    mErrorString = value;
                    RaisePropertyChanged("ErrorString");
                }
            }
        }
        public Boolean PasswordError   //当通话中密码错误的情况
        {
            get
            {
                return mPasswordError;
            }
            set
            {
                // Acts only on change. A switch to true shows the MeetingPasswordError notice over
                // srcWin, and its callback sets the flag back to false after
                // FAILURE_CLEAN_INTERVAL.
                if (value != mPasswordError)
                {
                    mPasswordError = value;
                    RaisePropertyChanged("PasswordError");
                    if (mPasswordError)
                    {
                        // The cast throws if the resource is missing or is not a string.
                        string popText = (string)Application.Current.FindResource(@"MeetingPasswordError");
                        AppUIState.getIntance().popupNotify(popText, 
                            srcWin, 224, FAILURE_CLEAN_INTERVAL, OnPasswordFailureCleanCallback);
                    }
                }
            }
        }
        public Visibility OpenVolumnBtnVisible
        {
            get
            {
                return mOpenVolumnBtnVisible;
            }
            set
            {
                mOpenVolumnBtnVisible = value;
                RaisePropertyChanged("OpenVolumnBtnVisible");
            }
        }
        public Visibility CloseVolumeBtnVisible
        {
            get
            {
                return mCloseVolumeBtnVisible;
            }
            set
            {
                mCloseVolumeBtnVisible = value;
                RaisePropertyChanged("CloseVolumeBtnVisible");
            }
        }
        /// <summary>
        /// 关闭摄像头图标
        /// </summary>
        public Visibility CloseCameraVisible
        {
            get
            {
                return closeCameraVisible;
            }
            set
            {
                closeCameraVisible = value;
                RaisePropertyChanged("CloseCameraVisible");
            }
        }
        /// <summary>
        /// 打开摄像头图标
        /// </summary>
        public Visibility OpenCameraVisible
        {
            get
            {
                return openCameraVisible;
            }
            set
            {
                openCameraVisible = value;
                RaisePropertyChanged("OpenCameraVisible");
            }
        }
        /// <summary>
        /// 是否会议聊天弹出窗口已经点开
        /// </summary>
        public Boolean Pop_chatMsgOpen
        {
            get
            {
                return pop_ChatMsgOpen;
            }
            set
            {
                pop_ChatMsgOpen = value;
                RaisePropertyChanged("Pop_chatMsgOpen");
            }
        }

        /// <summary>
        /// 是否聊天通知Pop弹出窗口已经点开
        /// </summary>
        public Boolean Pop_MsgCountOpen
        {
            get
            {
                return pop_MsgCountOpen;
            }
            set
            {
                pop_MsgCountOpen = value;
                RaisePropertyChanged("Pop_MsgCountOpen");
            }
        }

        /// <summary>
        /// 是否聊天未读消息等待1s再消失
        /// </summary>
        public Boolean Pop_MsgCountStayopen
        {
            get
            {
                return pop_MsgCountStayopen;
            }
            set
            {
                pop_MsgCountStayopen = value;
                RaisePropertyChanged("Pop_MsgCountStayopen");
            }
        }

        /// <summary>
        /// 聊天消息列表默认窗口
        /// </summary>
        public Visibility Grid_msgCountVisible
        {
            get
            {
                return grid_msgCountVisible;
            }
            set
            {
                grid_msgCountVisible = value;
                RaisePropertyChanged("Grid_msgCountVisible");
            }
        }

        /// <summary>
        /// 聊天最大化图标
        /// </summary>
        public Visibility Path_msgCountMaxVisible
        {
            get
            {
                return path_msgCountMaxVisible;
            }
            set
            {
                path_msgCountMaxVisible = value;
                RaisePropertyChanged("Path_msgCountMaxVisible");
            }
        }
        /// <summary>
        /// 关闭聊天高级窗口
        /// </summary>

        public Visibility Btn_msgCountHVisible
        {
            get
            {
                return btn_msgCountHVisible;
            }
            set
            {
                btn_msgCountHVisible = value;
                RaisePropertyChanged("Btn_msgCountHVisible");
            }
        }

        /// <summary>
        /// 关闭聊天默认窗口
        /// </summary>
        public Visibility Canvas_msgCountLVisible
        {
            get
            {
                return canvas_msgCountLVisible;
            }
            set
            {
                canvas_msgCountLVisible = value;
                RaisePropertyChanged("Canvas_msgCountLVisible");
            }
        }

        public string Sender
        {
            get
            {
                return sender;
            }
            set
            {
                sender = value;
                RaisePropertyChanged("Sender");
            }
        }

        public string Receiver
        {
            get
            {
                return receiver;
            }
            set
            {
                receiver = value;
                RaisePropertyChanged("Receiver");
            }
        }

        public string Content
        {
            get
            {
                return content;
            }
            set
            {
                content = value;
                RaisePropertyChanged("Content");
            }
        }

        public int MsgCount
        {
            get
            {
                return msgCount;
            }
            set
            {
                msgCount = value;
                RaisePropertyChanged("MsgCount");
            }
        }

        /// <summary>
        /// 会议聊天窗口的visible
        /// </summary>
        public Visibility MeetChatWinVisibility
        {
            get
            {
                return meetChatWinVisibility;
            }
            set
            {
                meetChatWinVisibility = value;
                RaisePropertyChanged("MeetChatWinVisibility");
            }
        }

        /// <summary>
        /// 会议聊天窗口的WindowState
        /// </summary>
        public WindowState MeetChatWinWindowState
        {
            get
            {
                return meetChatWinWindowState;
            }
            set
            {
                meetChatWinWindowState = value;
                RaisePropertyChanged("MeetChatWinWindowState");
            }
        }

        /// <summary>
        /// 会控会议聊天
        /// </summary>
        public Visibility GridChatVisibility
        {
            get
            {
                return gridChatVisibility;
            }
            set
            {
                gridChatVisibility = value;
                RaisePropertyChanged("GridChatVisibility");
            }
        }

        /// <summary>
        /// 会议聊天按钮是否是激活的
        /// </summary>
        public bool BtnChatIsEnable
        {
            get
            {
                return btnChatIsEnable;
            }
            set
            {
                btnChatIsEnable = value;
                RaisePropertyChanged("BtnChatIsEnable");
            }
        }

        /// <summary>
        /// 通话窗口是否处于焦点
        /// </summary>
        public bool SrcwinIsActive
        {
            get
            {
                return srcwinIsActive;
            }
            set
            {
                srcwinIsActive = value;
                RaisePropertyChanged("SrcwinIsActive");
            }
        }

        /// <summary>
        /// 网络状态（不好，还是很好）
        /// </summary>
        public string netWorkStatusString
        {
            set
            {
                netWorkString = value;
                RaisePropertyChanged("netWorkStatusString");
            }
            get
            {
                return netWorkString;
            }
        }

        public ICommand HandleCloseFaceDetect
        {
            get
            {
                // The command is built on first use and cached. It closes the More popup, swaps
                // the face-detect buttons, turns the AI layout off and clears DataManager's AI
                // parameters and user info.
                return mHandleCloseFaceDetect ??
                    (mHandleCloseFaceDetect = new RelayCommand(() =>
                    {
                        pop_more.IsOpen = false;
                        btn_close_facedetect.Visibility = Visibility.Collapsed;
                        btn_open_facedetect.Visibility = Visibility.Visible;
                        mCallLayoutAiOn = false;
                        DataManager.GetInstance().mAiParam.Clear();
                        DataManager.GetInstance().mAiUserInfo.Clear();
                        // Both popup lists are closed before they are cleared, while their
                        // references are still held. UpdateRequiredStreams then recomputes streams
                        // with AI off.
                        foreach (var item in mCurHideAiDisplayPop)
                        {
                            item.Close();
                        }
                        foreach (var item in mCurShowAiDisplayPopList)
                        {
                            item.Close();
                        }
                        mCurShowAiDisplayPopList.Clear();
                        mCurHideAiDisplayPop.Clear();
                        UpdateRequiredStreams();
                    }));
            }
        }
        public ICommand HandleOpenFaceDetect
        {
            get {
                // Mirrors the close command: it swaps the buttons back, sets the AI layout flag,
                // asks the custom layout manager (if present) for face detection and refreshes AI
                // user info with null.
                return mHandleOpenFaceDetect ??
                    (mHandleOpenFaceDetect = new RelayCommand(() => {
                        pop_more.IsOpen = false;
                        btn_open_facedetect.Visibility = Visibility.Collapsed;
                        btn_close_facedetect.Visibility = Visibility.Visible;
                        mCallLayoutAiOn = true;
                        mCustomLayoutMgr?.TriggerFaceDetectRequest();
                        UpdateAiUserInfo(null);
                    }));
            }
        }
        public ICommand HandleInviteCall
        {
            get
            {
                return mHandleInviteCall ??
                    (mHandleInviteCall = new RelayCommand(() =>
                    {
                        pop_more.IsOpen = false;
                        // Asks the service for the share-conference data of the current conference
                        // number in UserNumber.
                        VellaLix.Service.NemoServiceFactory.getNemoService()?.restGetShareConference(UserNumber);
                    }));
            }
        }

        public ICommand BtnChat_Click
        {
            get
            {
                // A loaded chat window is reused, so double clicks do not open a second one.
                // Otherwise it is opened first; either way it is marked alive.
                return btnChat_Click ?? (btnChat_Click = new RelayCommand(() =>
                {
                    //双击对话框只保留一个
                    if (meetchat_Window != null && meetchat_Window.IsLoaded)
                    {
                        meetchat_Window.IsAlive = true;
                    }
                    else
                    {
                        OpenMeetingChatWindow(true);
                        meetchat_Window.IsAlive = true;
                    }

                    if (pop_more != null) pop_more.IsOpen = false;
                    log.Info("open chatmeeting button had clicked");
                }));
            }
        }
        public ICommand BtnFullScreen_Click
        {
            get
            {
                // In NemoLive the web column is collapsed to width 0 and its overlay hidden before
                // full screen. IsCancel makes the quit button respond to Esc while in full screen.
                return btnFullScreen_Click ?? (btnFullScreen_Click = new RelayCommand(() =>
                {
                    if (AppUIState.getIntance().CallSessionMode == UICallSessionMode.NemoLive)
                    {
                        updateColumnNemoLiveWidth(0);
                        mWebBrowserOverlay.Hide();
                    }
                    quitFullScreenBtn.IsCancel = true;
                    quitFullScreenBtn.Visibility = Visibility.Visible;
                    fullScreenBtn.Visibility = Visibility.Collapsed;
                    SwitchWindowState(true);
                }));
            }
        }
        public ICommand BtnQuitFullScreen_Click
        {
            get
            {
                // Reverses full screen: restores the NemoLive column width and overlay, sets the
                // top bar to 30 pixels and takes Esc away from the quit button before switching
                // the window state.
                return btnQuitFullScreen_Click ?? (btnQuitFullScreen_Click = new RelayCommand(() =>
                {
                    if (AppUIState.getIntance().CallSessionMode == UICallSessionMode.NemoLive)
                    {
                        updateColumnNemoLiveWidth(columnNemoLiveWidth);
                        mWebBrowserOverlay.Show();
                    }
                    windowTopBar.Height = new GridLength(30);
                    quitFullScreenBtn.IsCancel = false;
                    quitFullScreenBtn.Visibility = Visibility.Collapsed;
                    fullScreenBtn.Visibility = Visibility.Visible;
                    SwitchWindowState(true);
                }));
            }
        }

        /// <summary>
        /// 点击结束会议
        /// </summary>
        public ICommand EndMeeting
        {
            get
            {
                // CanDropCall decides whether the command is enabled. When the
                // close-my-CMR-meeting window may be shown, it is shown instead of ending the
                // call; otherwise the call ends with "STATE:200".
                return endMeeting ?? new RelayCommand(
                    () =>
                    {
                        if (IsCanShowCloseMyCmrMeetingWindow())
                        {
                            ShowCloseMyCMRMeetingWindow();
                        }
                        else
                        {
                            endCallExecute("STATE:200");
                        }
                    }, () => { return CanDropCall(); });
            }
        }

        public ICommand SelectAppToShare
        {
            get
            {
                return selectAppToShare ?? (selectAppToShare = new RelayCommand(this.Action_SelectAppToShare));
            }
        }

        public void Action_SelectAppToShare()
        {
            // Shares whatever item is currently selected in ShareAppSelectedItem.
            Action_SelectAppToShare(ShareAppSelectedItem);
        }

        public ICommand ScreenListBox_selete
        {
            get
            {
                return screenListBox_selete ?? (screenListBox_selete = new RelayCommand<RoutedEventArgs>((e) => { this.Action_ScreenListBox_selete(e); }));
            }
        }

        public void Action_ScreenListBox_selete(RoutedEventArgs e)
        {
            // Index -1 means nothing is selected, so nothing happens and the sharing popup stays
            // open.
            int currIndex = screenListBox.SelectedIndex;
            if (currIndex == -1)
                return;
            SharingPupup.IsOpen = false;
            // The action comes from the Tag of the selected item, read through the locator's view
            // model: 0 shares the screen at the list index, 1 opens a media file, 2 starts a
            // whiteboard and marks it as opened by self, 3 opens the sharing-camera settings.
            // Other tags do nothing.
            switch (ViewModelLocator.Instance.CallSessionVM.ScreenListSelectedItem.Tag)
            {
                case 0:
                    // The sharing flag is set before the share buttons are disabled and the share
                    // starts, so code that runs during the start already sees sharing as on.
                    mIsSharing = true;
                    DisableSharingBtn();
                    shareContentExecute(currIndex);
                    break;
                case 1:
                    OpenMediaFile();
                    break;
                case 2:
                    DisableSharingBtn();
                    VellaLix.Service.NemoServiceFactory.getNemoService()?.startWhiteboard(AppUIState.getIntance().CallIndex, "whiteboard");
                    AppUIState.getIntance().WhiteboardOpenBySelf = true;
                    break;
                case 3:
                    // The call window is disabled while the sharing-camera settings window is
                    // open; the settings button follows the same pattern.
                    SetWindowEnableStatus(false);
                    AppUIState.getIntance().OpenSharingCameraSettingWindow_CallSession();
                    break;
                default:
                    break;
            }
        }

        public ICommand SettingBtn_Click
        {
            get
            {
                return settingBtn_Click ?? (settingBtn_Click = new RelayCommand(
                    this.Action_SettingBtn_Click));
            }
        }

        public void Action_SettingBtn_Click()
        {
            // Closes the More popup and disables the call window before the settings window opens.
            pop_more.IsOpen = false;
            SetWindowEnableStatus(false);
            AppUIState.getIntance().OpenSettingWindow();
        }

        //举手状态
        public string SpeakStateName
        {
            get
            {
                return mSpeakStateName;
            }
            set
            {
                mSpeakStateName = value;
                RaisePropertyChanged("SpeakStateName");
            }
        }
        public Visibility RequestSpeakFunVisible
        {
            get
            {
                return requestSpeakFunVisible;
            }
            set
            {
                requestSpeakFunVisible = value;
                RaisePropertyChanged("RequestSpeakFunVisible");
            }
        }
        public Visibility RequestSpeakBtnVisible
        {
            get
            {
                return mRequestSpeakBtnVisible;
            }
            set
            {
                mRequestSpeakBtnVisible = value;
                RaisePropertyChanged("RequestSpeakBtnVisible");
            }
        }
        public Visibility CancelSpeakBtnVisible
        {
            get
            {
                return mCancelSpeakBtnVisible;
            }
            set
            {
                mCancelSpeakBtnVisible = value;
                RaisePropertyChanged("CancelSpeakBtnVisible");
            }
        }

        public ICommand RequestSpeakBtn_Click
        {
            get
            {
                return requestSpeakBtn_Click ?? (requestSpeakBtn_Click = new RelayCommand(
                    this.Action_RequestSpeakBtn_Click));
            }
        }

        void Action_RequestSpeakBtn_Click()
        {
            pop_more.IsOpen = false;
            // mIsRequestSpeaker is true while no request is pending, so this click requests; the
            // flag flips after the message is sent.
            if (mIsRequestSpeaker)
            {
                RequestSpeakBtnVisible = Visibility.Collapsed;
                CancelSpeakBtnVisible = Visibility.Visible;
                // false means a request. The button pair shows Cancel until the next click sends
                // cancelSpeak.
                SendRequestInfomation(false);
            }
            else
            {
                RequestSpeakBtnVisible = Visibility.Visible;
                CancelSpeakBtnVisible = Visibility.Collapsed;
                SendRequestInfomation(true);
            }
            // The flip comes after the send, so each click alternates between request and cancel.
            mIsRequestSpeaker = !mIsRequestSpeaker;
        }

        /// <summary>
        /// The engine's local video status, from AppUIState.onVideoStatusChange: errInfo names it, nextAction and
        /// timeoutAction are the reports the engine gives next or when the camera doesn't answer, showLoading is set
        /// while the camera is still being opened. Every report is logged; a fault (not a *_NONE_EXCEPTION report)
        /// is shown as a notice over the call window, with the camera's name.
        /// </summary>
        public void ShowErrorMessage(string errInfo, VideoStatusManaged nextAction, VideoStatusManaged timeoutAction, MediaDevInfoManaged camera, bool showLoading)
        {
            log.Info("ShowErrorMessage " + errInfo + ", next: " + nextAction + ", timeout: " + timeoutAction
                + ", camera: " + camera?.devFriendlyName + ", loading: " + showLoading);
            // Non-fault reports, and any report with no call window to anchor to, end after
            // logging.
            if (errInfo.EndsWith("NONE_EXCEPTION") || srcWin == null)
                return;
            // errInfo doubles as a resource key. If no string resource has that key, the raw code
            // is shown.
            string text = (Application.Current.TryFindResource(errInfo) as string) ?? errInfo;
            // Trim removes the leading space when camera is null: a null camera and text "X" give
            // " X", shown as "X".
            AppUIState.getIntance().popupNotify((camera?.devFriendlyName + " " + text).Trim(), srcWin, 250, 3000, null, 14, 0.8, false);
        }

        void SendRequestInfomation(bool isCancel)
        {
            // Builds a speaking request or cancel tagged with the current timestamp and sends it
            // for the current call index with an empty uris list.
            List<string> uris = new List<string>();
            Information info = new Information()
            {
                type = isCancel ? "cancelSpeak" : "requestSpeak",
                startTime = DateTimeUtil.CurrentTimeStamp().ToString(),
                name = Convert.ToBase64String(Encoding.UTF8.GetBytes(AppUIState.getIntance().DisplayName ?? "")),
                uri = (AppUIState.getIntance().mLoginResponse?.userProfile.id) + "@DESK"
            };
            NemoServiceFactory.getNemoService()?.sendInformation(AppUIState.getIntance().CallIndex, uris, info);
        }

        /// <summary>
        /// 开始录制
        /// </summary>
        public ICommand StartRecordBtn_Click
        {
            get
            {
                return startRecordBtn_Click ?? new RelayCommand(() =>
                {
                    Action_StartRecordBtn_Click();
                });
            }
        }

        public void Action_StartRecordBtn_Click()
        {
            // Recording starts only with permission, when the conference does not disable
            // recording and no other operation on the recording is in progress. Otherwise the
            // click is ignored.
            if (!mIsHasPermissionToRecord || (mConfInfo != null && mConfInfo.recordIsDisabled) || mIsOtherOperateRecord)
            {
                return;
            }
            // The click itself only asks the service to check charge storage for mRecordingUrl.
            VellaLix.Service.NemoServiceFactory.getNemoService()?.restCheckChargeStorage(mRecordingUrl);
        }

        /// <summary>
        /// 停止录制
        /// </summary>
        public ICommand StopRecordBtn_Click
        {
            get
            {
                return stopRecordBtn_Click ?? (stopRecordBtn_Click = new RelayCommand(() =>
                {
                    Action_StopRecordBtn_Click();
                }));
            }
        }

        /// <summary>
        /// 暂停录制
        /// </summary>
        public ICommand PauseRecordBtn_Click
        {
            get
            {
                return pauseRecordBtn_Click ?? (pauseRecordBtn_Click = new RelayCommand(() =>
                {
                    Action_PauseRecordBtn_Click();
                }));
            }
        }

        /// <summary>
        /// 继续录制
        /// </summary>
        public ICommand ResumeRecordBtn_Click
        {
            get
            {
                return resumeRecordBtn_Click ?? (resumeRecordBtn_Click = new RelayCommand(() =>
                {
                    Action_ResumeRecordBtn_Click();
                }));
            }
        }

        public void Action_PauseRecordBtn_Click()
        {
            // Each recording action sends its request and then closes the record operation popup;
            // stop and resume follow the same order.
            RequestPasueRecord();
            RecordOperatePopup.IsOpen = false;
        }

        public void Action_ResumeRecordBtn_Click()
        {
            RequestResumeRecord();
            RecordOperatePopup.IsOpen = false;
        }

        public void Action_StopRecordBtn_Click()
        {
            RequestStopRecord();
            RecordOperatePopup.IsOpen = false;
        }

        public ICommand SwitchLayoutModeBtn_Click
        {
            get
            {
                // Built on first use. The public setter can replace the command, and the getter
                // rebuilds it only when the field is null.
                return switchLayoutModeBtn_Click ?? (switchLayoutModeBtn_Click = new RelayCommand(this.Action_SwitchLayoutModeBtn_click));
            }
            set
            {
                switchLayoutModeBtn_Click = value;
            }
        }

        public void Action_SwitchLayoutModeBtn_click()
        {
            log.Info("Switch layout btn clicked");

            UILayoutContentRecvMode mode = DataManager.GetInstance().ContentRecvLayoutMode;

            // While content is being received, the content layout steps to the next enum value,
            // and TWO_PIC_SYMMETRIC wraps to MULTI_PIC_CONTENT_HIGH_PRIORITY. The cycle order is
            // therefore the numeric order of UILayoutContentRecvMode.
            if (DataManager.GetInstance().IsContentRecv)
            {
                if (mode == UILayoutContentRecvMode.TWO_PIC_SYMMETRIC)
                {
                    mode = UILayoutContentRecvMode.MULTI_PIC_CONTENT_HIGH_PRIORITY;
                }
                else
                {
                    mode = (UILayoutContentRecvMode)((int)mode + 1);
                }
                if (mode == UILayoutContentRecvMode.CONTENT_ONLY)
                {
                    // In content-only layout the mini element is cleared, since no small video is
                    // shown.
                    MiniElement = null;
                }
                DataManager.GetInstance().ContentRecvLayoutMode = mode;
                LayoutModeChanged();
            }
            else
            {
                // Without content, the click only toggles between gallery and the other layout.
                DataManager.GetInstance().IsLayoutIsGalleryMode = !DataManager.GetInstance().IsLayoutIsGalleryMode;
                LayoutModeChanged();
            }

            // Labels are repositioned for the current full-screen state after either kind of
            // layout change.
            UpdateLabelPosition(mFullScreenState);
        }

        /// <summary>
        /// 退出当前会议
        /// </summary>
        public ICommand DropCall
        {
            get
            {
                return dropCall ?? (dropCall = new RelayCommand(() =>
                {
                    Action_DropCall();
                }));
            }
        }

        public void Action_DropCall()
        {
            // The close-my-CMR-meeting window takes priority. Otherwise the end code depends on
            // whether the engine reports IN_CALL: "STATE:200" if so, "SIG:487" if not.
            if (IsCanShowCloseMyCmrMeetingWindow())
            {
                ShowCloseMyCMRMeetingWindow();
            }
            else if (AppUIState.getIntance().mCallState == CallStateManaged.IN_CALL)
            {
                endCallExecute("STATE:200");
            }
            else
            {
                endCallExecute("SIG:487");
            }
        }
    }
}
