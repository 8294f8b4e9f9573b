/*
 * Receives REST and database callbacks for the client's UI state and turns each result into UI
 * work. Most handlers log the result, then queue a lambda on the WPF dispatcher. That lambda
 * either stores the data in AppUIState fields or the DataManager singleton, or hands it to
 * whichever window is open: login, main control or call session. The server-config handler also
 * reconnects the access server and starts a daily timer chain that downloads the error-code file
 * near 03:00. Several interface members have empty bodies and ignore their arguments.
 */
using log4net;
using NemoClient.Locator;
using NemoClient.View;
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
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using WinXYSDK;

namespace NemoClient
{
    partial class AppUIState : INemoServiceObserver, INativeMediaCallbacks, ILogUploaderCallbacks, IRestAPICallBacks, IDatabaseMgrCallbacks, IAccessMgrCallbacks, IWinXYSDKCallbacks, IWhiteboardMgrCallbacks, IAnnotationMgrCallbacks, IWinNetToolCallbacks
    {
        /// <summary>
        /// Keeps the new room list, logs it with its passwords in protected form, then on the UI
        /// thread selects the default permanent room and forwards the list to the main control
        /// window.
        /// </summary>
        public void onRestCloudMeetingListChanged(List<CloudMeetingRoom> rooms, RestAPIResults result)
        {
            // With a null list the method returns before touching cloudMeetingRooms, so the
            // previous list stays in force.
            if (rooms == null)
            {
                log.Error("onRestCloudMeetingListChanged rooms is null!");
                return;
            }
            // cloudMeetingRooms refers to the same list object that the two passes below rewrite
            // in place.
            cloudMeetingRooms = rooms;
            // Each non-empty password and meeting-control password is replaced in place with its
            // PasswordProtection.protect form before serialization, so the JSON written to the log
            // carries the protected values. Null or empty strings are skipped.
            rooms.ForEach((item) =>
            {
                if (item.password != null && item.password.Length > 0) item.password = PasswordProtection.protect(item.password);
                if (item.meetingControlPassword != null && item.meetingControlPassword.Length > 0) item.meetingControlPassword = PasswordProtection.protect(item.meetingControlPassword);
            });
            // The whole list is serialized to JSON and wrapped by LogUtil.Base64Log before it
            // reaches the log.
            log.Info("onCloudMeetingListChanged:" + String.Format(" RestAPIResults: {0},rooms:", result) + LogUtil.Base64Log(rooms == null ? "null" : JsonUtil.toJson(rooms)));
            // Applies PasswordProtection.unprotect to the same two fields after logging. Both
            // passes must stay on either side of the log call, so the list sent to the UI has its
            // passwords turned back.
            rooms.ForEach((item) =>
            {
                if (item.password != null && item.password.Length > 0) item.password = PasswordProtection.unprotect(item.password);
                if (item.meetingControlPassword != null && item.meetingControlPassword.Length > 0) item.meetingControlPassword = PasswordProtection.unprotect(item.meetingControlPassword);
            });


            // BeginInvoke only queues the work, so this method returns before the UI has changed.
            App.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Picks the first room whose permanent flag is set. When none is set,
                // CloudMeetingRoom keeps its earlier value.
                var new_vmr_room = rooms?.Where(r => r.permanent).FirstOrDefault();
                if (new_vmr_room != null)
                {
                    //注意，框架有时会刷新cloudMeeitngList，其中含有一个Default的CloudMeetingRoom,同时加载界面还出于登录流程中时会有若干空指针报错
                    CloudMeetingRoom = new_vmr_room;
                }
                // Called whether or not a permanent room was found.
                MainControlWindow.onCloudMeetingListChanged(rooms, result);
            }));
        }

        public void onRestCloudMeetingConfigResult(CloudMeetingRoom config, RestAPIResults result)
        {
            //not used
        }

        /// <summary>
        /// Stores the H5 URLs on the UI thread at Render priority. If the main control window
        /// exists, it then opens the conference-join browser. Otherwise the URLs are only stored.
        /// </summary>
        public void onRestHtml5UrlChanged(Html5Urls h5Urls)
        {
            log.Info("onRestHtml5UrlChanged");
            App.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                mHtml5Urls = h5Urls;
                if (mMainCtlWindow != null)
                    mMainCtlWindow.OpenConferenceJoinWebBrowser();
            }), DispatcherPriority.Render);

        }

        /// <summary>
        /// Applies a new server configuration on the UI thread in a fixed order. The order is:
        /// endpoints, access-server reconnect, log server, whiteboard prefix, DataManager values,
        /// then the daily error-code timer. serverConfig is read without a null check, so it must
        /// not be null.
        /// </summary>
        public void onRestServerConfigChanged(ServerConfigResponse serverConfig)
        {
            log.Info("onRestServerConfigChanged");
            App.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                // The net-test server is replaced only when the response carries one, so an absent
                // value keeps the previous server. ClientDownloadUrl below is set even when it is
                // null.
                if (serverConfig.netTestServer != null)
                    mNetTestServer = serverConfig.netTestServer;
                // 更新clientDownloadUrl
                Locator.ViewModelLocator.Instance.AboutVM.ClientDownloadUrl = serverConfig.clientDownloadUrl;
                // Drops and re-establishes the access-server connection, passing null to
                // accessServerConnect. Each service call is skipped when getNemoService returns
                // null.
                NemoServiceFactory.getNemoService()?.accessServerDisconnect();
                NemoServiceFactory.getNemoService()?.accessServerConnect(null);
                NemoServiceFactory.getNemoService()?.logMgrUpdateLogServer();

                NemoServiceFactory.getNemoService()?.setWhiteBordUrlPrefix(serverConfig.whiteBoard);
                ViewModel.DataManager.GetInstance().ClientIm = serverConfig.clientIm;
                ViewModel.DataManager.GetInstance().WebServerUrl = serverConfig.webServerUrl;
                // RunScheduler reads ServerConfigInfo at run time, so a scheduled download uses
                // the latest configuration rather than the one present when the timer was made.
                ViewModel.DataManager.GetInstance().ServerConfigInfo = serverConfig;

                // The timer and its handler are created only once. Later configuration updates
                // reuse them, and the first schedule aims at 03:00.
                if (downloadErrorCodeFileTimer == null)
                {
                    // A DispatcherTimer raises Tick on the UI thread. Each tick schedules the next
                    // one-shot download.
                    downloadErrorCodeFileTimer = new DispatcherTimer();
                    // The tick fires once a day after Start.
                    downloadErrorCodeFileTimer.Interval = TimeSpan.FromDays(1);
                    // The first call arms a one-shot thread-pool timer, separate from the
                    // DispatcherTimer.
                    SetUpTimer(new TimeSpan(3, 0, 0));
                    downloadErrorCodeFileTimer.Tick += (sender, args) =>
                    {
                        // Random.Next(0, 60) excludes 60, so later downloads land between 03:00
                        // and 03:59. This spreads clients over the hour.
                        Random r = new Random();
                        int runTimeMinute = r.Next(0, 60);
                        SetUpTimer(new TimeSpan(3, runTimeMinute, 0));
                    };
                }
                // Start runs on every configuration update, not only when the timer is created.
                downloadErrorCodeFileTimer.Start();
            }));
        }
        #region  自动下载错误码
        /// <summary>
        /// Sets a one-shot timer to fire at alertTime on a later day. The delay is alertTime + 24h
        /// minus the current time of day. Example: at 14:30 with alertTime 03:00, the delay is
        /// 27:00 − 14:30 = 12:30, so it fires at 03:00 tomorrow. At 02:00 the delay is 25:00, which
        /// skips today's 03:00.
        /// </summary>
        private void SetUpTimer(TimeSpan alertTime)
        {

            DateTime current = DateTime.Now;
            TimeSpan timeToGo = alertTime.Add(new TimeSpan(24, 0, 0)) - current.TimeOfDay;
            // The shown callers pass times between 03:00 and 03:59, and TimeOfDay is under 24h.
            // For those callers the delay falls between about 3 and 28 hours.
            if (timeToGo < TimeSpan.Zero)
            {
                return;
            }
            // runSchedulerTimer is replaced on every call. The infinite period means each Timer
            // fires only once, and its callback runs on a thread-pool thread rather than the
            // dispatcher.
            runSchedulerTimer = new Timer(x =>
            {
                this.RunScheduler();

            }, null, timeToGo, System.Threading.Timeout.InfiniteTimeSpan);
        }
        /// <summary>
        /// Downloads the error-code file named by the stored server config. It expects
        /// ServerConfigInfo to be set, which happens before the timer exists. A null errorCode
        /// section means nothing is downloaded.
        /// </summary>
        private void RunScheduler()
        {
            log.Info("DownloadErrorCodeFile:" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            if (DataManager.GetInstance().ServerConfigInfo.errorCode != null)
                ErrorCode.GetInstance().DownloadErrorCodeFile(DataManager.GetInstance().ServerConfigInfo.errorCode.link, DataManager.GetInstance().ServerConfigInfo.errorCode.version);
        }
        #endregion

        /// <summary>
        /// Stores the route options on the UI thread even when they are null. The site list is
        /// rebuilt only when siteList is present. Any exception is logged and not rethrown.
        /// </summary>
        public void onRestGetRouteOptions(RouteOptionsResponse _routeOptions)
        {
            App.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    log.Debug("onRestGetRouteOptions:");
                    routeOptions = _routeOptions;
                    if (routeOptions?.siteList != null)
                    {
                        // The old collection is cleared first, then a new ObservableCollection
                        // built from siteList is assigned in its place.
                        SiteItemList.Clear();
                        SiteItemList = new System.Collections.ObjectModel.ObservableCollection<SiteItem>(_routeOptions?.siteList);
                        // Lets the main window re-select the current server route from the new
                        // list.
                        mMainCtlWindow?.UpdateServerRouteSelected();
                    }
                }
                catch (Exception e)
                {

                    log.Error(e.ToString());
                }

            }));
        }

        /// <summary>
        /// Records the chosen site path on the stored route options. If no options have arrived
        /// yet, the id is dropped.
        /// </summary>
        public void onRestSetRouteSelectedOption(string _sitePathId)
        {
            App.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (routeOptions != null)
                {
                    routeOptions.currentSitePathId = _sitePathId;
                }
            }));
        }

        /// <summary>
        /// Runs on the calling thread, with no dispatcher hop, and expects a non-null response. The
        /// value is split on ':'. For a value such as "nettest-host:5000", the ip becomes
        /// "nettest-host" and the port becomes 5000. With fewer than two parts nothing changes.
        /// </summary>
        public void onRestGetNetTestServer(NetToolServerResponse netTestServerResp)
        {
            if (!string.IsNullOrEmpty(netTestServerResp.netTestServer))
            {
                string[] ip_port = netTestServerResp.netTestServer.Split(':');
                if (ip_port.Length < 2) return;
                mNetTestServer_auto.name = "nettest";
                mNetTestServer_auto.ip = ip_port[0];
                // ushort.Parse throws on a non-numeric port or one above 65535. The exception
                // would reach the caller of this callback.
                mNetTestServer_auto.port = ushort.Parse(ip_port[1]);
            }
        }

        /// <summary>
        /// Logs the version check either way. The UI update is skipped for an anonymous login, and
        /// updateVersionInfo receives the version even when it is null.
        /// </summary>
        public void onRestUpgradeEvent(VersionResponse version, RestAPIResults result)
        {

            if (version == null)
            {
                log.Error("onRestUpgradeEvent version is null, RestAPIResults: " + result.ToString());
            }
            else
            {
                // The app URL is logged through Base64Log, and the version name is logged as plain
                // text.
                log.Info("onRestUpgradeEvent: version " + version.versionName + ".appUrl: " + LogUtil.Base64Log(version.appUrl) + ",RestAPIResults: " + result.ToString());
            }

            App.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!mAnonymousLogin)
                {
                    updateVersionInfo(version, result);
                }
            }));


        }

        /// <summary>
        /// Applies the signed-in user's profile, device and key on the UI thread. userProfile is
        /// dereferenced in the log lines before the dispatch, so a null profile throws on the
        /// calling thread. The logged TotalMilliseconds is local DateTime.Now minus the parsed date
        /// 1970-1-1.
        /// </summary>
        public void onRestUserProfileChanged(UserProfile userProfile, bool isEnterprise, UserDevice userDevice, string secureKey, bool isAdmin = false, bool isThirdLogin = false)
        {
            log.Info("onRestUserProfileChanged: id: " + userProfile.id.ToString() + ", profilePicture: " + LogUtil.Base64Log(userProfile.profilePicture) + ", TotalMilliseconds: " + (DateTime.Now.Subtract(DateTime.Parse("1970-1-1"))).TotalMilliseconds.ToString() + ", passwordExpireTime: " + userProfile.passwordExpireTime.ToString() + ", roundPicture: " + LogUtil.Base64Log(userProfile.roundPicture));
            log.Info("onRestUserProfileChanged,UserProfile\r\n:" + LogUtil.Base64Log(JsonUtil.toJson(userProfile)) + "\r\n userDevice:\r\n " + LogUtil.Base64Log(JsonUtil.toJson(userDevice)));
            App.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                SecurityKey = secureKey; //仅在这里赋值，以后不能更新，否则引起心跳保活的key值变更 2022-04-24
                UserProfile = userProfile;
                mUserDevice = userDevice;
                mUserInEnterprise = isEnterprise;
                // NotifyCreateBusiness is the inverse of the enterprise flag, and
                // RecordSettingVisible follows it directly.
                DataManager.GetInstance().NotifyCreateBusiness = !isEnterprise;
                DataManager.GetInstance().RecordSettingVisible = mUserInEnterprise;
                mDisplayName = userProfile?.displayName;

                // Removes every occurrence of the localized defaultDisplayName resource from the
                // name. FindResource throws if that resource key is missing.
                mDisplayName = mDisplayName?.Replace((string)Application.Current.FindResource("defaultDisplayName"), "");

                // oldDisplayname holds the stripped name as the baseline for later comparison.
                oldDisplayname = mDisplayName;

                // The non-short-circuit | evaluates both sides. A null userFlag counts as false
                // through ?? false. IsThirdAuth becomes true if the flag equals the fixed value or
                // isThirdLogin is set.
                if ((userProfile.userFlag?.Equals("nmgjyyun") ?? false) | isThirdLogin)
                {
                    IsThirdAuth = true;
                }
                else
                {
                    IsThirdAuth = false;
                }

                // The loading indicator is hidden only when the login window is actually showing.
                if (mLoginWindow != null && mLoginWindow.IsVisible)
                {
                    mLoginWindow.HideLoading();
                }

                // Reads two settings records from the database, keyed "0" and "1".
                mAppSettngsInfo = NemoServiceFactory.getNemoService()?.dbGetAppSettings("0");
                mAppSettinsHistoryInfo = NemoServiceFactory.getNemoService()?.dbGetAppSettings("1");

                // Needs dbGetAppSettings("0") to return a record. A null here, including when the
                // service is null, throws NullReferenceException inside the dispatcher callback.
                mAppSettngsInfo.userId = "0";
                MainControlWindow.onUserProfileChanged(userProfile);
                log.Info("onRestUserProfileChanged:" + LogUtil.Base64Log(string.Format("PasswordEnhancementMode:{0}, PasswordExpiredDays: {1}", VersionUtil.PasswordEnhancementMode, DataManager.GetInstance().PasswordExpiredDays)));
                // The countdown opens only in password-enhancement mode with 1 to 15 days left.
                // For example, 15 opens it, while 16, 0 or a negative value do not.
                if (VersionUtil.PasswordEnhancementMode && DataManager.GetInstance().PasswordExpiredDays <= 15 && DataManager.GetInstance().PasswordExpiredDays > 0)
                {
                    OpenPasswordExpiredCountDownWindow();
                }
            }));
        }

        /// <summary>
        /// Returns true when the phone number is empty or its local part is not a mobile number.
        /// Only the text after the last '-' is checked: for "CC-NNN" only "NNN" is tested, and with
        /// no dash the whole string is tested. userProfile must not be null.
        /// </summary>
        public bool ShouldHideDesktopDisplayname(UserProfile userProfile)
        {
            bool hide = false;

            if (string.IsNullOrEmpty(userProfile.cellPhone))
            {
                hide = true;
            }
            else
            {
                string phone = string.Empty;
                if (userProfile.cellPhone.LastIndexOf('-') < 0)
                {
                    phone = userProfile.cellPhone;
                }
                else
                {
                    phone = userProfile.cellPhone.Substring(userProfile.cellPhone.LastIndexOf('-') + 1);
                }

                if (!View.Utils.AppUtils.IsMobNum(phone))
                {
                    hide = true;
                }
                else
                {
                    hide = false;
                }
            }

            return hide;
        }

        /// <summary>
        /// The result is only logged here. All handling happens in onValidatePasswordResult_priv on
        /// the UI thread.
        /// </summary>
        public void onRestValidatePasswordResult(RestAPIResults result)
        {
            log.Info("onValidatePasswordResult RestAPIResults: " + result.ToString());

            App.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                onValidatePasswordResult_priv(result);
            }));
        }

        /// <summary>
        /// The contacts result goes to the main window. If that window does not exist, the result
        /// is dropped.
        /// </summary>
        public void onRestEnterpriseContactsResult(EntContResponse enterpriseContacts, RestAPIResults result)
        {
            log.Info("onEnterpriseContactsResult RestAPIResults: " + result.ToString());
            App.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                mMainCtlWindow?.onEnterContactsEvent(enterpriseContacts, result);
            }));
        }

        /// <summary>
        /// Recording authorization goes to the call-session window, if one exists.
        /// </summary>
        public void onRestRecordAuthResult(RecordAuthor recordAuthor, RestAPIResults result)
        {
            log.Info("onRecordAuthorResult RestAPIResults: " + result.ToString());
            App.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                mCallSessionWindow?.onRestRecordAuthResult(recordAuthor, result);
            }));

        }

        /// <summary>
        /// The storage result likewise goes only to an existing call-session window.
        /// </summary>
        public void onRestChargeStorageResult(ChargeStorage chargeStorage, RestAPIResults result)
        {
            log.Info("onChargeStorageResult RestAPIResults: " + result.ToString());
            App.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                mCallSessionWindow?.onRestChargeStorageResult(chargeStorage, result);
            }));
        }

        public void onRestCustomizedFeaturesResponse(CustomedFeatures features, RestAPIResults result)
        {
            //not used
        }

        public void onRestFeatureProvisionResponse(FeatureProvision provision, RestAPIResults result)
        {
            //not used
        }

        public void onRestPortExpireResponse(PortExpire expire, RestAPIResults result)
        {
            //not used
        }

        public void onRestAiUserProfile(AiUserProfileResponse aiUserProfile, RestAPIResults result)
        {
            //not used
        }

        /// <summary>
        /// Any call opens the time-error window. The result code is only logged.
        /// </summary>
        public void onRestLocalTimeError(RestAPIResults result)
        {
            log.Info("onRestLocaeTimeResult RestAPIResults: " + result.ToString());

            App.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                OpenTimeErrorWindow();
            }));
        }
        #region change password
        /// <summary>
        /// The stored login password changes only on NoError. The result, success or not, then goes
        /// to exactly one window.
        /// </summary>
        public void onRestChangedPasswordResult(string newPass, RestAPIResults result)
        {
            log.Info("onRestChangedPasswordResult RestAPIResults: " + result.ToString());
            App.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (result == RestAPIResults.NoError)
                {
                    LoginPassword = newPass;
                    LoginUserInfo.Password = newPass;

                }
                // The login window wins if it is active or its reset-password view is shown.
                // Otherwise an open main window gets the result. If neither qualifies, no window
                // is told.
                if (mLoginWindow != null && (mLoginWindow.IsActive || mLoginWindow.IsResetPwdWindowShow))
                {
                    mLoginWindow.onRestChangedPasswordResult(result);
                }
                else if (mMainCtlWindow != null && !mMainCtlWindow.mIsClosed)
                {
                    mMainCtlWindow.onRestChangedPasswordResult(result);
                }
            }));
        }
        #endregion

        #region reg and login related
        /// <summary>
        /// Verification, code-request and registration results go to the login window if it exists.
        /// </summary>
        public void onRestVerifyVerficationCodeResult(RestAPIResults result)
        {
            log.Info("onRestVerifyVerficationCodeResult RestAPIResults: " + result.ToString());

            App.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                mLoginWindow?.onRestVerifyVerificationCodeResult(result);
            }));
        }

        public void onRestGetVerficationCodeResult(RestAPIResults result)
        {
            log.Info("onVerificationCodeResponse RestAPIResults: " + result.ToString());
            App.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                mLoginWindow?.onRestGetVerificationCodeResult(result);
            }));
        }

        public void onRestRegisterResult(RestAPIResults result)
        {
            log.Info("onRestRegisterResult RestAPIResults: " + result.ToString());
            App.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                mLoginWindow?.onRestRegisterResult(result);
            }));
        }

        /// <summary>
        /// Email binding and profile-picture upload are handled by the main window.
        /// </summary>
        public void onRestBindEmailResult(RestAPIResults result)
        {
            log.Info("onRestBindEmailResult RestAPIResults: " + result.ToString());
            App.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                mMainCtlWindow?.onRestBindEmailResult(result);
            }));
        }

        public void onRestUploadProfilePictureResult(RestAPIResults result, string url)
        {
            App.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                // The uploaded picture URL is passed along with the result.
                mMainCtlWindow?.onRestUploadProfilePictureResult(result, url);
            }));
        }

        /// <summary>
        /// The format-check result goes to the main window unless isRegisteringBeforeLogin is set,
        /// in which case the login window gets it. Either branch clears the flag. If the chosen
        /// window is null, the flag is left as it was.
        /// </summary>
        public void onRestCheckRegisterFormatResult(RestAPIResults result)
        {
            log.Info("onRestCheckRegisterFormatResult RestAPIResults: " + result.ToString());
            App.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (mMainCtlWindow != null && !isRegisteringBeforeLogin)
                {
                    mMainCtlWindow.onRestCheckRegisterFormatResult(result);
                    isRegisteringBeforeLogin = false;
                }
                else if (mLoginWindow != null)
                {
                    mLoginWindow.onRestCheckRegisterFormatResult(result);
                    isRegisteringBeforeLogin = false;
                }
            }));
        }
        #endregion

        public void onRestSDKUserResponse(SDKUserResponse resp, RestAPIResults err)
        {
            //not used
        }

        public void onRestSDKConferenceResponse(SDKConferenceResponse resp, RestAPIResults err)
        {
            //not used
        }

        /// <summary>
        /// Device configuration is applied by onDeviceConfig_priv on the UI thread.
        /// </summary>
        public void onRestDeviceConfigResponse(DeviceConfigs devConfig)
        {
            log.Info("onRestDeviceConfigResponse ");
            App.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                onDeviceConfig_priv(devConfig);
            }));
        }

        /// <summary>
        /// A null customCfg is logged, and the existing CustomConfigs stay. The not-yet-logged-in
        /// path below still runs.
        /// </summary>
        public void onRestCustomConfigResponse(CustomConfigs customCfg)
        {
            log.Info("onRestCustomConfigResponse ");
            App.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (customCfg == null)
                {
                    log.Error("customCfg is null on onRestCustomConfigResponse");
                }
                if (customCfg != null)
                {
                    DataManager.GetInstance().CustomConfigs = customCfg;
                }
                // Before a successful login, the login window opens and a version check for
                // "desktop_pc" is sent.
                if (!mIsLoginSuccessed)
                {
                    OpenLoginWindow(null, false);
                    NemoServiceFactory.getNemoService()?.restGetLatestVersion("desktop_pc");
                }
            }));
        }

        /// <summary>
        /// Copies each UI customization flag into DataManager. CheckBeginInvokeOnUI runs the copy
        /// at once when already on the UI thread, and queues it otherwise. A null config leaves the
        /// flags unchanged.
        /// </summary>
        public void onRestUICustomConfigResponsse(UICustomizationConfigs uiCfg)
        {
            if (uiCfg != null)
            {
                GalaSoft.MvvmLight.Threading.DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    DataManager.GetInstance().ShowLive = uiCfg.showLive;
                    DataManager.GetInstance().ShowShareCenter = uiCfg.showShareCenter;
                    DataManager.GetInstance().ShowJoinMeeting = uiCfg.showJoinMeeting;
                    DataManager.GetInstance().ShowInviteMeeting = uiCfg.showInviteMeeting;
                    DataManager.GetInstance().ShowHostMeeting = uiCfg.showHostMeeting;
                    DataManager.GetInstance().ShowScheduleMeeting = uiCfg.showScheduleMeeting;
                    DataManager.GetInstance().ShowCalendar = uiCfg.showCalendar;
                    DataManager.GetInstance().ShowRecordInCall = uiCfg.showRecordInCall;
                    DataManager.GetInstance().ShowInviteCall = uiCfg.showInviteCall;
                    DataManager.GetInstance().ShowWhiteboard = uiCfg.showWhiteboard;
                    DataManager.GetInstance().ShowImageShare = uiCfg.showImageShare;
                    DataManager.GetInstance().ShowUserName = uiCfg.showUserName;
                    DataManager.GetInstance().ShowPassword = uiCfg.showPassword;
                    DataManager.GetInstance().ShowMailbox = uiCfg.showMailbox;
                    DataManager.GetInstance().EnableChangeName = uiCfg.enableChangeName;
                    DataManager.GetInstance().EnableChangePassword = uiCfg.enableChangePassword;
                    DataManager.GetInstance().EnableChangeMail = uiCfg.enableChangeMail;
                    DataManager.GetInstance().EnableCreateLive = uiCfg.enableCreateLive;
                    DataManager.GetInstance().EnableCreateMeeting = uiCfg.enableCreateMeeting;
                    DataManager.GetInstance().EnableWindowSizeFollowup = uiCfg.enableWindowSizeFollowup;
                    DataManager.GetInstance().EnableHrRecord = uiCfg.enableHrRecord;
                    DataManager.GetInstance().CustomizedEnterpriseLogoUrl = uiCfg.customizedEnterpriseLogo;
                    DataManager.GetInstance().BusinessName = uiCfg.customizedEnterpriseName;
                    // ShowShareScreen takes its value from EnableShowDesktopSharing.
                    DataManager.GetInstance().ShowShareScreen = uiCfg.EnableShowDesktopSharing;
                });
            }
            // the case is Any user login local client and usera ready download from upgrade server pending request but once switch anonymous login immediatly unavoidable wait on queue
            // but UI has been updated final , and upgrade request call back should be deprecated
            InstallRightNow = false;
            // These two flags are reset on the calling thread, not on the dispatcher, and even
            // when uiCfg is null.
            UserRequestUpgrade = false;
            // no auto upgrade request at login stage
            if (!mAnonymousLogin && !mAnonymousCall)
            {
                // The version check is sent only when neither an anonymous login nor an anonymous
                // call is in progress.
                NemoServiceFactory.getNemoService()?.restGetLatestVersion("desktop_pc");
            }
        }

        /// <summary>
        /// The connection-test report result is only logged.
        /// </summary>
        public void onRestReportConnectionTestResponse(RestAPIResults result)
        {
            log.Info("onRestReportConnectionTestResponse RestAPIResults: " + result.ToString());
        }

        /// <summary>
        /// A null result is logged and ignored before any dispatch. Otherwise each field is copied
        /// onto the existing SharedConfInfo object, so SharedConfInfo must already exist.
        /// </summary>
        public void onRestShareConferenceInfo(ShareConferenceInfoResponse result)
        {
            log.Info("onRestShareConferenceInfo ");
            if (result == null)
            {
                log.Error("onRestShareConferenceInfo, result is null");
                return;
            }
            App.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                DataManager.GetInstance().SharedConfInfo.displayName = result.displayName;
                DataManager.GetInstance().SharedConfInfo.inviteUrl = result.inviteUrl;
                DataManager.GetInstance().SharedConfInfo.password = result.password;
                DataManager.GetInstance().SharedConfInfo.invokSchema = result.invokSchema;
                DataManager.GetInstance().SharedConfInfo.linkNumber = result.linkNumber;
                DataManager.GetInstance().SharedConfInfo.number = result.number;
                DataManager.GetInstance().SharedConfInfo.shareUrl = result.shareUrl;
                DataManager.GetInstance().SharedConfInfo.pstnNumber = result.pstnNumber;
                DataManager.GetInstance().SharedConfInfo.voiceNumber = result.voiceNumber;

                // The QR code is built from the share URL stored just above, so it must come after
                // the field copies.
                DataManager.GetInstance().WeChatShareRCdode = DataManager.GetInstance().CreateQrCode(DataManager.GetInstance().SharedConfInfo.shareUrl, false, 20);

                // 此接口只用于即将开启的会议
                if (mCallState == CallStateManaged.D_Connect)
                {
                    // The invite window opens only while the call is in the D_Connect state. In
                    // other states only the shared data is updated.
                    OpenInviteCallWindow();
                }
            }));
        }


        /// <summary>
        /// A null response is dropped. The result code is not examined, and the response goes to
        /// RegistrationWindow on the UI thread.
        /// </summary>
        public void onRestGetSoftSign(SignResponse rlt, RestAPIResults result)
        {
            log.Info("onRestGetSoftSign");
            if (rlt == null)
            {
                return;
            }
            GalaSoft.MvvmLight.Threading.DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                RegistrationWindow.CallBackForVoteSuccess(rlt);
            });
        }

        public void onRestScheduledEventsResponse(ScheduledEvent[] scheduledEvent, RestAPIResults result)
        {
            //REST only-系统对日程系的统一处理
        }

        /// <summary>
        /// Handles an unauthorized reply. With a login but no active or incoming call, the user is
        /// logged out. With a call in progress, an automatic re-login is triggered instead, so the
        /// call is kept.
        /// </summary>
        public void onRestResponseWith401Error()
        {
            App.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (mIsLoginSuccessed && (DataManager.GetInstance().ActiveCallSession == null && DataManager.GetInstance().IncomingCallSession == null))
                {
                    if (mMainCtlWindow != null)
                    {
                        // Clearing exitAppOnClosed stops the main window from ending the
                        // application when Logout closes it.
                        mMainCtlWindow.exitAppOnClosed = false;
                    }
                    Logout();
                }
                if (mIsLoginSuccessed && (DataManager.GetInstance().ActiveCallSession != null || DataManager.GetInstance().IncomingCallSession != null))
                {
                    // The cast throws if LoginWindow's DataContext is not a LoginViewModel.
                    LoginViewModel loginViewModel = (LoginViewModel)LoginWindow.DataContext;
                    loginViewModel.triggerAutoLogin();
                }
            }));
        }

        public void onRestVoteShortUrlResponse(VoteShortUrlResponse resp, RestAPIResults result)
        {
            //not used
        }

        /// <summary>
        /// A null urlInfo is logged as NULL and still forwarded to onMeetingCallUrlInfo_priv.
        /// </summary>
        public void onRestMeetingUserUrlInfo(CallUrlInfoResponse urlInfo, RestAPIResults result)
        {
            if (urlInfo == null)
                log.Info("onRestMeetingUserUrlInfo result:" + result.ToString() + ",urlInfo: NULL");
            else
                log.Info("onRestMeetingUserUrlInfo result:" + result.ToString() + ",urlInfo:" + ((urlInfo == null) ? "NULL" : urlInfo.ToString()));

            App.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                onMeetingCallUrlInfo_priv(urlInfo, result);
            }));
        }

        public void onRestThirdAppUrlResponse(ThirdAppUrlResponse resp, RestAPIResults result)
        {
            //not used
        }

        public void onRestNemoRoomResetResponse(RestAPIResults result)
        {
            //not used
        }

        public void onRestQueryContactOnline(ContactOnlineResponse resp, RestAPIResults result)
        {
            //not used
        }

        /// <summary>
        /// Empty handler: the response is accepted and ignored.
        /// </summary>
        public void onRestVerifyResult(object resp, RestAPIResults result)
        {

        }

        public void onRestQRLoginAssistantResult(object resp, RestAPIResults result)
        {

        }

        //edu
        public void onRestEduBindSdkAccountResult(object resp, RestAPIResults result)
        {

        }

        public void onRestEduSdkLoginResult(object resp, RestAPIResults result)
        {

        }

        /// <summary>
        /// userList must be non-null, because its Count is read in the log line before any check.
        /// </summary>
        public void onDBGetLoginUserListResult(List<DBLoginUserInfo> userList)
        {
            log.Info("onGetLoginUserListResult size: " + userList.Count.ToString());
            App.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Only a non-empty list is handed to the login view model. An empty one leaves the
                // saved-user list as it was.
                if (userList != null && userList.Count != 0)
                {
                    if (mLoginWindow != null)
                        ((LoginViewModel)mLoginWindow.DataContext).onGetLoginUserListResult(userList);
                }

                if (!mAnonymousLogin)
                {
                    // A named login looks up the zone domain for the user name currently shown in
                    // the login view.
                    GetRestZoneDomain(Locator.ViewModelLocator.Instance.LoginVM.UserName, true);
                }
                else
                {
                    // An anonymous login marks initialization done. If a login response is already
                    // present and isLxLogin is false, it calls onRestGetZoneDomain directly with
                    // an empty domain and NoError.
                    isInit = true;
                    if (mLoginResponse != null && !isLxLogin)
                        onRestGetZoneDomain(string.Empty, RestAPIResults.NoError);
                }
            }));

        }
    }
}
