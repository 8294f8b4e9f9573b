/*
 * Binds the call window's buttons, mouse gestures and window events to actions on the active call,
 * using lazily created RelayCommands that each property builds once and caches in a backing field.
 * Most actions follow the same path: update visibility flags or the named controls for the
 * buttons, optionally redraw the local camera cell, then forward the change through
 * NemoServiceFactory.getNemoService() using the active session's mCallIndex or meetingId. Shared
 * state lives in the DataManager and AppUIState singletons and in fields such as mVideoMuteState,
 * mAudioMuteState, mIsConnected and srcWin. LoadedCommand must run before the others, since it
 * stores srcWin and builds the timers and layout cells; UnLoadedCommand and Window_Closed tear
 * them down. Closing a meeting picks between two confirmation dialogs, depending on whether the
 * call is in the user's own cloud meeting room.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;
using VideoOrder = System.Int32;
using Ordinal = System.Int32;
using Win32UI = UICommons.Base.Win32;
using NemoClient.View;
using NemoClient.View.Utils;
using log4net;
using System.Linq;
using System.Windows.Media.Animation;
using NemoClient.View.CallWindows;
using GalaSoft.MvvmLight.Command;
using System.Windows.Forms.Integration;
using VellaLix.Service;
using System.Windows.Forms;
using WinXYSDK;

using GalaSoft.MvvmLight.Messaging;
using NemoClient.View.PopupWindows;
using UICommons.Base;
using NemoClient.Util;
using System.Net.NetworkInformation;
namespace NemoClient.ViewModel
{
    public partial class CallSessionViewModel : CommonViewModel
    {
        #region 构造VM函数

        public ICommand RejectCall
        {
            get
            {
                // The ?? with an assignment builds the command on first read and returns that same
                // instance on every later read, so bindings always share one command object.
                return rejectCall ?? (rejectCall = new RelayCommand(Action_RejectCall));
            }
        }

        public void Action_RejectCall()
        {
            // Rejecting a call is an end-call with this reason string, which differs from the
            // "STATE:200" used when leaving a connected call.
            endCallExecute("SIG:486");
        }

        public ICommand AnswerCall
        {
            get
            {
                return answerCall ?? (answerCall = new RelayCommand(Action_AnswerCall));
            }
        }

        public void Action_AnswerCall()
        {
            log.Info("AnswerCallExecute  State:" + State.ToString());
            // After a failed call or a password prompt, "answer" means retry: resetting State to
            // eCallInit returns the window to its initial call state instead of answering
            // anything.
            if (CallSessionState.eCallFailure == State ||
           CallSessionState.eCallRequirePassword == State)
            {
                State = CallSessionState.eCallInit;
            }
            else
            {
                // Answers the incoming session held by DataManager; it has no effect on State
                // here.
                AppUIState.getIntance().AnswerCall(DataManager.GetInstance().IncomingCallSession, false);//不为参会者（会议创建者）静音
            }
        }

        public ICommand BtnMainMinimize_Click
        {
            get
            {
                return btnMainMinimize_Click ?? (btnMainMinimize_Click = new RelayCommand(Action_BtnMainMinimize_Click));
            }
        }

        public void Action_BtnMainMinimize_Click()
        {
            // Minimizing is ignored while the window is already minimized, or while the call is
            // still ringing out or ringing in, so those prompts stay on screen.
            if (WindowState == WindowState.Minimized || mState == CallSessionState.eCalling || mState == CallSessionState.eIncomingCall)
            {

            }
            else
            {
                WindowState = WindowState.Minimized;
                // The mini window replaces the minimized call window, unless the local setting
                // hides it while this client shares local content.
                if (!(AppUIState.getIntance().mLocalSetting.hideMiniWindowInSharing && DataManager.GetInstance().SharingLocalContent))
                {
                    Action_MiniWindow(WindowMode.MiniWindow);
                }
                // Runs after the state change so the label is placed for the minimized layout.
                UpdateLabelPosition(false);
            }
        }

        public ICommand BtnMainMaximize_Click
        {
            get
            {
                return btnMainMaximize_Click ?? (btnMainMaximize_Click = new RelayCommand(() =>
                {
                    // Only leaving a non-Normal state can mean leaving full screen; in Normal
                    // state the button just toggles through SwitchWindowState.
                    if (WindowState != WindowState.Normal)
                    {
                        if (mFullScreenState) //退出全屏状态 
                        {
                            // 视频标题 退出全屏按钮  更新图片
                            AppUtils.changeButtonImageSource(BtnMainMax, "imageMaxNormal", "imgMaxNormal");
                            // All three image states (normal, hover, click) are reset so the
                            // button shows the maximize icon again in every mouse state.
                            AppUtils.changeButtonImageSource(BtnMainMax, "imageMaxOver", "imgMaxOver");
                            AppUtils.changeButtonImageSource(BtnMainMax, "imageMaxClick", "imgMaxClick");
                            // Clearing IsCancel stops the Esc key from clicking the hidden
                            // quit-full-screen button once full screen is left.
                            quitFullScreenBtn.IsCancel = false;
                            quitFullScreenBtn.Visibility = Visibility.Collapsed;
                            fullScreenBtn.Visibility = Visibility.Visible;
                        }
                    }
                    SwitchWindowState(false);
                }));
            }
        }

        public ICommand BtnMainClose_Click
        {
            get
            {
                return btnMainClose_Click ?? (btnMainClose_Click = new RelayCommand(() =>
                {
                    // In the user's own cloud meeting room with other participants, the richer
                    // EndCallWindow is shown; otherwise a plain exit confirmation.
                    if (IsCanShowCloseMyCmrMeetingWindow())
                    {
                        ShowCloseMyCMRMeetingWindow();
                    }
                    else
                    {
                        ShowCloseOtherMeetingWindow();
                    }
                }));
            }
        }

        /// <summary>
        /// 若尚未提示过，就弹出关闭摄像和麦克风的提示框
        /// </summary>
        private void CheckIsNeedShowCloseCameraMicHintWindow()
        {
            // Shows the hint only while the persisted flag is still false.
            if (!AppUIState.getIntance().mLocalSetting.isCallHintedCloseCameraOrMic)
            {
                // The flag is set and saved before the dialog opens, so the hint is offered at
                // most once, even when the dialog below is skipped because the main window is not
                // loaded or the login is anonymous.
                UpdateHintCloseCameraHintSetting();

                ShowCloseCameraMicHintWindow();
            }
        }

        /// <summary>
        /// 已经提示关闭摄像和麦克风
        /// </summary>
        private void UpdateHintCloseCameraHintSetting()
        {
            AppUIState.getIntance().mLocalSetting.isCallHintedCloseCameraOrMic = true;
            StringDbManager.GetInstance().UpdateLocalSetting();
        }


        /// <summary>
        /// 弹出关闭摄像和麦克风的提示框
        /// </summary>
        private void ShowCloseCameraMicHintWindow()
        {
            CloseCameraOrMicrophoneHintWindow closeCameraHintWindow = new CloseCameraOrMicrophoneHintWindow();
            //在匿名登录情况下会议窗口不可见，弹出来后没办法关闭
            if (AppUIState.getIntance().MainControlWindow.IsLoaded && !AppUIState.getIntance().mAnonymousLogin)
            {
                closeCameraHintWindow.Owner = AppUIState.getIntance().MainControlWindow;
                closeCameraHintWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                closeCameraHintWindow.ShowInTaskbar = false;

                // The main window is dimmed to 0.3 opacity while the modal hint is up and restored
                // to 1 after it closes, whatever button was pressed.
                AppUIState.getIntance().SetMainWindowShadow(0.3);

                closeCameraHintWindow.ShowDialog();
                // ShowDialog blocks until the hint closes; only the GO_SETTING result opens the
                // video settings page.
                if (HintWindowResult.GO_SETTING == closeCameraHintWindow.HintResult)
                {
                    AppUIState.getIntance().MainControlWindow.SwitchToSettingPage(SetPageRoute.SetVideoPage);
                }

                AppUIState.getIntance().SetMainWindowShadow(1);
            }
        }

        private void ShowCloseMyCMRMeetingWindow()
        {


            // Before the leave dialog opens, any sign-in-result or quiz window is closed and the
            // answer popup is reset with status none; the other statuses leave the windows alone.
            switch (AppUIState.getIntance().voteQuizStatus)
            {
                case VellaLix.Module.RestAPI.VoteQuizStatus.sign:

                    break;
                case VellaLix.Module.RestAPI.VoteQuizStatus.signed:
                    AppUIState.getIntance().HideVoteWindow();
                    AppUIState.getIntance().ShowSignAnswerPop(VellaLix.Module.RestAPI.VoteQuizStatus.none);
                    break;
                case VellaLix.Module.RestAPI.VoteQuizStatus.none:

                    break;
                case VellaLix.Module.RestAPI.VoteQuizStatus.startQuiz:
                case VellaLix.Module.RestAPI.VoteQuizStatus.commitQuiz:
                case VellaLix.Module.RestAPI.VoteQuizStatus.quizPublish:
                    AppUIState.getIntance().HideQuizWindow();
                    AppUIState.getIntance().ShowSignAnswerPop(VellaLix.Module.RestAPI.VoteQuizStatus.none);
                    break;
                case VellaLix.Module.RestAPI.VoteQuizStatus.noAnswer:
                    break;
                case VellaLix.Module.RestAPI.VoteQuizStatus.rateStart:
                    break;
                case VellaLix.Module.RestAPI.VoteQuizStatus.rateEnd:
                    break;

            }


            EndCallWindow endWindow = new EndCallWindow();
            endWindow.Owner = srcWin;
            endWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // Modal over the call window; the chosen result is kept in EndCallWindowResult for
            // other code to read.
            endWindow.ShowDialog();
            EndCallWindowResult = endWindow.Result;
            // LEAVE and END take the same path here: the chat window closes, then the call is
            // rejected if still ringing in, otherwise ended with "STATE:200". Any other result
            // leaves the call running.
            if (EndCallWindowResult == EndCallWindowResult.LEAVE || EndCallWindowResult == EndCallWindowResult.END)
            {
                CloseMeetingChatWindow();
                if (State == CallSessionState.eIncomingCall)
                {
                    Action_RejectCall();
                }
                else
                {
                    endCallExecute("STATE:200");
                }
            }
        }

        /// <summary>
        /// 是否需要提示对方是否挂断（云会议主持人可选择，听会者我的云会议室时）
        /// </summary>
        /// <returns></returns>
        bool IsCanShowCloseMyCmrMeetingWindow()
        {
            // Defaults to 1 so an unparsable participant count falls to the "alone" case and the
            // method returns false.
            int number = 1;
            try
            {
                // Int32.Parse throws on null, empty or non-numeric text and on values outside the
                // Int32 range; the catch only logs, so number stays 1.
                number = Int32.Parse(DataManager.GetInstance().MeetingPeopleNumber);
            }
            catch (Exception e)
            {
                log.Error(e.Message);
            }

            // True only when a call is active, more than one participant is present, the user has
            // a cloud meeting number, and either the remote URI or the vcNumber contains it.
            // Example: count "3", number "9001", remoteURI "9001@host" gives true; count "1" gives
            // false.
            if (DataManager.GetInstance().ActiveCallSession != null && number > 1 &&
                !string.IsNullOrEmpty(DataManager.GetInstance().MyCloudMeetingNumber) &&
                (DataManager.GetInstance().ActiveCallSession.mCallInfoManaged?.remoteURI?.Contains(DataManager.GetInstance().MyCloudMeetingNumber) == true ||
                DataManager.GetInstance().ActiveCallSession?.mCallInfoManaged?.vcNumber?.Contains(DataManager.GetInstance().MyCloudMeetingNumber) == true))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Shows a generic "exit meeting" confirmation with texts taken from the application
        /// resources.
        /// </summary>
        private void ShowCloseOtherMeetingWindow()
        {
            System.Windows.Application app = System.Windows.Application.Current;
            TipWindow tip = new TipWindow(
                (string)app.FindResource("Exitthemeeting"),
                (string)app.FindResource("ExitthemeetingTip"));
            // Nothing is shown when the call window is missing or not loaded, so closing does
            // nothing in that case.
            if (srcWin?.IsLoaded == true)
            {
                tip.Owner = this.srcWin;
                tip.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                tip.ShowDialog();
                // Set to LEAVE as soon as the dialog returns, before the answer is checked, so it
                // reads LEAVE even when the user cancels.
                EndCallWindowResult = EndCallWindowResult.LEAVE;

                // On confirm, a ringing call is rejected first, then the call window is closed and
                // the chat window with it.
                if (tip.tipWindowResult == TipWindowResult.RET_CONFIRM)
                {
                    if (State == CallSessionState.eIncomingCall)
                    {
                        Action_RejectCall();
                    }
                    srcWin?.Close();
                    
                    CloseMeetingChatWindow();
                }
            }
        }

        #region WPF UI Load
        public ICommand LoadedCommand
        {
            get
            {
                // RelayCommand<Window> passes the command parameter, expected to be the loading
                // window, into OnWindowLoaded.
                return mLoadedCommand ??
                  (mLoadedCommand = new RelayCommand<Window>(OnWindowLoaded));
            }
        }

        /// <summary>
        /// The call window has loaded: its named controls are taken over, the video grid, the layout cells, the
        /// window's controls for the call mode, the call, record, record icon and mic level timers and the speaker
        /// volume are set up, and the window's messages reach WindowProc. UnLoadedCommand undoes it.
        /// </summary>
        private void OnWindowLoaded(Window win)
        {
            setSrcWin(win);
            initVideoGrid();
            InitMaxLayoutCellResource();
            initCallSessionInfo();
            initTimer();
            initRecordTimer();
            initRecordIconTimer();
            initAudioInputTimer();
            initSpeakerVolume();
            initRecrod();
            // The hook needs a native handle, so it is added here after load; FromHwnd may return
            // null, and the ?. then skips the hook instead of throwing.
            HwndSource.FromHwnd(new WindowInteropHelper(win).Handle)?.AddHook(WindowProc);
        }

        public ICommand UnLoadedCommand
        {
            get
            {
                return mUnLoadedCommand ?? (mUnLoadedCommand = new RelayCommand(() =>
                {
                    // Timers stop first so no tick runs against the layout cells disposed below.
                    stopAllTimer();

                    mCallLayoutAiOn = false;
                    mIsConnected = false;
                    // Each layout cell is disposed before the dictionary is cleared, since
                    // clearing alone would drop the references without releasing them.
                    foreach (var item in mLayoutCellList)
                    {
                        item.Value.Dispose();
                    }
                    mLayoutCellList.Clear();
                    LayoutCell.ReleaseTipPopWin();
                    // The calling popup is closed and the field cleared so a later load does not
                    // reuse a closed window.
                    if (CallingPopWin != null)
                    {
                        CallingPopWin.Close();
                        CallingPopWin = null;
                    }

                    // Resets the per-call state kept in DataManager once the window is gone.
                    DataManager.GetInstance().ResetCallSessionSta();
                }));
            }
        }

        public ICommand PrepareContent
        {
            get
            {
                return prepareContent ??
               (prepareContent = new RelayCommand(prepareContentExecute));
            }
        }
        #endregion

        #region 成员列表命令
        public ICommand OpenMeetingMgr
        {
            get
            {
                return openMeetingMgr ?? (openMeetingMgr = new RelayCommand(() =>
                {
                    // Opens the member management window only when a room number is known; the log
                    // line runs either way.
                    if (mUserNumber.Length > 0)
                    {
                        AppUIState.getIntance().SetMeetingMgrDisplayName(mUserDisplayName);
                        AppUIState.getIntance().SetMeetingRoomNumber(mUserNumber);
                        var isMarkMeetingMgrIconForced = false;
                        // In NemoLive mode the meeting management icon is always marked; in other
                        // modes it is not.
                        if (AppUIState.getIntance().CallSessionMode == UICallSessionMode.NemoLive)
                            isMarkMeetingMgrIconForced = true;
                        AppUIState.getIntance().OpenMeetingMgrWindow(isMarkMeetingMgrIconForced);
                    }
                    log.Info("openMeetingMgrExecute,para-mUserNumber:" + mUserNumber);
                }));
            }
        }

        public ICommand OpenCamera
        {
            get
            {
                return openCamera ?? (openCamera = new RelayCommand(Action_OpenCamera));
            }
        }

        /// <summary>
        /// Sets the desired state before Action_Camera, which reads mVideoMuteState to drive both
        /// the buttons and the capture device.
        /// </summary>
        public void Action_OpenCamera()
        {
            mVideoMuteState = false;
            Action_Camera();
        }

        /// <summary>
        /// Applies mVideoMuteState: the close button shows while video is live and the open button
        /// while it is muted. Hidden, unlike Collapsed, keeps the open button's layout space.
        /// </summary>
        public void Action_Camera()
        {
            CloseCameraVisible = mVideoMuteState ? Visibility.Collapsed : Visibility.Visible;
            OpenCameraVisible = mVideoMuteState ? Visibility.Visible : Visibility.Hidden;
            // When no layout cell is at full size (mMaxELemNum below 1) and the call is connected,
            // the local camera cell is redrawn; the false argument is the video case, while the
            // mic actions pass true.
            if (mMaxELemNum < 1 && mIsConnected)
                DrawCameraVideoLayout(false);
            log.Info("openCameraExecute  ");
            if (DataManager.GetInstance().ActiveCallSession != null)
            {
                // The mute flag goes to the active call first; the default capture device is then
                // started or stopped to match, even when no call is active.
                NemoServiceFactory.getNemoService()?.SetVideoMute(DataManager.GetInstance().ActiveCallSession.mCallIndex, mVideoMuteState);
            }
            if (!mVideoMuteState)
            {
                NemoServiceFactory.getNemoService()?.StartCamera(VideoCaptureOrdinalManaged.vCapOrdinalDefault);
            }
            else
            {
                NemoServiceFactory.getNemoService()?.StopCamera(VideoCaptureOrdinalManaged.vCapOrdinalDefault);
            }
        }

        public ICommand CloseCamera
        {
            get
            {
                return closeCamera ?? (closeCamera = new RelayCommand(Action_CloseCamera));
            }
        }

        public void Action_CloseCamera()
        {
            mVideoMuteState = true;
            Action_Camera();
        }

        public ICommand OpenVolumeBtn_Click
        {
            get
            {
                return openVolumeBtn_Click ?? (openVolumeBtn_Click = new RelayCommand(Action_openVolumeBtn_click));
            }
        }
        /// <summary>
        /// Restores the volume saved by Action_CloseVolumeBtn_Click; the speaker is unmuted only
        /// when that value is nonzero, but the volume is always applied.
        /// </summary>
        public void Action_openVolumeBtn_click()
        {
            VolumnValue = DataManager.GetInstance().VolumeValue;
            CloseVolumeBtnVisible = Visibility.Visible;
            OpenVolumnBtnVisible = Visibility.Collapsed;
            if (VolumnValue != 0)
                NemoServiceFactory.getNemoService()?.SetSpeakerMute(false);
            NemoServiceFactory.getNemoService()?.SetSpeakerVolume((int)VolumnValue);
        }

        public ICommand CloseVolumeBtn_Click
        {
            get
            {
                return closeVolumeBtn_Click ?? (closeVolumeBtn_Click = new RelayCommand(Action_CloseVolumeBtn_Click));
            }
        }

        /// <summary>
        /// Saves the current volume into DataManager before zeroing it, so the next open can
        /// restore it. Example: at 60, closing stores 60 and shows 0; opening sets 60 again.
        /// </summary>
        public void Action_CloseVolumeBtn_Click()
        {
            CloseVolumeBtn_Visibility = Visibility.Collapsed;
            OpenVolumnBtnVisible = Visibility.Visible;
            NemoServiceFactory.getNemoService()?.SetSpeakerMute(true);
            DataManager.GetInstance().VolumeValue = VolumnValue;
            VolumnValue = 0;
        }

        public ICommand UnMuteMic
        {
            get
            {
                return unMuteMic ?? (unMuteMic = new RelayCommand(Action_UnMuteMic));
            }
        }

        /// <summary>
        /// Unmuting hides the hands-up, hands-down and end-speaking buttons, since a speaking
        /// participant needs none of them.
        /// </summary>
        public void Action_UnMuteMic()
        {
            EndSpeakerBtnVisible = Visibility.Collapsed;
            HandsDownBtnVisible = Visibility.Collapsed;
            HandsUpBtnVisible = Visibility.Collapsed;
            UnMuteVisible = Visibility.Collapsed;
            MuteMicVisible = Visibility.Visible;

            // Updated before the redraw below so the camera cell shows the new mic state.
            mAudioMuteState = false;
            if (mMaxELemNum < 1 && mIsConnected)
                DrawCameraVideoLayout(true);
            log.Info("unMuteMicExecute  " );
            if (DataManager.GetInstance().ActiveCallSession != null)
            {
                NemoServiceFactory.getNemoService()?.SetMicMute(DataManager.GetInstance().ActiveCallSession.mCallIndex, false);
            }
        }

        public ICommand MuteMic
        {
            get
            {
                return muteMic ?? (muteMic = new RelayCommand(Action_MuteMic));
            }
        }

        public void Action_MuteMic()
        {
            // The mic is muted on the active call before the buttons change.
            if (DataManager.GetInstance().ActiveCallSession != null)
            {
                NemoServiceFactory.getNemoService()?.SetMicMute(DataManager.GetInstance().ActiveCallSession.mCallIndex, true);
            }

            // These buttons are reached through named controls rather than bound visibility
            // properties.
            this.EndSpeakerBtn.Visibility = Visibility.Collapsed;
            this.HandsDownBtn.Visibility = Visibility.Collapsed;
            this.HandsUpBtn.Visibility = Visibility.Collapsed;
            MuteMicVisible = Visibility.Collapsed;
            UnMuteVisible = Visibility.Visible;
            mAudioMuteState = true;
            if (mMaxELemNum < 1 && mIsConnected)
            {
                DrawCameraVideoLayout(true);
            }
            log.Info("muteMicExecute  ");
            if (DataManager.GetInstance().ActiveCallSession != null)
            {
                NemoServiceFactory.getNemoService()?.SetMicMute(DataManager.GetInstance().ActiveCallSession.mCallIndex, true);
            }
        }

        public ICommand HandsUpCmd
        {
            get
            {
                return handsUpCmd ?? (handsUpCmd = new RelayCommand(Action_HandsUpCmd));
            }
        }

        /// <summary>
        /// Switches the visible button to hands-down, shows a local hint, then sends the request
        /// with the meetingId; that id is null when no call or call info exists.
        /// </summary>
        private void Action_HandsUpCmd()
        {
            this.EndSpeakerBtn.Visibility = Visibility.Collapsed;
            this.HandsDownBtn.Visibility = Visibility.Visible;
            this.HandsUpBtn.Visibility = Visibility.Collapsed;
            
            HintMessageShow("handsUpRequest", MsgIncallShowState.MsgIncallShow, "");
            NemoServiceFactory.getNemoService()?.restHandsup(DataManager.GetInstance().ActiveCallSession?.mCallInfoManaged?.meetingId);
        }

        public ICommand HandsDownCmd
        {
            get
            {
                return handsDownCmd ?? (handsDownCmd = new RelayCommand<bool>(Action_HandsDownCmd));
            }
        }

        /// <summary>
        /// needCallRest is the command parameter; false updates only the buttons, without sending
        /// the hands-down request.
        /// </summary>
        public void Action_HandsDownCmd(bool needCallRest = true)
        {
            // While the conference applies "mute" or "forcemute" and the participant cannot
            // unmute, hands-down changes nothing, so the hands-down button stays as it is.
            if ((mConfInfo.operation != null && (mConfInfo.operation.Equals("mute") || mConfInfo.operation.Equals("forcemute"))) && !mConfInfo.muteIsDisabled)
            {
            }
            else
            {
                this.EndSpeakerBtn.Visibility = Visibility.Collapsed;
                this.HandsDownBtn.Visibility = Visibility.Collapsed;
                this.HandsUpBtn.Visibility = Visibility.Visible;
                if (needCallRest)
                {
                    NemoServiceFactory.getNemoService()?.restHandsdown(DataManager.GetInstance().ActiveCallSession?.mCallInfoManaged?.meetingId);
                }
            }
        }

        public ICommand EndSpeakerBtn_Click
        {
            get
            {
                return endSpeakerBtn_Click ?? (endSpeakerBtn_Click = new RelayCommand(Action_EndSpeakerBtn_Click));
            }
        }

        /// <summary>
        /// Ending speaking mutes the mic locally first, then reports the end to the meeting, and
        /// brings back the hands-up button.
        /// </summary>
        private void Action_EndSpeakerBtn_Click()
        {
            this.EndSpeakerBtn.Visibility = Visibility.Collapsed;
            this.HandsDownBtn.Visibility = Visibility.Collapsed;
            this.HandsUpBtn.Visibility = Visibility.Visible;

            if (DataManager.GetInstance().ActiveCallSession != null)
            {
                NemoServiceFactory.getNemoService()?.SetMicMute(DataManager.GetInstance().ActiveCallSession.mCallIndex, true);
            }
            NemoServiceFactory.getNemoService()?.restEndSpeaking(DataManager.GetInstance().ActiveCallSession?.mCallInfoManaged?.meetingId);
        }

        public ICommand ValidatePassword
        {
            get
            {
                return validatePassword ?? (validatePassword = new RelayCommand(ValidateCalleePassword));
            }
        }

        private void ValidateCalleePassword()
        {
            // The error flag clears on every attempt; an empty password is not sent, so no request
            // and no error follow.
            PasswordError = false;
            if (Password.Length > 0)
            {
                NemoServiceFactory.getNemoService()?.restValidateCalleePassword(UserNumber, Password);
            }
        }
        #endregion

        #region Window Command
        public ICommand IncallTime_MouseLeftDown
        {
            get
            {
                return incallTime_MouseLeftDown ?? (incallTime_MouseLeftDown = new RelayCommand<MouseButtonEventArgs>((e) =>
                {
                    // Only a double click counts. It marks an audio-engine dump and sets IsAEDump,
                    // which Window_Closed checks to upload the dump.
                    if (e.ClickCount == 2)
                    {
                        DataManager.GetInstance().IsAEDump = true;
                        NemoServiceFactory.getNemoService()?.markAEDumper();

                        string hints = (string)System.Windows.Application.Current.FindResource("AEDumperMark");
                        AppUIState.getIntance().popupNotify(hints, srcWin, 250, 6000, null, 14, 0.8, false);
                    }
                }));
            }
        }

        public ICommand IncallTime_MouseRightDown
        {
            get
            {
                return incallTime_MouseRightDown ?? (incallTime_MouseRightDown = new RelayCommand<MouseButtonEventArgs>((e) =>
                {
                    // A double right-click opens the statistics window.
                    if (e.ClickCount == 2)
                    {
                        AppUIState.getIntance().ShowStatisticsWindow();
                    }
                }));
            }
        }

        public ICommand Window_Deactivated
        {
            get
            {
                return window_Deactivated ?? (window_Deactivated = new RelayCommand<EventArgs>((e) =>
                {
                    // Both activation handlers read srcWin.IsActive rather than assuming a value
                    // from the event.
                    SrcwinIsActive = srcWin.IsActive;
                }));
            }
        }

        public ICommand Window_Activated
        {
            get
            {
                return window_Activated ?? (window_Activated = new RelayCommand<EventArgs>((e) =>
                {
                    SrcwinIsActive = srcWin.IsActive;
                }));
            }
        }

        public ICommand Window_LocationChanged
        {
            get
            {
                return window_LocationChanged ?? (window_LocationChanged = new RelayCommand<EventArgs>((e) =>
                {
                    // An open popup does not follow its owner window when the window moves.
                    // Popup's non-public UpdatePosition is invoked by reflection, and any failure
                    // is swallowed so the popup keeps its old place.
                    if (pop_more.IsOpen)
                    {
                        try
                        {
                            MethodInfo mi = typeof(Popup).GetMethod("UpdatePosition", BindingFlags.NonPublic | BindingFlags.Instance);
                            mi.Invoke(pop_more, null);
                        }
                        catch (Exception)
                        { }
                    }

                    if (CallingPopWin != null && CallingPopWin.IsVisible)
                    {
                        if (srcWin != null && srcWin.IsVisible)
                        {
                            // Centers the calling popup over the window: Left = window left +
                            // (window width - popup width) / 2. Example: left 100, width 800,
                            // popup 200 gives 100 + 800 - 100 - 400 = 400.
                            CallingPopWin.Left = srcWin.Left + srcWin.ActualWidth - CallingPopWin.ActualWidth / 2 - srcWin.ActualWidth / 2;
                            CallingPopWin.Top = srcWin.Top + srcWin.ActualHeight - CallingPopWin.ActualHeight / 2 - srcWin.ActualHeight / 2;
                        }
                    }

                    #region 将平滑过渡弹窗的位置重置
                    //不需要重置HorizontalOffset，小窗模式下，会多次调用OnWindowStateChange事件并修改Popup的HorizontalOffset。
                    //将Popup的HorizontalOffset修改为原值时，不会调用OnWindowSourceLocationChanged方法。
                    if (AppUIState.getIntance().confnotifyPop != null)
                    {
                        var HorizontalOffset = AppUIState.getIntance().confnotifyPop.HorizontalOffset;
                        // Changing the offset and setting it straight back forces the popup to
                        // reposition while its offset ends up unchanged.
                        AppUIState.getIntance().confnotifyPop.HorizontalOffset = HorizontalOffset + 1;
                        AppUIState.getIntance().confnotifyPop.HorizontalOffset = HorizontalOffset;
                    }
                    #endregion

                }));
            }
        }

        public ICommand Window_SizeChanged
        {
            get
            {
                return window_SizeChanged ?? (window_SizeChanged = new RelayCommand<SizeChangedEventArgs>((e) =>
                {
                    var win = this.srcWin as CallSessionWindow;
                    // Places the far-end camera control window 20 px inside the right edge, left
                    // of the NemoLive column, and centers it vertically. Example: left 0, width
                    // 1200, panel 200, column 300 gives 1200 - 20 - 200 - 300 = 680.
                    AppUIState.getIntance().FECCWindow.Left = ((Window)win).Left + ((FrameworkElement)win).Width - 20 -
                        AppUIState.getIntance().FECCWindow.Width - win.ColumnNemoLive.Width.Value;
                    AppUIState.getIntance().FECCWindow.Top = ((Window)win).Top + (((FrameworkElement)win).Height -
                        AppUIState.getIntance().FECCWindow.Height) / 2;
                    // Same centering as in Window_LocationChanged, so a resize keeps the calling
                    // popup centered.
                    if (CallingPopWin != null && CallingPopWin.IsVisible)
                    {
                        if (srcWin != null && srcWin.IsVisible)
                        {
                            CallingPopWin.Left = srcWin.Left + srcWin.ActualWidth - CallingPopWin.ActualWidth / 2 - srcWin.ActualWidth / 2;
                            CallingPopWin.Top = srcWin.Top + srcWin.ActualHeight - CallingPopWin.ActualHeight / 2 - srcWin.ActualHeight / 2;
                        }
                    }
                }));
            }
        }

        public ICommand Window_Closed
        {
            get
            {
                return window_Closed ?? (window_Closed = new RelayCommand<EventArgs>((e) =>
                {
                    // Closing the window always ends the call with "STATE:200", whatever its
                    // state.
                    endCallExecute("STATE:200");
                    if (AppUIState.getIntance().CallSessionMode == UICallSessionMode.NemoLive)
                    {
                        // In NemoLive mode the overlay's web browser is disposed before its window
                        // closes.
                        mWebBrowserOverlay._wb.Dispose();
                        mWebBrowserOverlay.Close();
                    }
                    // ES_CONTINUOUS alone clears any earlier request to keep the system or display
                    // awake, so the machine may sleep again after the call.
                    UICommons.Base.Win32.SetThreadExecutionState(UICommons.Base.Win32.ExecutionFlag.ES_CONTINUOUS);

                    // Uploads the audio-engine dump only if one was marked during this call,
                    // clearing the flag first so it is uploaded once.
                    if (DataManager.GetInstance().IsAEDump)
                    {
                        DataManager.GetInstance().IsAEDump = false;
                        UploadAEDumperData();
                    }
                    CloseMeetingChatWindow();
                    // Unsubscribes so the shared AppUIState no longer holds this view model
                    // through its event.
                    AppUIState.getIntance().WatermarkChangedEvent -= OnWatermarkChangedEvent;
                }));
            }
        }

        public ICommand Window_SourceInitialized
        {
            get
            {
                // Forwards to the source-initialized handler with srcWin and an empty EventArgs,
                // since the command carries no event data.
                return window_SourceInitialized ?? (window_SourceInitialized = new RelayCommand(() => CallSessionWindow_SourceInitialized(srcWin, EventArgs.Empty)));

            }
        }
        #endregion
        public ICommand OpenMediaFilecmd
        {
            get
            {
                return openMediaFileShare ?? (openMediaFileShare = new RelayCommand(Action_OpenMediaFileToShare));
            }
        }

        public ICommand window_StateChangeed
        {
            get
            {
                return windowStateChanged ?? (windowStateChanged = new RelayCommand(() =>
                {
                    // Only Normal and Maximized are handled; minimizing leaves the NemoLive column
                    // and overlay as they are.
                    switch (WindowState)
                    {
                        case WindowState.Normal:
                            {
                                if (AppUIState.getIntance().CallSessionMode == UICallSessionMode.NemoLive)
                                {
                                    // Back in Normal state the saved NemoLive column width returns
                                    // and the web overlay shows again; maximizing sets the width
                                    // to 0 and hides it.
                                    updateColumnNemoLiveWidth(columnNemoLiveWidth);
                                    mWebBrowserOverlay.Show();
                                }
                                break;
                            }
                        case WindowState.Maximized:
                            {
                                if (AppUIState.getIntance().CallSessionMode == UICallSessionMode.NemoLive)
                                {
                                    updateColumnNemoLiveWidth(0);
                                    mWebBrowserOverlay.Hide();
                                }
                                break;
                            }
                    }
                }));
            }
        }

        private void Action_OpenMediaFileToShare()
        {
            OpenMediaFile();
        }

        public void UpdateAllAiUserInfo(AIParamManaged info)
        {
            UpdateAiUserInfo(info);
        }

        public void UpdateFaceDetectdPids()
        {
            // Cleared to null first, so when the AI layout is off the list stays null rather than
            // keeping old ids.
            DataManager.GetInstance().AiFaceDetecedPidList = null;
            List<string> pidList = new List<string>();
            if (mCallLayoutAiOn)
            {
                if (DataManager.GetInstance().IsLayoutIsGalleryMode)
                {
                    // In gallery mode the ids are set only for three or fewer cells; with four
                    // cells an empty list is stored. A null stream info makes the comparison false
                    // and also leaves it empty.
                    if (mCurrentStreamInfo?.layoutInfos.Length <= 3)
                    {
                        foreach (var item in mCurrentStreamInfo.layoutInfos)
                        {
                            pidList.Add(item.callUri);
                        }
                    }
                }
                else if (!DataManager.GetInstance().IsLayoutIsGalleryMode)
                {
                    // Outside gallery mode the lecturer's id wins; without one, the first layout
                    // cell's callUri is used, and with no cells a warning is logged and the list
                    // stays empty.
                    if (!string.IsNullOrEmpty(mLecturePid))
                    {
                        pidList.Add(mLecturePid);
                    }
                    else
                    {
                        if (mCurrentStreamInfo?.layoutInfos?.FirstOrDefault() != null)
                            pidList.Add(mCurrentStreamInfo.layoutInfos?.FirstOrDefault().callUri);
                        else
                        {
                            log.Warn("UpdateFaceDetectdPids check lecture mode null");
                        }
                    }
                }

                // Assigned only inside the AI-layout branch, so in that mode the list is never
                // null even when it holds no ids.
                DataManager.GetInstance().AiFaceDetecedPidList = pidList;
            }
        }

        #endregion 构造VM函数
    }
}
