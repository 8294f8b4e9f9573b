/*
 * Handles entry into a session from outside the normal login flow: link-token login and URL-scheme
 * calls. It also covers logout, upgrade-version checks, queued popup notices and the incoming
 * ring. Both entry points run on the UI thread. Each one first asks before leaving a visible
 * ongoing meeting, then pushes server address settings to the Nemo service before it logs in or
 * dials. Dialing goes through PrepareToMakeCall, which shows a notice via popupNotify and asks the
 * service for call URL info. All popups share the mNotify queue, so only its head is open and the
 * rest wait for that head's Closed event.
 */
using log4net;
using Microsoft.Win32;
using NemoClient.Locator;
using NemoClient.ViewModel;
using NemoClient.View.Utils;
using VellaLix.Service;
using VellaLix.Service.Types;
using VellaLix.Utils.Common;
using System.Text;
using NemoClient.View;
using VellaLix.Module.DataCenter;
using VellaLix.Module.Log;
using VellaLix.Module.RestAPI;
using VellaLix.Module.WebSocket;
using VellaLix.Utils;
using VellaLix.Utils.Common;
using System;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Interop;
using WinXYSDK;
using static WinXYSDK.WinXYSDK;
using NemoClient.View.Common;
using System.Security.Cryptography;
using NemoClient.View.Utils;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Timer = System.Timers.Timer;
using Application = System.Windows.Application;

