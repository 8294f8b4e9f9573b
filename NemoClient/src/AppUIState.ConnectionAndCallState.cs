/*
 * Turns callbacks from the service and REST layer into window and call-state changes for the
 * client UI: access-server connection changes, login results, call URL info, password checks,
 * call-state transitions and microphone-array changes. The handlers share the window fields,
 * mCallState, mLocalSetting, the anonymous-call flags and the DataManager singleton's
 * ActiveCallSession and IncomingCallSession. Some steps depend on order: an anonymous login only
 * sets mAnonNeedCall, and the call is placed later, when the access-server connection comes up. In
 * call-state handling, CONNECTED creates ActiveCallSession and the camera and mute steps read it;
 * DISCONNECTED clears it again.
 */
using log4net;
using VellaLix.Module.DataCenter;
using VellaLix.Module.Log;
using VellaLix.Module.RestAPI;
using VellaLix.Module.WebSocket;
using VellaLix.Service;
using VellaLix.Service.Types;
using VellaLix.Utils.Common;
using NemoClient.View;
using NemoClient.View.Utils;
using NemoClient.ViewModel;
using System;
using System.Windows;
using System.Collections.Generic;
using WinXYSDK;
using NemoClient.Locator;
using log4net.Appender;
using log4net.Layout;

using HWND = System.IntPtr;
using DWORD = System.UInt32;
using System.Threading;
using System.Timers;
using UICommons.Model;
using System.Windows.Interop;
using System.Security.Cryptography;
using Newtonsoft.Json;
using Point = System.Windows.Point;
using Timer = System.Timers.Timer;
using System.Windows.Documents;
using NemoClient.Util;
using Newtonsoft.Json.Linq;

