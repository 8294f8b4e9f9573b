/*
 * Handles results that arrive from the REST API, the native call service, the access server and
 * the annotation channel. It also keeps the application's windows as lazily created single
 * instances. Most callbacks post their work to the WPF dispatcher with BeginInvoke, then update
 * the DataManager singleton or the local settings store, or pass the result on to whichever window
 * is open. Login results reach the LoginViewModel through the DataContext of the mLoginWindow
 * field, and main-window results go through the MainControlWindow property. The window getters
 * build their window on first use, and some rebuild it after it reports closed. A few getters pick
 * a constructor flag from the call or content-only windows that exist at that moment.
 */
using log4net;
using NemoClient.Controls;
using NemoClient.Locator;
using NemoClient.View;
using NemoClient.View.CallWindows;
using NemoClient.View.Utils;
using NemoClient.ViewModel;
using VellaLix.Module.DataCenter;
using VellaLix.Module.Log;
using VellaLix.Module.RestAPI;
using VellaLix.Module.WebSocket;
using VellaLix.Service;
using VellaLix.Service.Types;
using VellaLix.Utils;
using VellaLix.Utils.Common;
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows.Media.Animation;
using WinXYSDK;
using static NemoClient.View.AnnotationWindow;
using static NemoClient.ViewModel.DataManager;
using static NemoClient.ViewModel.LoginViewModel;

namespace NemoClient
{
    internal partial class AppUIState :
        INemoServiceObserver,
        INativeMediaCallbacks,
        ILogUploaderCallbacks,
        IRestAPICallBacks,
        IDatabaseMgrCallbacks,
        IAccessMgrCallbacks,
        IWinXYSDKCallbacks,
        IWhiteboardMgrCallbacks,
        IAnnotationMgrCallbacks,
        IWinNetToolCallbacks
    {
        private void UpdateEnterpriseConfig(EnterpriseConfig config)
        {
            // A null config leaves the enterprise config already stored in place, so only non-null
            // results replace it.
            if (config != null)
            {
                getIntance().EnterpriseConfig = config;
            }
        }


        #region //RestApi 无码登录相关回调

        /// <summary>
        /// The status is always written to the local string database. It reaches
        /// DataManager.AccountStatus only when local settings exist and password-expiry handling is
        /// turned on, so anything bound to that property sees no change otherwise.
        /// </summary>
        private void UpdateAccountStatus(String indentity, AccountStatus status)
        {
            StringDbManager.GetInstance().UpdateAccountStatus(indentity, status);
            if (localSetting != null && localSetting.isNeedHandlePwdExpire)
            {
                DataManager.GetInstance().AccountStatus = status;
            }
        }

        /// <summary>
        /// The stored EnhancePwdConfigSource says which flow asked for the password-strength
        /// config, and it picks the window opened here. SettingPage or PasswordWillExpire opens the
        /// modify window. PasswordPolicy or PasswordExpired opens the reset window, and ForgotPwd
        /// opens the forgot-password view. With None, only the strength flag is stored. The work
        /// runs on the dispatcher because it sets UI-bound state and opens windows.
        /// </summary>
        public void onRestEnhancePasswordConfig(bool enhance)
        {
            log.Info(string.Format("onRestEnhancePasswordConfig, results:{0}", enhance));
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(()=>
            {
                // The flag is set before any branch below runs, so it is updated even when the
                // source is None and no window opens.
                DataManager.GetInstance().IsStrongPasswordMode = enhance;
                if (EnhancePwdConfigSource != EnhancePwdConfigSource.None)
                {
                    if (EnhancePwdConfigSource == EnhancePwdConfigSource.SettingPage ||
                    EnhancePwdConfigSource == EnhancePwdConfigSource.PasswordWillExpire)
                    {
                        // The argument is true only for SettingPage; a PasswordWillExpire source
                        // opens the same window with false.
                        OpenPasswordModifyWindow(EnhancePwdConfigSource == EnhancePwdConfigSource.SettingPage);
                    }
                    if (EnhancePwdConfigSource == EnhancePwdConfigSource.PasswordPolicy ||
                        EnhancePwdConfigSource == EnhancePwdConfigSource.PasswordExpired)
                    {
                        // The strength flag is passed on to the reset window. The last argument is
                        // true only when the request came from an expired password, not from the
                        // password policy.
                        LoginWindow.ShowResetPasswordWindow(1, enhance, EnhancePwdConfigSource == EnhancePwdConfigSource.PasswordExpired);
                    }
                    if (EnhancePwdConfigSource == EnhancePwdConfigSource.ForgotPwd)
                    {
                        LoginWindow.ShowForgotPwdInputNewPwdView(enhance);
                    }
                }
            }), new object[0]);
        }

