/*
 * Receives callbacks from the native media layer, the log uploader and the REST client, and turns
 * them into changes to windows, view models and the shared DataManager singleton. Most handlers
 * log first and then post their work to the WPF dispatcher with BeginInvoke, so windows and view
 * models are touched on the UI thread. Login data flows in order: onRestLoginResult stores
 * mLoginResponse and, on success, asks for the default site, whose reply onRestGetDefaultSite
 * passes on to the net-test server handler. Call lookups close any pending notification before
 * being routed by call type to the matching private handler.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using WinXYSDK;
using NemoClient.Common;
using NemoClient.Locator;
using NemoClient.Properties;
using NemoClient.View;
using NemoClient.View.CallWindows;
using NemoClient.ViewModel;
using VellaLix.Module.DataCenter;
using VellaLix.Module.Log;
using VellaLix.Module.RestAPI;
using VellaLix.Service;
using VellaLix.Utils;
using System.Drawing;
using VellaLix.Module.WebSocket;
using System.Linq;
using Newtonsoft.Json;
using System.Windows.Forms;
using NemoClient.Controls;
using System.IO.Pipes;
using NemoClient.View.Utils;
using VellaLix.Utils.Common;
using VellaLix.Service.Types;
using LogType = VellaLix.Module.Log.LogType;
using log4net;
using Point = System.Drawing.Point;
using Application = System.Windows.Application;
using Color = System.Windows.Media.Color;
using Timer = System.Threading.Timer;
using System.Windows.Markup;
using System.Windows.Interop;

namespace NemoClient
{
    partial class AppUIState : INemoServiceObserver, INativeMediaCallbacks, ILogUploaderCallbacks, IRestAPICallBacks,
        IDatabaseMgrCallbacks, IAccessMgrCallbacks, IWinXYSDKCallbacks, IWhiteboardMgrCallbacks, IAnnotationMgrCallbacks, IWinNetToolCallbacks
    {
        NotifyIcon mNotifyIcon = null;
        PopupUpload mPopUpload;
        private RegistrationWindow mRegistrationWindow = null;
       

        private QuizTipWindow mQuizTipWindow = null;
        private QuizWindow mQuizWindow = null;
        public ScheduledMeetingReminderWindow mScheduledMeetingReminderWindow = null;

        private static AppUIState gInstance = null;

        private WinXYSDK.WinNetTool mNNT;

        private DBAddressInfo mAddressinfo;

        /// <summary>
        /// Set by onRestLoginResult from either a LoginResponse or a converted third-party login
        /// reply; it is null when the reply is neither.
        /// </summary>
        public LoginResponse mLoginResponse;

        private bool mIsChairmanMode;
        private string mChairmanCallUri;
        private WinXYSDK.UILayoutResultManaged mLayoutInfo;

        public NameValueCollection nvc = new NameValueCollection();

        private WinXYSDK.RosterInfoManaged curRosterinfo;
        private WinXYSDK.ConfInfoManaged curConfInfo;

        public PopupNotify confnotifyPop;

        public VellaLix.Service.RestAPI.LinkTokenLogin LinkTokenLoginParam;

        private Timer runSchedulerTimer;

        PopupNotify signAnswerPop;

        public UICommons.Model.UserLoginInfo netSniffUserinfo;

        /// <summary>
        /// Handles state changes of the application window being captured for sharing. The UI
        /// updates are posted to the dispatcher, but the stop calls for a closed window run at once
        /// on the calling thread, without waiting for the posted update.
        /// </summary>
        public void OnAppWindowCaptureState(bool isClosed, bool isOccluded, bool isPaused)
        {
            log.Warn("OnAppWindowCaptureState: isClosed=" + isClosed.ToString() + ",isOccluded=" + isOccluded.ToString()
                + ",isPaused=" + isPaused.ToString());
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Occlusion changes the toolbar only while the shared content is an application
                // window; the call-session window takes precedence over the content-only window.
                if (isOccluded)
                {
                    if (currentShareCategory == (int)NemoDualStreamShareCategory.CATEGORY_APP)
                    {
                        if (mCallSessionWindow != null)
                        {
                            ViewModelLocator.Instance.CallSessionVM.ToolBarTitle = (string)Application.Current.FindResource("shareAppOccluded");
                            // The two hex colours used in this method tell the occluded tint apart
                            // from the normal one shown in the other branch.
                            ViewModelLocator.Instance.CallSessionVM.ShareWindowTipBg = new SolidColorBrush((Color)System.Windows.Media.ColorConverter.ConvertFromString("#e6a845"));
                        }
                        else if (mContentOnlyWindow != null)
                        {
                            ViewModelLocator.Instance.ContentRecvVM.ToolBarTitle = (string)Application.Current.FindResource("shareAppOccluded");
                            ViewModelLocator.Instance.ContentRecvVM.ShareWindowTipBg = new SolidColorBrush((Color)System.Windows.Media.ColorConverter.ConvertFromString("#e6a845"));
                        }
                        bActiveUCToolBar = true;
                    }
                }
                else
                {
                    // Outside occlusion, the title goes back to the user number and the pause
                    // state reaches the view model, whatever the share category is.
                    if (mCallSessionWindow != null)
                    {
                        ViewModelLocator.Instance.CallSessionVM.ToolBarTitle = ViewModelLocator.Instance.CallSessionVM.UserNumber;
                        ViewModelLocator.Instance.CallSessionVM.ShareWindowTipBg = new SolidColorBrush((Color)System.Windows.Media.ColorConverter.ConvertFromString("#2394dc"));
                    }
                    else if (mContentOnlyWindow != null)
                    {
                        ViewModelLocator.Instance.ContentRecvVM.ToolBarTitle = ViewModelLocator.Instance.ContentRecvVM.UserNumber;
                        ViewModelLocator.Instance.ContentRecvVM.ShareWindowTipBg = new SolidColorBrush((Color)System.Windows.Media.ColorConverter.ConvertFromString("#2394dc"));
                    }

                    if (mCallSessionWindow != null)
                    {
                        ViewModelLocator.Instance.CallSessionVM.UpdateStatus(isPaused);
                    }
                    else if (mContentOnlyWindow != null)
                    {
                        ViewModelLocator.Instance.ContentRecvVM.UpdateStatus(isPaused);
                    }
                }
                // While an application is shared, every capture-state report closes the annotation
                // toolbar, whether or not the window is occluded.
                if (currentShareCategory == (int)NemoDualStreamShareCategory.CATEGORY_APP)
                {
                    if (mAnnotationWindow != null)
                    {
                        mAnnotationWindow.CloseToolbar();
                    }
                }
            }));
            // A closed source window ends screen capture and stops the content dual stream for the
            // current CallIndex and DualStreamMode; with no service the null-conditional calls do
            // nothing.
            if (isClosed)
            {
                NemoServiceFactory.getNemoService()?.stopScreenCapture();
                NemoServiceFactory.getNemoService()?.dualStreamStop(CallIndex, DualStreamMode, WinXYSDK.DualStreamTypeManaged.DualStreamTypeMeetingContent);
            }
        }

        public void onAudioDeviceReset(AudioDeviceTypeManaged devType, AudioDeviceParamManaged devParam)
        {

        }

        /// <summary>
        /// Volume changes the client made itself are ignored; only external changes reach
        /// DataManager.
        /// </summary>
        public void onAudioVolumeChanged(AudioDeviceTypeManaged devType, bool bySelf)
        {
            if (bySelf)
            {
                return;
            }
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                DataManager.GetInstance().OnAudioVolumeChanged(devType);
            }));
        }

        public void onCameraCardHasContent(bool hasContent)
        {

        }

        /// <summary>
        /// Type and event are read before posting so they can be logged at once and again if the
        /// dispatched work fails.
        /// </summary>
        public void onMediaDeviceChanged(MediaDevEventParamManaged evtParam)
        {
            MediaDevTypeManaged type = evtParam.devType;
            MediaDevEventManaged evt = evtParam.devEvent;
            log.Info("onMediaDeviceChanged type: " + type.ToString() + ", evt: " + evt.ToString());
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    // Returning here leaves the lambda, so a data error also skips the main and
                    // settings window notifications further down.
                    if (evtParam.devEvent == MediaDevEventManaged.MediaDevEvenIDevDataError)
                    {
                        return;
                    }
                    // A format change is handled and then falls through to the remaining checks
                    // and the window notifications.
                    if (evtParam.devEvent == MediaDevEventManaged.MediaDevEvenIDevFormatChange)
                    {
                        DefaultDeviceChangedIncall(evtParam);
                    }
                    // During a call, when enumeration of video capture devices completes, the
                    // newly arrived camera is picked with GetArrivedDeviceinfo and made the main
                    // capture device.
                    if (mCallSessionWindow != null && evtParam.devEvent == MediaDevEventManaged.MediaDevEvenIDevEnumComplention && evtParam.devType == MediaDevTypeManaged.MediaDevVideoCapture)
                    {
                        MediaDevInfoManaged[] VideoCaptureInfos = VellaLix.Service.NemoServiceFactory.getNemoService()?.GetMediaDevList(MediaDevTypeManaged.MediaDevVideoCapture);
                        ChooseDevParamManaged chooseParam = new ChooseDevParamManaged();
                        if (VideoCaptureInfos == null || VideoCaptureInfos.Length == 0)
                        {
                            log.Info("DefaultDeviceChangedIncall vidCaptrueDeviceList is null");
                            // An empty device list ends the handler here, so the windows are not
                            // notified of this event.
                            return;
                        }
                        MediaDevInfoManaged temp = GetArrivedDeviceinfo(evtParam, VideoCaptureInfos);
                        AppSettingsInfo.videoInID = temp.symbolicLink;
                        chooseParam.devType = MediaDevTypeManaged.MediaDevVideoCapture;
                        chooseParam.symbolicLink = AppSettingsInfo.videoInID;
                        chooseParam.vidCapOrdinal = VideoCaptureOrdinalManaged.VideoCaptureMain;
                        VellaLix.Service.NemoServiceFactory.getNemoService()?.ChooseMediaDev(chooseParam);
                        log.Info(" call ChooseMediaDev when onMediaDeviceChanged");
                        AppSettingsInfo = AppSettingsInfo;
                       
                    }
                    else if (mCallSessionWindow != null && evtParam.devEvent == MediaDevEventManaged.MediaDevEvenIDevRemove && evtParam.devType == MediaDevTypeManaged.MediaDevVideoCapture)
                    {
                        // When a video capture device is removed during a call, the client falls
                        // back to the first listed camera and restarts the main camera.
                        MediaDevInfoManaged[] VideoCaptureInfos = VellaLix.Service.NemoServiceFactory.getNemoService()?.GetMediaDevList(MediaDevTypeManaged.MediaDevVideoCapture);
                        ChooseDevParamManaged chooseParam = new ChooseDevParamManaged();
                        if (VideoCaptureInfos == null || VideoCaptureInfos.Length == 0)
                        {
                            return;
                        }
                        // If the saved camera is already the first listed device, nothing is
                        // chosen or restarted.
                        if (!AppSettingsInfo.videoInID.Equals(VideoCaptureInfos.First().symbolicLink))
                        {
                            AppSettingsInfo.videoInID = VideoCaptureInfos.First().symbolicLink;
                            chooseParam.devType = MediaDevTypeManaged.MediaDevVideoCapture;
                            chooseParam.symbolicLink = AppSettingsInfo.videoInID;
                            chooseParam.vidCapOrdinal = VideoCaptureOrdinalManaged.VideoCaptureMain;
                            VellaLix.Service.NemoServiceFactory.getNemoService()?.ChooseMediaDev(chooseParam);
                            VellaLix.Service.NemoServiceFactory.getNemoService()?.StartCamera(VideoCaptureOrdinalManaged.VideoCaptureMain);
                            AppSettingsInfo = AppSettingsInfo;
                        }

                    }
                    // Every event that reaches this point, audio ones included, is passed on to
                    // the main control and settings windows when they are open.
                    mMainCtlWindow?.onMediaDeviceChanged(type, evt);
                    mSettingWindow?.onMediaDeviceChanged(type, evt);
                }
                catch (Exception e)
                {
                    // Any failure is logged with the device type and event, and the handler
                    // returns normally.
                    log.Error("onMediaDeviceChanged type: " + type.ToString() + ", evt: " + evt.ToString());
                }

            }));
        }

        /// <summary>
        /// Get more exact arrived device infomation
        /// </summary>
        private MediaDevInfoManaged GetArrivedDeviceinfo(MediaDevEventParamManaged evtParam, MediaDevInfoManaged[] VideoCaptureInfos)
        {
            // Callers pass a non-empty array; with no match the method falls back to Last(), which
            // needs at least one element.
            log.Info("Find MediaDevInfoManaged when Device arrived, evtParam.devInstancePath is:" + evtParam.devInstancePath);
            MediaDevInfoManaged temp = new MediaDevInfoManaged();
            bool find = false;
            // Special characters are stripped from both sides, and each comparison uses ToLower,
            // so identifiers that differ only in punctuation or case still match.
            string devInstancePath = evtParam.devInstancePath.RemoveSpecialCharacters();
            //first compare with deviceId
            for (int m = 0; m < VideoCaptureInfos.Length; m++)
            {
                log.Info($"Find MediaDevInfoManaged when Device arrived, evtParam.devInstancePath is:{evtParam.devInstancePath},VideoCaptureInfos[i] is:{VideoCaptureInfos[m]}");
                string deviceId = VideoCaptureInfos[m].deviceId.RemoveSpecialCharacters();
                // First pass: a device matches when the full, cleaned device id appears in the
                // arrived instance path.
                if (devInstancePath.ToLower().Contains(deviceId.ToLower()))
                {
                    find = true;
                    temp = VideoCaptureInfos[m];
                    return temp;
                }
            }
            //second compare with GetLast value 
            if (!find)
            {
                // Second pass: only the last 17 characters of each device id are compared. A
                // device whose long id prefix is missing from the path can still match here if its
                // tail appears.
                for (int m = 0; m < VideoCaptureInfos.Length; m++)
                {
                    int count = VideoCaptureInfos[m].deviceId.Length;
                    string str = VideoCaptureInfos[m].deviceId.GetLast(17).RemoveSpecialCharacters();
                    if (devInstancePath.ToLower().Contains(str.ToLower()))
                    {
                        find = true;
                        temp = VideoCaptureInfos[m];
                        return temp;
                    }
                }
            }
            //if not find ,choose the last one as default
            if (!find)
            {
                //默认按最后一个搜索到的视频设备(关系到是否采集设置软件视频设备)
                temp = VideoCaptureInfos.Last();
            }
            // When neither pass matches, the last device in the list is returned.
            return temp;
        }

        public void onAudioClientEvent(AudioClientEventManaged evt, AudioDeviceTypeManaged audioDevtype, AudioEndpointOrdinalManaged ordinal, bool isLoopbackCap)
        {

        }

        public void onMediaDeviceError(MediaDevErrorParamManaged errParam)
        {

        }

        public void onMicConnectionStatusChanged(WinXYSDK.MicConnectionStatusManaged statusParam)
        {
            log.Info("onMicConnectionStatusChanged channel: " + statusParam.channel.ToString() + ", status: " + statusParam.status.ToString());
        }

        public void onVideoCaptureEvent(VideoCaptureDevEventManaged evt, VideoCaptureDevEventParamManaged param)
        {

        }

        /// <summary>
        /// On a failed audio-record upload, a new upload is queued at ApplicationIdle priority
        /// while the AEDumperUpload folder still exists, so every failure schedules another attempt
        /// after pending UI work.
        /// </summary>
        public void onLogUploadResult(LogType type, bool result, int errorCode)
        {
            try
            {
                log.Info("onLogUploadResult RestAPIResults: " + result.ToString() + ", errorCode: " + errorCode.ToString());
                if (!result && type == LogType.LogType_AudioRecord && Directory.Exists(AppPathUtils.GetAppDataPath() + "//AEDumperUpload"))
                {
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() =>
                    {
                        NemoServiceFactory.getNemoService()?.restUploadAudioEnhancement(DataManager.GetInstance().AEDumperUploadPath, LogType.LogType_AudioRecord.ToString());
                    }));
                }
                // A successful audio-record upload marks the upload popup as finished.
                if (result && type == LogType.LogType_AudioRecord)
                {
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (LogType.LogType_AudioRecord == type)
                        {
                            PopUploadUC.setFinished();
                        }
                    }));
                }
            }
            catch (Exception ex)
            {
                // Only errors raised while scheduling are caught here; the dispatched actions run
                // later, outside this try.
                log.Error(ex.ToString());
            }
        }

        /// <summary>
        /// Every progress report is logged, but only audio-record progress reaches the popup.
        /// </summary>
        public void onLogUploadProgress(LogType type, int progress)
        {
            log.Info("onLogUploadProgress: type: " + type.ToString() + ", progress: " + progress.ToString());
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (LogType.LogType_AudioRecord == type)
                {
                    PopUploadUC.setProgress(progress);
                }
            }));
        }

        /// <summary>
        /// A domain returned with success replaces the server address and is saved to the database
        /// unless the user assigned the domain. setServerAddress is applied in both cases.
        /// </summary>
        public void onRestGetZoneDomain(string buf, RestAPIResults result)
        {
            if (result == RestAPIResults.NoError && !string.IsNullOrEmpty(buf))
            {
                if (!AddressInfo.isUserAssignDomain)
                {
                    AddressInfo.mServerAddress = buf;
                    NemoServiceFactory.getNemoService()?.dbUpdateServerAddress(AddressInfo);
                }
                NemoServiceFactory.getNemoService()?.setServerAddress(AddressInfo);
            }
            else
            {
                // In the production environment, a failed domain lookup is reported as a failed
                // login with no response.
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (ServerManager.GetManager().IsPrdEnv) onRestLoginResult_priv(result, null);
                }));
            }
            // The first result after initialisation, whether success or failure, also fetches the
            // custom config and checks the WSS time. Clearing isInit keeps later domain results
            // from repeating this.
            if (isInit)
            {
                isInit = false;
                NemoServiceFactory.getNemoService()?.restGetCustomConfig();
                NemoServiceFactory.getNemoService()?.restCheckWssTime();
                return;
            }
        }



        /// <summary>
        /// The result code is not checked; only the type of resp decides the outcome, and a null or
        /// mismatched reply is logged and dropped.
        /// </summary>
        public void onRestGetMeetingNum(object resp, RestAPIResults result)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                var cm = resp as CloudMeetingResource;
                if (cm == null)
                {
                    log.Warn("onRestGetMeetingNum: resp is null!");
                    return;
                }
                DataManager.GetInstance().CloudMeetingInfo = cm;
                DataManager.GetInstance().CloudMeetingNum = cm.number;
                UpdateCloudMeetingShowText(cm);
            }));
        }

        /// <summary>
        /// Builds the cloud meeting text from a resource format string chosen by the meeting type
        /// and the allocation fields.
        /// </summary>
        private void UpdateCloudMeetingShowText(CloudMeetingResource cm)
        {
            var showText = string.Empty;
            // This default, formatted with 3, stays when the type is neither 0 nor 1, and also for
            // type 1 when neither allocation is set and attribute is not "0" or total is null.
            showText = string.Format((string)Application.Current.TryFindResource("fixedSession"), 3);
            // Type 0 shows the fixed session count.
            if (cm.type == 0)
            {
                showText = string.Format((string)Application.Current.TryFindResource("fixedSession"), cm.fixedSession);
            }
            else if (cm.type == 1)
            {
                int? total = cm.total;
                // Type 1 splits on which of depAllocated and selfAllocated are set. When neither
                // is set, the all-user text appears only when attribute is "0" and total is
                // present.
                if (cm.depAllocated == null && cm.selfAllocated == null)
                {
                    if (cm.attribute.Equals("0") &&
                        total != null)
                    {
                        showText = string.Format((string)Application.Current.TryFindResource("AllUserShare"), total);
                    }
                }
                if (cm.depAllocated != null && cm.selfAllocated == null)
                {
                    showText = string.Format((string)Application.Current.TryFindResource("DepartmentUserShare"), cm.depAllocated);
                }
                if (cm.depAllocated == null && cm.selfAllocated != null)
                {
                    showText = string.Format((string)Application.Current.TryFindResource("LimitMeetingroom"), cm.selfAllocated);
                }
                // When both are set, the smaller value is shown: dep 10 and self 4 give
                // LimitMeetingroom with 4, while dep 4 and self 10 give DepartmentUserShare with
                // 4. Equal values go to the department text.
                if (cm.depAllocated != null && cm.selfAllocated != null)
                {
                    int? depValue = cm.depAllocated;
                    int? selfValue = cm.selfAllocated;
                    if (depValue > selfValue && depValue != null && selfValue != null)
                    {
                        showText = string.Format((string)Application.Current.TryFindResource("LimitMeetingroom"), cm.selfAllocated);
                    }
                    else
                    {
                        showText = string.Format((string)Application.Current.TryFindResource("DepartmentUserShare"), cm.depAllocated);
                    }
                }
            }
            DataManager.GetInstance().CloudMeetingShowText = showText;
        }

        /// <summary>
        /// Any reply that is not an AutonetTestServer is ignored.
        /// </summary>
        public void onRestGetDefaultSite(object resp, RestAPIResults result)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                AutonetTestServer autonetTestServerList = resp as AutonetTestServer;
                if (autonetTestServerList == null)
                {
                    return;
                }
                // The first net-test entry takes the default server and loses its site code.
                if (NetTestList != null && NetTestList.Count > 0)
                {
                    NetTestList[0].locationOfSitecode = "";
                    NetTestList[0].nettoolserver = autonetTestServerList.netTestServer;
                }
                mTempServerip = autonetTestServerList.netTestServer;
                // The default site's test server is the one the net test uses once routes are offered.
                onRestGetNetTestServer(new NetToolServerResponse { netTestServer = autonetTestServerList.netTestServer });
            }));
        }

        /// <summary>
        /// mLoginResponse is set on the calling thread before anything is posted, so
        /// UpdateAccountStatus and the QR config update run right away.
        /// </summary>
        public void onRestLoginResult(object resp, RestAPIResults result)
        {
            mLoginResponse = resp as LoginResponse;
            if (mLoginResponse == null && resp != null)
            {
                var thirdLoginResp = resp as ThirdLoginResponse;
                if (thirdLoginResp != null)
                {
                    // A third-party login reply is mapped onto a LoginResponse with an empty
                    // server URL and kicked-out prompt, so the rest of the method handles both
                    // login kinds the same way.
                    mLoginResponse = new LoginResponse
                    {
                        frameRate = thirdLoginResp.data.framerate,
                        userProfile = thirdLoginResp.data.userProfile,
                        userDevice = thirdLoginResp.data.userDevice,
                        id = thirdLoginResp.data.userProfile.id,
                        indentity = thirdLoginResp.data.indentity,
                        nemoNumber = thirdLoginResp.data.nemoNumber,
                        resolution = thirdLoginResp.data.resolution,
                        rxFrameRate = thirdLoginResp.data.rxFramerate,
                        rxResolution = thirdLoginResp.data.rxResolution,
                        userInEnterprise = thirdLoginResp.data.userInEnterprise,
                        securityKey = thirdLoginResp.data.securityKey,
                        serverUrl = "",
                        kickedOutPrompt = ""

                    };
                }
            }

            if (mLoginResponse != null)
            {
                // The enterpriseAdmin flag is kept only in the default partition; in any other
                // partition it is forced to false.
                if (AddressInfo.isInDefaultPartition)
                {
                    DataManager.GetInstance().enterpriseAdmin = mLoginResponse.enterpriseAdmin;
                }
                else
                {
                    DataManager.GetInstance().enterpriseAdmin = false;
                }
                var qrscanConfig = ViewModelLocator.Instance.LoginVM.QRscanloginConfig;
                // Tickets from the previous QR config are kept when the new response has none.
                qrscanConfig.haveLogout = false;
                if (mLoginResponse.tickets != null)
                {
                    qrscanConfig.tickets = mLoginResponse.tickets;
                }
                NemoServiceFactory.getNemoService()?.updateQRloginConfig(qrscanConfig);
                UpdateAccountStatus();
            }

            log.Info($"---onLoginResult--- RestAPIResults: {result}, mAnonymousLogin:{mAnonymousLogin.ToString()}");
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                // With success but no response object, the site request is sent for "@DESK"
                // because the interpolated id is empty.
                if (result == RestAPIResults.NoError)
                {
                    mIsLoginSuccessed = true;
                    NemoServiceFactory.getNemoService()?.restGetDefaultSite($"{mLoginResponse?.userProfile.id}@DESK");
                    if (mLoginResponse != null)
                    {
                        var aiEntId = mLoginResponse.userProfile.enterpriseId;
                        log.Info($"---UI--- init face detect ai count : {aiEntId}");
                        // Face detection ability is requested only when the profile has an
                        // enterprise id.
                        if (!string.IsNullOrEmpty(aiEntId))
                        {
                            NemoServiceFactory.getNemoService()?.restGetFaceDetectAbility(aiEntId);
                        }
                    }
                    // Without a service the first-experience flag counts as false.
                    IsUserLogined = NemoServiceFactory.getNemoService()?.getUserFirstExperience(UserProfile.userId) ?? false;
                    ViewModel.LoginViewModel lvm = ViewModelLocator.Instance.LoginVM;
                    // Auto-login details are saved only for CAS, two-step verify-code and token
                    // logins, and never for a scheme-call auto login.
                    if (lvm != null && mLoginResponse != null && (lvm.RealLoginMode == LoginType.CasLogin || lvm.RealLoginMode == LoginType.TwoStepVerifyVerifyCodeLogin || isTokenLogin) && !IsSchemeCallAutoLogin)
                    {
                        log.Info("updateOrAddUserAutoLoginInfo");
                        string securityKey = mLoginResponse.securityKey;
                        // The security key is protected only while the response is serialised and
                        // restored afterwards, so the stored JSON holds the protected key and
                        // memory keeps the plain one. Restoring it before toJson would save the
                        // plain key.
                        mLoginResponse.securityKey = PasswordProtection.protect(securityKey);
                        string loginResponeToJson = JsonUtil.toJson(mLoginResponse);
                        string userName = lvm.UserName;
                        // Token logins have no typed user name, so the display name is used, then
                        // the userId; the userId also serves as the stored password.
                        if (isTokenLogin)
                        {
                            userName = mLoginResponse.userProfile?.displayName;
                            if(string.IsNullOrEmpty(userName))
                            {
                                userName = mLoginResponse.userProfile?.userId;
                            }
                        }                            
                        string password = isTokenLogin ? mLoginResponse.userProfile?.userId : lvm.Password;
                        NemoServiceFactory.getNemoService()?.updateOrAddUserAutoLoginInfo(userName, PasswordProtection.protect(password), DateTime.Now, loginResponeToJson);
                        mLoginResponse.securityKey = securityKey;
                        ViewModelLocator.Instance.LoginVM.LoginRep = mLoginResponse;
                    }
                }

                // Both success and failure are handed to the anonymous or normal private handler,
                // depending on mAnonymousLogin.
                if (mAnonymousLogin)
                    onRestAnonLoginResult_priv(result);
                else
                    onRestLoginResult_priv(result, resp);
            }));
        }

        /// <summary>
        /// Reads the stored account status keyed by indentity, or creates a new one, stamps it with
        /// the enterprise security config time and writes it back. Without a response or indentity
        /// nothing happens.
        /// </summary>
        private void UpdateAccountStatus()
        {
            if (mLoginResponse == null || mLoginResponse.indentity == null)
                return;
            var accountStatus = StringDbManager.GetInstance().GetAccountStatus(mLoginResponse?.indentity);
            accountStatus = accountStatus == null ? new AccountStatus() : accountStatus;
            accountStatus.updateTimeMillis = mLoginResponse.enterpriseSecurityConfigTimeMillis;
            StringDbManager.GetInstance().UpdateAccountStatus(mLoginResponse?.indentity, accountStatus);
        }

        public void onRestLogoutResult(RestAPIResults result)
        {

        }

        public void onRestLicenseActiveResult(object resp, RestAPIResults result)
        {
        }

        public void onRestLoginAssistantResult(object resp, RestAPIResults result)
        {
        }

        public void onRestGetEduClassesResult(object resp, RestAPIResults result)
        {
        }
        public void onRestDeviceStateResponse(RestAPIResults result)
        {
        }
        /// <summary>
        /// A failure or a null reply clears the share code, so no stale code stays visible.
        /// </summary>
        public void onRestShareCodeInfo(object response, RestAPIResults result)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (response == null || result != RestAPIResults.NoError)
                {
                    DataManager.GetInstance().ShareCode = null;
                }
                else
                {
                    DataManager.GetInstance().ShareCode = (ShareCodeVO)response;
                }
            }));
        }

        public void onRestGetEduRoleResult(object resp, RestAPIResults result)
        {
        }
        public void onRestGetEduHYCloudRoomNoResult(object resp, RestAPIResults result)
        {
        }
        public void onRestGetEduDeviceIpByDNResult(object resp, RestAPIResults result)
        {
        }
        public void onRestClearHandsResult(object resp, RestAPIResults result)
        {
        }
        /// <summary>
        /// Enterprise info is forwarded as it is, whatever the result.
        /// </summary>
        public void onRestEnterpriseInfo(EnterpriseInfo info, RestAPIResults result)
        {
            MainControlWindow.UpdateEnterpriseInfo(info);
        }

        public void onRestCallUrlInfo(CallInfoType type, CallUrlInfoResponse urlInfo, RestAPIResults result)
        {
            if (urlInfo == null)
                log.Info("onRestCallUrlInfo:" + LogUtil.Base64Log("type:" + type.ToString() + ",result:" + result.ToString() + ",urlInfo: NULL"));
            else
                log.Info("onRestCallUrlInfo:" + LogUtil.Base64Log("type:" + type.ToString() + ",result:" + result.ToString() + ",urlInfo:" + (urlInfo == null ? "NULL" : urlInfo.ToString())));

            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Before any lookup is handled, the first pending notification is closed and the
                // list is emptied under the mNotify lock.
                lock (mNotify)
                {
                    if (mNotify.Count > 0) mNotify[0].Close();
                    mNotify.Clear();
                }
                switch (type)
                {
                    case CallInfoType.NORMAL:
                        onCallUrlInfo_priv(urlInfo, result);
                        break;

                    // An H.323 caller is not looked up (onCallInvitation_priv); its prompt is built
                    // from the session like a failed incoming lookup.
                    case CallInfoType.CallInfoType_H323:
                    case CallInfoType.INCOMING:
                        var cs = DataManager.GetInstance().IncomingCallSession;
                        log.Info(String.Format("IsIncomingCall:{0}", IsIncomingCall));
                        // For an ongoing incoming call whose lookup failed or came back empty, the
                        // info is rebuilt from the incoming session's remote URI, name and device
                        // type, and the result is forced to NoError so the prompt still appears.
                        if ((result != RestAPIResults.NoError || urlInfo == null) && IsIncomingCall && cs != null)
                        {
                            if (urlInfo == null)
                            {
                                urlInfo = new CallUrlInfoResponse();
                                urlInfo.callUrl = cs.mCallInfoManaged.remoteURI;
                                urlInfo.displayName = cs.mCallInfoManaged.remoteName;
                                urlInfo.numberType = cs.mCallInfoManaged.remoteDeviceType;
                            }
                            result = RestAPIResults.NoError;
                        }

                        // On incoming calls the number is always replaced by the caller number
                        // parsed from the session's append field.
                        if (urlInfo != null && cs != null && IsIncomingCall)
                        {
                            urlInfo.number = AppUtils.GetCallerNumber(cs.mCallInfoManaged.append);
                            urlInfo.callNumber = urlInfo.number;
                        }
                        onIncomingCallUrlInfo_priv(urlInfo, result);
                        break;
                    case CallInfoType.CallInfoType_Anonymous:
                        onAnonymousCallUrlInfo_priv(urlInfo, result);
                        break;
                    // Other call types are only logged.
                    default:
                        log.Info("onRestCallUrlInfo type: " + type.ToString());
                        break;
                }
            }));
        }

        public void onRestNemoNumberChanged(string number, RestAPIResults result)
        {
        }

        public void onRestUserDeviceListChanged(List<UserDevice> devices, RestAPIResults result)
        {
            log.Info($"onRestUserDeviceListChanged RestAPIResults: {result}");
            // Failed device-list updates are dropped before anything is posted.
            if (result != RestAPIResults.NoError)
                return;
            Application.Current.Dispatcher.BeginInvoke(new Action(() => { onUserDeviceListChanged_priv(devices); }));
        }
    }
}
