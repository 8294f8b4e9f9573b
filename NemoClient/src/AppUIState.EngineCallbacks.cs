/*
 * Receives events from the native conferencing SDK, the whiteboard and annotation managers, the
 * network test tool and the REST layer, and turns them into UI updates. These callbacks can arrive
 * off the UI thread, so nearly every handler posts its work to the WPF dispatcher with BeginInvoke
 * and touches windows only inside that posted action. Some values are still written on the calling
 * thread before posting, such as DataManager's network level and CurConfInfo. Shared state lives
 * in this partial class (the m*Window fields, mCallState, mDualStreamState) and in the
 * DataManager, ViewModelLocator and NetTestData singletons. Posted actions at the same priority
 * run in the order they were posted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Media;
using System.Web;
using System.Windows;
using System.Windows.Media.Imaging;
using WinXYSDK;
using VellaLix.Module.Log;
using Microsoft.Win32;
using NemoClient.View;
using log4net;
using NemoClient.ViewModel;
using System.Timers;
using VellaLix.Module.DataCenter;
using VellaLix.Utils.Common;
using System.Security.Cryptography;
using VellaLix.Utils;
using System.Threading;
using System.Windows.Threading;
using VellaLix.Module.RestAPI;
using System.Windows.Controls;
using System.Windows.Documents;
using VellaLix.Module.WebSocket;
using System.Windows.Resources;
using System.Windows.Controls.Primitives;
using System.Web.Script.Serialization;
using NemoClient.Locator;
using NemoClient.View.Utils;
using VellaLix.Service;

namespace NemoClient 
{
    partial class AppUIState : INemoServiceObserver, INativeMediaCallbacks, ILogUploaderCallbacks, IRestAPICallBacks, IDatabaseMgrCallbacks, IAccessMgrCallbacks, IWinXYSDKCallbacks, IWhiteboardMgrCallbacks, IAnnotationMgrCallbacks, IWinNetToolCallbacks
    {
#region WinXYSDKCallbacks
        /// <summary>
        /// A null info is logged and dropped. Otherwise the native fields are copied into a managed
        /// CallInfoPureManaged on the calling thread, and that copy plus the call index are handed
        /// to onCallStateUpdated_priv on the UI thread.
        /// </summary>
        public void onCallStateUpdated(CallStateChangedInfoManaged info)
        {
            if (info == null)
            {
                log.Info("onCallStateUpdated info is null");
                return;
            }
                
            log.Info("onCallStateChange state: " + info.state + ", callIndex: " + info.callIndex);

            // The copy is built before posting, so the dispatched action works from the values
            // read here rather than reading the native object again later. Only callIndex is still
            // read from info inside the lambda.
            NemoClient.ViewModel.CallInfoPureManaged callInfo = new NemoClient.ViewModel.CallInfoPureManaged
            {
                callState = info.state,
                disconnectReason = info.reason,
                vcNumber = info.vcnumber,
                meetingId = info.meetingId,
                remoteURI = info.remoteURI,
                commonStr = info.commonStr
            };
            log.Info("CallInfoPureManaged is:" + JsonUtil.toJson(callInfo));
            // The default BeginInvoke overload queues at Normal priority, so state changes reach
            // onCallStateUpdated_priv in the order the SDK reported them.
            Application.Current.Dispatcher.BeginInvoke(new Action(() => { onCallStateUpdated_priv(info.callIndex, callInfo); }), null);
        }
        
        /// <summary>
        /// Handlers with empty bodies, like this one, only satisfy the callback interface, and
        /// their events are ignored.
        /// </summary>
        public void onCDRReport(CDREventInfoManaged info)
        {
        }
        /// <summary>
        /// Conference invitations are logged, then handled on the UI thread, where the decision to
        /// run now or defer can safely read mCallSessionWindow and mCallState.
        /// </summary>
        public void onConfCall(IncomingCallInfoManaged info)
        {
            log.Info("onConfCall callIndex: " + info.callIndex +
                ",remote name: " + info.callInfo.remoteName + ",remote url: " +
                info.callInfo.remoteURI + ", peer type: " + info.callInfo.peerType);
            log.Info("onConfCall info:" + JsonUtil.toJson(info));
            Application.Current.Dispatcher.BeginInvoke(new Action(()=> {
                // A call window that still exists while the call state is Disconnected or InIdle
                // means the previous call's window has not gone away yet. In that case the
                // handling is stored in MainControlWindow.Delay2RunAction instead of running now.
                // Otherwise it runs immediately.
                if (mCallSessionWindow != null && (mCallState == CallStateManaged.Disconnected || mCallState == CallStateManaged.InIdle))
                {
                    MainControlWindow.Delay2RunAction = () =>
                     {
                         HandleConfCall(info);
                     };
                }
                else
                {
                    HandleConfCall(info);
                }
            }), null);
        }
        /// <summary>
        /// Wraps the invitation in a CallSession flagged as a conference call and sets
        /// IsIncomingCall before onCallInvitation_priv runs, so that method sees both flags already
        /// set.
        /// </summary>
        private void HandleConfCall(IncomingCallInfoManaged info)
        {
            CallSession callSession = new CallSession(info.callInfo, info.callIndex);
            callSession.mIsConfCall = true;
            IsIncomingCall = true;
            onCallInvitation_priv(callSession);
        }
        /// <summary>
        /// Only logged; no UI state changes on conferee updates.
        /// </summary>
        public void onConfereeStateChanged(ConfereeStateInfoManaged info)
        {
            log.Info("onConfereeStateChanged callIndex:" + info.callIndex);
        }
        public void onConfMgmtStateChanged(ConfMgmtInfoManaged info)
        {
            log.Info("onConfMgmtStateChanged ");
            // Both the call window and the content-only window receive the update if both are
            // open. A null window is skipped by the null-conditional call.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {

                mCallSessionWindow?.onConfMgmtStateChanged(info);
                mContentOnlyWindow?.onConfMgmtStateChanged(info);
            }), null);
        }
        public void onDualStreamStateChanged(int callIndex, DualStreamStateManaged state, DualStreamModeManaged mode, string reason)
        {
            // Logged on the calling thread so the entry is written even if the dispatched work
            // fails later.
            log.Info(String.Format("onDualStreamStateChanged callIndex：{0}, state: {1}, mode: {2}, reason: {3}", callIndex, state, mode, reason));
            // The try only guards queuing the action. An exception thrown inside the lambda is
            // raised later on the dispatcher, not here.
            try
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                    // mDualStreamState is updated before onDualStreamStateChanged_priv runs, so
                    // that method and anything it calls read the new state.
                    mDualStreamState = state;
                    onDualStreamStateChanged_priv (callIndex, state, mode, reason); 
                }),
                    DispatcherPriority.Render, null);
            }catch(Exception e)
            {
                log.Error(e);
            }
           
        }

        public void onDummyKeyFrameRequest()
        {
        }

        public void onEVBiasChange()
        {
        }

        public void onEVBiasReset()
        {
        }

        public void onEventReport(EventReportInfoManaged info)
        {
        }
        public void onExStreamStateChanged(ExStreamStateManaged info)
        {
        }

        public void onExStreamVideoReceived(ExStreamVideoInfoManaged info)
        {
        }

        public void onExStreamVideoRemoved(ExStreamVideoInfoManaged info)
        {
        }
        public void onFaceDetected()
        {
        }
        public void onFileReady()
        {
        }
        public void onHoldMedia(int callIndex, bool onHold)
        {
            log.Info("onHoldMedia:");
            Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                    // Forwarded only when a call window is open and the active session's index
                    // equals callIndex. Hold events for any other call index are dropped.
                    if (mCallSessionWindow != null && NemoClient.ViewModel.DataManager.GetInstance().ActiveCallSession != null &&  NemoClient.ViewModel.DataManager.GetInstance().ActiveCallSession.mCallIndex == callIndex)
                    {
                        mCallSessionWindow.onHoldMedia(callIndex, onHold);
                    }
            }), null);
        }

        public void onHowlingDetected()
        {
        }

        public void onIMNotification(IMNotificationManaged info)
        {
            log.Info("onIMNotification ");
            // IM notifications are shown only in the call window. When none is open they are
            // discarded.
            Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                if (mCallSessionWindow != null)
                    mCallSessionWindow.onIMNotification(info);
            }), null);
        }

        public void onInspectionInfoChange(InspectionInfoManaged info)
        {
        }

        public void onLiveStatusNotification(int callIndex, bool isStart, string uri)
        {
        }

        public void onMediaException()
        {
        }
        public void onMediaFileEvent(MediaFileEventArgMananged arg)
        {
            log.Info("onMediaFileEvent");
            // Media file events go only to the share-media window, at Render priority, and are
            // dropped if that window is closed.
            Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                if (mShareMediaWindow != null)
                    mShareMediaWindow.onMediaFileEvent(arg);
            }), DispatcherPriority.Render, null);
        }
        public void onMicArrayBestMicChanged(MicArrayBestMicInfoManaged info)
        {
            // bestMic is read here and inside the lambda. The dispatched call passes it on to
            // onMicArrayBestMicChanged_priv.
            log.Info("onMicArrayBestMicChanged index:" +info.bestMic);
            Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                onMicArrayBestMicChanged_priv(info.bestMic);
            }), null);
        }
        public void onMicClippingDetected()
        {
            log.Info("onMicClippingDetected. ");
            Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                // The clipping warning is raised only while a call is Connected and the settings
                // window is closed.
                if (mSettingWindow == null && mCallState == CallStateManaged.Connected)
                {
                    mCallSessionWindow?.HandleMicClip();
                }
            }), null);
        }
        public void onMotionDetected()
        {
        }
        public void onNetworkIndicatorLevel(int level)
        {
            log.Info("onNetworkIndicatorLevel, level: " + level);
            // Only levels 1 through 4 are accepted. Anything else, including 0 or 5, returns
            // before any state is written.
            if (level < 1 || level > 4)
            {
                return;
            }
                

            // Written on the calling thread, ahead of the UI update, so DataManager holds the new
            // level even before the icon changes.
            DataManager.GetInstance().NetWorkIndicateLevel = level;
            Application.Current.Dispatcher.BeginInvoke(new Action(() => {

                // The resource key is built from the level, for example level 3 gives
                // "imageNetworkst03".
                var networkSt = "imageNetworkst0" + level;
                // FindResource throws when the key is absent and the cast throws on a non-bitmap
                // resource. Both are caught and logged as a warning. Because both steps share this
                // try, a failure also skips the view-model update below.
                try
                {   
                    if(mCallSessionWindow != null)
                        ((CallSessionViewModel)mCallSessionWindow.DataContext).NetworkStImg = (BitmapImage)Application.Current.FindResource(networkSt);
                    // The CallSessionViewModel from the locator is updated even when no call
                    // window is open.
                    ViewModelLocator.Instance.CallSessionVM.UpdateNetworkIndicatorLevel(level);
                }
                catch (Exception e)
                {
                    log.Warn("onNetworkIndicatorLevel, e: " + e);
                }

            }), null);
        }
        public void onRecordExpired()
        {
        }
        public void onRecordingStateChanged(RecordStateChangedManaged info)
        {
            log.Info("onRecordingStateChanged ");
            Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                if (mCallSessionWindow != null)
                    mCallSessionWindow.onRecordingStateChanged(info);
            }), null);
        }
        public void onOperateRecordAck(string ackData)
        {
            log.Info("onOperateRecordAck:"+ ackData);
            // Parsed on the calling thread. The `as` cast yields null if the JSON helper returns
            // something other than an OperateRecordAck, and the call window then receives that
            // null.
            OperateRecordAck ack = JsonUtil.toObject(ackData, typeof(OperateRecordAck)) as OperateRecordAck;
            Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                if (mCallSessionWindow != null)
                    mCallSessionWindow.onOperateRecordAck(ack);
            }), null);
        }
        public void onRecordingStateNotification(RecordStateNotifyManaged info)
        {
            log.Info("onRecordingStateNotification ");
            Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                if (mCallSessionWindow != null)
                    mCallSessionWindow.onRecordingStateNotification(info);
            }), null);
        }
        public void onRelayInfoChanged()
        {
        }
        


        public void onRosterChanged(RosterInfoManaged rosterInfo)
        {
        }

        public void onSetMicVolumeRequest(MicVolumeInfoManaged info)
        {
        }
        public void onSocksProxyValidateCompleted(string errorCode)
        {
            // Success is "Ok" compared case-insensitively, or the exact string "SOCKS_ERROR_OK".
            // Every other code goes to the failure branch.
            if (errorCode.Equals("Ok", StringComparison.OrdinalIgnoreCase) || errorCode.Equals("SOCKS_ERROR_OK"))
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                    var msg = (string)Application.Current.FindResource("proxySettingSuccces");
                    // TestSuccess runs at once; EndLoading follows after the timer below fires.
                    ProxySetWindow.TestSuccess();
                    System.Timers.Timer timer = new System.Timers.Timer();
                    // System.Timers.Timer raises Elapsed on a thread-pool thread, which is why
                    // EndLoading is posted back to the dispatcher instead of being called
                    // directly.
                    timer.Elapsed += new ElapsedEventHandler((s,e) => {
                        Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                            ProxySetWindow.EndLoading();
                        }), null);
                    });
                    timer.AutoReset = false;//设置是执行一次（false）还是一直执行(true)
                    // Interval is in milliseconds, so EndLoading runs about three seconds after
                    // the success feedback.
                    timer.Interval = 3000;
                    timer.Enabled = true;
                    timer.Start();
                }), null);
            }
            else
            {
                string msg;
                // Each known failure code picks its own message resource. Codes are compared
                // exactly and case-sensitively, and anything unmatched, for example
                // "SOCK_ERROR_OTHER", falls through to proxySetting_ERROR_UNKNOWN.
                if (errorCode.Equals("SOCK_ERROR_NETWORK"))
                {
                    msg = (string)Application.Current.FindResource("proxySetting_ERROR_NETWORK");
                }
                else if (errorCode.Equals("SOCK_ERROR_AUTH_METHOD"))
                {
                    msg = (string)Application.Current.FindResource("proxySetting_ERROR_AUTH_METHOD");
                }
                else if (errorCode.Equals("SOCK_ERROR_USER_PASSWORD"))
                {
                    msg = (string)Application.Current.FindResource("proxySetting_ERROR_USER_PASSWORD");
                }
                else if (errorCode.Equals("SOCK_ERROR_SERVER_REFUSED"))
                {
                    msg = (string)Application.Current.FindResource("proxySetting_ERROR_SERVER_REFUSED");
                }
                else if (errorCode.Equals("SOCK_ERROR_TIMEOUT"))
                {
                    msg = (string)Application.Current.FindResource("proxySetting_ERROR_TIMEOUT");
                }
                else
                {
                    msg = (string)Application.Current.FindResource("proxySetting_ERROR_UNKNOWN");
                }
                // The message is resolved before posting, so only the feedback window is opened on
                // the UI thread.
                Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                    ProxySetWindow.OpenTestFeedbackWindow(msg);
                }), null);
            }
        }
        public void onStartMotor(CameraOperateManaged info)
        {
        }

        public void onStopMotor()
        {
        }

        public void onStopTiltCamera()
        {
        }

        public void onStopZoom()
        {
        }

        public void onSurveillanceLayoutInfoChanged(string layoutStr)
        {
            // Layout info is only logged.
            log.Info("onSurveillanceLayoutInfoChanged-" + layoutStr);
        }
        public void onUdpBlockReport()
        {
            log.Info("onUdpBlockReport ");
            // The call window takes priority: its view model is reset with "MediaUdpBlock". The
            // content-only window's view model is reset only when no call window exists.
            Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                if (mCallSessionWindow != null)
                    NemoClient.Locator.ViewModelLocator.Instance.CallSessionVM.reset("MediaUdpBlock");
                else if (mContentOnlyWindow != null)
                    ((ContentOnlyViewModel)mContentOnlyWindow.DataContext).reset("MediaUdpBlock");
            }), null);


        }
        public void onUploadFile()
        {
        }
        public void onVideoInputAbnormalDetected(bool bFrozen, bool bPureColor)
        {
            // Abnormal video input is only logged here. Actual exceptions come through
            // onVideoInputException.
            log.Info("onVideoInputAbnormalDetected bFrozen=" + bFrozen + " bPureColor=" + bPureColor);
        }
        public void onVideoInputException(VideoExceptionInfoManaged info)
        {
            log.Info("onVideoInputException ");
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                onVideoInputException_priv(info);
            }), null);
        }

        public void onVideoSourceReleased(SourceIDInfoManaged info)
        {
        }

        public void onVideoSourceRequested(VideoStreamRequestInfoManaged info)
        {
        }
        public void onVideoStatusChange(int status)
        {
            // The raw status integer is passed through unchanged. It is converted to the enum on
            // the UI thread.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                onVideoStatusChange_priv(status);
            }), null);
        }
        /// <summary>
        /// Maps a video status to four arguments for CallSessionViewModel.ShowErrorMessage: a text
        /// tag, the next status, the status to use on timeout, and whether to show loading. For
        /// example, VIDEO_SOCKET_OPEN gives "VIDEO_SOCKET_OPEN", CLOSE, TIMEOUT_DEVICE_EXCEPTION
        /// and true.
        /// </summary>
        private void onVideoStatusChange_priv(int status)
        {
            // Casting an int to an enum never fails, so values with no named member reach the
            // switch and take the default branch.
            VideoStatusManaged videoStatus = (VideoStatusManaged) status;
            string errInfo;
            VideoStatusManaged nextaction;
            VideoStatusManaged toutaction;
            bool showLoading;
            switch (videoStatus)
            {
                case VideoStatusManaged.VIDEO_NONE_EXCEPTION:
                    errInfo = "VIDEO_NONE_EXCEPTION";
                    nextaction = VideoStatusManaged.NONE_EXCEPTION;
                    toutaction = VideoStatusManaged.TIMEOUT_EXCEPTION;
                    showLoading=false;
                    break;
                // The three socket states share CLOSE as the next status and show loading. They
                // differ only in the timeout status: socket close uses TIMEOUT_NONE_EXCEPTION
                // instead of TIMEOUT_DEVICE_EXCEPTION.
                case VideoStatusManaged.VIDEO_SOCKET_OPEN:
                    errInfo = "VIDEO_SOCKET_OPEN";
                    nextaction = VideoStatusManaged.CLOSE;
                    toutaction =  VideoStatusManaged.TIMEOUT_DEVICE_EXCEPTION;
                    showLoading = true;
                    break;
                case VideoStatusManaged.VIDEO_SOCKET_FAILUE:
                    errInfo = "VIDEO_SOCKET_FAILUE";
                    nextaction = VideoStatusManaged.CLOSE;
                    toutaction = VideoStatusManaged.TIMEOUT_DEVICE_EXCEPTION;
                    showLoading = true;
                    break;
                case VideoStatusManaged.VIDEO_SOCKET_CLOSE:
                    errInfo = "VIDEO_SOCKET_CLOSE";
                    nextaction = VideoStatusManaged.CLOSE;
                    toutaction = VideoStatusManaged.TIMEOUT_NONE_EXCEPTION;
                    showLoading = true;
                    break;
                case VideoStatusManaged.TIMEOUT_DEVICE_EXCEPTION:
                    errInfo = "TIMEOUT_DEVICE_EXCEPTION";
                    nextaction = VideoStatusManaged.CLOSE;
                    toutaction =VideoStatusManaged.TIMEOUT_NONE_EXCEPTION;
                    showLoading = true;
                    break;
                case VideoStatusManaged.TIMEOUT_NONE_EXCEPTION:
                    errInfo = "TIMEOUT_NONE_EXCEPTION";
                    nextaction = VideoStatusManaged.NONE_EXCEPTION;
                    toutaction = VideoStatusManaged.TIMEOUT_EXCEPTION;
                    showLoading = false;
                    break;
                // TIMEOUT_EXCEPTION is the only case whose next and timeout statuses are the same.
                case VideoStatusManaged.TIMEOUT_EXCEPTION:
                    errInfo = "TIMEOUT_EXCEPTION";
                    nextaction = VideoStatusManaged.TIMEOUT_NONE_EXCEPTION;
                    toutaction = VideoStatusManaged.TIMEOUT_NONE_EXCEPTION;
                    showLoading = false;
                    break;
                // Unlisted statuses return without calling the view model, so whatever it last
                // showed stays in place.
                default:
                    return;
            }
            CallSessionViewModel vm = ViewModelLocator.Instance.CallSessionVM;
            // The preferred camera is taken from the CameraCaptureDevice singleton at the moment
            // the message is shown.
            vm.ShowErrorMessage(errInfo, nextaction, toutaction, CameraCaptureDevice.GetInstance().getPreferedCameraDevice(), showLoading);
        }
        /// <summary>
        /// This overload takes LayoutChangedInfoManaged and does nothing. Layout handling goes
        /// through the UILayoutResultManaged overload below.
        /// </summary>
        public void onVideoStreamChanged(LayoutChangedInfoManaged info)
        {
            
        }

        public void onVideoStreamChanged(UILayoutResultManaged info)
        {
            log.Info("onVideoStreamChanged " + JsonUtil.toJson(info));
            // The layout result is logged as JSON and then applied on the UI thread by
            // onVideoStreamChanged_priv.
            Application.Current.Dispatcher.BeginInvoke(new Action(() => { onVideoStreamChanged_priv(info); }), null);
        }

        public void onConfInfoChanged(ConfInfoManaged info)
        {
            // CurConfInfo is replaced on the calling thread, before any UI work is posted.
            CurConfInfo=info;
            log.Info("onConfInfoChanged confInfo:" + JsonUtil.toJson(info));
            log.Info(string.Format("MeetingNum->{0}",info.participantCount));
            // The count stored is participantCount plus one, as text. For example,
            // participantCount 2 gives (2 + 1) + "" = "3".
            NemoClient.ViewModel.DataManager.GetInstance().MeetingPeopleNumber = info.participantCount + 1 + "" ?? "";
            // With two or more participants the meeting-management button is shown and the
            // forbidden variant hidden. Below two, neither property is touched here, so earlier
            // values remain. Both are set on the calling thread rather than through the
            // dispatcher.
            if(info.participantCount>=2)
            {
                NemoClient.Locator.ViewModelLocator.Instance.CallSessionVM.MeetingMgrBtnVisible = Visibility.Visible;
                NemoClient.Locator.ViewModelLocator.Instance.CallSessionVM.MeetingMgrForbiddenBtn = Visibility.Collapsed;
            }
            
            Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                // Only one window gets the update. The call window wins, and the content-only
                // window is used only when no call window exists.
                if (mCallSessionWindow != null)
                {
                    mCallSessionWindow.OnConfInfoChanged(info);
                }else if (mContentOnlyWindow != null)
                {
                    mContentOnlyWindow.OnConfInfoChanged(info);
                }
            }), null);
        }
        public void onWhiteboardStateChanged(WinXYSDK.WhiteboardStateInfoManaged info)
        {
            // A null info is logged as a warning and ignored, so neither DataManager nor the UI
            // sees it.
            if (info == null) {
                log.Warn("onWhiteboardStateChanged: info is null.");
                return;
            }
            log.Info("onWhiteboardStateChanged info: reason: " + info.reason
                     + "; data :" + info.data);
            Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                // DataManager is updated first, so onWhiteboardStateChanged_priv reads state that
                // already reflects this change.
                ViewModel.DataManager.GetInstance().onWhiteboardStateChanged(info);
                onWhiteboardStateChanged_priv(info);
            }), null);
        }
        public void onEncoderCapabilityChanged(VideoStreamNameManaged streamName, bool available)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {   
                //如果是编码共享
                if (streamName == VideoStreamNameManaged.ContentName && !available)
                {
                    // The send window is closed only if it is visible and the current StreamInfo
                    // still contains content. The user is then told in a popup anchored to the
                    // call window.
                    if (mContentSendWindow != null && mContentSendWindow.IsVisible && LayoutResultHelper.IsContentExist(StreamInfo))
                    {
                        log.Info("Content alility shortage,close content send.");
                        var tips = Application.Current.TryFindResource("codecContentAlilityShortage");
                        popupNotify(tips.ToString(), mCallSessionWindow);
                        CloseContentSendWindow();
                    }
                }
            }), null);
        }
        #endregion
        #region IWhiteboardMgrCallbacks
        public void onWhiteboardServerConnChanged(VellaLix.Service.Types.WSConnectionStatus status)
        {

        }
        
        public void onWhiteboardOpened(int width, int height)
        {
            // Opening a whiteboard sets the share category to 1 and passes it to the capture
            // window if one exists. The content send window is then opened before the whiteboard
            // window, which is sized to the given width and height.
            Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                currentShareCategory = 1;
                CaptureContentWindow?.SetShareCategory(currentShareCategory);
                OpenContentSendWindow();
                OpenWhiteboardWindow(width, height);
                // The content-only window's share button is switched to its sharing state when
                // that window exists.
                mContentOnlyWindow?.UpdateShareButtonState(true);
            }), null);
        }

        public void onWhiteboardClosed()
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                // The share button is reset and the whiteboard window closed before deciding
                // whether sharing as a whole ends.
                mContentOnlyWindow?.UpdateShareButtonState(false);
                CloseWhiteboardWindow();

                // The content send window is closed only when the current sharing type is none of
                // App, Screen, MediaUrl, MediaLocal or Camera. Another active share keeps the
                // window open after the whiteboard goes away.
                if (UIDualStreamSharingType != ViewModel.UIDualStreamSharingType.App &&
                    UIDualStreamSharingType != ViewModel.UIDualStreamSharingType.Screen &&
                    UIDualStreamSharingType != ViewModel.UIDualStreamSharingType.MediaUrl &&
                    UIDualStreamSharingType != ViewModel.UIDualStreamSharingType.MediaLocal &&
                    UIDualStreamSharingType != ViewModel.UIDualStreamSharingType.Camera) 
                {
                    CloseContentSendWindow();
                }
                
            }), null);
        }
        
        public void onWhiteboardLineDrawed(DrawLineResponseData data)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                // Drawn lines and clears go to WhiteboardWindow on the UI thread, in the order the
                // manager reported them.
                WhiteboardWindow.onWhiteboardLineDrawed(data);
            }), null);
        }
        
        public void onWhiteboardAllLinesCleared()
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                WhiteboardWindow.onWhiteboardAllLinesCleared();
            }), null);
        }

        #endregion
        #region IAnnotationMgrCallbacks
        public void onAnnotationServerConnChanged(VellaLix.Service.Types.WSConnectionStatus status)
        {

        }

        public void onAnnotationOpened(int width, int height)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                // The last argument is true only when a content send window exists and is Visible.
                // A null window compares as not Visible and gives false.
                OpenAnnotationWindow(width, height, mContentSendWindow?.Visibility == Visibility.Visible);
            }), null);
        }

        public void onAnnotationClosed()
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                // Closing is posted like opening, so an open followed by a close runs in that
                // order.
                CloseAnnotationWindow();
            }), null);
        }

        public void onAnnotationLineDrawed(DrawLineResponseData data)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                // Annotation line events reuse the whiteboard drawing methods on mAnnotationWindow
                // and are dropped if that window is not open.
                mAnnotationWindow?.onWhiteboardLineDrawed(data);
            }), null);
        }

        public void onAnnotationAllLinesCleared()
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                mAnnotationWindow?.onWhiteboardAllLinesCleared();
            }), null);
        }

        public void onAnnotationNotifyLineRecved(NotifyRecvedCommandMetaData data)
        {
            // This overload takes the priority first. Render priority lets pending Normal-priority
            // work, such as opening the annotation window, run before the line is applied.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() =>
            {
                mAnnotationWindow?.onAnnotationNotifyLineRecved(data);
            }));
        }
        #endregion

        #region IWinNetToolCallbacks
        public void oBwTestResult(BwTestResultManaged result)
        {
            log.Info("net test oBwTestResult");
            // Per-entry details are logged only when both the receive and send arrays are present.
            // Each entry's bandwidth, set bandwidth, jitter, loss, misorder, packet count and rtt
            // go on its own line.
            if (result != null)
            {
                if(result.recvDetail != null && result.sendDetail != null)
                {
                    log.Info("---net test result---: recvDetail.length: " + result.recvDetail.Length);
                    for(int i=0; i<result.recvDetail.Length; i++)
                    {
                        log.Info("---net test result--- recvDetail bandWidth: " + result.recvDetail[i].bandwidth + ", setBandwidth: " + result.recvDetail[i].setBandwidth + ", jitter: " +
                            result.recvDetail[i].jitter + ", lostRate: " + result.recvDetail[i].lostRate + ", missorder: " + result.recvDetail[i].missorder + ", pktNum: " +
                            result.recvDetail[i].pktNum + ", rtt: " + result.recvDetail[i].rtt);
                    }
                    log.Info("---net test result--- sendDetail.length: " + result.sendDetail.Length);
                    for (int i = 0; i < result.sendDetail.Length; i++)
                    {
                        log.Info("---net test result---: sendDetail bandWidth: " + result.sendDetail[i].bandwidth + ", setBandwidth: " + result.sendDetail[i].setBandwidth + ", jitter: "
                            + result.sendDetail[i].jitter + ", lostRate: " + result.sendDetail[i].lostRate + ", missorder: " + result.sendDetail[i].missorder + ", pktNum: " + result.sendDetail[i].pktNum
                            + ", rtt: " + result.sendDetail[i].rtt);
                    }
                }
            }
            
            // The result is stored even when null. This handler does not set NetTestCompleted; in
            // the code shown, only onComplete and onBwTestException set it.
            Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                NetTestData.GetInstance().NetTestResult = result;
            }), null);
        }

        public void onBwTestException(BwTestExceptionManaged exception)
        {
            log.Info("net test onBwTestException");
            // The exception, the cleared result and the completion flag are set in one dispatched
            // action, so nothing on the UI thread sees a failed test marked complete with an old
            // result still set.
            Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                NetTestData.GetInstance().NetTestException = exception;
                NetTestData.GetInstance().NetTestResult = null;
                NetTestData.GetInstance().NetTestCompleted = true;
            }), null);
        }

        public void onComplete()
        {
            log.Info("net test onComplete");
            Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                // Marks completion only; any result was already stored by oBwTestResult.
                NetTestData.GetInstance().NetTestCompleted = true;
            }), null);
        }

        public void onDisplay(DisplayManaged display)
        {
            // Display, ping, stat and traceroute events from the net tool are only logged and
            // change no NetTestData state.
            log.Info("net test onDisplay");
        }

        public void onPingException(PingExceptionManaged exception)
        {
            log.Info("net test onPingException");
        }

        public void onPingResult(PingResultManaged result)
        {
            log.Info("net test onPingResult");
        }

        public void onStatInfo(StateInfoManaged stateInfo)
        {
            log.Info("net test onStatInfo endpointId: " + stateInfo.endpointId + ", isSend: " + stateInfo.isSend);
        }

        public void onTracerouteResult(TracerouteResultManaged result)
        {
            log.Info("net test onTracerouteResult");
        }
        #endregion

        #region Nemo IRestAPICallBacks

        public void onRestThirdPlatformResult(object response, RestAPIResults result)
        {
            // Only NoError results reach the login window, and only when it is open. Failed
            // third-platform results are dropped without logging.
            Application.Current.Dispatcher.BeginInvoke(new Action(() => {
               if(result == RestAPIResults.NoError)
                {
                    if (mLoginWindow != null)
                    {
                        mLoginWindow.onRestThirdPlatformResult(response, result);
                    }
                                
                }
            }), null);
        }
        public void onRestEndMeeting(EndMeetingResponse response, RestAPIResults results)
        {
            // End-meeting responses are only logged.
            log.Info(string.Format("onRestEndMeeting, response:{0}, result:{1}", JsonUtil.toJson(response), results));
        }
        #region IRestAPICallBacks
        public void onRestMultiConfig(MultiConfig config, RestAPIResults results)
        {
            // The config is logged as Base64 of its JSON. An error result or a null config returns
            // before anything is posted to the UI thread.
            log.Info(string.Format("onRestMultiConfig, results:{0}, config:{1}", results, LogUtil.Base64Log(JsonUtil.toJson(config))));
            if (results != RestAPIResults.NoError || config == null)
                return;

            // Each section is applied only when present. Absent sections leave earlier values
            // untouched, so a partial config updates only what it carries.
            Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                if (config.uicustomization != null)
                {
                    UpdateUIConfig(config.uicustomization);
                }
                // The null-conditional chain gives null when entranceList or entrance is null, and
                // null > 0 is false, so those cases skip the update just like an empty list.
                if (config.entranceList?.entrance?.Count > 0)
                {
                    UpdateEntranceList(config.entranceList.entrance);
                }
                if(config.enterpriseConfig != null)
                {
                    UpdateEnterpriseConfig(config.enterpriseConfig);
                }
                if(config.accountStatus != null)
                {
                    // The account status is applied together with the config's userId.
                    UpdateAccountStatus(config?.userId, config.accountStatus);
                }
                if (config.EOPCustomizedConfig != null)
                {
                    // EopCustomizedConfig is assigned before both share-visibility flags are
                    // recomputed from AppUIManager.
                    EopCustomizedConfig = config.EOPCustomizedConfig;
                    NemoClient.ViewModel.DataManager.GetInstance().StartMeetingShareVisible = AppUIManager.GetInviteMeetingShareVisible();
                    NemoClient.ViewModel.DataManager.GetInstance().StartMeetingShareWxVisible = AppUIManager.GetWxShareVisible();
                }
            }), null);

        }

        /// <summary>
        /// Copies each UI customization flag and the enterprise branding fields into the
        /// DataManager singleton. It then clears the upgrade flags and asks for the latest version
        /// unless the session is anonymous.
        /// </summary>
        private void UpdateUIConfig(UICustomizationConfigs uiCfg)
        {
            NemoClient.ViewModel.DataManager.GetInstance().ShowLive = uiCfg.showLive;
            NemoClient.ViewModel.DataManager.GetInstance().ShowShareCenter = uiCfg.showShareCenter;
            NemoClient.ViewModel.DataManager.GetInstance().ShowJoinMeeting = uiCfg.showJoinMeeting;
            NemoClient.ViewModel.DataManager.GetInstance().ShowInviteMeeting = uiCfg.showInviteMeeting;
            NemoClient.ViewModel.DataManager.GetInstance().ShowHostMeeting = uiCfg.showHostMeeting;
            NemoClient.ViewModel.DataManager.GetInstance().ShowScheduleMeeting = uiCfg.showScheduleMeeting;
            NemoClient.ViewModel.DataManager.GetInstance().ShowCalendar = uiCfg.showCalendar;
            NemoClient.ViewModel.DataManager.GetInstance().ShowRecordInCall = uiCfg.showRecordInCall;
            NemoClient.ViewModel.DataManager.GetInstance().ShowInviteCall = uiCfg.showInviteCall;
            NemoClient.ViewModel.DataManager.GetInstance().ShowWhiteboard = uiCfg.showWhiteboard;
            NemoClient.ViewModel.DataManager.GetInstance().ShowImageShare = uiCfg.showImageShare;

            NemoClient.ViewModel.DataManager.GetInstance().ShowUserName = uiCfg.showUserName;
            NemoClient.ViewModel.DataManager.GetInstance().ShowPassword = uiCfg.showPassword;
            NemoClient.ViewModel.DataManager.GetInstance().ShowMailbox = uiCfg.showMailbox;
            NemoClient.ViewModel.DataManager.GetInstance().EnableChangeName = uiCfg.enableChangeName;
            NemoClient.ViewModel.DataManager.GetInstance().EnableChangePassword = uiCfg.enableChangePassword;
            NemoClient.ViewModel.DataManager.GetInstance().EnableChangeMail = uiCfg.enableChangeMail;
            NemoClient.ViewModel.DataManager.GetInstance().EnableCreateLive = uiCfg.enableCreateLive;
            NemoClient.ViewModel.DataManager.GetInstance().EnableCreateMeeting = uiCfg.enableCreateMeeting;
            NemoClient.ViewModel.DataManager.GetInstance().EnableWindowSizeFollowup = uiCfg.enableWindowSizeFollowup;

            NemoClient.ViewModel.DataManager.GetInstance().EnableHrRecord = uiCfg.enableHrRecord;

            NemoClient.ViewModel.DataManager.GetInstance().CustomizedEnterpriseLogoUrl = uiCfg.customizedEnterpriseIcon;
            NemoClient.ViewModel.DataManager.GetInstance().CustomizedEnterpriseLongLogoUrl = uiCfg.customizedEnterpriseLogo;
            NemoClient.ViewModel.DataManager.GetInstance().BusinessName = uiCfg.customizedEnterpriseName;
            NemoClient.ViewModel.DataManager.GetInstance().ShowShareScreen = uiCfg.EnableShowDesktopSharing;
            // Both upgrade flags are cleared before the version request is sent.
            InstallRightNow = false;
            UserRequestUpgrade = false;
            // A version check is requested only for non-anonymous sessions. Anonymous login or
            // anonymous call both skip it.
            if (!mAnonymousLogin && !mAnonymousCall)
            {
               // The "desktop_pc" string is passed as given. If the service factory returns null,
               // the request is skipped by the null-conditional call.
               VellaLix.Service.NemoServiceFactory.getNemoService()?.restGetLatestVersion("desktop_pc");
            }
        }
        /// <summary>
        /// Only the first entrance whose flag is "course" is used. If none matches,
        /// ShowResourcePlatform and ShowResourcePlatformUrl keep their earlier values.
        /// </summary>
        private void UpdateEntranceList(List<Entrance> entranceList)
        {
            var entrance = entranceList.Where(r => r.flag.Equals("course")).FirstOrDefault();
            if (entrance != null)
            {
                NemoClient.ViewModel.DataManager.GetInstance().ShowResourcePlatform = entrance.display;
                // The query string carries the fixed platformCode value and the current
                // SecurityKey as ticket.
                string param = string.Format("platformCode=900001&ticket={0}", this.SecurityKey);
                // URLUtil.httpUri combines the entrance URL with that query, and the absolute form
                // is stored for later use.
                ShowResourcePlatformUrl = URLUtil.httpUri(entrance.url, null, param).AbsoluteUri;
            }
        }
        #endregion
        #endregion
    }
}