        /// <summary>
        /// The flag is stored on the calling thread, with no dispatcher hop, unlike most callbacks
        /// here.
        /// </summary>
        public void onRestBaseInfo(bool virtualCellPhone)
        {
            IsVirtualCellPhone = virtualCellPhone;
        }

        /// <summary>
        /// On success the info is cached, and the time of this refresh is written into the local
        /// settings and persisted. Any other result keeps the earlier info and timestamp unchanged.
        /// </summary>
        public void onRestMakeCallBaseInfo(MakeCallBaseInfo info, RestAPIResults results)
        {
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(delegate ()
            {
                if (results == RestAPIResults.NoError)
                {
                    MakeCallBaseInfo = info;

                    // The timestamp is set before UpdateLocalSetting so that the stored settings
                    // include it.
                    mLocalSetting.LastUpdateMakeCallBaseInfoTime = DateTimeUtil.CurrentTimeStamp();
                    StringDbManager.GetInstance().UpdateLocalSetting();
                }
            }), new object[0]);
        }

        /// <summary>
        /// The result code is not checked. DataManager and then the main window, if one is held,
        /// both receive the response whatever the result.
        /// </summary>
        public void onRestCallHistoryResult(object response, RestAPIResults result)
        {
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(delegate ()
            {
                DataManager.GetInstance().onUpdateCallhistory(response);
                // The field is used rather than MainControlWindow so that a history update never
                // creates a main window.
                mMainCtlWindow?.callHistoryUpdate(response);
            }), new object[0]);
        }

        /// <summary>
        /// HistoryDisplayname holds the name to fall back to if the save is rejected. On failure
        /// the display name is rolled back to it, or to the profile name when it is empty. On
        /// success it is cleared.
        /// </summary>
        public void onRestSaveDisplayName(RestAPIResults result, bool isManualSet = false)
        {
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(delegate ()
            {
                //如果修改失败，不在再显示Loading画面
                if (result != RestAPIResults.NoError)
                {
                    System.Windows.Controls.Control controlHint = null;

                    // The warning is shown only when the administrator forbids name changes and
                    // the user typed the name. Other failures roll back without a hint.
                    if ((result == RestAPIResults.AdministratorForbidChangeDisplayName) && isManualSet)
                    {
                        // The hint is anchored to the DisplayName text box when the general
                        // settings page is showing, and to the main window otherwise. If the text
                        // box isn't found, the null-conditional chain leaves controlHint null.
                        if (MainWindowLabel == MainWindowRoute.SettingsPage && SetPageLabel == SetPageRoute.SetGereralPage)
                        {
                            controlHint = AppUtils.FindChild<System.Windows.Controls.TextBox>(MainControlWindow, "DisplayNameTB")?.FirstOrDefault();
                        }
                        else
                        {
                            controlHint = MainControlWindow;
                        }
                        string messageString = (string)System.Windows.Application.Current.FindResource("AdministratorForbidChangeName");
                        ShowNotfiytip(messageString, 250, 3000, true, controlHint);
                    }

                    // The main window reloads the old name even when HistoryDisplayname is empty.
                    mMainCtlWindow?.ReloadDisplayname(HistoryDisplayname);
                    if (!string.IsNullOrEmpty(HistoryDisplayname))
                    {
                        DisplayName = HistoryDisplayname;
                        NemoServiceFactory.getNemoService()?.setDisplayName(DisplayName);
                    }
                    else
                    {
                        // With no saved name, the service gets the profile's display name, or null
                        // when UserProfile is null.
                        NemoServiceFactory.getNemoService()?.setDisplayName(UserProfile?.displayName);
                    }
                }
                else
                {
                    HistoryDisplayname = string.Empty;
                }

            }), new object[0]);
        }

        #endregion

        #region LocalIMProcess webclient recv process local nemoVideo的交互
        /// <summary>
        /// Only info from the participant that is currently sending content is used. The annotation
        /// rect is recomputed only when that source's original size changes.
        /// </summary>
        public void onVideoStreamInfo(VideoStreamInfoManagedAnnotation info)
        {
            // CurContentSendPid is read here for the log on the calling thread, and read again on
            // the dispatcher for the check.
            log.Info($"AppUIstate onVideoStreamInfo:{JsonUtil.toJson(info)},CurContentSendPid:{DataManager.GetInstance().CurContentSendPid}");
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(delegate ()
            {
                if (info.participantId == DataManager.GetInstance().CurContentSendPid)
                {
                    // When mAnnotationInfo is null, both comparisons are against null and are
                    // true, so the first matching info is always stored. For example, 1920x1080
                    // followed by 1920x1080 does nothing the second time, but 1280x720 triggers an
                    // update.
                    if (info.originalHeight != mAnnotationInfo?.originalHeight ||
                       info.originalWidth != mAnnotationInfo?.originalWidth)
                    {
                        mAnnotationInfo = info;

                        ViewModelLocator.Instance.CallSessionVM.UpdateAnnotationRect();
                    }
                }
            }), new object[0]);
        }

        public void onInformation(int callIndex, string info)
        {
            // The info string is JSON. A null result from the parse skips the whole update.
            Information psInfo = (Information)JsonUtil.toObject(info, typeof(Information));

            if (psInfo != null)
            {
                // The name field carries Base64 of UTF-8 bytes and is decoded before dispatch. A
                // name that isn't valid Base64 makes Convert throw out of this method before
                // anything is posted.
                psInfo.name = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(psInfo.name));
                System.Windows.Application.Current.Dispatcher.BeginInvoke(
                new Action(delegate ()
                {
                    ViewModelLocator.Instance.CallSessionVM.OnInformation(callIndex, psInfo);
                }), new object[0]);
            }
        }

        #endregion

        #region RestApi回调
        /// <summary>
        /// MainControlWindow creates a new main window if none exists or the current one has
        /// closed, so this result always has a receiver.
        /// </summary>
        public void onRestVodFolderInfoResult(object response, RestAPIResults result)
        {
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(delegate ()
            {
                MainControlWindow.onRestVodFolderInfoResult(response, result);
            }), new object[0]);
        }

        /// <summary>
        /// Only the mLoginWindow field is used, not the LoginWindow property, so a QR result never
        /// opens a login window. With no window the result is dropped.
        /// </summary>
        public void onRestLoginQRinfo( LoginQRInfo buf, RestAPIResults result )
        {
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(delegate ()
            {
                if (mLoginWindow != null)
                {
                    ((LoginViewModel)((System.Windows.FrameworkElement)mLoginWindow).DataContext).onLoginQRinfoResult(buf, result);
                }
            }), new object[0]);
        }

        /// <summary>
        /// Like the QR info callback, the status goes to the login view model only while a login
        /// window is held.
        /// </summary>
        public void onRestLoginQRCodeStatus( LoginQRstatus lqr, RestAPIResults result )
        {
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(delegate ()
            {
                if (mLoginWindow != null)
                {
                    ((LoginViewModel)((System.Windows.FrameworkElement)mLoginWindow).DataContext).onLoginQRCodeStatus(lqr, result);
                }
            }), new object[0]);
        }
        /// <summary>
        /// Success is passed to the login view model only while a login window is held.
        /// </summary>
        public void OnRestQRloginSuccessful()
        {
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(delegate ()
            {
                if (mLoginWindow != null)
                {
                    ((LoginViewModel)((System.Windows.FrameworkElement)mLoginWindow).DataContext).OnRestQRloginSuccessful();
                }
            }), new object[0]);
        }
        /// <summary>
        /// Tickets are stored only on success with a non-null response. They are written into the
        /// LoginVM's QR config, and that config is passed to the service. The result then goes to
        /// the login window in every case, failures included.
        /// </summary>
        public void onRestQRAutoLoginRefreshToken( ScanLoginTickets response, RestAPIResults result )
        {
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(delegate ()
            {
                if (response != null)
                {
                    if (result == RestAPIResults.NoError)
                    {
                        if (response != null)
                        {
                            DBQRloginConfig config = ViewModelLocator.Instance.LoginVM.QRscanloginConfig;
                            config.tickets = response;
                            NemoServiceFactory.getNemoService()?.updateQRloginConfig(config);
                        }

                    }
                }

                if (mLoginWindow != null)
                {
                    ((LoginViewModel)((System.Windows.FrameworkElement)mLoginWindow).DataContext).onLoginResult(result);
                }
            }), new object[0]);
        }
        /// <summary>
        /// On success the event list is cleared and rebuilt from the response, so it mirrors only
        /// the latest schedule. A null events list leaves it empty. A failed result keeps the
        /// previous list.
        /// </summary>
        public void onRestSchedule(ScheduleResponse scheduleData, RestAPIResults result)
        {
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(delegate ()
            {
                if (result == RestAPIResults.NoError)
                {
                    DataManager.GetInstance().EventTypeList.Clear();
                    if (scheduleData.content.events != null)
                    {
                        foreach (ScheduleEvent i in scheduleData.content.events)
                        {
                            // Each server event is copied field by field into a
                            // DataManager.EventType. The start and end times are cast to long.
                            DataManager.EventType evt = new DataManager.EventType();
                            evt.eventId = i.id;
                            evt.eventRepeatType = i.eventRepeatType;
                            evt.beginTime = (long)i.starttime;
                            evt.endTime = (long)i.endtime;
                            evt.dialNumber = i.dialnumber;
                            evt.eventname = i.text;
                            evt.channelId = i.cnf_channel_id;
                            evt.extendMeetingDto = i.extendMeetingDto;
                            DataManager.GetInstance().EventTypeList.Add(evt);
                        }
                    }
                }
            }), new object[0]);
        }

        public void onRestModifyCloudMeetingResponse(RestAPIResults result)
        {

        }

        /// <summary>
        /// The view model is reached through an as-cast on a null-conditional chain, so no login
        /// window, or a DataContext of another type, skips the update.
        /// </summary>
        public void onNetWorkisAvailable()
        {
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(delegate ()
            {
                var loginViewModel = ((System.Windows.FrameworkElement)mLoginWindow)?.DataContext as NemoClient.ViewModel.LoginViewModel;
                loginViewModel?.UpdateNetworkState(true);
            }), new object[0]);
        }

        public void onRestGetNemoRoomDeviceInfo(object response, RestAPIResults results)
        {
            return;
        }
        #endregion
        public void onWhiteboardNotifyRecved(NotifyRecvedCommandMetaData data)
        {
            return;
        }

        /// <summary>
        /// The domain response is passed on only if a login window exists.
        /// </summary>
        public void onEnterpriseDomainResponse(string buf, RestAPIResults result)
        {
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(delegate ()
            {
                mLoginWindow?.onEnterpriseDomainResponse(buf,result);
            }), new object[0]);
        }


        /// <summary>
        /// A positive integer in buf turns face recognition on, both in the service's JSON config
        /// and in DataManager.ShowFaceDetect. Anything else turns it off, including zero,
        /// negatives, non-numeric text, empty and null. For example "3" enables it, while "0" or
        /// "yes" disables it.
        /// </summary>
        public void onRestFaceDetectAbility(string buf, RestAPIResults results)
        {
            log.Info("onRestFaceDetectAbility results: " + results.ToString());

            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(delegate ()
            {
                {
                    int result = 0;
                    if (int.TryParse(buf, out result) && result > 0)
                    {
                        NemoServiceFactory.getNemoService()?.SetJsonConfig("{\"enableFaceRecognize\":\"True\"}");
                        DataManager.GetInstance().ShowFaceDetect = true;
                    }
                    else
                    {
                        NemoServiceFactory.getNemoService()?.SetJsonConfig("{\"enableFaceRecognize\":\"False\"}");
                        DataManager.GetInstance().ShowFaceDetect = false;
                    }
                }
            }), new object[0]);
        }


        public void onRestEduCreateLiveResult(object resp, RestAPIResults result)
        {
            return;
        }


        public void onRestEduLiveControlResult(object resp, RestAPIResults result)
        {
            return;
        }

        /// <summary>
        /// The code-request result is passed on only while a login window is held.
        /// </summary>
        public void onGetAnonymousVerficationCodeResult(RestAPIResults result)
        {
            log.Info("onGetAnonymousVerficationCodeResult RestAPIResults: " + result.ToString());

            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(delegate ()
            {
                {
                    if (mLoginWindow != null)
                        mLoginWindow?.onRestGetAnonymousVerficationCodeResult(result);
                }
            }), new object[0]);
        }
        #region 告警通知回调

        /// <summary>
        /// The JSON is parsed, and a non-empty displayName is applied to this class, to DataManager
        /// and to the service on the calling thread. Only the main-window reload is posted to the
        /// dispatcher. The try block logs and swallows parse or update errors, but it does not
        /// cover the posted reload, which runs later.
        /// </summary>
        public void onAccessServerUserinfoUpdate(string content)
        {
            try
            {
                log.Info("onAccessServerUserinfoUpdate,content:" + content);
                NotificationUserinfo ui = (NotificationUserinfo)JsonUtil.toObject(content, typeof(NotificationUserinfo));
                if (ui != null)
                {
                    if (!string.IsNullOrEmpty(ui?.displayName))
                    {
                        DisplayName = ui?.displayName;
                        DataManager DataMgr = ViewModelLocator.Instance.DataMgr;
                        DataMgr.UserDisplayName = DisplayName;
                        NemoServiceFactory.getNemoService()?.setDisplayName(DisplayName);
                        System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(delegate ()
                        {
                            mMainCtlWindow?.ReloadDisplayname(DisplayName);
                        }), new object[0]);
                    }
                }
            }
            catch (Exception e)
            {
                log.Error("onAccessServerUserinfoUpdate, e: " + e.ToString());
            }
        }

        /// <summary>
        /// The IM status goes to whichever of the call session and content send windows exist. The
        /// fields are used, so neither window is created.
        /// </summary>
        public void onIMStatusChanged(String status)
        {
            log.Info($"onIMStatusChanged status:{status}");
            System.Windows.Application.Current.Dispatcher.BeginInvoke(
                new Action(delegate ()
                {
                    mCallSessionWindow?.onIMStatusChanged(status);
                    mContentSendWindow?.onIMStatusChanged(status);
                }), new object[0]);
        }
        #endregion

        /// <summary>
        /// Join and leave reminders are shown only during audio-video calls. A null object, or any
        /// other call type, is ignored.
        /// </summary>
        public void onInOutReminder(InOutReminderManaged inOutObj)
        {
            System.Windows.Application.Current.Dispatcher.BeginInvoke(
                new Action(delegate ()
                {
                    if (inOutObj != null && CallType == UIDialType.AudioVideo)
                    {
                        mCallSessionWindow?.onInOutReminder(inOutObj);
                    }
                }), new object[0]);
        }

        /// <summary>
        /// The info is logged as JSON before the notify window is opened on the dispatcher.
        /// </summary>
        public void OnNeedChangeCallMode(CallModeInfoManaged info)
        {
            log.Info("OnNeedChangeCallMode,info:" + JsonUtil.toJson(info));
            System.Windows.Application.Current.Dispatcher.BeginInvoke(
            new Action(delegate ()
            {
                OpenNotifyWindow(info);
            }), new object[0]);
        }

        #region RestApi回调

        public void onRestGetDepartmentTree(object resp, RestAPIResults result)
        {
            return;
        }

        public void onRestGetMember(object resp, RestAPIResults result)
        {
            return;
        }

        public void onRestGetPairedMemberByUserIdResult(object resp, RestAPIResults result)
        {
        }

        public void onRestAddPairedMemberResult(object resp, RestAPIResults result)
        {
        }

        public void onRestDeletePairedMemberResult(object resp, RestAPIResults result)
        {
        }

        public void onRestQuikClassesResult(object resp, RestAPIResults result)
        {
        }

        public void onRestInvite2ClassResult(object resp, RestAPIResults result)
        {
        }

        public void onRestFindCurCmaeraVersion(object resp, RestAPIResults result)
        {
        }

        public void onRestUploadCameraUpgradeFile(object resp, RestAPIResults result)
        {
        }

        public void onRestUpgradeCameraVersion(CameraVersionResponse version, RestAPIResults result)
        {
        }

        /// <summary>
        /// Null data is ignored. Otherwise the main window, created if needed, gets the new
        /// scheduled-call rule.
        /// </summary>
        public void onOnlyAllowScheduledcall(MeetingRoomScheduledCallData meetingroomsData)
        {
            log.Info("onOnlyAllowScheduledcall");
            if (meetingroomsData != null)
            {
                System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(delegate ()
                {
                    MainControlWindow.onAllowScheduledCallChanged(meetingroomsData);
                }), new object[0]);
            }
        }

        /// <summary>
        /// Only a failed change is acted on, by posting a restore of the conference config buttons
        /// on the main window. Success needs no work here.
        /// </summary>
        public void onRestModifyConferenceConfig(RestAPIResults result)
        {
            if (result != RestAPIResults.NoError)
            {
                //恢复按钮状态
                System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(delegate ()
                {
                    MainControlWindow.OnRestoreConferenceConfig();
                }), new object[0]);
            }
        }

        /// <summary>
        /// This asks the service for all multi-config sections for the current user, stamped with
        /// the current time. No dispatcher is used because it only calls the service, and a null
        /// UserProfile passes a null key.
        /// </summary>
        public void onUpdateAggregateInterface()
        {
            long TimeStamp = DateTimeUtil.CurrentTimeStamp();
            NemoServiceFactory.getNemoService()?.restGetMultiConfig(UserProfile?.identityKey, TimeStamp, "all");
        }
        #endregion
        internal void popupNotify(object msgString, MediaFileShareViewModel mediaFileShareViewModel, int v1, int v2, object p) {}

        public ScheduledEvent ScheduledEvent
        {
            get
            {
                return mScheduledEvent;
            }
            set
            {
                mScheduledEvent = value;
            }
        }

        public CloudMeetingRoom CloudMeetingRoom
        {
            get
            {
                return mCloudMeetingRoom;
            }
            set
            {
                mCloudMeetingRoom = value;
                // The value must not be null, because its meetingNumber is read to request the
                // cloud meeting number right after it is stored.
                NemoServiceFactory.getNemoService()?.restGetcloudMeetingNum(mCloudMeetingRoom.meetingNumber);
            }
        }
        public DBAppSettingsInfo AppSettingsInfo
        {
            get
            {
                return mAppSettngsInfo;
            }
            // Each assignment is persisted through the service's app-settings update.
            set
            {
                mAppSettngsInfo = value;
                NemoServiceFactory.getNemoService()?.dbUpdateAppSettings(mAppSettngsInfo);
            }
        }

        public DBAppSettingsInfo AppsettingsHistory
        {
            get
            {
                return mAppSettinsHistoryInfo;
            }
            // The value must not be null. Its userId is overwritten with "1" before it is
            // persisted, so the history record is stored under that id whatever the caller set.
            set
            {
                mAppSettinsHistoryInfo = value;
                mAppSettinsHistoryInfo.userId = "1";
                NemoServiceFactory.getNemoService()?.dbUpdateAppSettings(mAppSettinsHistoryInfo);
            }
        }


        public CommonDebugConfig CommonDebugConfig
        {
            get
            {
                return mCommonDebugConfig;
            }
            set
            {
                mCommonDebugConfig = value;
            }
        }

        public bool MandatoryUpgrade
        {
            get
            {
                return mandatoryUpgrade;
            }
        }

        /// <summary>
        /// The window is rebuilt once it reports closed, because a closed WPF window cannot be
        /// shown again. Getters without an IsClosed check keep their first instance for the life of
        /// this object.
        /// </summary>
        public LoginWindow LoginWindow
        {
            get
            {
                if (mLoginWindow == null || mLoginWindow.IsClosed)
                {
                    mLoginWindow = new LoginWindow();
                }
                return mLoginWindow;
            }
        }

        public ProxySetWindow ProxySetWindow
        {
            get
            {
                if (mProxySetWindow == null)
                {
                    mProxySetWindow = new ProxySetWindow();
                }
                return mProxySetWindow;
            }
        }

        /// <summary>
        /// Closure is tracked by the window's mIsClosed field, and a closed main window is replaced
        /// with a fresh one.
        /// </summary>
        public MainWindow MainControlWindow
        {
            get
            {
                if (mMainCtlWindow == null || mMainCtlWindow.mIsClosed)
                {
                    mMainCtlWindow = new MainWindow();
                }
                return mMainCtlWindow;
            }
        }

        /// <summary>
        /// Like the login window, the upload popup is rebuilt after it closes.
        /// </summary>
        public PopupUpload PopUploadUC
        {
            get
            {
                if (mPopUpload == null || mPopUpload.IsClosed )
                {
                    mPopUpload = new PopupUpload();
                }
                return mPopUpload;
            }
        }

        public MeetingManagerWindow MeetingManagerWindow
        {
            get
            {
                if (mMeetingManagerWindow == null)
                {
                    mMeetingManagerWindow = new MeetingManagerWindow();
                }
                return mMeetingManagerWindow;
            }
        }

        /// <summary>
        /// This checks IsLoaded and never creates the window, so it is false before the first use
        /// of MeetingManagerWindow.
        /// </summary>
        public bool isMeetingManagerShowing
        {
            get
            {
                return mMeetingManagerWindow != null && mMeetingManagerWindow.IsLoaded;
            }
        }

        public CallSessionWindow CallSessionWindow
        {
            get
            {
                if (mCallSessionWindow == null)
                {
                    mCallSessionWindow = new CallSessionWindow();
                }

                return mCallSessionWindow;
            }
        }

        public RegistrationWindow RegistrationWindow
        {
            get
            {
                if ( mRegistrationWindow == null)
                {
                    mRegistrationWindow = new RegistrationWindow();
                }

                return mRegistrationWindow;
            }
        }

        public QuizTipWindow QuizTipWindow
        {
            get
            {
                if ( mQuizTipWindow == null )
                {
                    mQuizTipWindow = new QuizTipWindow();
                }

                return mQuizTipWindow;
            }
        }


        public QuizWindow QuizWindow
        {
            get
            {
                if ( mQuizWindow == null )
                {
                    mQuizWindow = new QuizWindow();
                }

                return mQuizWindow;
            }
        }

        private CallStatisticWindow CallStatisticWindow
        {
            get
            {
                if (mCallStatisticWindow == null)
                {
                    mCallStatisticWindow = new CallStatisticWindow();
                }
                return mCallStatisticWindow;
            }
        }

        /// <summary>
        /// The lock keeps two threads from both creating a window. A call window that is loaded,
        /// outside a content-only call, gets a window built with false. A loaded content-only
        /// window gets one built with true. Otherwise this returns null, and later calls try again.
        /// The stack trace is logged to show which path asked for the window.
        /// </summary>
        public ContentSendWindow CaptureContentWindow
        {
            get
            {
                lock (ChildwindowlockObj)
                {
                    if (mContentSendWindow == null)
                    {
                        if (mCallSessionWindow != null && mCallSessionWindow.IsLoaded && CallType!=UIDialType.ContentOnly)
                        {
                            log.Debug(string.Format("new ContentSendWindow: {0}",new StackTrace()));
                            mContentSendWindow = new ContentSendWindow(false);
                        }
                        else if (mContentOnlyWindow != null && mContentOnlyWindow.IsLoaded)
                        {
                            log.Debug(string.Format("new ContentSendWindow,para---->true: {0}",new StackTrace()));
                            mContentSendWindow = new ContentSendWindow(true);
                        }
                    }
                }
                // The field is read after the lock is released, and an existing window is returned
                // as is, even if the call state has changed.
                return mContentSendWindow;
            }
        }

        private ContentOnlyWindow ContentOnlyWindow
        {
            get
            {
                if (mContentOnlyWindow == null)
                {
                    mContentOnlyWindow = new ContentOnlyWindow();
                }
                return mContentOnlyWindow;
            }
        }

        public UpgradeWindow UpgradeWindow
        {
            get
            {
                if (mUpgradeWindow == null)
                {
                    mUpgradeWindow = new UpgradeWindow();
                }
                return mUpgradeWindow;
            }
        }

        public HostLiveWindow HostLiveWindow
        {
            get
            {
                if (mHostLiveWindow == null)
                {
                    mHostLiveWindow = new HostLiveWindow();
                }
                return mHostLiveWindow;
            }
        }

        public ShareCenterPlayWindow ShareCenterPlayWindow
        {
            get
            {
                if (mShareCenterPlayWindow == null)
                {
                    mShareCenterPlayWindow = new ShareCenterPlayWindow();
                }
                return mShareCenterPlayWindow;
            }
        }

        public SettingWindow SettingWindow
        {
            get
            {
                if (mSettingWindow == null)
                {
                    mSettingWindow = new SettingWindow();
                }
                return mSettingWindow;
            }
        }

        public DTMFWindow DTMFWindow
        {
            get
            {
                if (mDTMFWindow == null)
                {
                    mDTMFWindow = new DTMFWindow();
                }
                return mDTMFWindow;
            }
        }

        /// <summary>
        /// The setter lets callers clear or replace the held window. The getter still rebuilds it
        /// when it is null or closed.
        /// </summary>
        public InviteCallWindow InviteCall
        {
            get
            {
                if (mInviteCallWindow == null || mInviteCallWindow.IsClosed)
                {
                    mInviteCallWindow = new InviteCallWindow();
                }
                return mInviteCallWindow;
            }
            set
            {
                mInviteCallWindow = value;
            }
        }

        public FeccOpWindow FECCWindow
        {
            get
            {
                if (mFeccWindow == null)
                {
                    mFeccWindow = new FeccOpWindow();
                }

                return mFeccWindow;
            }
        }

        /// <summary>
        /// Unlike CaptureContentWindow, the flag is chosen by whether the windows exist, not
        /// whether they are loaded. A call session window wins over a content-only window, and with
        /// neither this returns null.
        /// </summary>
        public ShareContentWindow ShareContenWindow
        {
            get
            {
                if (mShareContentWindow == null)
                {
                    if (mCallSessionWindow != null)
                    {
                        mShareContentWindow = new ShareContentWindow(false);
                    }
                    else if (mContentOnlyWindow != null)
                    {
                        mShareContentWindow = new ShareContentWindow(true);
                    }
                }
                return mShareContentWindow;
            }
        }

        public double FECC_gobal_Left
        {
            get;
            set;
        }
        public double FECC_gobal_Top
        {
            get;
            set;
        }

        public SharingCameraSettingWindow SharingCameraSettingWindow
        {
            get
            {
                if (mSharingCameraSettingWindow == null)
                {
                    mSharingCameraSettingWindow = new SharingCameraSettingWindow();
                    mSharingCameraSettingWindow.Closed += (s, e) => mSharingCameraSettingWindow = null;
                    // The owner is set only when the share window exists as the dialog is made. A dialog
                    // closes when it returns its result, so the next use makes a new one.
                    if (mShareContentWindow != null)
                    {
                        mSharingCameraSettingWindow.Owner = mShareContentWindow;
                    }
                }
                return mSharingCameraSettingWindow;
            }
        }

        public MediaFileShareWindow ShareMediaWindow
        {
            get
            {
                if (mShareMediaWindow == null)
                {
                    mShareMediaWindow = new MediaFileShareWindow();
                }
                return mShareMediaWindow;
            }
        }

        public CameraShareWindow ShareCameraWindow
        {
            get
            {
                if (mCameraShareWindow == null)
                {
                    mCameraShareWindow = new CameraShareWindow();
                }
                return mCameraShareWindow;
            }
        }

        public ContentSendFailHintWindow ContentSendFailHintWindow
        {
            get
            {
                if (mContentSendFailHintWindow == null)
                {
                    mContentSendFailHintWindow = new ContentSendFailHintWindow();
                }
                return mContentSendFailHintWindow;
            }
        }

        public ScheduleMeetingWindow ScheduleMeetingWindow
        {
            get
            {
                if (mScheduleMeetingWindow == null)
                {
                    mScheduleMeetingWindow = new ScheduleMeetingWindow();
                }
                return mScheduleMeetingWindow;
            }
        }

        public WhiteboardWindow WhiteboardWindow
        {
            get
            {
                if (mWhiteboardWindow == null)
                {
                    mWhiteboardWindow = new WhiteboardWindow();
                }
                return mWhiteboardWindow;
            }
        }

        /// <summary>
        /// The annotation window is rebuilt after it closes, so each annotation session gets a
        /// fresh window.
        /// </summary>
        public AnnotationWindow AnnotationWindow
        {
            get
            {
                if (mAnnotationWindow == null || mAnnotationWindow.IsClosed)
                {
                    mAnnotationWindow = new AnnotationWindow();
                }
                return mAnnotationWindow;
            }
        }

        /// <summary>
        /// The register window is always built with false, and the same instance is kept after
        /// that.
        /// </summary>
        public RegisterWindow RegisterWindow
        {
            get
            {
                if (mRegisterWindow == null)
                {
                    mRegisterWindow = new RegisterWindow(false);
                }
                return mRegisterWindow;
            }
        }

        /// <summary>
        /// This is private and lazily created, so only this class shows the incoming-call window,
        /// and it reuses one instance for every incoming call.
        /// </summary>
        private IncomingCallWindow IncomingCallWindow
        {
            get
            {
                if (mIncomingCallWindow == null)
                {
                    mIncomingCallWindow = new IncomingCallWindow();
                }

                return mIncomingCallWindow;
            }
        }
    }
}
