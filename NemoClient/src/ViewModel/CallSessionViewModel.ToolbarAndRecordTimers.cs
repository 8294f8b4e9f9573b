/*
 * Applies conference-management snapshots, password validation results, toolbar and window state,
 * sharing and camera button states, and recording controls to the call session view model.
 * onConfMgmtStateChanged stores each snapshot in mConfInfo, which AdjustRecordBtnVisibility,
 * RequestStopRecord and EnableSharingBtn read later. From that snapshot it drives chairman mode,
 * FECC, the mute and hand-raise buttons, a layout refresh through LayoutModeChanged, and the
 * record buttons. The record timer methods share mRecordTimerCounter, mRecordTimer and
 * mRecordIconTimer, and only StartRecordTimer resets the counter. The Left, Top and SmallwindowTop
 * setters also copy their values into windowHistoryStatus under the "N" and "S" keys.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Microsoft.Win32;
using System.Timers;
using System.ComponentModel;
using GalaSoft.MvvmLight.Command;

using VellaLix.Service;
using VellaLix.Utils.Common;

using NemoClient.View;
using VellaLix;

using WinXYSDK;

namespace NemoClient.ViewModel
{
    /// <summary>
    /// NoticeCenter回调接口实现类
    /// </summary>
    public partial class CallSessionViewModel
    {
       
        /// <summary>
        /// Handles one conference-management update. The order matters: chairman state and layout
        /// come first, then FECC, the mute and hand-raise buttons, the record buttons and the mini
        /// window. The mute branches compare the incoming state with mAudioMuteState, so each admin
        /// hint shows only when the state actually changes.
        /// </summary>
        public void onConfMgmtStateChanged(ConfMgmtInfoManaged info)
        {
            // This is assigned before the null check, so a null snapshot also replaces the stored
            // one. Later readers treat a null mConfInfo as "recording and content not disabled".
            mConfInfo = info;
            if (info == null)
            {
                log.Error("onConfMgmtStateChanged info is null");
                return;
            }

            log.Info("onConfMgmtStateChanged,info is:"+JsonUtil.toJson(info));
            mConfMgrLog.Info("onConfMgmtStateChanged isChairmanMode: " + info.isChairmanMode +
                " muteIsDisabled: " + info.muteIsDisabled + " chaimanUri :" + info.chairmanUri
                + " isContenRecv :" + DataManager.GetInstance().IsContentRecv
                + " feccIsDisabled :" + info.feccIsDisabled
                + " recordIsDisabled :" + info.recordIsDisabled
                + " whiteboardIsDisabled :" + info.whiteboardIsDisabled
                + " layoutMode :" + info.layoutMode
                + " operation :" + (info.operation ?? "null")
                + " contentIsDisabled :" + info.contentIsDisabled);
            // Chairman mode counts only when a non-empty chairmanUri comes with the flag. A
            // snapshot with isChairmanMode true but an empty URI takes the else branch and unlocks
            // the layout button.
            if ((info.isChairmanMode) && !string.IsNullOrEmpty( info.chairmanUri))
            {
                AppUIState.getIntance().IsChairmanMode = true;
                AppUIState.getIntance().ChairmanCallUri = info.chairmanUri;
                //会控菜单下锁住菜单
                if (info.chairmanUri.Contains("DESK") || info.chairmanUri.Contains("APP") || info.chairmanUri.Contains("SOFT"))
                {
                    IsFeccEnable = false;
                    
                }
                else
                {
                    IsFeccEnable = true;
                    if (info.chairmanUri.Contains("TVBOX"))
                    {
                        //主席是多摄像头电视盒时，仅有云台设备可见feccDestScope
                        if (AppUIState.getIntance().LayoutInfo != null)
                        {
                            // Looks up the chairman's entry in the current layout by callUri. If
                            // there is no entry or no LayoutInfo, FECC stays enabled. If the
                            // entry's feccOri is 0, FECC is turned off.
                            var chairmanInfo = AppUIState.getIntance().LayoutInfo.layoutInfos
                                .ToList().Find(item => item.callUri == info.chairmanUri);
                            if (chairmanInfo != null && chairmanInfo.feccOri == 0)
                            {
                                IsFeccEnable = false;
                            }
                        }
                    }
                }

                mConfMgrLog.Info( "is chairman mode , disable switchlayoutmode.");
                // Gallery mode is cleared before LayoutModeChanged runs, so the layout refresh
                // sees it off. LayoutModeChanged also sets mMaxELemNum to -1, which the redraw
                // check near the end of this method relies on.
                DataManager.GetInstance().IsLayoutIsGalleryMode = false;
                //界面对齐pc：有内容锁定布局，在这里判断，就改布局
                LayoutModeChanged();
                bool isLocalParallelSessionChange = false;
                // The session is parallel when the chairman URI differs from the locally
                // provisioned URI. If the service factory returns null, the comparison is against
                // null, so any non-empty chairman URI counts as different.
                var localParallel = info.isChairmanMode && (info.chairmanUri?.Length > 0 &&
                                        info.chairmanUri != NemoServiceFactory.getNemoService()?.restGetProvision().uri);
                if (localParallel)
                {
                    isLocalParallelSessionChange = true;
                }
                // Acts only when the flag changes. The chairman-mode hint shows only when entering
                // a parallel session while no content is being received or sent. Leaving a
                // parallel session just clears the flag.
                if (DataManager.GetInstance().IsLocalParallelSession != isLocalParallelSessionChange)
                {
                    if (isLocalParallelSessionChange && !DataManager.GetInstance().IsContentRecv && !DataManager.GetInstance().IsContentSnd)
                    {
                        HintMessageShow("chairmanMode", MsgIncallShowState.MsgIncallShow, "", false);
                    }
                    DataManager.GetInstance().IsLocalParallelSession = isLocalParallelSessionChange;
                }

                // Clears forced stream IDs and asks the custom layout manager to recompute
                // required streams with no completion callback. LayoutModeChanged passes
                // ConstructLayout as its callback instead.
                AppUIState.getIntance().ForceID.Clear();
                mCustomLayoutMgr.UpdateRequiredStream(false, null);
            }
            else
            {
                AppUIState.getIntance().IsChairmanMode = false;
                AppUIState.getIntance().ChairmanCallUri = string.Empty;
                // 非会控时，解锁界面
                EnableSwitchLayoutModeBtn(); 
                
            }

            // The FECC-disabled flag takes precedence over the chairman-URI choice above, because
            // it sets IsFeccEnable again in both branches. The FECC window is closed only when it
            // is enabled.
            if (info.feccIsDisabled)
            {
                mConfMgFeccEnable = false;
                IsFeccEnable = false;
                if (AppUIState.getIntance().FECCWindow.IsEnabled)
                {
                    AppUIState.getIntance().FECCWindow.Close();
                }
            }
            else
            {
                mConfMgFeccEnable = true;
                IsFeccEnable = true;
            }

            // Outside chairman mode the sharing limit is lifted. The share button is re-enabled
            // only when nothing is being shared, because an active share keeps it disabled through
            // DisableSharingStatus.
            if (!info.isChairmanMode)
            {
                mLimitSharing = false;
                // 非会控时，解锁界面
                if(!mIsSharing) //界面对齐pc：共享按钮，根据contentRecv决定的，共享未禁用，就启用共享按钮
                    EnableSharingBtn();
            }

            // Resolves the mute state. "mute" or "forcemute" gives true and "unmute" gives false.
            // Any other operation, including null, keeps the current mAudioMuteState; for example,
            // a null operation while mAudioMuteState is true still yields true.
            bool isMute = false;

            //这里允许转发静音状态
            if (info.operation!=null&&(info.operation.Equals("mute") || info.operation.Equals("forcemute")))
            {
                isMute = true;
            }
            else if (info.operation != null&& info.operation.Equals("unmute"))
            {
                isMute = false;
            }
            else
            {
                if (mAudioMuteState)
                    isMute = true;
                else
                    isMute = false;
            }
            log.Info(string.Format("onConfMgmtStateChanged isMute value:{0}", isMute));

            // In chairman mode with muting disabled, the hand-raise buttons replace mute and
            // unmute. The buttons change only when the snapshot carries an operation or the
            // previous result was "unmute"; otherwise this branch changes nothing.
            if (info.isChairmanMode && info.muteIsDisabled)
            {
                if ((info.operation != null && info.operation.Length > 0) || (!string.IsNullOrEmpty(lastMuteState) && lastMuteState.Equals("unmute")))
                {
                    if (Mute != null) Mute.Visibility = Visibility.Collapsed;
                    if (UnMute != null) UnMute.Visibility = Visibility.Collapsed;
                    // Muted: only the hands-up button is shown. The forced-mute hint appears only
                    // when this snapshot changes mAudioMuteState from unmuted to muted.
                    if (isMute)
                    {
                        if (EndSpeakerBtn != null) EndSpeakerBtn.Visibility = Visibility.Collapsed;
                        if (HandsDownBtn != null) HandsDownBtn.Visibility = Visibility.Collapsed;
                        if (HandsUpBtn != null) HandsUpBtn.Visibility = Visibility.Visible;
                        HandsUpBtnVisible = Visibility.Visible;
                        HandsDownBtnVisible = Visibility.Collapsed;
                        EndSpeakerBtnVisible = Visibility.Collapsed;
                        if (mAudioMuteState != isMute)
                        {
                            mAudioMuteState = true;
                            HintMessageShow("forceMuteByAdmin", MsgIncallShowState.MsgIncallShow, "", false);
                           
                        }
                    }
                    else
                    {
                        // Unmuted by the chairman: the end-speaker button is shown. The microphone
                        // of the active session is unmuted on every such snapshot, not only on a
                        // change.
                        if (EndSpeakerBtn != null) EndSpeakerBtn.Visibility = Visibility.Visible;
                        if (HandsDownBtn != null) HandsDownBtn.Visibility = Visibility.Collapsed;
                        if (HandsUpBtn != null) HandsUpBtn.Visibility = Visibility.Collapsed;
                        HandsUpBtnVisible = Visibility.Collapsed;
                        HandsDownBtnVisible = Visibility.Collapsed;
                        EndSpeakerBtnVisible = Visibility.Visible;
                        if (mAudioMuteState != isMute)
                        {
                            mAudioMuteState = false;
                            HintMessageShow("handsUpResponse", MsgIncallShowState.MsgIncallShow, "", false);
                        }
                        if (DataManager.GetInstance().ActiveCallSession != null)
                        {
                           
                            NemoServiceFactory.getNemoService()?.SetMicMute(DataManager.GetInstance().ActiveCallSession.mCallIndex, false);
                        }
                    }
                }
            }
            else
            {
                // Normal mode hides all hand-raise controls and shows whichever of Mute or UnMute
                // fits. When muted, UnMute is the visible button; when unmuted, Mute is.
                if (EndSpeakerBtn != null) EndSpeakerBtn.Visibility = Visibility.Collapsed;
                if (HandsDownBtn != null) HandsDownBtn.Visibility = Visibility.Collapsed;
                if (HandsUpBtn != null) HandsUpBtn.Visibility = Visibility.Collapsed;
                HandsUpBtnVisible = Visibility.Collapsed;
                HandsDownBtnVisible = Visibility.Collapsed;
                EndSpeakerBtnVisible = Visibility.Collapsed;

                if (isMute)
                {
                    if (Mute != null) Mute.Visibility = Visibility.Collapsed;
                    if (UnMute != null) UnMute.Visibility = Visibility.Visible;
                    if (mAudioMuteState != isMute)
                    {
                        mAudioMuteState = true;
                        HintMessageShow("muteByAdmin", MsgIncallShowState.MsgIncallShow, "", false);
                    }
                }
                else
                {
                    if (Mute != null) Mute.Visibility = Visibility.Visible;
                    if (UnMute != null) UnMute.Visibility = Visibility.Collapsed;
                    if (mAudioMuteState != isMute)
                    {
                        mAudioMuteState = false;
                        HintMessageShow("unMuteByAdmin", MsgIncallShowState.MsgIncallShow, "", false);
                    }
                    // Each non-chairman snapshot that resolves to unmuted also unmutes the active
                    // session's microphone, even when the state did not change.
                    if (DataManager.GetInstance().ActiveCallSession != null)
                    {
                      
                        NemoServiceFactory.getNemoService()?.SetMicMute(DataManager.GetInstance().ActiveCallSession.mCallIndex,false);
                    }
                }
            }


            // Remembered for the next snapshot, where an "unmute" value lets the chairman branch
            // update the buttons even with no operation.
            lastMuteState = isMute ? "mute" : "unmute";

            // Redraws the camera layout only while connected in the normal window and with
            // mMaxELemNum below 1, as it is right after LayoutModeChanged sets it to -1.
            if (mMaxELemNum < 1 && mIsConnected && WindowShowMode == WindowMode.NormalWindow)
            {
                DrawCameraVideoLayout(false);
            }

            // Runs after mConfInfo is updated, so the record buttons reflect this snapshot's
            // recordIsDisabled.
            AdjustRecordBtnVisibility();
            UpdateConfMgrState();

            //会控给当前云会议室提权,云会议室显示时刷新会控按钮
            if (WindowShowMode != WindowMode.NormalWindow)
            {
                if (this.MiniWindowElement != null)
                {
                    updateSmallVideo?.Invoke(MiniWindowElement, false);
                }
            }
            AppUIState.getIntance().ConfMuteSpeaker(info.isMuteSpeaker);
        }

        /// <summary>
        /// Prepares a call that needs a password. It fills the display fields and enters
        /// eCallRequirePassword. When the scheme call already carries a password, that password is
        /// submitted at once through ValidateCalleePassword; otherwise the password is cleared for
        /// entry. The log line dereferences target, so target must not be null.
        /// </summary>
        public void onValidatPassword(DeviceInfo target, string callUrl)
        {
            log.Info("onValidatPassword " + target.Number + "callUrl: " + callUrl);

            mCallUrl = callUrl;
            UserNumber = target.Number;
            Title = CheckSchemeTopic(target.DisplayName);
           
            DeveiceNumber = String.Format("({0})", target.Number);
	        DeviceType = target.Type;
	
            State = CallSessionState.eCallRequirePassword;

            //do not need show password dialog?
            if (AppUIState.getIntance().SchemeCallHasPwd)
            {
                Password = AppUIState.getIntance().SchemeCallPwd;
                ValidateCalleePassword();
            }
            else
            {
                Password = string.Empty;
            }
        }

        /// <summary>
        /// On success, places the call to the stored mCallUrl with the entered Password, adding the
        /// live ID in NemoLive mode. The state becomes audio-only calling when video is muted. On
        /// failure, it returns true and sets PasswordError for the first two failures. The third
        /// failure resets the counter and returns false; for example, counts 1 and 2 return true,
        /// and count 3 resets to 0 and returns false.
        /// </summary>
        public bool onPasswordResult(bool succeed)
        {
            log.Info("onPasswordResult " + succeed);

            if (succeed)
            {
                StringBuilder sbDisplayName = new StringBuilder(UserNumber);
                string liveId = string.Empty;
                if (AppUIState.getIntance().CallSessionMode == UICallSessionMode.NemoLive)
                    liveId = AppUIState.getIntance().NemoLiveId;


               
                AppUIState.getIntance().MakeCall(mCallUrl, CallModeManaged.kAudioVideo, "", liveId, "", "", Password, UserNumber);
                ShowToolBar();

                if (mVideoMuteState)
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
                Password = string.Empty;
                State = CallSessionState.eCallRequirePassword;
                mPasswordRetryCount++;

                if (mPasswordRetryCount >= 3)
                {
                    mPasswordRetryCount = 0;
                    return false;
                }
                else
                {
                    this.PasswordError = true;
                    return true;
                }
            }
        }

        /// <summary>
        /// Does nothing when the in-call timer has not been created.
        /// </summary>
        public void StartTimer()
        {
            mIncallTimer?.Start();
        }

        /// <summary>
        /// Closes the record-operation popup and the "more" popup if they are open. Each popup is
        /// checked for null separately.
        /// </summary>
        public void HidePopupWindow()
        {
            if (RecordOperatePopup != null && RecordOperatePopup.IsOpen)
            {
                RecordOperatePopup.IsOpen = false;
            }

            if (pop_more != null && pop_more.IsOpen)
            {
                pop_more.IsOpen = false;
            }
        }

        /// <summary>
        /// Shows the toolbar if it exists, and the conference reminder bar only when reminders are
        /// subscribed.
        /// </summary>
        public void ShowToolBar()
        {
            log.Info(string.Format("--ShowToolBar-- callSessionGToolBar visibility:{0}", callSessionGToolBar?.Visibility));
            if (callSessionGToolBar != null)
            {
                callSessionGToolBar.Visibility = Visibility.Visible;
            }

            if (AppUIState.getIntance().issubscribeReminder)
            {
                mConferenceReminder?.ShowReminderBar();
            }
        }

        /// <summary>
        /// Does nothing while the in-call toolbar is set to stay visible. Otherwise it hides the
        /// toolbar and the reminder bar. Unlike ShowToolBar, it does not check callSessionGToolBar
        /// for null.
        /// </summary>
        public void HideToolBar()
        {
            log.Info($"--HideToolBar-- EnableShowToolbarIncall{DataManager.GetInstance().EnableShowToolbarIncall};callSessionGToolBar visibility:{callSessionGToolBar?.Visibility}");
            //云会议 一直显示工具条
            if (DataManager.GetInstance().EnableShowToolbarIncall) return;
            // Hidden keeps the toolbar's layout space, whereas Collapsed would release it.
            callSessionGToolBar.Visibility = Visibility.Hidden;


            mConferenceReminder?.HideReminderBar();
        }

        /// <summary>
        /// Both animation variants only delegate to the plain show and hide methods.
        /// </summary>
        public void ShowToolBarWithAnimation()
        {
            ShowToolBar();
        }

        public void HideToolBarWithAnimation()
        {
            HideToolBar();
        }

        public void DualStreamNobandwidthHint()
        {
            // FindResource throws if the key is missing from the application resources, so this
            // resource must exist before the popup is shown.
            String noMainstreamBandwidth = (string)Application.Current.FindResource("DUAL_STREAM_STATE_NOBANDWIDTH");
            AppUIState.getIntance().popupNotify(noMainstreamBandwidth, this.srcWin, 224, 3000, null, 14, 0.8, false);
        }

        public void MinimizeWindow()
        {
            // In NemoLive mode the window is minimized directly. Other modes go through the
            // minimize button handler.
            if (AppUIState.getIntance().CallSessionMode == UICallSessionMode.NemoLive)
            {
                //订阅直播模式点击后，主动切到最小化窗口
                WindowState = WindowState.Minimized;
            }
            else
            {
                Action_BtnMainMinimize_Click();
            }
        }

        /// <summary>
        /// Acts only when the window is minimized. It restores the top bar height to 30. While a
        /// share media window exists, the window stays minimized. Otherwise it goes to Normal first
        /// and then to LastWindowState.
        /// </summary>
        public void NormalWindow()
        {
            if (WindowState == WindowState.Minimized)
            {
                this.windowTopBar.Height = new GridLength(30);
                if (!AppUIState.getIntance().hasShareMediaWindow)
                {
                    WindowState = WindowState.Normal;
                    WindowState = LastWindowState;
                }
            }
        }

        /// <summary>
        /// A pending isReShareApp flag swallows exactly one call and is cleared. After that, the
        /// layout and lock state change only when the content-send flag actually flips, so repeated
        /// calls with the same value do nothing.
        /// </summary>
        public void SetContentSendLayout(bool isContentSend)
        {
            if (isReShareApp)
            {
                isReShareApp = false;
                return;
            }

            if (DataManager.GetInstance().IsContentSnd != isContentSend)
            {
                DataManager.GetInstance().IsContentSnd = isContentSend;
                NormalWindow();
                //发送共享内容和接收共享内容时，需要锁住会控互动菜单
                //从云会议室窗口下，点击取消共享会做窗口的Normal转换，
                //如上代码执行的顺序将导致会控菜单的锁定状态被清除
                //所以需要根据实际的共享状态进行处理
                if (DataManager.GetInstance().IsContentSnd)
                {
                    DisableSwitchLayoutModeBtn();
                }
                else
                {
                    EnableSwitchLayoutModeBtn();
                }
                LayoutModeChanged();
            }
        }

        /// <summary>
        /// Resets the forced-stream state and mMaxELemNum, refreshes FECC capability and clears AI
        /// popups, then asks for the required streams with ConstructLayout as the callback. Because
        /// &amp;&amp; binds tighter than ||, layout info is requested when no content flows in
        /// either direction, or whenever the receive mode is MULTI_PIC_ACTIVE_HIGH_PRIORITY.
        /// </summary>
        public void LayoutModeChanged()
        {
            log.Info("LayoutModeChanged to:"+DataManager.GetInstance().ContentRecvLayoutMode);
           
            mMaxELemNum = -1;

            AppUIState.getIntance().ForceID.Clear();
            AppUIState.getIntance().ForcedCap = 0;
            AppUIState.getIntance().ForceLayoutIsVideoMute = false;
            AppUIState.getIntance().FECCWindow.updatePidDevCapability();  // layoutmode修改 更新设备能力级
            ClearAllAiPopWin();
            //刷新布局模式时需要刷新layoutInfo
            //联席会议下要定制画中画,此时本端没有在请求码流,要手动刷新layoutInfo
            //否则前置摄像头会显示成主流告诉
            if (!DataManager.GetInstance().IsContentRecv && !DataManager.GetInstance().IsContentSnd
                || DataManager.GetInstance().ContentRecvLayoutMode == UILayoutContentRecvMode.MULTI_PIC_ACTIVE_HIGH_PRIORITY)
                NemoServiceFactory.getNemoService()?.requestLayoutInfo();
            mCustomLayoutMgr.UpdateRequiredStream(false, ConstructLayout);
        }

        /// <summary>
        /// Does nothing until stream info with layout entries exists. Otherwise it applies the
        /// stored layout and queues CheckLayoutChanged on the dispatcher, so the check runs after
        /// the current UI work finishes.
        /// </summary>
        private void ConstructLayout()
        {
            if (mCurrentStreamInfo == null || mCurrentStreamInfo.layoutInfos == null)
            {
                return;
            }

            onVideoLayoutChanged(mCurrentStreamInfo);
            Application.Current.Dispatcher.BeginInvoke(
                new Action(() => { CheckLayoutChanged(); })
                );
        }

        /// <summary>
        /// Ends the sharing state and re-enables the window. The share button comes back only when
        /// chairman mode has not limited sharing; mLimitSharing is cleared in
        /// onConfMgmtStateChanged outside chairman mode.
        /// </summary>
        public void EnableSharingStatus()
        {
            this.IsWindowEnabled = true;
            mIsSharing = false;
            if (!mLimitSharing)
            {
                EnableSharingBtn();
            }
        }

        public void DisableSharingStatus()
        {
            mIsSharing = true;
            DisableSharingBtn();
        }

        /// <summary>
        /// The forbidden icon and the close-camera button are both hidden; the close-camera button
        /// uses Hidden, which keeps its layout space.
        /// </summary>
        public void EnableCameraBtn()
        {
            //当可以共享时，发送摄像头是允许的
            disableCameraVisible = Visibility.Collapsed;
            CloseCameraVisible = Visibility.Hidden;
            OpenCameraVisible = Visibility.Visible;
        }

        public void DisableCameraBtn()
        {
            //当前正在进行共享时，发送摄像头是不允许的
            CloseCameraVisible = Visibility.Collapsed;
            disableCameraVisible = Visibility.Visible;
            OpenCameraVisible = Visibility.Collapsed;
        }

        /// <summary>
        /// Reports true only when the close-camera button is Visible. Neither EnableCameraBtn nor
        /// DisableCameraBtn sets it to Visible.
        /// </summary>
        public bool GetCameraStatus()
        {
            return CloseCameraVisible == Visibility.Visible;
        }

        /// <summary>
        /// Routes to the same handlers as the start and stop record buttons.
        /// </summary>
        public void RecordControl(bool isStart)
        {
            log.Info("---layout--- RecordControl isStart: " + isStart);

            if (isStart)
                Action_StartRecordBtn_Click();
            else
                Action_StopRecordBtn_Click();
        }
        public void HandsDown()
        {
            Action_HandsDownCmd(true);
        }
        /// <summary>
        /// Hides all six record controls and then shows the ones that fit. For a cloud meeting room
        /// with permission, recording not disabled and recording running, it shows Stop and Pause.
        /// Without permission while someone else is recording, it shows the forbidden Stop button.
        /// Other device types only make the StartRecordForbiddenBtn element visible directly; the
        /// bound visibility properties stay collapsed. Resume is never shown here.
        /// </summary>
        public void AdjustRecordBtnVisibility()
        {
            StartRecordForbiddenBtnVisible = Visibility.Collapsed;
            StopRecordForbiddenBtnVisible = Visibility.Collapsed;
            StartRecordBtnVisible = Visibility.Collapsed;
            StopRecordBtnVisible = Visibility.Collapsed;
            PauseRecordBtnVisibility = Visibility.Collapsed;
            ResumeRecordBtnVisibility = Visibility.Collapsed;
            if (DeviceType == EDeviceType.EDTCloudMeetingRoom)
            {
                // Because && binds tighter than ||, this reads "no permission, or a stored
                // snapshot that disables recording". A null mConfInfo alone does not forbid
                // recording.
                if (mIsHasPermissionToRecord == false
                    || mConfInfo != null && mConfInfo.recordIsDisabled == true)
                {
                    if ((IsRecording == true) || (mIsOtherStartRecord == true))
                    {
                        this.StopRecordForbiddenBtnVisible = Visibility.Visible;
                    }
                    else
                    {
                        this.StartRecordForbiddenBtnVisible = Visibility.Visible;
                    }
                }
                else
                {
                    if (IsRecording)
                    {
                        StopRecordBtnVisible = Visibility.Visible;
                        PauseRecordBtnVisibility = Visibility.Visible;
                    }
                    else
                    {
                        if (mIsOtherStartRecord == true)
                        {
                            this.StopRecordForbiddenBtnVisible = Visibility.Visible;
                        }
                        else
                        {
                            StartRecordBtnVisible = Visibility.Visible;
                        }
                    }
                }
            }
            else
            {
                if (StartRecordForbiddenBtn != null)
                {
                    StartRecordForbiddenBtn.Visibility = Visibility.Visible;
                }
            }
            log.Info($"mConfInfo is null?:{mConfInfo == null},StartRecordForbiddenBtn is null?:{StartRecordForbiddenBtn == null}");
            log.Info("AdjustRecordBtnVisibility : "
                + $"\r\n     mIsHasPermissionToRecord :{mIsHasPermissionToRecord}"
                + $"\r\n     mIsOtherOperateRecord :{mIsOtherOperateRecord}"
                + $"\r\n     conf-recordIsDisabled :{mConfInfo?.recordIsDisabled}"
                + $"\r\n     mRecordTimer is running :{mRecordTimer?.IsEnabled}"
                + $"\r\n     StartRecordForbiddenBtn :{((this.StartRecordForbiddenBtn?.Visibility == Visibility.Visible) ? "v" : "c")}"
                + $"\r\n     StartRecordBtn :{((this.StartRecordBtnVisible == Visibility.Visible) ? "v" : "c")}"
                + $" \r\n     StopRecordBtn  :{((this.StopRecordBtnVisible == Visibility.Visible) ? "v" : "c")}");
        }
        /// <summary>
        /// Clears the elapsed-time text so that the next session starts from zero.
        /// </summary>
        private void StopTimer()
        {
            mIncallTimer?.Stop();
            //加这一行，是为了每次会话结束后，timer都会置空
            tbTimer.Text = "00:00:00";
        }

        /// <summary>
        /// Resets the label and stops both timers. When the record tip is collapsed, the method
        /// returns before touching the panel, so the panel's visibility is left as it was.
        /// </summary>
        private void StopRecordTimer()
        {
            Tb_RecordTimer_Text = recording + " 00:00";
            mRecordTimer?.Stop();
            mRecordIconTimer?.Stop();
            if (DataManager.GetInstance().ShowRecordTip == System.Windows.Visibility.Collapsed) { return; }

            SpRecordTimerVisible = Visibility.Collapsed;           
        }

        /// <summary>
        /// Resets the counter to 0 and starts both timers, which must already exist because they
        /// are not null-checked here. When someone else operates the recording, the label shows
        /// without a time. A collapsed record tip leaves the panel hidden.
        /// </summary>
        private void StartRecordTimer()
        {
            log.Info(String.Format("StartRecordTimer, mRecordTimer:{0}, mRecordIconTimer:{1}", mRecordTimer, mRecordIconTimer));
            Tb_RecordTimer_Text = recording + " 00:00";
            if (this.mIsOtherOperateRecord)
            {
                Tb_RecordTimer_Text = recording ?? "";
            }
            mRecordTimerCounter = 0;
            mRecordTimer.Start();
            mRecordIconTimer.Start();
            if (DataManager.GetInstance().ShowRecordTip == System.Windows.Visibility.Collapsed) { return; }

            SpRecordTimerVisible = Visibility.Visible;            
        }

        /// <summary>
        /// Stops only the counting timer; the icon timer keeps running. The counter is scaled to
        /// DateTime ticks at 10,000,000 per second, so it is read as seconds. For example, 125
        /// formats as "02:05". Above 3600, the whole hours from integer division are prefixed, such
        /// as "1:" for 3725.
        /// </summary>
        private void PauseRecordTimer()
        {
            mRecordTimer.Stop();

            string hourString = string.Empty;
            DateTime date = new DateTime(mRecordTimerCounter * 10 * 1000 * 1000);
            if (mRecordTimerCounter > 3600)
            {
                hourString = (mRecordTimerCounter / 3600) + ":";
            }
            hourString += date.ToString("mm:ss");
            if (this.mIsOtherOperateRecord)
            {
                Tb_RecordTimer_Text = recordPausing + " " ;
            }
            else
            {
                Tb_RecordTimer_Text = recordPausing + " " + hourString;
            }
            SpRecordTimerVisible = Visibility.Visible;
        }

        /// <summary>
        /// Restarts counting without resetting mRecordTimerCounter, so the time continues from the
        /// pause.
        /// </summary>
        private void ResumeRecordTimer()
        {
            mRecordTimer.Start();
        }

        private void RequestStartRecord()
        {
            
            log.Info("-----------start recording");
            // Uses the global call index and mRecordingUrl. The record buttons are not changed
            // here.
            NemoServiceFactory.getNemoService()?.requestStartRecording(AppUIState.getIntance().CallIndex, mRecordingUrl, false);
        }
    

        private void RequestPasueRecord()
        {
            //预防Drag时没会话
            var callIndex = AppUIState.getIntance().CallIndex;
            log.Info($"-----------pause recording, CallIndex:{callIndex}");
            NemoServiceFactory.getNemoService()?.requestPauseRecording(callIndex, mRecordingUrl);
        }

        private void RequestResumeRecord()
        {
            var callIndex = AppUIState.getIntance().CallIndex;
            log.Info($"-----------resume recording, CallIndex:{callIndex}");
            NemoServiceFactory.getNemoService()?.requestResumeRecoring(callIndex, mRecordingUrl);
        }

        /// <summary>
        /// After the stop request, the forbidden start button is shown when there is no permission,
        /// when the stored snapshot disables recording, or when someone else operates the
        /// recording. Because of the outer negation, a null mConfInfo with permission and no other
        /// operator leaves the button as it is.
        /// </summary>
        private void RequestStopRecord()
        {
            log.Info("---------- stop recroding");
            NemoServiceFactory.getNemoService()?.requestStopRecording(AppUIState.getIntance().CallIndex, mRecordingUrl);
            //如果有权限，或者录制是别人发起的，则停止录制后不显示“禁止录制”
            if(!(mIsHasPermissionToRecord 
                    && (mConfInfo == null || mConfInfo.recordIsDisabled == false))
                || mIsOtherOperateRecord == true)
            {
                if (this.StartRecordForbiddenBtn != null)
                {
                    this.StartRecordForbiddenBtn.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// The two layout-mode buttons are always set as a pair, so exactly one of them is visible.
        /// </summary>
        private void DisableSwitchLayoutModeBtn()
        {
            SwitchLayoutModeBtnVisible = Visibility.Collapsed;
            SwitchLayoutModeForbiddenBtnVisible = Visibility.Visible;
        }

        private void EnableSwitchLayoutModeBtn()
        {
            SwitchLayoutModeBtnVisible = Visibility.Visible;
            SwitchLayoutModeForbiddenBtnVisible = Visibility.Collapsed;
        }

        private void DisableSharingBtn()
        {
            ContentForbiddenBtnVisible = Visibility.Visible;
            ContentNormalBtnVisible = Visibility.Collapsed;
        }

        /// <summary>
        /// Also reapplies the content and whiteboard switches from the stored snapshot, inverting
        /// its disabled flags. This step is skipped when no snapshot has arrived.
        /// </summary>
        private void EnableSharingBtn()
        {
            ContentForbiddenBtnVisible = Visibility.Collapsed;
            ContentNormalBtnVisible = Visibility.Visible;
            if (mConfInfo != null)
                CheckContentWhiteBoardEnable(!mConfInfo.contentIsDisabled, !mConfInfo.whiteboardIsDisabled);
        }

        private void StartEnteringPlay()
        {
            NemoServiceFactory.getNemoService()?.StartPlayRing("entering.wav", 1);
        }

        /////////////////////////for resize window///////////////////////////
        public System.Windows.Input.ICommand Resize
        {
            // The command is created on first access and then cached, so bindings reuse one
            // instance.
            get { return resize ?? (resize = new RelayCommand<MouseButtonEventArgs>(Action_Resize)); }
        }

        /// <summary>
        /// Resizing is ignored while maximized.
        /// </summary>
        private void Action_Resize(MouseButtonEventArgs e)
        {
            if (WindowState != System.Windows.WindowState.Maximized)
                mResizer.resizeWindow(e.Source);
        }

        public System.Windows.Input.ICommand DisplayResizeCursor
        {
            // While maximized, the cursor is reset instead of showing a resize cursor.
            get { return displayResizeCursor ?? (displayResizeCursor = new RelayCommand<MouseEventArgs>((MouseEventArgs e) => { if (WindowState != System.Windows.WindowState.Maximized) mResizer.displayResizeCursor(e.Source); else mResizer.resetCursor(); })); }
        }

        public System.Windows.Input.ICommand ResetCursor
        {
            // Resets the cursor and then restores the caption notification that was active before.
            get { return resetCursor ?? (resetCursor = new RelayCommand<MouseEventArgs>((MouseEventArgs e) => { mResizer.resetCursor(); OnCaptionNotify(PreviousCapNotify); })); }
        }

        //调整左上角的window位置
        public double Left
        {
            get
            {
                return left;
            }
            set
            {
                // The field and the change notification are always updated. Only in the normal
                // window mode is the value copied into the "N" history entry, which is read,
                // modified and stored back under the same key. A missing entry logs an error and
                // leaves the history unchanged.
                left = value;
                RaisePropertyChanged("Left");
                if (windowHistoryStatus==null)
                {
                    return;
                }
                if (WindowShowMode == WindowMode.NormalWindow)
                {
                    WindowPositionStatus normal;
                    if(!windowHistoryStatus.TryGetValue("N",out normal))
                    {
                        log.Error(" get normal key from historyStatus failed when set left value");
                        return;
                    }
                    normal.Left = left;
                    windowHistoryStatus["N"] = normal;
                }
            }
        }

        public double Top
        {
            get
            {
                return top;
            }
            set
            {
                // Mirrors the Left setter: the value is always stored and notified, and it is
                // copied into the "N" entry only in the normal window mode.
                top = value;
                RaisePropertyChanged("Top");
                if (windowHistoryStatus == null)
                {
                    return;
                }
                if (WindowShowMode == WindowMode.NormalWindow)
                {
                    WindowPositionStatus normal;
                    if (!windowHistoryStatus.TryGetValue("N", out normal))
                    {
                        log.Error(" get normal key from historyStatus failed when set Top value");
                        return;
                    }
                    normal.Top = top;
                    windowHistoryStatus["N"] = normal;
                }
            }
        }



        public double SmallwindowTop
        {
            get
            {
                return smallwindowTop;
            }
            set
            {
                // Unlike Left and Top, this setter updates the "S" history entry in any window
                // mode. When the entry is missing, an error is logged after the property has
                // already changed.
                smallwindowTop = value;                
                RaisePropertyChanged("SmallwindowTop");
                if (windowHistoryStatus == null)
                {
                    return;
                }
               
                WindowPositionStatus normal;
                if (!windowHistoryStatus.TryGetValue("S", out normal))
                {
                    log.Error("Action_SmallWindow get small key from historyStatus failed");
                    return;
                }
                normal.Top = smallwindowTop;
                windowHistoryStatus["S"] = normal;
                
            }
        }
    }

}
