/*
 * Receives notifications from the access server, the local database manager and the media SDK, and
 * turns them into changes to the shared application UI state. Most handlers log the event on the
 * calling thread, then queue the real work onto the WPF dispatcher with BeginInvoke or MvvmLight's
 * CheckBeginInvokeOnUI. That way the window fields, the DataManager singleton and the
 * ViewModelLocator view models are touched from the UI thread. Where a notification goes depends
 * on whether the call-session window, the content-only window or both exist. Call events build or
 * rewrite the active CallSession and hand off to private handlers and REST call-URL lookups, while
 * HandleCallInvite and onCallReplace share the mSoftCallInvitation flag.
 */
using System.Collections.Generic;
using System.Windows;

namespace NemoClient
{
    using WinXYSDK;
    using VellaLix;
    
    using System;
    using VellaLix.Service;
    using VellaLix.Service.Types;
    using VellaLix.Utils.Common;
    using VellaLix.Utils;
    using VellaLix.Module.Log;
    using VellaLix.Module.RestAPI;
    using VellaLix.Module.DataCenter;
    using VellaLix.Module.WebSocket;
    using System.Windows;
    using NemoClient.ViewModel;
    using System.Windows.Shapes;
    using System.Windows.Media;
    using System.Windows.Documents;
    using NemoClient.View.Utils;
    using System.Diagnostics;
    using System.Web;
    using log4net;
    using NemoClient.View;
    using System.Windows.Interop;
    using GalaSoft.MvvmLight.Threading;
    internal partial class AppUIState : INemoServiceObserver, INativeMediaCallbacks, ILogUploaderCallbacks, IRestAPICallBacks, IDatabaseMgrCallbacks, IAccessMgrCallbacks, IWinXYSDKCallbacks, IWhiteboardMgrCallbacks, IAnnotationMgrCallbacks, IWinNetToolCallbacks
    {
        #region IDatabaseMgrCallback_impl
        public void onDBGetLoginUserResult(DBLoginUserInfo userInfo)
        {

           // The user ID goes through LogUtil.Base64Log rather than into the log as plain text;
           // the date is written as is.
           log.Info("onGetLoginUserResult userID: " + VellaLix.Utils.LogUtil.Base64Log(userInfo.userID) + ",date: " + userInfo.date.ToString()) ;
        }

        public void onDBGetCallRecordInfoListResult(List<DBCallRecordInfo> callRecordList)
        {
            // Only the record count is logged; the list itself is not stored here, so an empty
            // list simply logs size 0.
            log.Info("onGetCallRecordInfoListResult size: " + callRecordList.Count.ToString());

        }

        public void onDBScheduleInfoListResult(List<DBScheduleInfo> scheduleInfoList)
        {
        }
        #endregion