namespace NemoClient
{
    partial class AppUIState : INemoServiceObserver, INativeMediaCallbacks, ILogUploaderCallbacks, IRestAPICallBacks, IDatabaseMgrCallbacks, IAccessMgrCallbacks, IWinXYSDKCallbacks,
        IWhiteboardMgrCallbacks, IAnnotationMgrCallbacks, IWinNetToolCallbacks
    {
        //Nemo Service Observer
        private void onAccessServerConnChanged_priv(WSConnectionStatus status)
        {
            // On disconnect the service is told the network is unknown, tagged "WSCONN". The error
            // code then decides whether the handler returns early or marks the main window and
            // login form offline below.
            if (!status.IsConnected)
            {
                INemoService service = NemoServiceFactory.getNemoService();

                //updateState
                service?.notifyNetworkChanged("", NetworkTypeManaged.Unknown, "WSCONN");

                switch (status.ErrorCode)
                {
                    // A heartbeat timeout returns right after the network notice, so the main
                    // window and login form still show the server as connected.
                    case WSError.HB_TIMER_EXPIRED:
                        return;

                    // A handshake timeout falls through to the offline updates below, the same as
                    // any unlisted error code.
                    case WSError.HANDSHAKE_TIMEOUT:
                        break;

                    // An invalid SK closes the call and content windows and sets the kickout flag,
                    // then asks for a new login. The main control window stays open, and the
                    // offline flags below are never set.
                    case WSError.CLIENT_INVALID_SK:
                        CloseCallSessionWindow();
                        CloseContentRecvWindow();
                        MainControlWindow.SetKitoutFlag(true);
                        ShowReloginForInvalidSk();
                        return;

                    // A kickout tears down every window, including host live and main control, and
                    // reopens the login window. mLoginWindow must be non-null after
                    // OpenLoginWindow, because its DataContext is cast and used directly.
                    case WSError.CLIENT_KICKOUT:
                        CloseHostLiveWindow();
                        CloseCallSessionWindow();
                        CloseContentRecvWindow();
                        MainControlWindow.SetKitoutFlag(true);
                        CloseMainControlWindow();
                        OpenLoginWindow(null, false);
                        ((LoginViewModel)mLoginWindow.DataContext).onTickout();
                        return;

                    default:
                        break;
                }
                // Reached only for HANDSHAKE_TIMEOUT and unlisted error codes; these two null
                // checks allow either window to be absent.
                if (mMainCtlWindow != null)
                    mMainCtlWindow.setServerConnected(false);
                if (mLoginWindow != null)
                    ((LoginViewModel)mLoginWindow.DataContext)?.UpdateNetworkState(false);
            }
            else
            {
                // On connect the local IP is reported as an XlinkInternet network under the same
                // "WSCONN" tag.
                INemoService service = NemoServiceFactory.getNemoService();

                service?.notifyNetworkChanged(status.LocalIP, NetworkTypeManaged.XlinkInternet, "WSCONN");
                if (mMainCtlWindow != null)
                {
                    mMainCtlWindow.setServerConnected(true);
                    // meetingResume runs only when a main control window exists, and after it has
                    // been marked connected.
                    meetingResume();
                }

                if (mLoginWindow != null)
                {
                   ((LoginViewModel)mLoginWindow.DataContext)?.UpdateNetworkState(true);
                }
                // A site the user chose is forced per login name. For example, if the map holds
                // "u1" -> "S2" and LoginUserInfo.Name is "u1", the service gets
                // {"forceSite":"S2"}. Otherwise forceSite is sent empty.
                DBServerRouteConfig serverRouteConfig = NemoServiceFactory.getNemoService()?.dbGetServerRouteInfo();
                if (serverRouteConfig.mUserSelectedSiteCode != null && LoginUserInfo != null && serverRouteConfig.mUserSelectedSiteCode.ContainsKey(LoginUserInfo.Name))
                {
                    NemoServiceFactory.getNemoService()?.SetJsonConfig("{\"forceSite\":\""+serverRouteConfig.mUserSelectedSiteCode[LoginUserInfo.Name]+"\"}");
                }
                else
                {
                    // While an anonymous call is pending, forceSite is left unchanged instead of
                    // being reset to empty.
                    if (!mAnonNeedCall)
                    {
                        NemoServiceFactory.getNemoService()?.SetJsonConfig("{\"forceSite\":\"" + string.Empty + "\"}");
                    }
                }
                // mAnonNeedCall is set by onRestAnonLoginResult_priv and used up here. It is
                // cleared before dialing, so a later reconnect does not redial. The call is forced
                // to audio/video, call-only, non-scheduled mode.
                if (mAnonNeedCall)
                {
                    mAnonymousCall = true;
                    mAnonNeedCall = false;

                    CallType = ViewModel.UIDialType.AudioVideo;
                    IsScheduledMeeetingControl = false;
                    CallSessionMode = UICallSessionMode.CallOnly;
                    PrepareToMakeCall(mAnonCodeStr, false, true);
                    mLoginWindow.HideLoading();
                }

                // Same one-shot pattern for an anonymous phone call; the number comes from the
                // login view model's AnonymousNumber. mLoginWindow is dereferenced without a null
                // check.
                if (AnonymousPhoneCall)
                {
                    AnonymousPhoneCall = false;

                    CallType = ViewModel.UIDialType.AudioVideo;
                    IsScheduledMeeetingControl = false;
                    CallSessionMode = UICallSessionMode.CallOnly;
                    string number = ((LoginViewModel)mLoginWindow.DataContext).AnonymousNumber;
                    PrepareToMakeCall(number, false, true);
                    mLoginWindow.HideLoading();
                }
            }
        }



        /// <summary>
        /// On success the login window is hidden and the account's local settings are reloaded.
        /// Success or not, the result then goes to the login view model first and then to the
        /// window.
        /// </summary>
        private void onRestLoginResult_priv(RestAPIResults result, object resp = null)
        {

            if (result == RestAPIResults.NoError)
            {
                mLoginWindow.Hide();
                // upgrading is true only while an upgrade window exists and is the active window.
                // In that case the main window is not opened here.
                bool upgrading = false;
                if (mUpgradeWindow != null)
                    upgrading = mUpgradeWindow.IsActive;

                // 如果是注销后登录，直接打开主界面（原逻辑）
                // 冷启动不自动登录打开登陆界面就不打开主界面
                if (!upgrading && mIsLoginSuccessed)
                {
                    OpenMainControlWindow();
                }
                // mLocalSetting is loaded only when an identity exists. CameraMicMuteConfig
                // dereferences it for most entry types. Whether this login handles password
                // expiry was set by the login form before the request and stays with the account.
                if (!string.IsNullOrEmpty(mLoginResponse?.indentity))
                {
                    // The flag is read from the old setting object before mLocalSetting is
                    // replaced, then copied onto the object loaded for the identity. mLocalSetting
                    // must already be non-null at this point.
                    bool needHandlePwdExpire = mLocalSetting.isNeedHandlePwdExpire;
                    mLocalSetting = ViewModel.StringDbManager.GetInstance().GetLocalSetting(mLoginResponse?.indentity);
                    mLocalSetting.isNeedHandlePwdExpire = needHandlePwdExpire;
                }
            }

            ((LoginViewModel)mLoginWindow.DataContext).onLoginResult(result, resp);
            mLoginWindow.onLoginResult(result);
        }

        /// <summary>
        /// Loads the stored setting for the identity and copies its call-disable flags into
        /// DataManager's in-call mute flags. Only the isLxLogin path of anonymous login calls this.
        /// </summary>
        void UpdateMicCameraState(string identity)
        {
            LocalSetting localsetting = ViewModel.StringDbManager.GetInstance().GetLocalSetting(identity);
            ViewModel.DataManager.GetInstance().InCallMicMute =(bool)localsetting.isCallDisableMicrophone;
            ViewModel.DataManager.GetInstance().InCallVideoMute = (bool)localsetting.isCallDisableCamera;
        }

        /// <summary>
        /// On success, mAnonNeedCall is set so that the connected branch of
        /// onAccessServerConnChanged_priv places the call. On failure the anonymous error hint is
        /// shown and loading stops.
        /// </summary>
        private void onRestAnonLoginResult_priv(RestAPIResults result)
        {
            if (result == RestAPIResults.NoError)
            {
                mLoginWindow.Hide();
                /*
                 * 1.非LX拨号
                 * 在这个时候不能直接打开会中界面，否则当前登录用户可能日程中还有会议
                 * 在admitCallComplete()函数中返回处理
                 * 
                 * 2.LX拨号
                 * 这个回调会将lx号码作为参数带回来，此时已经弹出去申请，因此直接打开主窗口。
                 * 在onAnonymousCallUrlInfo_priv中处理后续状态。
                 * 
                 */
                mAnonNeedCall = true;

                // Only when isLxLogin is set does this handler open the main window, load the mute
                // state and settings, and report the result. Otherwise nothing further happens
                // here, and the login window stays hidden.
                if (isLxLogin)
                {
                    OpenMainControlWindow();

                    if (!string.IsNullOrEmpty(mLoginResponse?.indentity))
                    {
                        UpdateMicCameraState(mLoginResponse?.indentity);
                    }

                    // Unlike onRestLoginResult_priv, mLocalSetting is loaded here even when the
                    // identity is empty.
                    mLocalSetting = ViewModel.StringDbManager.GetInstance().GetLocalSetting(mLoginResponse?.indentity);

                    ((LoginViewModel)mLoginWindow.DataContext).onLoginResult(result, null);
                    mLoginWindow.onLoginResult(result);
                }
            }
            else
            {
                // On failure the hint is shown with true, unlike the false passed from
                // onAnonymousCallUrlInfo_priv. Only the view model gets the result, not
                // mLoginWindow.onLoginResult.
                SetAnonymousCallErrorHint(true);
                mLoginWindow.HideLoading();
                ((LoginViewModel)mLoginWindow.DataContext).onLoginResult(result, null);
                //已经添加界面提示
            }
        }

        /// <summary>
        /// The existing mUserDeviceList object is refilled rather than replaced, so anything
        /// holding that list sees the new devices. A null or empty input leaves it empty.
        /// </summary>
        private void onUserDeviceListChanged_priv(List<UserDevice> deviceList)
        {
            mUserDeviceList.Clear();
            if (deviceList?.Count > 0)
            {
                foreach (UserDevice device in deviceList)
                {
                    mUserDeviceList.Add(device);
                }
            }
        }

        /// <summary>
        /// Before a call connects, the meeting-manager and quiz windows are closed. The info then
        /// goes to the call session window if connected, else to the content-only view model if
        /// connected, else to the main control window.
        /// </summary>
        private void onCallUrlInfo_priv(CallUrlInfoResponse urlInfo, RestAPIResults result)
        {
            if (mCallState != CallStateManaged.CALL_STATE_CONNECTED)
            {
                CloseMeetingManagerWindow();
                CloseQuizTipWindow();
                CloseQuizWindow();
            }
            
            if (mCallSessionWindow != null && mCallState == CallStateManaged.CALL_STATE_CONNECTED)
            {
                mCallSessionWindow.onCallUrlInfo(urlInfo, result);
            }
            else if (mContentOnlyWindow != null && mCallState == CallStateManaged.CALL_STATE_CONNECTED)
            {
                ((ContentOnlyViewModel)mContentOnlyWindow.DataContext).onCallUrlInfo(urlInfo, result);
            }
            else
            {
                MainControlWindow.onCallUrlInfo(urlInfo, result);
            }
        }

        private void onIncomingCallUrlInfo_priv(CallUrlInfoResponse info, RestAPIResults result)
        {
            // A running audio test is ended before the ring starts.
            if (isAudioTesting)
            {
                isAudioTesting = false;
                if (mMainCtlWindow != null)
                    mMainCtlWindow.EndAudioTest();
            }
            var scheudleIncomingCallSession = DataManager.GetInstance().IncomingCallSession;
            var scheudleCallSession = DataManager.GetInstance().ActiveCallSession;
            // The URL info is stored on the pending incoming session. The CONNECTED case of
            // onCallStateUpdated_priv reads it back to build SelectedDevice.
            if (scheudleIncomingCallSession != null)
            {
                scheudleIncomingCallSession.mIncomingCallUrlInfo = info;
            }

            // With the main window showing and no content-only or meeting-manager window open, a
            // call session window shows the incoming call. With the main window hidden, an active
            // call or a meeting manager open, DataManager handles it instead. If neither condition
            // holds, no ring starts, but IsMeeting is still set to true.
            if (ClientWindowStat == ClientWindowState.MainwindowShow && mContentOnlyWindow == null
                && mMeetingManagerWindow == null)
            {
                if (MainControlWindow != null)
                    MainControlWindow.Hide();

                OpenCallSessionWindow();
                mCallSessionWindow.onIncomingCallUrlInfo(info, result);
                StartPlayRing();
            }
            else if ((ClientWindowStat == ClientWindowState.MainwindowHide || DataManager.GetInstance().ActiveCallSession != null)
            || mMeetingManagerWindow != null)
            {
                if (MainControlWindow != null)
                    MainControlWindow.Hide();

                DataManager.GetInstance().onIncomingCallUrlInfo(info, result);
                StartPlayRing();
            }

            IsMeeting = true;
        }

        /// <summary>
        /// Number types other than "CONFERENCE" and "NEMO" get the error hint. A null urlInfo skips
        /// that check. For example, type "CONFERENCE" with NoError, no session window and no
        /// connected call goes to DataManager together with the current CallType.
        /// </summary>
        private void onAnonymousCallUrlInfo_priv(CallUrlInfoResponse urlInfo, RestAPIResults result)
        {

            string conferenceNumberType = "CONFERENCE";
            string nemoNumberType = "NEMO";

            if (urlInfo != null && !conferenceNumberType.Equals(urlInfo.numberType) && !nemoNumberType.Equals(urlInfo.numberType))
            {
                SetAnonymousCallErrorHint(false);
            }
            else if (mCallSessionWindow != null && mCallState == CallStateManaged.CALL_STATE_CONNECTED)
            {
                mCallSessionWindow.onCallUrlInfo(urlInfo, result);
            }
            else if (result == RestAPIResults.NoError && mCallSessionWindow == null
                    && mCallState != CallStateManaged.CALL_STATE_CONNECTED && urlInfo != null)
            {
                DataManager.GetInstance().onCallUrlInfo(urlInfo, CallType, result);
            }

            else
            {
                SetAnonymousCallErrorHint(false);
            }
        }

        private void onValidatePasswordResult_priv(RestAPIResults result)
        {
            if (result == RestAPIResults.NoError)
            {
                if (CallType == ViewModel.UIDialType.AudioVideo && mCallSessionWindow != null)
                {
                    NemoClient.Locator.ViewModelLocator.Instance.CallSessionVM.onPasswordResult(true);
                }
                else if (CallType == ViewModel.UIDialType.ContentOnly && mContentOnlyWindow != null)
                {
                    ((ContentOnlyViewModel)mContentOnlyWindow.DataContext).onPasswordResult(true);
                }
            }
            else
            {
                // Starts as true, so a failure with no matching window open still closes the call
                // windows and reopens the main window. On failure, a view model's
                // onPasswordResult(false) returns true to keep the session, which is why the
                // result is negated.
                bool exitCallSession = true;
                if (CallType == ViewModel.UIDialType.AudioVideo && mCallSessionWindow != null)
                {
                    exitCallSession = !NemoClient.Locator.ViewModelLocator.Instance.CallSessionVM.onPasswordResult(false);

                }
                else if (CallType == ViewModel.UIDialType.ContentOnly && mContentOnlyWindow != null)
                {
                    exitCallSession = !((ContentOnlyViewModel)mContentOnlyWindow.DataContext).onPasswordResult(false);
                }

                if (exitCallSession)
                {
                    CloseCallSessionWindow();
                    CloseContentRecvWindow();
                    OpenMainControlWindow();
                }
            }
        }

        private void onCallStateUpdated_priv(int callIndex, CallInfoPureManaged callInfo)
        {
            ViewModel.CallSession actSession = DataManager.GetInstance().ActiveCallSession;
            // mCallState follows only the active call's index, or any index when no call is
            // active, but the switch below always acts on callInfo.callState. For example, with
            // active index 2, a DISCONNECTED event for index 3 leaves mCallState unchanged, still
            // clears the scheme password and topic, and returns at the index check below.
            if (actSession != null && actSession.mCallIndex != callIndex)
            {
                log.Info("active call session is not null or callIndex is not active call index ");
            }
            else
            {
                mCallState = callInfo.callState;
            }

            switch (callInfo.callState)
            {
                case CallStateManaged.CALL_STATE_DISCONNECTED:
                case CallStateManaged.CALL_STATE_DISCONNECTED_NEED_ESCAPE:
                    {
                        log.Info(string.Format("Call DISCONNECTED : CALL_STATE_DISCONNECTED,mCallState:{0},callIndex:{1}", mCallState, callIndex));
                        SchemeCallHasPwd = false;
                        SchemeCallPwd = string.Empty;
                        Topic = string.Empty;
                        stopCallingTipTimer();
                        // Stops the ring when the disconnected call is the incoming one, for
                        // example when the caller hangs up before it is answered.
                        if (callIndex == DataManager.GetInstance().IncomingCallSession?.mCallIndex)
                        {
                            StopPlayRing();
                        }
                     
                        if (mIncomingCallWindow != null && callIndex == DataManager.GetInstance().IncomingCallSession.mCallIndex)
                        {
                            CloseIncomingCallWindow();
                        }

                        // This check uses the mCallType field; the rest of the handler uses the
                        // CallType property.
                        if (mCallType == ViewModel.UIDialType.AudioVideo && mCallSessionWindow != null && (actSession == null || callIndex == actSession.mCallIndex))
                            CloseCallSessionWindow();

                        // Any disconnect carrying a vcNumber stops the recall-record timer started
                        // at CONNECTED and writes the auto-recall record.
                        if (!string.IsNullOrEmpty(callInfo.vcNumber))
                        {
                            mCurrentCallNumber = callInfo.vcNumber;
                            stopRecallRecordTimer();
                            updateDBAutoRecallInfo(callInfo);
                        }

                        if (actSession != null)
                        {
                            // Disconnects of calls that are not active stop here, so the active
                            // call's windows and state are kept.
                            if (callIndex != actSession.mCallIndex) {
                                log.Info("onCallStateChange disconnect callIndex: " + callIndex.ToString());
                                return;
                            }

                            // Clearing ActiveCallSession means the next call-state event of any
                            // index updates mCallState at the top of this handler.
                            Watermark = "0";
                            DataManager.GetInstance().ActiveCallSession = null;

                            StopPlayRing();
                        }
                        else if (callIndex > 0)
                        {
                            // We don't have the call start event when the service started,
                            // but we may receive the disconnect event
                            StopPlayRing();
                        }
                        CloseContentSendWindow();
                        // The disconnect reason goes to each view model's reset, and a true return
                        // closes that window. The reason is also compared with "STATE:200" below.
                        var closeByself = callInfo.disconnectReason;
                        
                        if (mCallSessionWindow != null && NemoClient.Locator.ViewModelLocator.Instance.CallSessionVM.reset(closeByself))
                        {
                            CloseCallSessionWindow();
                        }
                        
                        if (mContentOnlyWindow != null && ((ContentOnlyViewModel)mContentOnlyWindow.DataContext).reset(closeByself))
                        {
                            CloseContentRecvWindow();
                        }
                        
                        mCurrentCallNumber = string.Empty;

                        NemoClient.Locator.ViewModelLocator.Instance.CallSessionVM.lastMuteState = string.Empty;

                        // If only the meeting-manager window remains, the handler returns, keeping
                        // that window and skipping the shutdown and popup cleanup.
                        if (mCallSessionWindow == null && mContentOnlyWindow == null && mMeetingManagerWindow!= null )
                        {
                            return;
                        }
                        CloseMeetingManagerWindow();
                        // The application exits only when the reason is "STATE:200",
                        // mQuitWhenCallFinish is set, and neither IsOnlineStartup nor
                        // IsSchemeCallAutoLogin is set. Otherwise CallType is reset, and the three
                        // popups are closed and nulled so later code starts without them.
                        if (closeByself.Equals("STATE:200") && !IsOnlineStartup && mQuitWhenCallFinish && !IsSchemeCallAutoLogin)
                        {
                            log.Info(string.Format("Shutdown when End Link call,mQuitWhenCallFinish:{0}", mQuitWhenCallFinish));
                            Application.Current.Shutdown();
                        }
                        else
                        {
                            CallType = ViewModel.UIDialType.AudioVideo;
                            signAnswerPop?.Close();
                            signAnswerPop = null;
                            confnotifyPop?.Close();
                            confnotifyPop = null;
                            reminderCallStatePop?.Close();
                            reminderCallStatePop = null;

                        }
                    }
                    break;

                case CallStateManaged.CALL_STATE_CALLING_OUT:
                case CallStateManaged.CALL_STATE_CONNECTING:
                    {
                       
                        // The meeting manager's web content is closed before the window, and the
                        // field is nulled so later checks see it gone.
                        if (mMeetingManagerWindow != null)
                        {
                            mMeetingManagerWindow.CloseMeettingMgrWeb();
                            mMeetingManagerWindow.Close();
                            mMeetingManagerWindow = null;
                        }
                        if (mMainCtlWindow != null)
                            mMainCtlWindow.Hide();

                        if (LoginWindow != null)
                        {
                            LoginWindow.Hide();
                        }

                        // Stored for later use outside this handler.
                        CallIndex = callIndex;

                        if (CallType == ViewModel.UIDialType.AudioVideo)
                        {
                            OpenCallSessionWindow();
                            // Only outgoing calls get the mute configuration and the calling view
                            // here. Incoming calls get the mute configuration when the call
                            // connects.
                            if (!IsIncomingCall)
                            {
                                CameraMicMuteConfig();
                                mCallSessionWindow.onCalling(callIndex, SelectedDevice);
                                // A call still not answered after a while may have reached no one.
                                startCallingTipTimer();
                            }
                        }
                        else if (CallType == ViewModel.UIDialType.ContentOnly)
                        {
                            // The content-only path opens the receive window and, for outgoing
                            // calls, tells its view model the call is under way; no calling-tip
                            // timer is started.
                            OpenContentRecvWindow(false);
                            if (!IsIncomingCall)
                                ((ContentOnlyViewModel)mContentOnlyWindow.DataContext).onCalling(callIndex, SelectedDevice);
                        }
                    }
                    break;

                case CallStateManaged.CALL_STATE_CONNECTED:
                    {
                        DataManager.GetInstance().SharingLocalContent = false;
                        StopPlayRing();
                        stopCallingTipTimer();
                        ViewModel.CallSession incomingCallSession = DataManager.GetInstance().IncomingCallSession;
                        log.Info(string.Format("IsIncomingCall:{0}, incomingCallSession:{1}",IsIncomingCall, JsonUtil.toJson(incomingCallSession)));
                        // For an answered incoming call, SelectedDevice is rebuilt from the URL
                        // info stored by onIncomingCallUrlInfo_priv. The deviceId is formatted to
                        // a string, and the view's DeviceType is derived from numberType.
                        if (IsIncomingCall && incomingCallSession != null && incomingCallSession.mIncomingCallUrlInfo != null)
                        {
                            log.Info("mIncomingCallUrlInfo:" + JsonUtil.toJson(incomingCallSession.mIncomingCallUrlInfo));
                            CallUrlInfoResponse urlInfo = incomingCallSession.mIncomingCallUrlInfo;
                            SelectedDevice = new DeviceInfo(string.Format("{0}", (urlInfo).deviceId),
                                urlInfo.displayName, urlInfo.number, urlInfo.avatar, urlInfo.numberType, "", false);
                            NemoClient.Locator.ViewModelLocator.Instance.CallSessionVM.DeviceType = AppUtils.analysisDeviceTypeFromNumberType(urlInfo.numberType);
                        }
                        // A new session replaces any existing one. Action_Camera below reads its
                        // mCallIndex, so this step must come first.
                        DataManager.GetInstance().ActiveCallSession = new ViewModel.CallSession(callInfo, callIndex);
                        if (CallType == ViewModel.UIDialType.AudioVideo)
                        {
                            // Pairs with the disconnect case, which stops the recall-record timer
                            // and writes the record again.
                            if (!string.IsNullOrEmpty(callInfo.vcNumber))
                            {
                                updateDBAutoRecallInfo(callInfo);
                                startRecallRecordTimer();
                            }
                            log.Info("---UI--- InCallVideoMute:" + DataManager.GetInstance().InCallVideoMute.ToString() + ", NoCameraAvailable: " + DataManager.GetInstance().NoCameraAvailable.ToString());
                            // Mute flags are settled first, then applied to the camera. The
                            // connected view is shown only if the call session window is visible.
                            CameraMicMuteConfig();                          
                            Action_Camera();
                            if (mCallSessionWindow != null && mCallSessionWindow.IsVisible)
                            {
                                ((CallSessionWindow)mCallSessionWindow).ShowToolBar();
                                ((CallSessionWindow)mCallSessionWindow).StartTimer();
                                ((CallSessionWindow)mCallSessionWindow).onCallConnected(callIndex, callInfo.vcNumber, SelectedDevice);
                            }
                        }
                        else if (CallType == ViewModel.UIDialType.ContentOnly)
                        {
                            if (mContentOnlyWindow != null)
                            {
                                ((ContentOnlyWindow)mContentOnlyWindow).ShowToolBar();
                                ((ContentOnlyWindow)mContentOnlyWindow).StartTimer();
                                ((ContentOnlyViewModel)mContentOnlyWindow.DataContext).onCallConnected(callIndex, callInfo.vcNumber);
                            }
                        }
                        if (LoginWindow != null)
                        {
                            LoginWindow.Hide();
                        }
                        // commonStr carries conference properties. Parsing it sets
                        // issubscribeReminder and possibly the watermark before the service is
                        // told whether to subscribe to in/out reminders.
                        var commonStr = callInfo?.commonStr;
                        if (!string.IsNullOrEmpty(commonStr))
                        {
                            ParseCommonStr(commonStr);
                            log.Info(string.Format("subscribeInOutReminder():{0}", issubscribeReminder));
                            NemoServiceFactory.getNemoService()?.subscribeInOutReminder(issubscribeReminder);
                        }
                        // ScheduledMeeetingId survives only when the meeting was entered as a
                        // scheduled meeting.
                        if (EnterMeetingtype != ParticipateMeetingEnum.ScheduleMeeting)
                        {
                            ScheduledMeeetingId = string.Empty;
                        }
                    }
                    break;

                default:
                    log.Warn("receive invalid call state " + mCallState.ToString());
                    break;
            }
        }
        /// <summary>
        /// commonStr is JSON whose confAuxProperties member is itself a JSON string, so it is
        /// parsed twice. inoutReminder "TRUE", "true" or "1" enables reminders; "yes" or a missing
        /// value disables them. The watermark is changed only when present.
        /// </summary>
        private void ParseCommonStr(string commonStr)
        {
            log.Info("ParseCommonStr:"+commonStr);
            if (string.IsNullOrEmpty(commonStr))
            { 
                return; 
            }
            ReminderConfig reminderConfig = JsonUtil.toObject<ReminderConfig>(commonStr);
            ConfAuxProperties confAuxProperties = JsonUtil.toObject<ConfAuxProperties>(reminderConfig?.confAuxProperties);
            issubscribeReminder = confAuxProperties?.inoutReminder?.ToLower() == "true" || confAuxProperties?.inoutReminder =="1";
            // xt show watermark
            if (confAuxProperties?.watermark != null)
            {
                Watermark = confAuxProperties.watermark;
                bool watermarkConcealMode = Watermark == "2" || Watermark == "3";
                string watermarkConcealedText = watermarkConcealMode ? WatermarkUtil.GetConcealedWatermarkText() : String.Empty;
                NemoServiceFactory.getNemoService()?.setHiddenWatermark(watermarkConcealMode, 2, watermarkConcealedText);
                var vm = ((CallSessionWindow)mCallSessionWindow)?.DataContext as CallSessionViewModel;
                if (vm != null)
                {
                    vm.WatermarkLogoVisible = (Watermark == "2" || Watermark == "3") ? Visibility.Visible : Visibility.Collapsed;
                }
            }
        }
        /// <summary>
        /// Sets DataManager's in-call mute flags according to how the meeting was entered.
        /// AcceptCall uses the local settings alone, so a missing camera does not mute video.
        /// JoinMeeting, CallHistory, LinkUrl and unlisted values leave the flags as they were, for
        /// example as set by UpdateMicCameraState.
        /// </summary>
        public void CameraMicMuteConfig()
        {

            switch (EnterMeetingtype)
            {
                case ParticipateMeetingEnum.AcceptCall:

                    DataManager.GetInstance().InCallVideoMute = (bool)mLocalSetting.isCallDisableCamera;
                    DataManager.GetInstance().InCallMicMute = (bool)mLocalSetting.isCallDisableMicrophone;
                    break;

                case ParticipateMeetingEnum.LoginJoinMeeting:
                    // Login joins take both flags from the login form's checkboxes, and video is
                    // also muted when no camera is available.
                    DataManager.GetInstance().InCallVideoMute = getIntance().getLoginVideoConfig() || DataManager.GetInstance().NoCameraAvailable;
                    DataManager.GetInstance().InCallMicMute = getLoginMicConfig();
                    break;

                case ParticipateMeetingEnum.InviteMeeting:
                case ParticipateMeetingEnum.HostMeeting:
                case ParticipateMeetingEnum.ScheduleMeeting:
                case ParticipateMeetingEnum.Live:
                case ParticipateMeetingEnum.Contact:

                    // For example, a Contact call with the camera allowed in settings but
                    // NoCameraAvailable true still starts with video muted.
                    DataManager.GetInstance().InCallVideoMute = (bool)mLocalSetting.isCallDisableCamera || DataManager.GetInstance().NoCameraAvailable;
                    DataManager.GetInstance().InCallMicMute = (bool)mLocalSetting.isCallDisableMicrophone;
                    break;

                case ParticipateMeetingEnum.JoinMeeting:
                    break;
                case ParticipateMeetingEnum.CallHistory:
                    break;
                case ParticipateMeetingEnum.LinkUrl:
                    break;
                default:
                    break;
            }

        }
        /// <summary>
        /// Applies InCallVideoMute to the active call and starts or stops the first camera to
        /// match. ActiveCallSession must be non-null, as it is after the CONNECTED case sets it.
        /// </summary>
        void Action_Camera()
        {

            if (DataManager.GetInstance().InCallVideoMute == true)
            {
                // turn off camera
                NemoServiceFactory.getNemoService()?.SetVideoMute(DataManager.GetInstance().ActiveCallSession.mCallIndex, true);
                NemoServiceFactory.getNemoService()?.StopCamera(VideoCaptureOrdinalManaged.FirstCam);
            }
            else
            {
                NemoServiceFactory.getNemoService()?.SetVideoMute(DataManager.GetInstance().ActiveCallSession.mCallIndex, false);
                NemoServiceFactory.getNemoService()?.StartCamera(VideoCaptureOrdinalManaged.FirstCam);

            }

        }

        /// <summary>
        /// Without a login window, both getters report false, so nothing is muted.
        /// </summary>
        public bool getLoginVideoConfig()
        {
            return mLoginWindow?.DisableCameraChecked() ?? false;
        }
        public bool getLoginMicConfig()
        {
            return mLoginWindow?.DisableMicChecked() ?? false;
        }
        public void onWhiteboardStateChanged()
        {
        }
        /// <summary>
        /// Only best-mic indexes 0 and 1 are acted on, and only if the device list is long enough.
        /// For example, index 1 with three microphones selects the second one; index 2 is ignored.
        /// </summary>
        private void onMicArrayBestMicChanged_priv(int index)
        {
            MediaDevInfoManaged[] micDevs =
                NemoServiceFactory.getNemoService()?.GetMediaDevList(MediaDevTypeManaged.Microphone);
            if ((index >= 0) && (index < 2) && (micDevs.Length > index))
            {
                ChooseDevParamManaged param = new ChooseDevParamManaged();
                param.devType = MediaDevTypeManaged.Microphone;
                param.symbolicLink = micDevs[index].symbolicLink;
                param.vidCapOrdinal = VideoCaptureOrdinalManaged.FirstCam;
                NemoServiceFactory.getNemoService()?.ChooseMediaDev(param);
                // After the switch, when CameraMuteStatus() returns true, video is unmuted for the
                // active call if there is one, and the first camera is started.
                if (CameraMuteStatus())
                {
                    if (ViewModel.DataManager.GetInstance().ActiveCallSession != null)
                    {
                        NemoServiceFactory.getNemoService()?.SetVideoMute(ViewModel.DataManager.GetInstance().ActiveCallSession.mCallIndex, false);
                    }
                    NemoServiceFactory.getNemoService()?.StartCamera(VideoCaptureOrdinalManaged.FirstCam);
                }
            }
        }

        /// <summary>
        /// Only logs the reported delay; no other action is taken.
        /// </summary>
        public void onContentSendLargeDelayDetected(long sendDelay)
        {
            log.Info("onContentSendLargeDelayDetected " + sendDelay.ToString());
        }
    }
}