namespace NemoClient
{
    internal partial class AppUIState : VellaLix.Service.INemoServiceObserver, INativeMediaCallbacks,
        ILogUploaderCallbacks, IRestAPICallBacks,
        IDatabaseMgrCallbacks, IAccessMgrCallbacks, IWinXYSDKCallbacks, IWhiteboardMgrCallbacks, IAnnotationMgrCallbacks, IWinNetToolCallbacks
    {
        #region LinkToken Login
        /// <summary>
        /// Logs in with the values held in LinkTokenLoginParam; the url argument is only written to
        /// the log, in Base64 form. All of the work is queued onto the UI thread.
        /// </summary>
        public void LinkTokenLoginStart(string url)
        {
            log.Info("LinkTokenLoginStart, url:" + LogUtil.Base64Log(url));
            RunOnUIThread(delegate ()
            {
                log.Info($"LinkTokenLoginStart start");
                // Path, type and token must all be non-empty, or nothing else happens. The token
                // is left out of the error log.
                if (LinkTokenLoginParam == null
                  || string.IsNullOrEmpty(LinkTokenLoginParam.loginPath)
                  || string.IsNullOrEmpty(LinkTokenLoginParam.loginType)
                  || string.IsNullOrEmpty(LinkTokenLoginParam.loginToken))
                {
                    log.Error("LinkTokenLoginStart params invalid, loginPath:" + LinkTokenLoginParam?.loginPath + ", loginType:" + LinkTokenLoginParam?.loginType);
                    return;
                }

                // A visible call session needs the user's OK before it is ended; cancelling aborts
                // the whole login. If the meeting flag is set but the window is hidden, only the
                // flag is cleared.
                if (IsMeeting && mIsLoginSuccessed)
                {
                    if (mCallSessionWindow != null && mCallSessionWindow.IsVisible)
                    {
                        string JoinMeeting = GetStringFromResource("JoinMeeting");
                        string confirmJoinMeetingHint = GetStringFromResource("confirmJoinMeetingHint");
                        if (MessageBoxResult.OK == CustomMessageBox.Show(JoinMeeting, confirmJoinMeetingHint, mCallSessionWindow))
                        {
                            endCallExecute();
                            ViewModelLocator.Instance.CallSessionVM?.CloseMeetingChatWindow();
                        }
                        else
                        {
                            return;
                        }
                    }
                    else
                    {
                        IsMeeting = false;
                    }
                }

                // An existing session is logged out first. exitAppOnClosed is cleared before
                // Logout, which can close the main control window.
                if (mIsLoginSuccessed)
                {
                    if (mMainCtlWindow != null)
                    {
                        mMainCtlWindow.exitAppOnClosed = false;
                    }

                    Logout();
                }

                // Logout above resets mIsLoginSuccessed, so this accessServer override also
                // applies when a previous session was just ended.
                if (!string.IsNullOrEmpty(LinkTokenLoginParam.accessServer) && !mIsLoginSuccessed)
                {
                    mAddressinfo.mServerAddress = LinkTokenLoginParam.accessServer;
                    mAddressinfo.mDisplayAddress = LinkTokenLoginParam.accessServer;
                }
                log.Info("LinkTokenLoginStart set server " + LogUtil.Base64Log(VellaLix.Utils.Common.JsonUtil.toJson(this.AddressInfo)));
                // The server address is sent before the login path and LXLogin, so the login goes
                // to that server.
                NemoServiceFactory.getNemoService()?.setServerAddress(mAddressinfo);
                NemoServiceFactory.getNemoService()?.SetLoginPath(LinkTokenLoginParam.loginPath, LinkTokenLoginParam.loginToken, LinkTokenLoginParam.withMcuDetect);
                NemoServiceFactory.getNemoService()?.LXLogin(LinkTokenLoginParam.loginToken, LinkTokenLoginParam.loginPath);
            });
        }
        #endregion

        #region URL Scheme Call
        /// <summary>
        /// Replaces the value of any pwd= parameter, up to the next &amp;, with ***, ignoring case.
        /// For example "x?number=1&amp;pwd=abc&amp;y=2" becomes "x?number=1&amp;pwd=***&amp;y=2". A
        /// null url gives null.
        /// </summary>
        private static string MaskUrlPassword(string url)
        {
            return url == null ? null : Regex.Replace(url, "(pwd=)[^&]*", "$1***", RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Joins a meeting from a scheme URL. It confirms leaving any visible meeting, reads the
        /// query into the nvc field, and applies server and port overrides. It then either prepares
        /// an anonymous join or dials the number at once. Last, it opens the login flow or starts
        /// the anonymous call on the login window, depending on the login state.
        /// </summary>
        public void SchemeCall(string url, bool isPub = true, bool isAnono = false)
        {
            string baseUrl = string.Empty;
            RunOnUIThread(delegate ()
            {
                log.Info("Scheme----------url:" + MaskUrlPassword(url));
                if (IsMeeting && mIsLoginSuccessed)
                {
                    if (mCallSessionWindow != null && mCallSessionWindow.IsVisible)
                    {
                        string JoinMeeting = GetStringFromResource("JoinMeeting");
                        string confirmJoinMeetingHint = GetStringFromResource("confirmJoinMeetingHint");
                        if (MessageBoxResult.OK == CustomMessageBox.Show(JoinMeeting, confirmJoinMeetingHint, mCallSessionWindow))
                        {
                            // mAnonymousLogin is saved before endCallExecute and restored after
                            // it, so this session keeps whether it is anonymous.
                            bool codeRedirect = mAnonymousLogin;
                            endCallExecute();
                            ViewModelLocator.Instance.CallSessionVM?.CloseMeetingChatWindow();
                            mAnonymousLogin = codeRedirect;
                        }
                        else
                        {
                            return;
                        }
                    }
                    else
                    {
                        IsMeeting = false;
                    }
                }

                // A parse error is only logged. The assignment then does not happen, and nvc keeps
                // the value it had before.
                try
                {
                    nvc = AppUtils.ParseUrl(url, out baseUrl);
                }
                catch (Exception e)
                {
                    log.Error("Scheme---------- parseUrl error - url : " + MaskUrlPassword(url));
                }
                // uri.Query is used below for the autoMute= and closeCamera= lookups.
                Uri uri = new Uri(url);
                string number = "";
                string pwd = "";
                string displayName = "";
                bool micMute = false;
                bool videoMute = false;

                // Parameters that are missing or empty leave the defaults above, and Topic is then
                // left as it was.
                if (!string.IsNullOrEmpty(nvc.Get("number")))
                {
                    number = nvc.Get("number");
                }
                if (!string.IsNullOrEmpty(nvc.Get("topic")))
                {
                    Topic = AppUtils.ConvertString(nvc.Get("topic"));
                }
                if (!string.IsNullOrEmpty(nvc.Get("pwd")))
                {
                    pwd = nvc.Get("pwd");
                }
                if (!string.IsNullOrEmpty(nvc.Get("displayName")))
                {
                    displayName = nvc.Get("displayName");
                }

                // A missing autoAudioMute falls back to the local setting isCallDisableMicrophone.
                // A value that bool.TryParse accepts, such as "True" or "false", is used as it is.
                // Anything else, such as "yes", is logged and gives false.
                string autoAudioMuteStr = nvc.Get("autoAudioMute");
                log.Info("schemeCall ---> autoAudioMute:" + autoAudioMuteStr + " ");
                if (autoAudioMuteStr == null)
                {
                    micMute = mLocalSetting.isCallDisableMicrophone;
                }
                else if(!bool.TryParse(autoAudioMuteStr, out micMute))
                {
                    log.Error("EXCEPTION schemeCall ---> autoAudioMute:" + autoAudioMuteStr + " ");
                    micMute = false;
                }

                // Same rule for the camera: missing falls back to isCallDisableCamera, and an
                // unparsable value gives false.
                string autoVideoMuteStr = nvc.Get("autoVideoMute");
                log.Info("schemeCall ---> autoVideoMute:" + autoVideoMuteStr + " ");
                if (autoVideoMuteStr == null)
                {
                    videoMute = mLocalSetting.isCallDisableCamera;
                }
                else if(!bool.TryParse(autoVideoMuteStr, out videoMute))
                {
                    log.Error("EXCEPTION schemeCall ---> autoVideoMute" + autoVideoMuteStr + " ");
                    videoMute = false;
                }


                // accessServer only replaces the address when not logged in. Each port is replaced
                // only by a valid integer, so httpPort=abc keeps the current port.
                string ip = nvc.Get("accessServer");
                if (!string.IsNullOrEmpty(ip) && !mIsLoginSuccessed)
                {
                    mAddressinfo.mServerAddress = ip;
                    mAddressinfo.mDisplayAddress = ip;
                }
                string httpPortStr = nvc.Get("httpPort");
                mAddressinfo.mHttpPort = !string.IsNullOrEmpty(httpPortStr) && int.TryParse(httpPortStr, out var ftpPort) ? ftpPort : mAddressinfo.mHttpPort;
                string httpsPortStr = nvc.Get("httpsPort");
                mAddressinfo.mHttpsPort = !string.IsNullOrEmpty(httpsPortStr) && int.TryParse(httpsPortStr, out var httpsPort) ? httpsPort : mAddressinfo.mHttpsPort;

                // An address equal to ServerManager's ZoneHost, or an empty one, is replaced with
                // the fixed default host before it is sent to the service.
                if (mAddressinfo.mServerAddress.Equals(ServerManager.GetManager().ZoneHost)
                    || string.IsNullOrEmpty(mAddressinfo.mServerAddress))
                {
                    mAddressinfo.mServerAddress = "cloud.conference.example";
                }
                log.Info("SchemeCall,server address:" + VellaLix.Utils.Common.JsonUtil.toJson(mAddressinfo));
                NemoServiceFactory.getNemoService()?.setServerAddress(mAddressinfo);

                // The flag is only touched when the parameter is present. Any value other than
                // "true", ignoring case, sets it to false.
                if(!string.IsNullOrEmpty(nvc.Get("quitWhenCallFinish"))) {
                    mQuitWhenCallFinish = nvc.Get("quitWhenCallFinish").Equals("true", StringComparison.OrdinalIgnoreCase) ? true : false;
                }

                // autoMute= feeds InCallMicMute and closeCamera= feeds InCallVideoMute. Each is
                // true only for an exact lowercase "true".
                string cameraStatus = NemoClient.View.Common.StringHandle.AnalysisCommon(uri.Query, "autoMute=");
                string mutStatus = NemoClient.View.Common.StringHandle.AnalysisCommon(uri.Query, "closeCamera=");
                if (!string.IsNullOrEmpty(number))
                {
                    // The number is URL-encoded with the GB2312 code page, so a space becomes +
                    // and non-ASCII characters become %XX bytes in that encoding. This encoded
                    // form is what gets stored and dialed.
                    string numberEdcode = HttpUtility.UrlEncode(number, System.Text.Encoding.GetEncoding("GB2312"));
                    DataManager.GetInstance().callNumber = numberEdcode;
                    DataManager.GetInstance().InCallVideoMute = mutStatus.Equals("true") ? true : false;
                    DataManager.GetInstance().InCallMicMute = cameraStatus.Equals("true") ? true : false;
                    // A password that is not Base64 ends the whole scheme call, and the login
                    // window below is not opened either. A valid one is decoded as UTF-8, so
                    // "MTIz" gives "123".
                    if(!string.IsNullOrEmpty(pwd))
                    {
                        if (!AppUtils.IsBase64Formatted(pwd))
                        {
                            log.Error("Scheme call------------ password is not Base64 format");
                            return;
                        }
                        SchemeCallHasPwd = true;
                        UTF8Encoding utf8Encode = new UTF8Encoding(false);
                        byte[] passwordStr = Convert.FromBase64String(pwd);
                        SchemeCallPwd = utf8Encode.GetString(passwordStr);
                    }

                    // Anonymous path: the full url and the encoded number are kept for the later
                    // anonymous join, and both anonymous flags are set. StraightJoinAnonMeeting is
                    // set either way; the join name comes from displayName or from the Windows
                    // user name.
                    if (isAnono)
                    {
                        DataManager.GetInstance().InCallMicMute = micMute;
                        DataManager.GetInstance().InCallVideoMute = videoMute;
                        mAnonFulllStr = url;
                        mAnonCodeStr = numberEdcode;
                        mAnonymousLogin = true;
                        mAnonymousCall = true;
                        ViewModelLocator.Instance.LoginVM.AnonymousNumber = numberEdcode;
                        if (!string.IsNullOrEmpty(displayName))
                        {
                            this.StraightJoinAnonMeeting = true;
                            ViewModelLocator.Instance.LoginVM.AnonymousName = AppUtils.ConvertString(displayName);
                            log.Info("Scheme call------------ anonymous ---have displayname");
                        }
                        else
                        {
                            this.StraightJoinAnonMeeting = true;
                            ViewModelLocator.Instance.LoginVM.AnonymousName = Environment.UserName;
                            log.Info("Scheme call------------ anonymous ---have no displayname");
                        }

                        if (isLxLogin) //当从零信登录，并且视频号方式入会时，入会弹框
                        {
                            StraightJoinAnonMeeting = false;
                        }
                    }
                    else
                    {
                        // Named path: an audio-video, call-only session marked as joined by link
                        // URL. It is dialed now by number, not by user id.
                        CallType = UIDialType.AudioVideo;
                        IsScheduledMeeetingControl = false;
                        CallSessionMode = UICallSessionMode.CallOnly;
                        mAnonymousCall = false;
                        DataManager.GetInstance().InCallMicMute = micMute;
                        DataManager.GetInstance().InCallVideoMute = videoMute;
                        EnterMeetingtype = ParticipateMeetingEnum.LinkUrl;
                        PrepareToMakeCall(numberEdcode, false);

                        log.Info("Scheme call----------- normal");
                    }

                    log.Info("Schemecall-------------callNumber: " + numberEdcode + "  micMute: " + cameraStatus + "  videoMute: " + mutStatus + "");
                }
                else
                {
                    log.Warn("Schemecall------------- number is null or empty");
                }

                log.Info(string.Format("SchemeCall,mIsLoginSuccessed:{0}", mIsLoginSuccessed));
                // This step runs whether or not a number was found. When not logged in,
                // isPrivacing marks that the policy is still to be shown, and ShowPrivacy waits
                // for the login window it opens. When logged in, the anonymous call starts on the
                // existing login window.
                if (!mIsLoginSuccessed)
                {
                    if (!(this.CustomConfig?.haveShowedPrivacyPolicy ?? false))
                    {
                        isPrivacing = true;
                    }
                    OpenLoginWindow(null, false);
                    ShowPrivacy();
                }
                else
                {
                    mLoginWindow.StartAnonymousCall_Click();
                }
            });
        }

        /// <summary>
        /// Polls every 100 ms until LoginWindow is loaded. Awaiting Task.Delay does not block the
        /// UI thread. It then shows the privacy flow, whose follow-up action starts the anonymous
        /// call.
        /// </summary>
        public async void ShowPrivacy()
        {
            while(!(LoginWindow?.IsLoaded ?? false))
            {
                log.Info("wait for LoginWindow loaded");
                await Task.Delay(100);
            }
            ShowPrivacyWindow(_ =>
            {
                this.mLoginWindow.StartAnonymousCall_Click();
            }, null);

        }

        /// <summary>
        /// Ends the current call through CallSessionVM, passing a fixed reason string.
        /// </summary>
        private void endCallExecute()
        {
            ViewModelLocator.Instance.CallSessionVM.endCallExecute("STATE:200");

        }

        /// <summary>
        /// Handles an anonymous join string posted from elsewhere. The work is queued to the
        /// dispatcher, and the string is kept in mAnonFulllStr in every case.
        /// </summary>
        public void AnonymousCallNotify(string anonStr)
        {
            log.Info("AnonymousCallNotify anonStr: " + MaskUrlPassword(anonStr));


            Application.Current.Dispatcher.BeginInvoke(
                     (Action)(() => {
                         mAnonFulllStr = anonStr;
                         // When not logged in, the login window takes over. When logged in, the
                         // string is dialed only if neither a call session window nor a
                         // content-only window is open; otherwise it is only stored.
                         if (!mIsLoginSuccessed)
                         {
                             mLoginWindow.AnonymousCallNotify();
                         }
                         else
                         {
                             if (mCallSessionWindow == null && mContentOnlyWindow == null)
                             {
                                 // The value after code= becomes the meeting number. An empty
                                 // result means nothing is dialed.
                                 string number = StringHandle.AnalysisCommon(anonStr, "code=");
                                 if (number != string.Empty)
                                 {
                                     mAnonCodeStr = number;
                                     mAnonymousCall = true;
                                     CallType = UIDialType.AudioVideo;
                                     IsScheduledMeeetingControl = false;
                                     CallSessionMode = UICallSessionMode.CallOnly;
                                     PrepareToMakeCall(number, false);
                                 }
                             }
                         }
                     })
                );

        }
        #endregion

        #region MeetingManager

        public void SetMeetingMgrDisplayName(string displayName)
        {
            this.MeetingRoomDisplayName = displayName;
        }

        public void SetMeetingRoomNumber(string vcNumber)
        {
            this.MeetingRoomNumber = vcNumber;
        }

        /// <summary>
        /// The window is opened first, so MeetingManagerWindow exists when its browser is asked to
        /// load.
        /// </summary>
        public void OpenMeetingMgrWindow(bool isLiveControl, bool isHostMyMeeting = false)
        {
            OpenMeetingManagerWindow();
            MeetingManagerWindow.OpenMeetingMgrWebBrowser(isLiveControl, isHostMyMeeting);
        }
        #endregion


        #region Logout
        /// <summary>
        /// Cleanup after a failed call, queued to the UI thread. Every call-related window is
        /// closed first. After that, a user who is not logged in stays where they are. An anonymous
        /// session is logged out over REST and returns to the login window, and an account session
        /// returns to the main control window.
        /// </summary>
        public void onCallErrorClean()
        {
            log.Info("---===---: call error clean, mAnonymousLogin: " + mAnonymousLogin.ToString());
            Application.Current.Dispatcher.BeginInvoke(
                (Action)(() => {
                    CloseCallSessionWindow();
                    CloseMeetingManagerWindow();
                    CloseContentRecvWindow();
                    CloseContentSendWindow();
                    if (!mIsLoginSuccessed)
                    {
                        return;
                    }
                    else if (mAnonymousLogin)
                    {
                        NemoServiceFactory.getNemoService()?.restAnonymousLogout();
                        OpenLoginWindow(null, false);
                    }
                    else
                        OpenMainControlWindow();
                })
            );
        }

        /// <summary>
        /// Does nothing when not logged in. The account status is cleared and mIsLoginSuccessed is
        /// reset before anything else, so a second Logout returns at the check above.
        /// </summary>
        public void Logout()
        {
            log.Info("---===---: logout, mAnonymousLogin: " + mAnonymousLogin.ToString());
            if (!mIsLoginSuccessed)
            {
                return;
            }
            StringDbManager.GetInstance().UpdateAccountStatus(mLoginResponse?.indentity, null);
            mIsLoginSuccessed = false;

            // An anonymous session only needs the REST logout. An account session also closes its
            // windows and clears the DataManager data and the About data.
            if (mAnonymousLogin)
                NemoServiceFactory.getNemoService()?.restAnonymousLogout();
            else
            {
                IsSchemeCallAutoLogin = false;
                CloseMainControlWindow();
                CloseMeetingManagerWindow();
                DataManager.GetInstance().logout();
                ViewModelLocator.Instance.AboutVM.ResetData();
            }

            isLxLogin = false;
            InitPrefixService();
            // LoginWindow's DataContext is expected to be a LoginViewModel. History entry 0 is
            // deleted for account type 1, and the next login defaults to account and password. The
            // QR login config is marked as logged out and pushed to the service.
            LoginViewModel logiongVM = (LoginViewModel)LoginWindow.DataContext;
            if(logiongVM.CurrentUsersInfo?.AccountType == 1)
            {
                logiongVM.DeleteHistory(0);
            }
            logiongVM.RealLoginMode = LoginType.AccountPasswordLogin;
            logiongVM.QRscanloginConfig.haveLogout = true;
            NemoServiceFactory.getNemoService()?.updateQRloginConfig(logiongVM.QRscanloginConfig);
            mAnonymousLogin = false;
            UpdatePwdWillExpireHintForExit();
            OpenLoginWindow(null, false);
            // Empty values undo the login path and token set by LinkTokenLoginStart. Stored
            // auto-login info is deleted as well.
            NemoServiceFactory.getNemoService()?.SetLoginPath(string.Empty, string.Empty, false);
            NemoServiceFactory.getNemoService()?.DelteAllUserLoginAutoInfo();
            this.MainWindowLabel = MainWindowRoute.ConferencesPage;
            localSetting = null;
        }

        #endregion

        #region Natvie API implementation
        /// <summary>
        /// Matches both version strings with verionReg and compares the capture groups from group 1
        /// onward as numbers; the first group that differs decides. For example 3.2.10 against
        /// 3.10.0 returns true, because 2 &lt; 10 in the second group. Equal versions, a failed
        /// match or a failed parse all return false. long is used so large parts do not overflow.
        /// </summary>
        private bool checkNewVersionExists(string newVersionName)
        {
            string currVersion = VellaLix.Utils.Common.VersionUtil.getSoftwareVersion();
            log.Info("checkNewVersionExists local version:"+ currVersion + ",new version: " + newVersionName);
            Match match = verionReg.Match(currVersion);
            if (!match.Success)
            {
                log.Warn($"can not determine local version with {currVersion}");
                return false;
            }
            Match match2 = verionReg.Match(newVersionName);
            if (!match2.Success)
            {
                log.Warn($"can not determine latest version with {newVersionName}");
                return false;
            }
            try
            {
                for (int i = 1; i < match.Groups.Count; i++)
                {
                    long ver1 = long.Parse(match.Groups[i].Value);
                    long ver2 = long.Parse(match2.Groups[i].Value);
                    if (ver1 < ver2)
                    {
                        return true;
                    }
                    if (ver1 > ver2)
                    {
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                log.Warn($"fail to parse version {ex.Message}");
            }
            return false;
        }

        /// <summary>
        /// Requests the call URL for a number without showing a notice or storing it as the current
        /// call number.
        /// </summary>
        public void prepareMeetingMgrCall(string number)
        {
            NemoServiceFactory.getNemoService()?.restGetCallUrlInfo(number);
        }
        /// <summary>
        /// Stores the number as mCurrentCallNumber. It can show the "PrepareMakecall" notice for 30
        /// s, and that notice's timeout raises OnPrepareMakeCallTimeOut. It then asks the service
        /// for call URL info by user id or by number, and queues hiding the QR code window on the
        /// UI thread.
        /// </summary>
        public void PrepareToMakeCall(string numberEncode, bool isUserIdCall = false, bool isAppearNotify = true)
        {
            mCurrentCallNumber = numberEncode;
            string c = (string)Application.Current.FindResource("PrepareMakecall");
            if (isAppearNotify)
            {
                ShowNotfiytip(c, 250, 30000);
            }
            if (isUserIdCall)
            {
                NemoServiceFactory.getNemoService()?.restGetUserIdCallUrlInfo(numberEncode);
            }
            else
            {
                String displayStr = numberEncode;
                NemoServiceFactory.getNemoService()?.restGetCallUrlInfo(displayStr);
            }

            Application.Current.Dispatcher.BeginInvoke(
                (Action)(() => {
                    if (mMainCtlWindow != null)
                    {
                        mMainCtlWindow.HideQRcodeWindow();
                    }
                })
            );
        }

        /// <summary>
        /// On the share-screen and add-conference pages the notice is anchored to a control found
        /// by GetShowTipControl, and nothing is shown if that control is not found. On other pages
        /// it is anchored to MainControlWindow. needShowTimeout true means the notice has no
        /// timeout callback, so the timeout notice does not set off another one.
        /// </summary>
        private void ShowNotfiytip(string c, int winWidth = 250, int timeout = 6000, bool needShowTimeout = false, System.Windows.Controls.Control ctl = null)
        {
            if (ctl == null)
            {
                ctl = GetShowTipControl();
            }
            if (this.ConfPageLabel == ConfPageRoute.ConfShareScreen || this.ConfPageLabel == ConfPageRoute.ConfAddPage)
            {
                if (ctl != null)
                {
                    if (needShowTimeout)
                    {
                        this.popupNotify(c, ctl, winWidth, timeout, null, 14, 0.8, true);
                    }
                    else
                    {
                        this.popupNotify(c, ctl, winWidth, timeout, OnPrepareMakeCallTimeOut, 14, 0.8, true);
                    }
                }
            }
            else
            {
                if (needShowTimeout)
                {
                    this.popupNotify(c, MainControlWindow, winWidth, timeout, null, 14, 0.8, true);
                }
                else
                {
                    this.popupNotify(c, MainControlWindow, winWidth, timeout, OnPrepareMakeCallTimeOut, 14, 0.8, true);
                }
            }
        }
        /// <summary>
        /// Looks up a named history control inside MainControlWindow for the two conference pages
        /// and returns null for every other page.
        /// </summary>
        public System.Windows.Controls.Control GetShowTipControl()
        {
            System.Windows.Controls.Control c = null;
            if (this.ConfPageLabel == ConfPageRoute.ConfShareScreen)
            {
                c = AppUtils.FindChild<System.Windows.Controls.ComboBox>(MainControlWindow, "comboCallHistory")?.FirstOrDefault();
            }
            else if (this.ConfPageLabel == ConfPageRoute.ConfAddPage)
            {
                c = AppUtils.FindChild<System.Windows.Controls.ListBox>(MainControlWindow, "ListBoxHistory")?.FirstOrDefault();
            }
            return c;
        }

        /// <summary>
        /// Shown for 3 s with needShowTimeout set, so it ends without a further callback.
        /// </summary>
        private void OnPrepareMakeCallTimeOut()
        {
            string c = (string)Application.Current.FindResource("PrepareMakecallTimeOut");
            ShowNotfiytip(c, 250, 3000, true);
        }
        /// <summary>
        /// Runs when the queue head closes, on the UI thread and under the same lock as
        /// popupNotify. The head is removed, every waiting notice is cut to at most 2 s, and the
        /// loop opens them in order. It stops at the first one that stays open.
        /// </summary>
        private void OnPopupNotifyUnloaded(object sender, EventArgs e)
        {
            Application.Current.Dispatcher.BeginInvoke(
                (Action)(() => {
                    lock (mNotify)
                    {
                        if (mNotify.Count == 0)
                        {
                            return;
                        }
                        mNotify.RemoveAt(0);
                        foreach (var v in mNotify)
                        {
                            if (v.Timeout > 2000)
                            {
                                v.UpdateTimeout(2000);
                            }
                            v.Open();
                            if (v.IsOpen)
                            {
                                break;
                            }
                        }
                    }
                })
            );
        }
        /// <summary>
        /// Does nothing unless a call session window exists and is not active. In that case an
        /// active meeting manager window is activated again.
        /// </summary>
        public void OnPopupNotifyloaded()
        {
            if (mCallSessionWindow == null)
            {
                return;
            }

            if (mCallSessionWindow.IsActive)
            {
                return;
            }

            if (mMeetingManagerWindow != null && mMeetingManagerWindow.IsActive)
            {
                mMeetingManagerWindow.Activate();
            }
        }
        /// <summary>
        /// Nothing is shown when parentWin is null or when the call session is not in normal window
        /// mode.
        /// </summary>
        public void popupNotify(string content, FrameworkElement parentWin, int winWidth = 250, int timeout = 6000,
            PopupNotify.OnTimeOutCallBack cb = null, int fontSize = 14, double opacity = 0.8, bool disableParentWin = false)
        {
            PopupNotify p = new PopupNotify();
            p.IsTopmost = false;
            if (parentWin != null)
            {
                if (ViewModelLocator.Instance.CallSessionVM.WindowShowMode != WindowMode.NormalWindow)
                {
                    log.Warn("popupNotify: WindowShowMode is Not normalWindow");
                }
                else
                {
                    // A head that is no longer open marks a stale queue, which is cleared. The
                    // first notice in the queue opens at once. A later one shortens the head to 2
                    // s so the queue moves on; for example, a 30000 ms head is cut to 2000 ms.
                    p.SetParameter(content, parentWin, winWidth, timeout, cb, fontSize, opacity, disableParentWin);
                    lock (mNotify)
                    {
                        if (mNotify.Count > 0 && !mNotify[0].IsOpen)
                            mNotify.Clear();
                        // SetParameter opens the notice. While another is shown it waits its turn, closed
                        // before its Closed is watched so that this close does not end the one shown.
                        if (mNotify.Count > 0) p.Close();
                        p.Closed += OnPopupNotifyUnloaded;

                        mNotify.Add(p);
                        if (mNotify.Count == 1)
                        {
                            p.Open();
                        }
                        else if (mNotify[0].Timeout > 2000)
                        {
                            mNotify[0].UpdateTimeout(2000);
                        }
                    }
                }
            }
        }
        public void setContentSharingScreen(string sc)
        {
            mSharingScreen = sc;
        }

        /// <summary>
        /// Handles the upgrade-check result only when upgrades are enabled. With no usable version,
        /// or no newer one, the current display version is shown, and the upgrade window opens only
        /// for a manual check.
        /// </summary>
        public void updateVersionInfo(VersionResponse version, RestAPIResults err)
        {
            if (CommonDebugConfig.upgradeEnable)
            {
                latestVersionUrl = string.Empty;
                if (version == null || string.IsNullOrEmpty(version.versionName))
                {
                    log.Error($"updateVersionInfo version is null, error: {err.ToString()}");
                    this.latestVersionName = NemoClient.View.Utils.AppUIManager.GetManager().GetDisplayVersion();
                    if(!mUpgradeCkeckAuto) OpenUpgradeWindow(false);
                }
                else if (checkNewVersionExists(version.versionName))
                {
                    latestVersionUrl = version.appUrl;
                    latestVersionName = ServerManager.GetManager().IsShowCustomVersion() ? version.displayVersion : version.versionName; // 优先使用displayVersion显示更新展示的版本号
                    log.Info($"updateVersionInfo latest version url is {latestVersionUrl} version name is {this.latestVersionName}");
                    // A mandatory upgrade is one where the local version is below
                    // minSupportVersion. When logged in, the upgrade window is rebuilt and owned
                    // by the main window if it is not loaded or has another owner. It is then
                    // shown as a modal dialog.
                    if (checkMiniSupportVersion(version.minSupportVersion))
                    {
                        mandatoryUpgrade = true;
                        log.Info($"mandatory upgrade found. logout");
                        ((UpgradeViewModel)UpgradeWindow.DataContext).State = UpgradeState.E_MANDATORY_UPGRADE;
                        if (mIsLoginSuccessed)
                        {
                            if (!(mUpgradeWindow?.IsLoaded ?? false) || mUpgradeWindow?.Owner != mMainCtlWindow)
                            {
                                CloseUpgradeWindow();
                                this.UpgradeWindow.Init();
                                mUpgradeWindow.Owner = mMainCtlWindow;
                            }
                            // only show forceUpdateWindow once !
                            if (haveForceUpdate)
                            {
                                // Returning here also skips the release note, the auto-login step
                                // and the reset of mUpgradeCkeckAuto.
                                return;
                            }
                            if (this.mUpgradeWindow != null)
                            {
                                haveForceUpdate = true;
                                this.mUpgradeWindow.ShowDialog();
                            }
                        }
                    }
                    // Mandatory and optional upgrades both reach this point and open the upgrade
                    // window with a newer version available.
                    this.ReleaseNote = version.releaseNote;
                    OpenUpgradeWindow(true);
                }
                else
                {
                    log.Error($"updateVersionInfo checkNewVersionExists failure, Rest result: {err.ToString()}");
                    this.latestVersionName = NemoClient.View.Utils.AppUIManager.GetManager().GetDisplayVersion();
                    if (!mUpgradeCkeckAuto) OpenUpgradeWindow(false);
                }
            }
            log.Info($"mUpgradeCkeckAuto value:{this.mUpgradeCkeckAuto}");
            // After the automatic check at startup, auto-login is tried. If triggerAutoLogin
            // returns false, the privacy flow is shown with no follow-up action. The flag is then
            // cleared, so later checks count as manual.
            if (mUpgradeCkeckAuto)
            {
                if (!((LoginViewModel)LoginWindow.DataContext).triggerAutoLogin()) // 检查自动登录权限
                {

                    ShowPrivacyWindow(null, null);
                }
            }
            mUpgradeCkeckAuto = false;
        }

        /// <summary>
        /// Runs synchronously on the UI thread. Any open privacy window is cancelled first, and the
        /// action is kept in mActionAutoLogin. The agreement window opens only when the policy has
        /// not yet been shown, the user is not logged in, this is not a private-cloud build and the
        /// UI manager allows it. Otherwise the action runs at once with para.
        /// </summary>
        public void ShowPrivacyWindow(Action<string> actionAfterShowPrivacy, string para)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (privacyWindow != null)
                {
                    privacyWindow.Cancel();
                    privacyWindow = null;
                }
                this.mActionAutoLogin = actionAfterShowPrivacy;
                if (!(this.CustomConfig?.haveShowedPrivacyPolicy ?? false) && !mIsLoginSuccessed && !VellaLix.Utils.Common.VersionUtil.IsPrivateCloudVersion() && NemoClient.View.Utils.AppUIManager.GetManager().IsShowProtocolPrivacyWindow)
                {
                    OpenPrivacyServiceAgreementWindow(para);
                }
                else
                {
                    mActionAutoLogin?.Invoke(para);
                }
            });
        }
        #endregion
        /// <summary>
        /// Packs the first three groups of the local version into base-100 digits, so 3.2.10 gives
        /// 3*10000 + 2*100 + 10 = 30210. Returns true, meaning an upgrade is required, when that
        /// packed value is below minSupportVersion. A failed match returns false.
        /// </summary>
        private bool checkMiniSupportVersion(int minSupportVersion)
        {
            string currVersion = VellaLix.Utils.Common.VersionUtil.getSoftwareVersion();
            log.Info("checkNewVersionExists local " + currVersion + " minSupportVersion " + minSupportVersion.ToString());
            Match match = verionReg.Match(currVersion);
            if (!match.Success)
            {
                log.Warn($"can not determine local version with {currVersion}");
                return false;
            }
            else
            {
                int localMinVersion = 0;
                try
                {
                    for (int i = 1; i < 4; i++)
                    {
                        int localNum = int.Parse(match.Groups[i].Value);
                        localMinVersion = localMinVersion * 100 + localNum;
                    }
                }
                catch (Exception ex)
                {
                    log.Warn($"fail to parse version {ex.Message}");
                }
                if (localMinVersion < minSupportVersion)
                {
                    return true;
                }
            }
            return false;
        }


        #region private property to set
        /// <summary>
        /// Starts ring.wav through the service. The 60-second DispatcherTimer is created on first
        /// use and reused after that, and its Tick stops the ring.
        /// </summary>
        public void StartPlayRing()
        {
            NemoServiceFactory.getNemoService()?.StartPlayRing("ring.wav", 0);
            if (ringTimer == null)
            {
                this.ringTimer = new System.Windows.Threading.DispatcherTimer()
                {
                    Interval = TimeSpan.FromSeconds(60)
                };
            }
            ringTimer.Start();
            ringTimer.Tick += (sender, args) =>
            {
                this.StopPlayRing();
            };
        }

        /// <summary>
        /// Stops the timer and then the service ring. ringTimer must already have been created by
        /// StartPlayRing.
        /// </summary>
        public void StopPlayRing()
        {
            ringTimer.Stop();
            NemoServiceFactory.getNemoService()?.StopPlayRing();
        }
        #endregion
    }
}
