/*
 * Handles the call lifecycle for the application-wide UI state: placing, answering and rejecting
 * calls, deciding what to do with incoming invitations, and reacting to media, device and
 * configuration events from the native SDK. Each action builds a request object and passes it to
 * the service returned by NemoServiceFactory.getNemoService(); every call goes through the
 * null-conditional operator, so a missing service turns the request into a no-op. Make, answer and
 * reject also report a CallHistory record to the server, with callType 0, 1 and 2. Shared state
 * lives in DataManager (the active and incoming call sessions and the client configs) and in
 * window fields of this partial class. PrePlayDualStream must be called before a new content share
 * starts, and it stops any conflicting share first.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Timers;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using NemoClient.ViewModel;
using NemoClient.View;
using System.Windows.Interop;
using NemoClient.View.Utils;
using VellaLix.Module.RestAPI;
using VellaLix.Service;
using VellaLix.Utils;
using VellaLix.Utils.Common;
using System.Windows.Controls;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using VellaLix.Module.Log;
using System.Windows.Threading;
using NemoClient.View.PopupWindows;
using VellaLix.Service.Types;

namespace NemoClient
{
    partial class AppUIState : INemoServiceObserver, WinXYSDK.INativeMediaCallbacks, ILogUploaderCallbacks,IRestAPICallBacks ,VellaLix.Module.DataCenter.IDatabaseMgrCallbacks ,VellaLix.Module.WebSocket.IAccessMgrCallbacks,WinXYSDK.IWinXYSDKCallbacks,VellaLix.Module.WebSocket.IWhiteboardMgrCallbacks,VellaLix.Module.WebSocket.IAnnotationMgrCallbacks,WinXYSDK.IWinNetToolCallbacks
    {
        #region 公共接口

        /// <summary>
        /// Creates the statistics window on first use and keeps it in mStatistics, so later calls
        /// show the same instance instead of building a new one.
        /// </summary>
        public void ShowStatisticsWindow()
        {
            if (mStatistics == null)
            {
                mStatistics = new NemoClient.View.WindowStatistics();
            }
            mStatistics.Show();
        }
        
        /// <summary>
        /// Picks the number sent as caller_number. If MakeCallBaseInfo has a non-empty phone, it
        /// returns callNum when hide is exactly "PHONE" and phone otherwise. If there is no phone,
        /// it returns the profile's cellPhone.
        /// </summary>
        string GetCallerNumber()
        {
            if (MakeCallBaseInfo != null && !string.IsNullOrEmpty(MakeCallBaseInfo.phone))
            {
                return "PHONE".Equals(MakeCallBaseInfo.hide) ? MakeCallBaseInfo.callNum : MakeCallBaseInfo.phone;
            }
            return mUserProfile.cellPhone;
        }

        /// <summary>
        /// Starts an outgoing call, then starts the ring tone and reports call history. The append
        /// argument is only written to the log. The append sent to the service is a JSON object
        /// holding just the caller number from GetCallerNumber.
        /// </summary>
        public void MakeCall(string url, WinXYSDK.CallModeManaged callMode, string append, string liveId, string hideId = ""
            , string associatedEntity = "", string password = "",string trueNumber="")
        {
            // A NemoLive call whose LiveAction is "start" needs a live id, so an empty liveId
            // stops here before any request is sent. A null liveId does not match string.Empty and
            // goes on.
            if ((CallSessionMode == UICallSessionMode.NemoLive) && LiveAction.Equals("start") && liveId == string.Empty)
            {
                log.Info("NemoLive liveId is null");
                return;
            }
            IsIncomingCall = false;
            
            // Built by plain string concatenation, so the caller number ends up in the JSON
            // exactly as returned. For example, "123" gives {"caller_number":"123"}.
            string appendJson = "{\""+"caller_number" + "\":\""+GetCallerNumber()+"\"}";
            var alias = DataManager.GetInstance().CallUrlInfo == null ? "" : string.Join(",", DataManager.GetInstance().CallUrlInfo.alias);
            log.Info(string.Format("startCall, url: {0}, callMode:{1}, append:{2}, liveId:{3}, remoteAliasUri: {4}", url,callMode.ToString(),append,liveId,alias));
            MakeCallInfo info = new MakeCallInfo();
            info.callee_uri = url;
            info.call_mode = (int)callMode;
            info.append = appendJson;
            info.live_id = liveId;
            info.hide_id = hideId;
            info.associated_entity = associatedEntity;

            // The aliases come from the last URL lookup stored in DataManager; with no lookup, an
            // empty array is sent.
            info.callee_uri_alias = DataManager.GetInstance().CallUrlInfo == null ? new string[0] : DataManager.GetInstance().CallUrlInfo.alias;
            log.Info(string.Format("Start to Makecall,call info:{0},ServerConnected status:{1}", LogUtil.Base64Log(JsonUtil.toJson(info)), DataManager.GetInstance().ServerConnected));

            // The password is set after the info object is logged, so it does not appear in the
            // log line above.
            info.password = password;
            // A scheduled call attaches the scheduled meeting id once. The flag is then cleared,
            // so the next ordinary call is not tied to the same event.
            if (DataManager.GetInstance().CallInfo?.CallBySchedule??false)
            {
                info.scheduledEventId = ScheduledMeeetingId;
                DataManager.GetInstance().CallInfo.CallBySchedule = false;
            }
            NemoServiceFactory.getNemoService()?.startCall(info);
            StartPlayRing();
            
            //Report call history to server
             CallHistory callInfo = new CallHistory();
             // Call history uses trueNumber as the target, which may differ from the url actually
             // dialled.
             callInfo.callType = 0;
             callInfo.callUrl = url;
             callInfo.target = trueNumber;
             NemoServiceFactory.getNemoService()?.RestSetCallHistory2Server(callInfo);
        }

        /// <summary>
        /// Accepts an incoming call. It first ends any content-only session, closes the whiteboard,
        /// and resets the call view model's request state. isIncomingcall controls whether the
        /// history target is parsed from the call's append data or taken from the view model's user
        /// number.
        /// </summary>
        public void AnswerCall(CallSession callSession,bool isIncomingcall=false)
        {
            if (callSession == null)
            {
                log.Warn("call session is null!");
                return;
            }

            // The answered flag is set further down, just before acceptCall, so a second accept
            // for the same session index is refused here.
            if (callSession.mIsCallAnswered)
            {
                log.Warn("this call: " + callSession.mCallIndex.ToString() + " has be answered, can't answer again.");
                return;
            }

            // A content-only window with no call window means a content-only session is running,
            // so it is ended before the new call takes over.
            if (null == mCallSessionWindow && null != mContentOnlyWindow)
            {
                var vm = (ContentOnlyViewModel)mContentOnlyWindow.DataContext;
                vm.endCall();
            }

            //WatermarkTimmer
            Watermark = "0";

            // When another session is already active, replace is sent to the service as true, so
            // the accepted call replaces that session instead of running beside it.
            bool bReplace = false;
            CallSession callSessionActivated = DataManager.GetInstance().ActiveCallSession;

            // The flag is set before closing so the whiteboard close is handled as a manual one.
            bWhiteboardCloseByManuel = true;
            CloseWhiteboardWindow();
            //若当前正在入会中，则将当前会话替换掉
            if (callSessionActivated != null)
            {
                bReplace = true;
                Locator.ViewModelLocator.Instance.CallSessionVM.ResetRequest();
            }

            Locator.ViewModelLocator.Instance.CallSessionVM.onIncommingCall();
            Locator.ViewModelLocator.Instance.CallSessionVM.RestRequestSpeakInfo();

            AcceptCallInfo info = new AcceptCallInfo();
            info.call_index = callSession.mCallIndex;
            // Accepted calls are always sent with the called mode, whatever mode the remote side
            // used.
            info.call_mode = (int)WinXYSDK.CallModeManaged.called;
            info.callee_uri = callSession.mCallInfoManaged.remoteURI;
            info.replace = bReplace;
            EnterMeetingtype = ParticipateMeetingEnum.AcceptCall;
            callSession.mIsCallAnswered = true;
            NemoServiceFactory.getNemoService()?.acceptCall(info);
            
            //Report call history to server
            CallHistory callInfo = new CallHistory();
            // Same history report as in MakeCall, with callType 1 for an answered call.
            callInfo.callType = 1;
            callInfo.callUrl = callSession.mCallInfoManaged.remoteURI;
            callInfo.target = isIncomingcall ? AppUtils.GetCallerNumber(callSession?.mCallInfoManaged?.append) : Locator.ViewModelLocator.Instance.CallSessionVM.UserNumber;
            NemoServiceFactory.getNemoService()?.RestSetCallHistory2Server(callInfo);

            //退出小窗口
            if (null != this.mCallSessionWindow)
            {
                // If the call window is shrunk to its mini window, it is restored so the answered
                // call is shown in full.
                if (null != mCallSessionWindow.miniWindow && mCallSessionWindow.miniWindow.IsVisible)
                {
                    mCallSessionWindow.miniWindow.ExitSmallWindow();
                }
            }

            // Applies onHoldMedia with false to the current CallIndex once the accept request has
            // been sent.
            onHoldMedia(this.CallIndex, false);

            // IncomingCallSession is cleared only when IsIncomingCall is false. Otherwise the
            // pending incoming session stays stored.
            if(!getIntance().IsIncomingCall) 
                DataManager.GetInstance().IncomingCallSession = null;
        }

        /// <summary>
        /// Hangs up callIndex with the given reason, and it can also end the whole meeting. It is
        /// used both for user rejects and for the automatic rejects in onCallInvitation_priv, which
        /// pass the invitation's append data as number.
        /// </summary>
        public void RejectCall(string reason, int callIndex, string callUrl = "", string number = "", bool isIncoming = false, bool isEndMeeting = false)
        {
            log.Info(string.Format("RejectCall,rs:{0},index:{1},url:{2},num:{3},isIncoming:{4},isEndMeeting:{5}", reason, callIndex, callUrl,number, isIncoming, isEndMeeting));
            
            // The hangup is sent first, so the rest of the method runs even if the UI steps below
            // do nothing.
            NemoServiceFactory.getNemoService()?.hangup(callIndex, reason);


            // While a call window is shown during a video call, the rejected call is treated as a
            // second incoming call, and the view model is told of that reject.
            if (this.ClientWindowStat == ClientWindowState.InVideoCall && null != this.mCallSessionWindow )
            {
                //如果当前在通话中，则认为是来电挂断
                Locator.ViewModelLocator.Instance.CallSessionVM.onIncommingCallReject();
            }

            // History is reported only when a callUrl is given, with callType 2. For incoming
            // calls the target is parsed from number through AppUtils.GetCallerNumber.
            if (callUrl != string.Empty && callUrl.Length > 0)
            {
                //Report call history to server
                CallHistory callInfo = new CallHistory();
                callInfo.callType = 2;
                callInfo.callUrl = callUrl;
                callInfo.target = isIncoming ? AppUtils.GetCallerNumber(number) : Locator.ViewModelLocator.Instance.CallSessionVM.UserNumber;
                NemoServiceFactory.getNemoService()?.RestSetCallHistory2Server(callInfo);
            }

            if (isEndMeeting)
            {
                // Finds the meeting to end. A conference number gets the "@CONFNO" suffix; without
                // one, the remote URI is used as it is.
                string vcNumber = DataManager.GetInstance().ActiveCallSession?.mCallInfoManaged?.vcNumber;
                if (string.IsNullOrEmpty(vcNumber))
                {
                    vcNumber = DataManager.GetInstance().ActiveCallSession?.mCallInfoManaged?.remoteURI;
                }
                else
                {
                    vcNumber += "@CONFNO";
                }

                // The local number is the part before the first '@'. For example, vcNumber "8001"
                // becomes "8001@CONFNO" with local "8001", and a URI with no '@' ends no meeting
                // at all.
                if (!string.IsNullOrEmpty(vcNumber) && vcNumber.Contains('@'))
                {
                    string localvcNumber = vcNumber.Substring(0, vcNumber.IndexOf('@'));
                    NemoServiceFactory.getNemoService()?.endMeeting(DataManager.GetInstance().ActiveCallSession?.mCallInfoManaged?.meetingId, vcNumber, localvcNumber);
                }
            }

            // The ring is stopped after hangup on every path, including when no history is
            // reported.
            StopPlayRing();
        }

        /// <summary>
        /// Screen capture is paused only for screen or app sharing. DataManager.PauseScreenCapture
        /// is kept in step so other code can see the paused state.
        /// </summary>
        public void PauseContentShareSending()
        {
            // 屏幕共享则暂停capture
            if (UIDualStreamSharingType == UIDualStreamSharingType.Screen
                || UIDualStreamSharingType == UIDualStreamSharingType.App)
            {
                NemoServiceFactory.getNemoService()?.pauseScreenCapture();
                DataManager.GetInstance().PauseScreenCapture = true;
            }
        }

        /// <summary>
        /// Counterpart of PauseContentShareSending. It restarts capture only for screen or app
        /// sharing and clears the paused flag.
        /// </summary>
        public void StartContentShareSending()
        {
            if (UIDualStreamSharingType == UIDualStreamSharingType.Screen
                || UIDualStreamSharingType == UIDualStreamSharingType.App)
            {
                NemoServiceFactory.getNemoService()?.startScreenCapture();
                DataManager.GetInstance().PauseScreenCapture = false;
            }
        }

        /// <summary>
        /// Stops content sending. When a whiteboard is open that this client did not start, the
        /// user must first confirm in a message box, and only the confirm callback closes the
        /// content window.
        /// </summary>
        public void StopShare()
        {
            if(mWhiteboardWindow != null)
            {
                bWhiteboardCloseByManuel = true;
                // While a confirmation prompt is already shown, isStopWhiteboardHintShowing is
                // true, so a second StopShare skips the prompt and closes straight away in the
                // else branch.
                if (!WhiteboardOpenBySelf && !isStopWhiteboardHintShowing)
                {
                    string sTitle = NemoClient.View.Utils.Res.GetString("WHITE_BOARD_CLOSE_TITLE");
                    string sPrompt = NemoClient.View.Utils.Res.GetString("WHITE_BOARD_CLOSE_PROMPT");
                    // If the whiteboard window exists but is hidden, no prompt is shown and
                    // nothing is closed on this path.
                    if (mWhiteboardWindow != null && mWhiteboardWindow.IsVisible)
                    {
                        isStopWhiteboardHintShowing = true;
                        CustomMessageBox.Show(sTitle, sPrompt, mWhiteboardWindow, () =>
                        {
                            // Both the confirm and cancel callbacks reset the flag, so a later
                            // StopShare can prompt again.
                            isStopWhiteboardHintShowing = false;
                            log.Info("StopShare");
                            CloseContentSendWindow();
                        },()=>
                        {
                            isStopWhiteboardHintShowing = false;
                        });
                    }
                }
                else
                {
                    log.Info("StopShare");
                    CloseContentSendWindow();
                }
            }
            else
            {
                log.Info("StopShare");
                CloseContentSendWindow();
            }
        }
        #endregion


        #region 私有接口

        /// <summary>
        /// Decides what happens to an incoming invitation, in this order: reject while hosting with
        /// do-not-disturb-in-hosting on; when a session is active, reject for
        /// do-not-disturb-in-call or content-only, or else auto-answer. With no session,
        /// auto-answer, force auto-answer, reject if another incoming notice is still open, or else
        /// query the caller's details before the incoming window is shown.
        /// </summary>
        private void onCallInvitation_priv(CallSession callSession)
        {
            if (mMeetingManagerWindow != null && mMeetingManagerWindow.IsVisible && DataManager.GetInstance().ClientConfigs.enableNotDisturbInHosting)
            {
                log.Warn("In Hosting Meeting,Do not Disturb Incall, pc client reject call.");
                RejectCall("SIG:486", callSession.mCallIndex, callSession.mCallInfoManaged.remoteURI, callSession.mCallInfoManaged.append, IsIncomingCall);
                return;
            }
            // With a session active and neither do-not-disturb nor auto-answer set, control falls
            // through to the checks below.
            if (null != DataManager.GetInstance().ActiveCallSession) //当前有会话
            {
                if (DataManager.GetInstance().ClientConfigs.enableNotDisturbIncall || CallType==UIDialType.ContentOnly)
                {
                    log.Warn("onCallInvitation, Do not Disturb Incall, pc client reject call.");
                    RejectCall("SIG:486", callSession.mCallIndex, callSession.mCallInfoManaged.remoteURI, callSession.mCallInfoManaged.append, IsIncomingCall);
                    return;
                }
                else if (DataManager.GetInstance().ClientConfigs.enableAutoAnswer)
                {
                    
                    AnswerCall(callSession, false);
                    return;
                }
            }

            if (DataManager.GetInstance().ClientConfigs.enableAutoAnswer)
            {
                AnswerCall(callSession, false);
            }
            else if (callSession.mCallInfoManaged.forceAutoAnswer)
            {
                CallType = UIDialType.AudioVideo;
                AnswerCall(callSession, false);
            }
            else if (mIncomingCallWindow != null)
            {
                //当前正在显示其他来电通知，给当前来电发送挂断
                log.Warn("onCallInvitation, have an unhandled call, pc client reject call.");
                RejectCall("SIG:486", callSession.mCallIndex, callSession.mCallInfoManaged.remoteURI, callSession.mCallInfoManaged.append, IsIncomingCall);
            }
            else
            {
                CallType = UIDialType.AudioVideo;
                IsScheduledMeeetingControl = false;
                // An ongoing session keeps its mode. Otherwise the mode becomes CallOnly for the
                // incoming call.
                CallSessionMode =  DataManager.GetInstance().ActiveCallSession != null?CallSessionMode:UICallSessionMode.CallOnly;
                // The session is stored so the URL-info callback can find it when it opens the
                // incoming-call window.
                DataManager.GetInstance().IncomingCallSession = callSession;
                // H323 callers skip the REST query. The URL-info callback is called directly with
                // the H323 type, a null result and NoError.
                if ( callSession.mCallInfoManaged.remoteDeviceType == "H323")
                {
                    //不呼叫查询，直接弹来电窗口
                    this.onRestCallUrlInfo(VellaLix.Module.RestAPI.CallInfoType.CallInfoType_H323, null, VellaLix.Module.RestAPI.RestAPIResults.NoError);
                }
                else
                {
                    //查询名称、被叫计数
                    string remoteURI = callSession.mCallInfoManaged.remoteURI;
                    // Parameters after the first ';' are removed before the lookup. For example,
                    // "abc@host;transport=tcp" is queried as "abc@host".
                    if (callSession.mCallInfoManaged.remoteURI.IndexOf(";") != -1)
                    {
                        remoteURI = callSession.mCallInfoManaged.remoteURI.Substring(0, callSession.mCallInfoManaged.remoteURI.IndexOf(";"));
                    }
                    NemoServiceFactory.getNemoService()?.restGetIncomingCallUrlInfo(remoteURI, false);
                }
            }
        }

        /// <summary>
        /// Recovers from video capture exceptions by stopping and restarting the failing capture.
        /// Nothing happens when the exception flag is cleared.
        /// </summary>
        void onVideoInputException_priv(WinXYSDK.VideoExceptionInfoManaged info)
        {
            if (info.inException)
            {
                // For the local camera, the restart happens only during a video call with the view
                // model's AV state equal to 1. Otherwise the exception is ignored without a log
                // entry.
                if (info.dataSource == WinXYSDK.MediaSourceManaged.MediaSourceCamera)
                {
                    if (ClientWindowStat == ClientWindowState.InVideoCall
                        && NemoClient.Locator.ViewModelLocator.Instance.CallSessionVM.GetAV_state() == 1)
                    {
                        NemoServiceFactory.getNemoService()?.StopCamera(WinXYSDK.VideoCaptureOrdinalManaged.CaptureVideoLocal);
                        NemoServiceFactory.getNemoService()?.StartCamera(WinXYSDK.VideoCaptureOrdinalManaged.CaptureVideoLocal);
                    }
                }
                else if (info.dataSource == WinXYSDK.MediaSourceManaged.MediaSourceContentCamera
                    && UIDualStreamSharingType == UIDualStreamSharingType.Camera)
                {
                    // A content camera is restarted only while the current share type is Camera.
                    // Other sources, or a content camera with no camera share, fall to the warning
                    // below.
                    NemoServiceFactory.getNemoService()?.StopCamera(WinXYSDK.VideoCaptureOrdinalManaged.CaptureVideoContent);
                    NemoServiceFactory.getNemoService()?.StartCamera(WinXYSDK.VideoCaptureOrdinalManaged.CaptureVideoContent);
                }
                else
                {
                    log.Warn("dataSource is invaild, dataSource:" + info.dataSource.ToString());
                }
            }
        }

        //默认设备切换事件
        void DefaultDeviceChangedIncall(WinXYSDK.MediaDevEventParamManaged evtParam)
        {
            // Follows a change of the system default audio device. The first device in the list
            // marked with the communications role is chosen, saved in AppSettingsInfo and applied
            // to the SDK, and then a notice names it.
            log.Info(string.Format("DefaultDeviceChangedIncall evtParam.devEvent:{0}  evtParam.devType:{1}",evtParam.devEvent,evtParam.devType));
            WinXYSDK.ChooseDevParamManaged param = new WinXYSDK.ChooseDevParamManaged();
            if (WinXYSDK.MediaDevTypeManaged.AudioCapture == evtParam.devType)
            {
                WinXYSDK.MediaDevInfoManaged[] audioInDeviceList = NemoServiceFactory.getNemoService()?.GetMediaDevList(WinXYSDK.MediaDevTypeManaged.AudioCapture);
                // An empty device list ends the handler without changing the selection.
                if (audioInDeviceList.Length == 0)
                {
                    log.Info("DefaultDeviceChangedIncall audioInDeviceList is null");
                    return;
                }
                for (int i = 0; i < audioInDeviceList.Length; ++i)
                {
                    if (audioInDeviceList[i].audioDevInfo.bCommunicationsRole)
                    {
                        AppSettingsInfo.audioInID = audioInDeviceList[i].symbolicLink;
                        param.devType = WinXYSDK.MediaDevTypeManaged.AudioCapture;
                        param.symbolicLink = AppSettingsInfo.audioInID;
                        NemoServiceFactory.getNemoService()?.ChooseMediaDev(param);


                        // Picks the owner for the notice. The call window is used when it is
                        // active, and the meeting manager when the call window is inactive. The
                        // main window is used when there is no call window, unless the meeting
                        // manager exists and the main window is inactive.
                        Window wnd = null;
                        if (mCallSessionWindow != null)
                        {
                            wnd = mCallSessionWindow;
                        }

                        if (mCallSessionWindow != null && mMeetingManagerWindow != null && !mCallSessionWindow.IsActive)
                        {
                            wnd = mMeetingManagerWindow;
                        }

                        if (mCallSessionWindow == null && mMainCtlWindow != null)
                        {
                            wnd = mMainCtlWindow;
                        }

                        if (mCallSessionWindow == null && mMainCtlWindow != null && mMeetingManagerWindow != null && !mMainCtlWindow.IsActive)
                        {
                            wnd = mMeetingManagerWindow;
                        }

						if (wnd != null)
                        {
                            // The notice is shown only while the main control window is visible
                            // and not minimized, whichever window was chosen as the owner.
                            if (MainControlWindow.WindowState != WindowState.Minimized &&
                                MainControlWindow.Visibility == Visibility.Visible)
                            popupNotify((string)Application.Current.FindResource("audioInDefaultDevHasChanged") + audioInDeviceList[i].devFriendlyName, wnd, 400, 6000, null);
                        }
                        // Only the first communications-role device is applied; the loop stops
                        // after it.
                        break;
                    }
                }
            }
            else if (WinXYSDK.MediaDevTypeManaged.AudioRender == evtParam.devType)
            {
                WinXYSDK.MediaDevInfoManaged[] audioOutDeviceList = NemoServiceFactory.getNemoService()?.GetMediaDevList(WinXYSDK.MediaDevTypeManaged.AudioRender);
                if (audioOutDeviceList.Length == 0)
                {
                    log.Info("DefaultDeviceChangedIncall audioOutDeviceList is null");
                    return;
                }
                for (int i = 0; i < audioOutDeviceList.Length; ++i)
                {
                    if (audioOutDeviceList[i].audioDevInfo.bCommunicationsRole)
                    {
                        // An HDMI render device marked as default is not switched to. The loop
                        // ends, so the current output stays selected and no notice is shown.
                        if (audioOutDeviceList[i].audioDevInfo.bHdmi)
                        {
                            break;
                        }
                        AppSettingsInfo.audioOutID = audioOutDeviceList[i].symbolicLink;
                        param.devType = WinXYSDK.MediaDevTypeManaged.AudioRender;
                        param.symbolicLink = AppSettingsInfo.audioOutID;
                        NemoServiceFactory.getNemoService()?.ChooseMediaDev(param);

                        Window wnd = null;
                        if (mCallSessionWindow != null)
                        {
                            wnd = mCallSessionWindow;
                        }

                        if (mCallSessionWindow != null && mMeetingManagerWindow != null && !mCallSessionWindow.IsActive)
                        {
                            wnd = mMeetingManagerWindow;
                        }

                        if (mCallSessionWindow == null && mMainCtlWindow != null)
                        {
                            wnd = mMainCtlWindow;
                        }

                        if (mCallSessionWindow == null && mMainCtlWindow != null && mMeetingManagerWindow != null && !mMainCtlWindow.IsActive)
                        {
                            wnd = mMeetingManagerWindow;
                        }

                        if (wnd != null)
                        {
                            if (MainControlWindow.WindowState != WindowState.Minimized &&
                                MainControlWindow.Visibility == Visibility.Visible)
                                popupNotify((string)Application.Current.FindResource("audioOutDefaultDevHasChanged") + audioOutDeviceList[i].devFriendlyName, wnd, 400, 6000, null);
                        }

                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Keeps the latest layout in mStreamInfo and passes it on: the call window gets the whole
        /// layout, and a content-only window gets one people-only element. notifyShareEx runs in
        /// every case.
        /// </summary>
        private void onVideoStreamChanged_priv(WinXYSDK.UILayoutResultManaged info)
        {
            mStreamInfo = info;
            Window wnd = null;
            if (mCallSessionWindow != null)
            {
                wnd = mCallSessionWindow;
                mCallSessionWindow.onVideoLayoutChanged(info);
            }
            else if(mContentOnlyWindow != null)
            {
                // If no layout entry is people-only, the content-only window gets this
                // default-constructed element.
                WinXYSDK.UILayoutResultElementManaged element = new WinXYSDK.UILayoutResultElementManaged();
                for(int i = 0; i < info.layoutInfos.Length; ++i)
                {
                    if (info.layoutInfos[i].sessionType == WinXYSDK.AVSessionTypeManaged.eSesTypePeopleOnly)
                    {
                        element = info.layoutInfos[i];
                        break;
                    }
                }
                mContentOnlyWindow.SetContentVideoResource(element);
            }
			notifyShareEx();
        }

        /// <summary>
        /// Copies the server's device configuration into ClientConfigs and the display limits,
        /// fills in default media values, and forwards the result to setDeviceConfig. A null config
        /// part still forwards devConfig; a null devConfig does nothing.
        /// </summary>
        void onDeviceConfig_priv(DeviceConfigs devConfig)
        {
            if (null != devConfig)
            {
                if (null != devConfig.config)
                {
                    DataManager.GetInstance().ClientConfigs.enableNotDisturbIncall = devConfig.config.noDisturbIncall;
                    DataManager.GetInstance().ClientConfigs.enableNotDisturbInHosting = devConfig.config.noDisturbInHosting;
                    DataManager.GetInstance().ClientConfigs.enableCallRecovery = devConfig.config.enableCallRecovery;
                    DataManager.GetInstance().ClientConfigs.showCallRecovery = devConfig.config.showCallRecovery;
                    // "0" turns auto-answer off and "1" turns it on. "2", any other value, or null
                    // leaves the current setting unchanged.
                    if (devConfig.config.autoAnswer != null)
                    {
                        if (devConfig.config.autoAnswer == "0")
                        {
                            DataManager.GetInstance().ClientConfigs.enableAutoAnswer = false;
                        }
                        else if (devConfig.config.autoAnswer == "1")
                        {
                            DataManager.GetInstance().ClientConfigs.enableAutoAnswer = true;
                        }
                        else if (devConfig.config.autoAnswer == "2")
                        {
                        }
                    }

                    if (null != devConfig.config.allowNemoNumberCall)
                    {
                        devConfig.config.allowNemoNumberCall.Replace(" ", "");
                        if (!string.IsNullOrEmpty(devConfig.config.allowNemoNumberCall))
                        {
                            try
                            {
                                // Only a non-negative integer is stored as CanBeCalledIndex.
                                // Negative values are ignored, and text that fails to parse is
                                // logged.
                                int index = int.Parse(devConfig.config.allowNemoNumberCall);
                                if (index >= 0)
                                {
                                    DataManager.GetInstance().CanBeCalledIndex = index;
                                }
                            }
                            catch
                            {
                                log.Error("allowNemoNumberCall: " + devConfig.config.allowNemoNumberCall + " is invalid.");
                            }
                        }
                    }

                    DataManager.GetInstance().ClientConfigs.enableWhiteboard = devConfig.config.enableWhiteboard;

                    MediaConfigs mediaConfig = JsonUtil.toObject(devConfig.config.mediaConfig, typeof(MediaConfigs)) as MediaConfigs;
                    if (mediaConfig != null)
                    {

                        // The display limit is the receive stream count plus one, capped at 56,
                        // with 9 for zero or less. For example, 8 gives 9, 55 gives 56, 70 gives
                        // 56 and -1 gives 9.
                        if (mediaConfig.pvrxMaxRecvStream > 55)
                        {
                            NemoClient.ViewModel.CallSessionViewModel.MaxDisplayVideo = 56;
                        }
                        else if (mediaConfig.pvrxMaxRecvStream <= 0)
                        {
                            NemoClient.ViewModel.CallSessionViewModel.MaxDisplayVideo = 9;
                        }
                        else
                        {
                            NemoClient.ViewModel.CallSessionViewModel.MaxDisplayVideo = mediaConfig.pvrxMaxRecvStream + 1;
                        }

                        // An empty or blank resolution, for receive or send, defaults to
                        // "1280_720" before the mapping below.
                        if (string.IsNullOrEmpty(mediaConfig.pvrxResolution?.Trim()))
                        {
                            mediaConfig.pvrxResolution = "1280_720";
                        }

                        if (string.IsNullOrEmpty(mediaConfig.pvtxResolution?.Trim()))
                        {
                            mediaConfig.pvtxResolution = "1280_720";
                        }

                        // Only the listed strings map to a height; any other value falls back to
                        // 720. A media config that fails to parse also leads to 720 in the outer
                        // else.
                        if (mediaConfig.pvrxResolution == "1920_1080")
                        {
                            CustomLayoutMgr.maxRecvReslution = 1080;
                        }
                        else if (mediaConfig.pvrxResolution == "1280_720")
                        {
                            CustomLayoutMgr.maxRecvReslution = 720;
                        }
                        else if (mediaConfig.pvrxResolution == "640_360")
                        {
                            CustomLayoutMgr.maxRecvReslution = 360;
                        }
                        else if (mediaConfig.pvrxResolution == "320_180")
                        {
                            CustomLayoutMgr.maxRecvReslution = 180;
                        }
                        else
                        {
                            CustomLayoutMgr.maxRecvReslution = 720;
                        }
                        // The defaulted resolutions are serialized back into devConfig, so
                        // setDeviceConfig receives the filled-in values instead of the server's
                        // blank ones.
                        devConfig.config.mediaConfig = JsonUtil.toJson(mediaConfig);
                    }
                    else
                    {
                        CustomLayoutMgr.maxRecvReslution = 720;
                    }
                }

                NemoServiceFactory.getNemoService()?.setDeviceConfig(devConfig);
            }
        }
        /// <summary>
        /// Treats d as milliseconds since the Unix epoch. The epoch is moved to local time first
        /// and then offset, so d = 1500 gives the local epoch plus 1.5 seconds. The MinValue
        /// assignment is always overwritten.
        /// </summary>
        private System.DateTime ConvertIntDateTime(double d)
        {
            System.DateTime time = System.DateTime.MinValue;
            time = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1)).AddMilliseconds(d);
            return time;
        }
        
        /// <summary>
        /// Shows the offline notice on the UI thread, owned by the main control window. Both
        /// buttons close the main window and the dialog and then open the login window; only the
        /// right button passes true to OpenLoginWindow.
        /// </summary>
        private void ShowReloginForInvalidSk()
        {
            RunOnUIThread(() =>
            {
                ReLoginWindow window = new ReLoginWindow();
                window.Owner = MainControlWindow;
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                ReloginViewModel vm = (ReloginViewModel)window.DataContext;
                vm.LeftBtnVisible = Visibility.Visible;
                vm.HintTitle = Res.GetString("OfflineTitle");
                vm.Message = Res.GetString("OfflineMessage");
                vm.LeftBtnText = Res.GetString("CommonTextOk");
                vm.RightBtnText = Res.GetString("PasswordPolicyReLogin");
                window.LeftBtnClickedEvent += (() =>
                {
                    CloseMainControlWindow();
                    window.Close();
                    OpenLoginWindow(null);
                });
                window.RightClickedEvent += (() =>
                {
                    CloseMainControlWindow();
                    window.Close();
                    OpenLoginWindow(null, true);
                }
                    );
                window.Show();
            });
        }
        
        #endregion


        #region 单实例

        /// <summary>
        /// Prepares a new content share. It returns true when sharing can start now, and false when
        /// a conflicting share was asked to stop first. IsNeedRestartTag records what to start
        /// afterwards: 1 for screen or app, 2 for camera, and -1 for media after screen sharing.
        /// Requesting the same kind as the current share returns true with nothing stopped.
        /// </summary>
        public bool PrePlayDualStream(UIDualStreamSharingType type, WinXYSDK.DualStreamModeManaged mode = WinXYSDK.DualStreamModeManaged.eDualStreamModeReceiveAndSend)
        {
            // CallIndex -1 means no call, so there is no running share to stop.
            if (-1 == CallIndex)
            {
                //使用方式1分享ppt，如果不在通话，则直接开始分享，不需要预播
                //关闭方式3开会前分享，不需要预播
                return true;
            }
            else if (type == UIDualStreamSharingType.App || type == UIDualStreamSharingType.Screen)
            {
                if (UIDualStreamSharingType == UIDualStreamSharingType.Screen || UIDualStreamSharingType == UIDualStreamSharingType.App)
                {
                    IsNeedRestartTag = 1;
                    // Screen or app replacing screen or app stops the content dual stream without
                    // stopping capture; only the camera and media branches call stopScreenCapture.
                    NemoServiceFactory.getNemoService()?.dualStreamStop(CallIndex, DualStreamMode, WinXYSDK.DualStreamTypeManaged.eDualStreamTypeContent);
                    return false;
                }
                else if (UIDualStreamSharingType == UIDualStreamSharingType.Camera)
                {
                    IsNeedRestartTag = 1;
                    CloseShareCameraWindow();
                    return false;
                }
                else if (UIDualStreamSharingType == UIDualStreamSharingType.MediaLocal || UIDualStreamSharingType == UIDualStreamSharingType.MediaUrl)
                {
                    IsNeedRestartTag = 1;
                    CloseShareMediaWindow();
                    return false;
                }
                return true;
            }
            else if (type == UIDualStreamSharingType.Camera)
            {
                if (UIDualStreamSharingType == UIDualStreamSharingType.App || UIDualStreamSharingType == UIDualStreamSharingType.Screen)
                {
                    IsNeedRestartTag = 2;
                    // Screen capture is stopped before the dual stream, so capture ends even if
                    // the stream stop is handled later.
                    NemoServiceFactory.getNemoService()?.stopScreenCapture();
                    NemoServiceFactory.getNemoService()?.dualStreamStop(CallIndex, DualStreamMode, WinXYSDK.DualStreamTypeManaged.eDualStreamTypeContent);
                    return false;
                }
                else if (UIDualStreamSharingType == UIDualStreamSharingType.MediaLocal || UIDualStreamSharingType == UIDualStreamSharingType.MediaUrl)
                {
                    IsNeedRestartTag = 2;
                    CloseShareMediaWindow();
                    // Media replaced by camera stops the camera-type dual stream after closing the
                    // media window.
                    NemoServiceFactory.getNemoService()?.dualStreamStop(CallIndex, DualStreamMode, WinXYSDK.DualStreamTypeManaged.eDualStreamTypeCamera);
                    return false;
                }
                return true;
            }
            else if (type == UIDualStreamSharingType.MediaLocal || type == UIDualStreamSharingType.MediaUrl)
            {
                if (UIDualStreamSharingType == UIDualStreamSharingType.App || UIDualStreamSharingType == UIDualStreamSharingType.Screen)
                {
                    //结束预览关闭屏幕分享的音频桌面
                    NemoServiceFactory.getNemoService()?.stopScreenCapture();
                    IsNeedRestartTag = -1;
                    NemoServiceFactory.getNemoService()?.dualStreamStop(CallIndex, DualStreamMode, WinXYSDK.DualStreamTypeManaged.eDualStreamTypeContent);
                    return false;
                }
                else if (UIDualStreamSharingType == UIDualStreamSharingType.Camera)
                {
                    // Camera replaced by media closes the camera window and stops the content
                    // stream, and this branch leaves IsNeedRestartTag unchanged.
                    CloseShareCameraWindow();
                    NemoServiceFactory.getNemoService()?.dualStreamStop(CallIndex, DualStreamMode, WinXYSDK.DualStreamTypeManaged.eDualStreamTypeContent);
                    return false;
                }
                return true;
            }
            return true;
        }

        #endregion
    }
}