        #region INemoServiceObserver_impl
        /// <summary>
        /// The content string is ignored; any domain query result only triggers a re-run of
        /// InitPrefixService on the UI thread.
        /// </summary>
        public void onAccessServerQueryDomain(string content)
        {
            Application.Current.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                InitPrefixService();
            }), null);
        }

        public void onAccessServerCallMsgReceived(byte[] callMsg, bool isSurv)
        {
            // BeginInvoke returns at once, so the access server callback is not blocked while the
            // call message is handed to the service; if no service exists the ?. skips the call.
            Application.Current.Dispatcher.BeginInvoke((Action)(() =>
            {   
                NemoServiceFactory.getNemoService()?.notifyCallMsgReceived(callMsg, isSurv);
            }), null);
        }

        public void onAccessServerUserDeviceChanged(DeviceUpdateOp type, UserDevice device)
        {
            log.Info("onUserDeviceChanged type: " + type.ToString());
        }

        /// <summary>
        /// The picture URL is applied through DataManager on the UI thread so bindings that read
        /// the profile picture update on the dispatcher.
        /// </summary>
        public void onAccessServerUpdateProfilePicture(String pictureURL)
        {
            Application.Current.Dispatcher.BeginInvoke((Action)(() =>
            {
                DataManager.GetInstance().updateProfilePicture(pictureURL);
            }), null);
        }

        public void onAccessServerConnChanged(WSConnectionStatus status)
        {
            // The connection status is logged immediately on the calling thread, before the
            // UI-thread handler runs, so the log order follows arrival order even if the
            // dispatcher is busy.
            log.Info(String.Format("onAccessServerConnChanged isConnected: {0}, ErrorCode:{1},  LocalIP: {2}", status.IsConnected, status.ErrorCode, status.LocalIP));
            Application.Current.Dispatcher.BeginInvoke((Action)(() =>
            {
                onAccessServerConnChanged_priv(status);
            }), null);
        }

        /// <summary>
        /// Ignored: schedule meeting notifications have no effect here; scheduled events arrive
        /// through onAccessServerScheduleEventNotify instead.
        /// </summary>
        public void onAccessServerScheduleMeetingNotify(ScheduleMeetingContent smContent, ScheduledMeetingMsgType type)
        {
        }
        public void onAccessServerScheduleEventNotify(ScheduledEvent scheduleEvent, ScheduledEventType type)
        {
            log.Info("onAccessServerScheduleMeetingNotify type: " + type.ToString());

            Application.Current.Dispatcher.BeginInvoke((Action)(() =>
            {
                // Create, update and cancel all lead to the same refresh path; only SEVT_REMINDER
                // opens a window, and other event types do nothing.
                if (type == ScheduledEventType.SEVT_UPDATE || type == ScheduledEventType.SEVT_CREATE ||
                    type == ScheduledEventType.SEVT_CANCEL)
                {
                    // scheduleEvent.type selects which badge flag is raised: 2 sets HaveNewLive, 1
                    // sets HaveNewConf, and other values set neither but still refresh the
                    // schedule.
                    if (scheduleEvent.type == 2)
                    {
                        DataManager.GetInstance().HaveNewLive = true; 
                    }		
                    else if (scheduleEvent.type == 1)
                    {				
                        // The conference badge is raised only when the user is not already on the
                        // conferences page showing the meeting tab; e.g. on ConferencesPage with
                        // ConfMeetingPage open, no flag is set.
                        if (MainWindowLabel != MainWindowRoute.ConferencesPage ||
                            ConfPageLabel != ConfPageRoute.ConfMeetingPage)
                        {
                            DataManager.GetInstance().HaveNewConf = true;
                        }					
                    }
                    // The current local time, converted by AppUtils.ConvertToUnixTimestamp, is
                    // passed to getmeetingSchduler so the schedule list is requested again after
                    // every create, update or cancel.
                    double nowMs = AppUtils.ConvertToUnixTimestamp(DateTime.Now);
                    NemoServiceFactory.getNemoService()?.getmeetingSchduler(nowMs);
                }
                else if (type == ScheduledEventType.SEVT_REMINDER)
                {
                    // Reminders are dropped while a call-session or content-only window is open;
                    // otherwise the event is stored in ScheduledEvent before the reminder window
                    // is opened.
                    if(mCallSessionWindow==null && mContentOnlyWindow == null)
                    { 
                        ScheduledEvent = scheduleEvent;

                        // When the main window is visible it is brought to the front first and the
                        // reminder opens with its first flag false; when hidden, the flag is true.
                        if (MainControlWindow.IsVisible)
                        {
                            MainControlWindow.Activate();
                            OpenScheduledMeetingReminderWindow(false, false);
                        }
                        else
                        {
                            OpenScheduledMeetingReminderWindow(true, false);
                        }
                    }
                }
            }), null);
        }

        /// <summary>
        /// Device configuration is logged here but applied by onDeviceConfig_priv on the UI thread.
        /// </summary>
        public void onAccessServerDeviceConfigChangedNotify(DeviceConfigs devConfig)
        {
            log.Info("onAccessServerDeviceConfigChangedNotify ");
            Application.Current.Dispatcher.BeginInvoke((Action)(() =>
            {
                onDeviceConfig_priv(devConfig);
            }), null);
        }

        public void onAccessServerFeatureProvisionChangedNotify(FeatureProvision provision)
        {

        }

        public void onAccessServerCustomedFeaturesChangedNotify(CustomedFeatures features)
        {
        }

        public void onAccessServerStateReport(StateReportRequest stateRequest)
        {

        }

        public void onAccessServerTranslationSource(TranslationSource source)
        {

        }

        public void onAccessServerTranslator(Translator translator)
        {

        }

        /// <summary>
        /// A server-pushed call invitation is handled as if a call-URL REST query had succeeded:
        /// call type, session mode and scheduled-meeting fields are set first, then
        /// onCallUrlInfo_priv receives RestAPIResults.NoError.
        /// </summary>
        public void onAccessServerInviteCallNotify(CallUrlInfoResponse callInfo)
        {
            log.Info("onAccessServerInviteCallNotify ");
            System.Windows.Application.Current.Dispatcher.BeginInvoke((Action)(() =>
            {
                CallType = UIDialType.AudioVideo; //demo setting.
                CallSessionMode = UICallSessionMode.CallOnly;
                IsScheduledMeeetingControl = true;
                // The scheduled meeting ID is cleared so the later handler does not reuse an ID
                // left from an earlier scheduled meeting.
                ScheduledMeeetingId = string.Empty;
                onCallUrlInfo_priv(callInfo, RestAPIResults.NoError);
            }), null);
        }

        public void onAccessServerRebootNotify()
        {

        }

        public void onAccessServerRecoveryNotify()
        {

        }

        public void onAccessServerUpgradeNotify()
        {
            log.Info("onAccessServerUpgradeNotify ");
            Application.Current.Dispatcher.BeginInvoke((Action)(() =>
            {
                // The latest-version query is skipped entirely while a call or content-only window
                // exists, so an upgrade notice during a call has no effect.
                if(mCallSessionWindow == null && mContentOnlyWindow == null)
                    NemoServiceFactory.getNemoService()?.restGetLatestVersion("desktop_pc");
            }), null);
        }

        public void onAccessServerRecordControlNotify(bool isStart)
        {
            log.Info("onAccessServerRecordControlNotify start:" + isStart.ToString());
            Application.Current.Dispatcher.BeginInvoke((Action)(() =>
            {
                // Record start/stop is forwarded only to the call-session window; with no call
                // window the notice is dropped.
                if (mCallSessionWindow != null)
                    mCallSessionWindow.RecordControl(isStart);
            }), null);
        }

        public void onAccessServerContentControlNotify(bool isStart)
        {
            log.Info("onAccessServerContentControlNotify ");
            Application.Current.Dispatcher.BeginInvoke((Action)(() =>
            {
                // Start: a share is launched through whichever view model exists, the call-session
                // window taking priority over the content-only window; stop: the desktop dual
                // stream of CallIndex is stopped in auto mode.
                if (isStart)
                {
                    // The return leaves only the queued lambda, so a start request while this
                    // client is already the dual-stream sender does nothing.
                    if (mDualStreamState == DualStreamStateManaged.DSSM_Sender)
                        return;
                    if (mCallSessionWindow != null)
                    {
                        CallSessionViewModel callSessionVM = (CallSessionViewModel)mCallSessionWindow.DataContext;
                        // Setting ShareAppSelectedItem before Action_SelectAppToShare matters,
                        // because the action shares whatever item is selected; category 0 is
                        // passed as the selection.
                        callSessionVM.ShareAppSelectedItem = new AppInfoManagedWrapped() { category = 0 }; 
                        callSessionVM.Action_SelectAppToShare();
                    }
                    else if(mContentOnlyWindow != null)
                    {
                        ContentOnlyViewModel contentOnlyVM = (ContentOnlyViewModel)mContentOnlyWindow.DataContext;
                        contentOnlyVM.ShareAppSelectedItem = new AppInfoManagedWrapped() { category = 0 };
                        contentOnlyVM.Action_SelectAppToShare();
                    }
                }
                else
                {
                    // stop share content
                    NemoServiceFactory.getNemoService()?.dualStreamStop(CallIndex, DualStreamModeManaged.DSMM_Auto, DualStreamTypeManaged.DSTM_Desktop);
                }

            }), null);
        }
        public void onAccessServerCaptionNotify(CaptionNotify caption)
        {
            log.Info("onAccessServerCaptionNotify  content:" + caption.content);
            // Each window is checked before queuing and again with ?. inside the lambda, because
            // the call window can be closed between the check and the dispatcher run; both windows
            // can receive the same caption.
            if (mCallSessionWindow != null)
            {
                Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                {
                    mCallSessionWindow?.OnCaptionNotify(caption);
                }), null);
            }
            if(mContentOnlyWindow != null)
            {
                Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                {
                    // The content-only path goes to ContentRecvVM from the locator, not to the
                    // window object.
                    Locator.ViewModelLocator.Instance.ContentRecvVM.OnCaptionNotify(caption);
                }), null);
            }
        }
        
        public void onAccessServerInDRCNotify(InDRCNotify inDRC)
        {
            log.Info("onAccessServerInDRCNotify ");
            Application.Current.Dispatcher.BeginInvoke((Action)(() =>
            {
                // Only the gain field of the in-DRC notice is used, passed to the service's audio
                // setting.
                NemoServiceFactory.getNemoService()?.setAudioInDRCParam(inDRC.gain);
            }), null);
        }

        public void onAccessServerDeltaTimeNotify(long deltaTime)
        {

            log.Info("onAccessServerDeltaTimeNotify deltaTime:" + deltaTime.ToString());
            Application.Current.Dispatcher.BeginInvoke((Action)(() =>
            {
                // The user profile's passwordExpireTime is shifted by deltaTime and written back
                // through the UserProfile property; e.g. 1000 plus a delta of 50 stores 1050.
                UserProfile profile = new UserProfile();
                profile = mUserProfile;
                profile.passwordExpireTime += deltaTime;
                UserProfile = profile;
                log.Info("onAccessServerDeltaTimeNotify PasswordEnhancementMode:" + VersionUtil.PasswordEnhancementMode.ToString()
                    + ", PasswordExpiredDays: " + DataManager.GetInstance().PasswordExpiredDays);
                // The countdown window opens only in password enhancement mode and when 1 to 15
                // days remain; e.g. 10 days opens it, while 0 or 16 do not.
                if (VersionUtil.PasswordEnhancementMode &&
                    DataManager.GetInstance().PasswordExpiredDays <= 15 &&
                    DataManager.GetInstance().PasswordExpiredDays > 0)
                {
                    OpenPasswordExpiredCountDownWindow();
                }
            }), null);
        }

        public void onAccessServerVoteSignature(ConfMgmtVoteSignature votesig)
        {
            log.Info("onAccessServerVoteSignature : " + JsonUtil.toJson(votesig));
            // CheckBeginInvokeOnUI runs the lambda at once when already on the UI thread and
            // otherwise queues it, unlike the BeginInvoke calls elsewhere, which always queue.
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                // VoteSig is stored before branching, so the stop path passes the latest signature
                // object to StopVote.
                VoteSig = votesig;
                if (votesig.stop)
                {
                    // Windows must be loaded as well as non-null to receive vote start or stop; a
                    // window still being created misses the event.
                    if (mCallSessionWindow != null && mCallSessionWindow.IsLoaded)
                    {
                        Locator.ViewModelLocator.Instance.CallSessionVM.StopVote(VoteSig);
                    }
                    if(mContentOnlyWindow != null && mContentOnlyWindow.IsLoaded)
                    {
                        Locator.ViewModelLocator.Instance.ContentRecvVM.StopVote(VoteSig);
                    }
                }
                else
                {
                    if (mCallSessionWindow != null && mCallSessionWindow.IsLoaded)
                    {
                        Locator.ViewModelLocator.Instance.CallSessionVM.StartVote(votesig);
                    }
                    if (mContentOnlyWindow != null && mContentOnlyWindow.IsLoaded)
                    {
                        Locator.ViewModelLocator.Instance.ContentRecvVM.StartVote(VoteSig);
                    }
                }
            });
        }

        public void onAccessServerVoteSignatureUser(ConfMgmtVoteSignatureUser user)
        {
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                // The user entry is stored in VoteUser even when no window is open, and each open
                // window's view model is then told about it.
                VoteUser = user;

                if (mCallSessionWindow != null)
                {
                    Locator.ViewModelLocator.Instance.CallSessionVM.VoteSignatureUser(user);
                }
                if (mContentOnlyWindow != null)
                {
                    Locator.ViewModelLocator.Instance.ContentRecvVM.VoteSignatureUser(user);
                }
            });
        }

        public void onAccessServerAnswerPublish(ConfMgmtAnswerPublish result)
        {
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                // The published answer is kept in AnswerPublish and forwarded to every open call
                // or content-only view model.
                AnswerPublish = result;

                if (mCallSessionWindow != null)
                {
                    Locator.ViewModelLocator.Instance.CallSessionVM.AnswerPublish(result);
                }
                if (mContentOnlyWindow != null)
                {
                    Locator.ViewModelLocator.Instance.ContentRecvVM.AnswerPublish(result);
                }
            });
        }

        public void onAccessServerCloseAnswerResult()
        {
            log.Info("onAccessServerCloseAnswerResult CloseQuizTipWindow");

            // The quiz status is reset on the calling thread right away, before the popup and quiz
            // windows are closed on the dispatcher.
            voteQuizStatus = VoteQuizStatus.none;

            Application.Current.Dispatcher.BeginInvoke((Action)(() =>
            {
                // The popup is closed, removed from the popup helper and nulled in that order, so
                // a later answer result cannot close the same popup twice.
                signAnswerPop?.Close();
                PopupNotifyHelper.GetInstance().RemoveItem(signAnswerPop);
                signAnswerPop = null;

                CloseQuizTipWindow();
                CloseQuizWindow();
            }), null);

        }

        public void onAccessServerHandDownNotify()
        {
            log.Info("onAccessServerHandDownNotify ");
            Application.Current.Dispatcher.BeginInvoke((Action)(() =>
            {
                // Hand-down is applied through the call-session view model with false, and only
                // while a call window exists.
                if (mCallSessionWindow != null)
                    Locator.ViewModelLocator.Instance.CallSessionVM.Action_HandsDownCmd(false);
            }), null);
        }

        public void onAccessServerValidateMailSuccessed()
        {
            log.Info("onAccessServerValidateMailSuccessed ");
            Application.Current.Dispatcher.BeginInvoke((Action)(() =>
            {
                // Mail validation success is passed to the main control window if it has been
                // created.
                if(mMainCtlWindow != null)
                    mMainCtlWindow.onAccessServerValidateMailSuccessed();
            }), null);
        }

        public void onAccessServerExpDateInfoUpdate(string expDate, int effectiveDays)
        {
        }
        public void onAccessServerUIStateNotify(string uiStateInfo)
        {
            log.Info("onAccessServerUIStateNotify  :" + uiStateInfo);
            Application.Current.Dispatcher.BeginInvoke((Action)(() =>
            {
                // The same JSON is deserialized twice, once as a string-to-bool map and once as a
                // string-to-string map; the as cast gives null when the result is not that
                // dictionary type, and the null check then skips that whole pass.
                Dictionary<string, bool> uiStateboolmap = JsonUtil.toObject(uiStateInfo, typeof(Dictionary<string, bool>)) as Dictionary<string, bool>;
                if (uiStateboolmap != null)
                {
                    // Each flag is copied only when its key is present, so keys absent from the
                    // message leave the current DataManager value unchanged.
                    if (uiStateboolmap.ContainsKey("showLive"))
                    {
                        DataManager.GetInstance().ShowLive = uiStateboolmap["showLive"];
                    }
                    if (uiStateboolmap.ContainsKey("showShareCenter"))
                    {
                        DataManager.GetInstance().ShowShareCenter = uiStateboolmap["showShareCenter"];
                    }
                    if (uiStateboolmap.ContainsKey("showJoinMeeting"))
                    {
                        DataManager.GetInstance().ShowJoinMeeting = uiStateboolmap["showJoinMeeting"];
                    }
                    if (uiStateboolmap.ContainsKey("showInviteMeeting"))
                    {
                        DataManager.GetInstance().ShowInviteMeeting = uiStateboolmap["showInviteMeeting"];
                    }
                    if (uiStateboolmap.ContainsKey("showHostMeeting"))
                    {
                        DataManager.GetInstance().ShowHostMeeting = uiStateboolmap["showHostMeeting"];
                    }
                    if (uiStateboolmap.ContainsKey("showScheduleMeeting"))
                    {
                        DataManager.GetInstance().ShowScheduleMeeting = uiStateboolmap["showScheduleMeeting"];
                    }
                    if (uiStateboolmap.ContainsKey("showCalendar"))
                    {
                    }
                    if (uiStateboolmap.ContainsKey("showRecordInCall"))
                    {
                        DataManager.GetInstance().ShowRecordInCall = uiStateboolmap["showRecordInCall"];
                    }
                    if (uiStateboolmap.ContainsKey("showInviteCall"))
                    {
                        DataManager.GetInstance().ShowInviteCall = uiStateboolmap["showInviteCall"];
                    }
                    if (uiStateboolmap.ContainsKey("showWhiteboard"))
                    {
                        DataManager.GetInstance().ShowWhiteboard = uiStateboolmap["showWhiteboard"];
                    }
                    if (uiStateboolmap.ContainsKey("showImageShare"))
                    {
                        DataManager.GetInstance().ShowImageShare = uiStateboolmap["showImageShare"];
                    }
                    if (uiStateboolmap.ContainsKey("showUserName"))
                    {
                        DataManager.GetInstance().ShowUserName = uiStateboolmap["showUserName"];
                    }
                    if (uiStateboolmap.ContainsKey("showPassword"))
                    {
                        DataManager.GetInstance().ShowPassword = uiStateboolmap["showPassword"];
                    }
                    if (uiStateboolmap.ContainsKey("showMailbox"))
                    {
                        DataManager.GetInstance().ShowMailbox = uiStateboolmap["showMailbox"];
                    }
                    if (uiStateboolmap.ContainsKey("enableChangeName"))
                    {
                        DataManager.GetInstance().EnableChangeName = uiStateboolmap["enableChangeName"];
                    }
                    if (uiStateboolmap.ContainsKey("enableChangePassword"))
                    {
                        DataManager.GetInstance().EnableChangePassword = uiStateboolmap["enableChangePassword"];
                    }
                    if (uiStateboolmap.ContainsKey("enableChangeMail"))
                    {
                        DataManager.GetInstance().EnableChangeMail = uiStateboolmap["enableChangeMail"];
                    }
                    if (uiStateboolmap.ContainsKey("enableCreateLive"))
                    {
                        DataManager.GetInstance().EnableCreateLive = uiStateboolmap["enableCreateLive"];
                    }
                    if (uiStateboolmap.ContainsKey("enableCreateMeeting"))
                    {
                        DataManager.GetInstance().EnableCreateMeeting = uiStateboolmap["enableCreateMeeting"];
                    }
                    if (uiStateboolmap.ContainsKey("enableHrRecord"))
                    {
                        DataManager.GetInstance().EnableHrRecord = uiStateboolmap["enableHrRecord"];
                    }
                }

                // The second pass reads the enterprise logo URL and name.
                Dictionary<string, string> uiStateStringmap = JsonUtil.toObject(uiStateInfo, typeof(Dictionary<string, string>)) as Dictionary<string, string>;
                if (uiStateStringmap != null)
                {
                    if (uiStateStringmap.ContainsKey("customizedEnterpriseLogo4Desktop"))
                    {
                        DataManager.GetInstance().CustomizedEnterpriseLogoUrl = uiStateStringmap["customizedEnterpriseLogo4Desktop"];
                    }
                    if (uiStateStringmap.ContainsKey("customizedEnterpriseName"))
                    {
                        DataManager.GetInstance().BusinessName = uiStateStringmap["customizedEnterpriseName"];
                    }
                }
            }), null);
        }

        public void onAccessServerPortExpireNotify()
        {
        }

        public void onAccessServerInspection(bool start, string inspectionid)
        {
        }

        public void onAccessServerHangUp()
        {
        }

        public void onAccessServerSwitchCamera()
        {
        }

        public void onAccessServerLayoutList(LayoutList list)
        {
            log.Info("onAccessServerLayoutList list:" + VellaLix.Utils.Common.JsonUtil.toJson(list));
            Application.Current.Dispatcher.BeginInvoke((Action)(() =>
            {
                Locator.ViewModelLocator.Instance.CallSessionVM.OnLayoutList(list);
            }), null);
        }
        #endregion

        #region IWinXYSDKCallbacks_impl
        public void onAiFaceRecv(AIParamManaged info)
        {
            // Each face box is appended to one log line as faceId, left, top, right, bottom,
            // tab-separated.
            string x = "onAiFaceRecv: " + info.participantId.ToString() + ", ";
            foreach(FacePositionInfo p in info.positionVec)
            {          
                x += string.Format("{0}, {1}, {2}, {3}, {4}\t", p.faceId, p.left ,p.top, p.right, p.bottom);
            }
            log.Info(x);

            // Flip
            if(IsLocalPreviewFlip && info.participantId == 0)
            {
                // FacePositionInfo is a reference type, so these edits change the objects inside
                // info.positionVec, and the dispatched update below sees the mirrored boxes.
                foreach(FacePositionInfo p in info.positionVec )
                {
                    int width = p.right - p.left;
                    p.right = (ushort)(10000 - p.left);
                    p.left = (ushort)(10000 - (width + p.left));
                }
            }

            Application.Current.Dispatcher.BeginInvoke((Action)(() =>
            {
                // An empty face list clears the AI popup for this call URI with index 0; any faces
                // update the AI parameters instead.
                if (info.positionVec == null || info.positionVec?.Length == 0)
                {
                    DataManager.GetInstance().ClearAiPopWindow(0, info.callUri);
                }
                else
                    DataManager.GetInstance().UpdateAiParam(info);
            }), null);
        }

        public void onAudioSinkRequested(SourceIDInfoManaged info)
        {
        }

        public void onAudioSourceRequested(SourceIDInfoManaged info)
        {
        }

        public void onBroadcastRecv(string info) {

        }

        public void onCallException(CallExceptionInfoManaged info)
        {
            // An SDK call exception is handled in one of three ways: as a call-state error when a
            // call window exists, as an anonymous-login error hint, or as a toast with a localized
            // message.
            log.Info("onCallException, callIndex: " + info.callIndex.ToString() + ", exception:" + info.exception);
            Application.Current.Dispatcher.BeginInvoke((Action)(() =>
            {
                if (mCallSessionWindow != null)
                {
                    // A synthetic CSM_Error state is built from the exception so the normal state
                    // handler onCallStateUpdated tears the call down the same way as an error
                    // reported by the call itself.
                    CallStateChangedInfoManaged call = new CallStateChangedInfoManaged();
                    call.callIndex = info.callIndex;
                    call.state = CallStateManaged.CSM_Error;
                    call.reason = info.exception;
                    onCallStateUpdated(call);
                }
                else if(mAnonymousLogin)
                {
                    SetAnonymousCallErrorHint(false);
                }
                else
                {
                    string strIndicationString = string.Empty;
                    try
                    {
                        // The exception text is used as a WPF resource key; FindResource throws
                        // when the key is absent, and the catch then falls back to the
                        // DefaultErrorTip resource.
                        strIndicationString = (string)Application.Current.FindResource(info.exception);
                    }
                    catch (Exception e)
                    {
                        log.Error("reset Resource: " + info.exception + " Not Found, Use Default" + e);
                        strIndicationString = (string)Application.Current.FindResource("DefaultErrorTip");
                    }
                    ShowNotfiytip(strIndicationString, 250, 3000, true);
                    // The ring is stopped after the toast so an incoming or outgoing ring does not
                    // keep playing once the call attempt has failed.
                    StopPlayRing();
                }
            }), null);
        }

        private void EnterAnnotationState()
        {
            // The annotation area starts from DataManager.RectAnotation; for an app share it is
            // replaced by the shared app's visible window area.
            System.Drawing.Rectangle Anrect = DataManager.GetInstance().RectAnotation;
            System.Windows.Rect rc = new System.Windows.Rect(Anrect.Left, Anrect.Top, Anrect.Width, Anrect.Height);
            if (currentShareCategory == (int)NemoDualStreamShareCategory.CATEGORY_APP)
            {
                var selectedApp = ShareAppSelectedItem.HAppMainWnd;
                System.Drawing.Rectangle shareArea = new System.Drawing.Rectangle();
                NemoServiceFactory.getNemoService()?.GetAppWindowVisibleArea(selectedApp, ref shareArea);
                IntPtr? hHostAppTopMostWnd = NemoServiceFactory.getNemoService()?.GetAppTopmostWindow(selectedApp);
                // Width and height are derived from the edges; e.g. Left 100, Right 900, Top 50,
                // Bottom 650 gives an 800 by 600 rect at (100, 50).
                rc = new System.Windows.Rect(shareArea.Left, shareArea.Top, shareArea.Right - shareArea.Left, shareArea.Bottom - shareArea.Top);

                //for teacher to control student screen with annotation
                WindowInteropHelper w = new WindowInteropHelper(AnnotationWindow);
                // When the shared app reports a topmost window, that handle becomes the annotation
                // window's Win32 owner, so the annotation overlay stays above the app it draws on.
                if(hHostAppTopMostWnd != null)
                {
                    w.Owner = (IntPtr)hHostAppTopMostWnd;
                }
            }

            AnnotationWindow.SetWindowSize(rc);
            // The window is sized to the rect first and then opened with the same width and height
            // truncated to int.
            OpenAnnotationWindow((int)rc.Width, (int)rc.Height, true);
        }

        public void onAnnotationStateChanged(AnnotationStateInfoManaged info)
        {
            // The state info is logged at Debug level as Base64 of its JSON.
            log.Debug("onAnnotationStateChanged,info:" + VellaLix.Utils.LogUtil.Base64Log(VellaLix.Utils.Common.JsonUtil.toJson(info)));
            Application.Current.Dispatcher.BeginInvoke((Action)(() =>
            {
            }), null);         
        }

        public void onAudioSinkReleased(SourceIDInfoManaged info)
        {
        }

        public void onAudioSourceReleased(SourceIDInfoManaged info)
        {
        }

        public void onCallEventReport(CallEventReportInfoManaged info)
        {
            log.Info(String.Format("onCallEventReport callEventType:{0},callIndex: {1} ,eventContent: {2}", info.callEventType, info.callIndex ,info.eventContent));
             Application.Current.Dispatcher.BeginInvoke((Action)(() =>
             {
                 // Call event reports only reach the call-session window; they are dropped when
                 // none exists.
                 if (mCallSessionWindow != null)
                     mCallSessionWindow.onCallEventReport(info);
             }), null);
        }

        public void onCallInvitation(IncomingCallInfoManaged info)
        {
            // The invitation is logged twice: a readable summary, then the full JSON of the info.
            log.Info("onCallInvitation callIndex: " + info.callIndex.ToString() + ",remote name: " + info.callInfo.remoteName + ",remote url: " + info.callInfo.remoteURI + ", peer type: " + info.callInfo.peerType.ToString());
            log.Info("onCallInvitation info:" + JsonUtil.toJson(info));

            Application.Current.Dispatcher.BeginInvoke((Action)(() =>
            {
                // An invitation that arrives while a call window still exists in Error or Idle
                // state is stored in MainControlWindow.Delay2RunAction instead of being handled
                // now; in every other case it is handled at once.
                if (mCallSessionWindow != null && 
                    (mCallState == CallStateManaged.CSM_Error || mCallState == CallStateManaged.CSM_Idle))
                {
                    MainControlWindow.Delay2RunAction = () =>
                    {
                        HandleCallInvite(info);
                    };
                }
                else
                {	
                    HandleCallInvite(info);
                }
            }), null);
        }

        private void HandleCallInvite(IncomingCallInfoManaged info)
        {
            // A new CallSession is built from the SDK call info and index and marked as a
            // point-to-point call rather than a conference call.
            CallSession call = new CallSession(info.callInfo, info.callIndex);
            call.mIsConfCall = false;

            IsIncomingCall = true;
            call.mCallInfoManaged = info.callInfo;

            // Invitation from Soft phone does not indicate "Switch camera"
            if (info.callInfo.remoteURI.Contains("SOFT") || info.callInfo.remoteURI.Contains("DESK"))
            {
                mSoftCallInvitation = true;
            }
            onCallInvitation_priv(call);
        }
        public void onCallMsgSendRequest(byte[] info, bool isSurv)
        {
        }

        public void onCallReplace(CallReplaceInfoManaged info)
        {
            // A call replace rewrites the active session in place with the new remote URI, mode,
            // meeting ID and common string, then asks the REST service for the new call's URL
            // info.
            log.Info(String.Format("onCallReplace newRemoteUri: {0},callIndex: {1}, callMode: {2}", info.newRemoteUri, info.callIndex, info.callMode));
            Application.Current.Dispatcher.BeginInvoke((Action)(() =>
            {
                // Any ring still playing from the original invitation is stopped before the
                // session is rewritten.
                StopPlayRing();
                CallSession call = DataManager.GetInstance().ActiveCallSession;
                if (call != null)
                {

                    // Modify old call session.. 
                    call.mCallIndex = info.oldCallIndex;

                    // ParseCommonStr is called only when the session has SDK call info; without it
                    // the fields cannot be updated and only an error is logged, but the rest of
                    // the replace still runs.
                    if (call.mCallInfoManaged != null)
                    {
                        call.mCallInfoManaged.callMode = info.callMode;
                        call.mCallInfoManaged.remoteURI = info.newRemoteUri;
                        call.mCallInfoManaged.vcNumber = info.vcNmuber;
                        call.mCallInfoManaged.meetingId = info.newMeetingId;
                        call.mCallInfoManaged.commonStr = info.commonStr;
                        ParseCommonStr(info.commonStr);
                    }
                    else
                    {
                        log.Error("onCallReplace, mCallInfoManaged of active call is null.");
                    }
                    // The soft-phone flag is consumed here, reset to false, and the call-session
                    // view model switches to the forbidden meeting-manager button, an unknown
                    // device type and a recomputed record-button state.
                    if (mSoftCallInvitation)
                    {
                        mSoftCallInvitation = false;
                        Locator.ViewModelLocator.Instance.CallSessionVM.MeetingMgrBtnVisible = Visibility.Collapsed;
                        Locator.ViewModelLocator.Instance.CallSessionVM.MeetingMgrForbiddenBtn = Visibility.Visible;
                        Locator.ViewModelLocator.Instance.CallSessionVM.DeviceType = EDeviceType.EDTUnknown;
                        Locator.ViewModelLocator.Instance.CallSessionVM.AdjustRecordBtnVisibility();
                    }

                    // The UI-wide CallIndex follows the session's index so later service calls
                    // that use CallIndex, such as dualStreamStop, address the same call.
                    CallIndex = info.oldCallIndex;
                    // Save call session to data manager
                    DataManager.GetInstance().ActiveCallSession = call;

                    // The call session mode will get from rest API callback
                    CallSessionMode = UICallSessionMode.CallOnly; //demo setting.

                    // When operator fill in a VC Room ID, the callUri will be empty.
                    if (info.vcNmuber != null && info.vcNmuber != string.Empty && info.vcNmuber.Length > 0)
                        NemoServiceFactory.getNemoService()?.restGetCallUrlInfo(info.vcNmuber, null);
                    else
                        // For desktop share control, the remote uri will send in info
                        NemoServiceFactory.getNemoService()?.restGetIncomingCallUrlInfo(info.newRemoteUri,true);

                    if (mCallSessionWindow != null)
                    {
                        // A minimized call window is restored through its view model's
                        // WindowState, so the replaced call becomes visible.
                        if (mCallSessionWindow.WindowState == WindowState.Minimized)
                        {
                            Locator.ViewModelLocator.Instance.CallSessionVM.WindowState = WindowState.Normal;
                        }
                    }
                }
                else
                {
                    // Without an active session nothing is updated and no REST lookup is made.
                    log.Error("onCallReplace, can not find active call.");
                }
            }), null);
        }

 

        #endregion




    }
}
