/*
 * Reacts to dual-stream (content sharing) state reports from the media engine by opening,
 * minimizing and closing the send, media, camera and annotation windows, and restarts sharing when
 * IsNeedRestartTag asks for it. It also runs the network test, fetches remote portraits and
 * applies them to whichever call window exists, and parses a scheme URL into login and server
 * settings. Several System.Timers timers run on thread-pool threads, so any UI work they do is
 * sent through the WPF Dispatcher. For call recovery, the recall timer and updateDBAutoRecallInfo
 * write the shared mAutoRecallInfo record under a lock. meetingResume later reads that record back
 * and redials a call that ended recently.
 */
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using System.Timers;
using System.Web;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using NemoClient.View;
using NemoClient.View.Utils;
using NemoClient.ViewModel;
using VellaLix.Module.DataCenter;
using VellaLix.Module.Log;
using VellaLix.Module.RestAPI;
using VellaLix.Module.WebSocket;
using VellaLix.Service;
using UICommons;
using UICommons.Base;
using WinXYSDK;
using log4net;
using VellaLix.Service.Types;
using System.Text;
using UICommons.Model;
using VellaLix.Utils.Common;
using NemoClient.Locator;

namespace NemoClient
{
    internal partial class AppUIState : INemoServiceObserver, INativeMediaCallbacks, ILogUploaderCallbacks,
        IRestAPICallBacks, IDatabaseMgrCallbacks, IAccessMgrCallbacks,
        IWinXYSDKCallbacks, IWhiteboardMgrCallbacks, IAnnotationMgrCallbacks,IWinNetToolCallbacks
    {
        
        /// <summary>
        /// Handles one dual-stream report for a call. The reason code checked first takes priority
        /// over the state. Otherwise interim states are ignored, DS_WORKING sets up local sending,
        /// DS_ERRORRECOVERFAILED shows a hint, and every other state tears sharing down or restarts
        /// it.
        /// </summary>
        private void onDualStreamStateChanged_priv(int callIndex, DualStreamStateManaged state,
           DualStreamModeManaged mode, string reason)
        {
            // For this reason code only a notification is shown (plus a category reset on
            // disconnect); none of the working or teardown logic below runs.
            if (reason == "SIG:479")
            {
                // The popup is anchored to the call session window first and the content-only
                // window second; win stays null if neither exists.
                Window win = null;
                if (mCallSessionWindow != null)
                    win = mCallSessionWindow;
                else if (mContentOnlyWindow != null)
                    win = mContentOnlyWindow;
                var text = ErrorCode.GetInstance().GetErrorCodeNotifyText(reason);
                popupNotify(text, win, 250, 3000);
                // Both view models get category -1 only when the state is a disconnect; other
                // states keep the current category.
                if (state == DualStreamStateManaged.DS_DISCONNECT)
                {
                    ViewModelLocator.Instance.CallSessionVM.currentShareCategory = -1;
                    ViewModelLocator.Instance.ContentRecvVM.currentShareCategory = -1;
                }
            }
            else
            {
                // These two states are interim, so returning here leaves the UI unchanged until a
                // final state arrives.
                if (state == DualStreamStateManaged.DS_TCP_CONNECTED ||       // TCP connected but not work yet.
                    state == DualStreamStateManaged.DS_ERRORRECOVERING
                    )
                { 
                    return;
                }
                else if (state == DualStreamStateManaged.DS_WORKING)
                {
                    // The teardown branch below reads this flag to decide whether local sharing
                    // needs cleaning up.
                    DataManager.GetInstance().SharingLocalContent = true;
                    if (mCallSessionWindow != null)
                    {
                        mCallSessionWindow.SetContentSendLayout(true);
                    }
                    log.Info("onDualStreamStateChanged, UIDualStreamSharingType:" + UIDualStreamSharingType.ToString());
                    if (UIDualStreamSharingType == UIDualStreamSharingType.Screen ||
                        UIDualStreamSharingType == UIDualStreamSharingType.App)
                    {
                        // For app sharing, the chosen window is shown and brought forward, then
                        // passed to the engine as the capture target before sending starts.
                        if (ShareAppSelectedItem?.category == (int)NemoDualStreamShareCategory.CATEGORY_APP)
                        {
                            bool iconic = Win32.IsIconic(ShareAppSelectedItem.HAppMainWnd);
                            log.Info(string.Format("ShareApp IsIconic: {0},HAppMainWnd:{1}", iconic, ShareAppSelectedItem.HAppMainWnd));
                            bool ret = false;
                            // A minimized window gets one show command and a visible one gets
                            // another; the result is only logged.
                            if (iconic)
                            {
                                ret = Win32.ShowWindow(ShareAppSelectedItem.HAppMainWnd, 4);
                            }
                            else
                            {
                                ret = Win32.ShowWindow(ShareAppSelectedItem.HAppMainWnd, 8);
                            }
                            log.Info(string.Format("ShowWindow result: {0}", ret));
                            AppUtils.SetWindowToForeground(ShareAppSelectedItem.HAppMainWnd, 8);
                            NemoServiceFactory.getNemoService()?.SelectAppWindowToShare(ShareAppSelectedItem.HAppMainWnd);

                            // The window is brought to the top only when the engine reports the
                            // app's main window as its own topmost window.
                            var topmostHand = NemoServiceFactory.getNemoService()?.GetAppTopmostWindow(ShareAppSelectedItem.HAppMainWnd);
                            if (topmostHand == ShareAppSelectedItem.HAppMainWnd)
                            {
                                Win32.BringWindowToTop(ShareAppSelectedItem.HAppMainWnd);
                            }
                            Win32.SetActiveWindow(ShareAppSelectedItem.HAppMainWnd);
                        }

                        // In a normal call, the content-only window is hidden and the call window
                        // is minimized. In a content-only call, only the content-only window is
                        // minimized.
                        if (CallType != UIDialType.ContentOnly)
                        {
                            mContentOnlyWindow?.Hide();
                            mCallSessionWindow?.MinimizeWindow();
                        }
                        else
                        {
                            mContentOnlyWindow?.MinimizeWindow();
                        }
                        StartContentShareSending();
                    }
                    else if (UIDualStreamSharingType == UIDualStreamSharingType.MediaLocal ||
                        UIDualStreamSharingType == UIDualStreamSharingType.MediaUrl)
                    {
                        // The media file is prepared in the engine before the share media window
                        // opens.
                        log.Info("onDualStreamStateChanged, MediaSharingFilePath:" + MediaSharingFilePath);
                        NemoServiceFactory.getNemoService()?.mediaFilePrepare(MediaSharingFilePath, 0.5f);

                        OpenShareMediaWindow();
                        mCallSessionWindow?.MinimizeWindow();
                    }
                    else
                    {
                        // Every sharing type not matched above is handled as camera sharing.
                        OpenShareCameraWindow();
                        mCallSessionWindow?.MinimizeWindow();
                    }

                    // An open annotation window is closed. For screen or app sharing, annotation
                    // is entered again with IsManualOpenAnnotation cleared.
                    if (AnnotationWindow.IsLoaded)
                    {
                        CloseAnnotationWindow();
                        if (UIDualStreamSharingType == UIDualStreamSharingType.Screen ||
                            UIDualStreamSharingType == UIDualStreamSharingType.App)
                        {
                            DataManager.GetInstance().IsManualOpenAnnotation = false;
                            EnterAnnotationState();
                        }

                    }

                    // The send window opens after the per-type windows, and is then given the
                    // current share category.
                    OpenContentSendWindow();
                    mContentOnlyWindow?.UpdateShareButtonState(true);

                    mContentSendWindow?.SetShareCategory(currentShareCategory);
                }
                else if (state == DualStreamStateManaged.DS_ERRORRECOVERFAILED)
                {
                    // Only a hint is shown here; no teardown happens on recovery failure.
                    OpenContentSendFailHintWindow();
                }
                else
                {
                    // All remaining states end sharing. Annotation is closed only when
                    // mIsAnnotationOpenBySelf shows this client started it through
                    // StartAnnotation.
                    if (mIsAnnotationOpenBySelf)
                    {
                        CloseAnnotationWindow();
                        StopAnnotation();
                    }

                    mContentOnlyWindow?.UpdateShareButtonState(false);

                    // Cleanup runs when local content was being sent, or for this reason code even
                    // if the flag is already false. Because the flag is cleared first, a repeated
                    // end report without that code skips cleanup.
                    if (DataManager.GetInstance().SharingLocalContent || reason == "SIG:408")
                    {
                        DataManager.GetInstance().SharingLocalContent = false;                      
                        ViewModelLocator.Instance.CallSessionVM.TriggerUpdateRecvAnnoButtonState();
                        if (mContentSendWindow != null)
                        {
                            mContentSendWindow.ResetToolBar();
                        }

                        if (UIDualStreamSharingType == UIDualStreamSharingType.Screen ||
                           UIDualStreamSharingType == UIDualStreamSharingType.App)
                        {
                            // Tag value 1 requests a restart for screen, app or media sharing. It
                            // is reset to -1 before restarting so that a later end report does not
                            // restart again.
                            if (IsNeedRestartTag == 1)
                            {
                                IsNeedRestartTag = -1;
                                if (UIDualStreamSharingType == UIDualStreamSharingType.App)
                                {
                                    // An app restart picks its mode from EnableContentAudio (audio
                                    // variant when true) instead of using DualStreamMode.
                                    NemoServiceFactory.getNemoService()?.dualStreamStart(CallIndex, EnableContentAudio ? DualStreamModeManaged.DUALSTREAM_MODE_NEW_APP_AUDIO : DualStreamModeManaged.DUALSTREAM_MODE_NEW_APP, DualStreamTypeManaged.DUALSTREAM_TYPE_PREFERJSON, bEnableAnnotation);
                                }
                                else
                                {
                                    NemoServiceFactory.getNemoService()?.dualStreamStart(CallIndex, DualStreamMode, DualStreamTypeManaged.DUALSTREAM_TYPE_PREFERJSON, bEnableAnnotation);
                                }
                            }
                            else
                            {
                                // Without a restart request, screen capture stops, the send window
                                // closes and the stream info is dropped.
                                NemoServiceFactory.getNemoService()?.stopScreenCapture();
                                CloseContentSendWindow();
                                mStreamInfo = null;
                            }
                        }
                        else if (UIDualStreamSharingType == UIDualStreamSharingType.MediaLocal ||
                            UIDualStreamSharingType == UIDualStreamSharingType.MediaUrl)
                        {

                            // On disconnect, if the media window reports it will restart the
                            // stream itself, the handler returns early. The media window, layout
                            // and content-only window are then left as they are.
                            if(state == DualStreamStateManaged.DS_DISCONNECT
                                && mShareMediaWindow!= null && mShareMediaWindow.CheckRestartDualStream() == true)
                            {
                                return;
                            }
                            if (IsNeedRestartTag == 1)
                            {
                                IsNeedRestartTag = -1;
                                NemoServiceFactory.getNemoService()?.dualStreamStart(CallIndex, DualStreamMode, DualStreamTypeManaged.DUALSTREAM_TYPE_PREFERJSON, bEnableAnnotation);
                            }
                            // The media window closes even when a restart was just requested.
                            CloseShareMediaWindow();
                        }
                        else if (UIDualStreamSharingType == UIDualStreamSharingType.Camera)
                        {
                            // Camera sharing uses tag value 2, not 1. Without that request, the
                            // secondary camera is stopped.
                            if (IsNeedRestartTag == 2)
                            {
                                IsNeedRestartTag = -1;
                                NemoServiceFactory.getNemoService()?.dualStreamStart(CallIndex, DualStreamMode, DualStreamTypeManaged.DUALSTREAM_TYPE_PREFERJSON, bEnableAnnotation);
                            }
                            else
                            {
                                NemoServiceFactory.getNemoService()?.StopCamera(VideoCaptureOrdinalManaged.VIDEO_CAPTURE_ORDINAL_CAMERA_SECONDARY);
                            }
                            CloseShareCameraWindow();
                        }
                        else
                        {
                            // Any other type only closes the camera window.
                            CloseShareCameraWindow();
                        }

                        if (mCallSessionWindow != null)
                        {
                            mCallSessionWindow.SetContentSendLayout(false);
                        }

                        // After a disconnect in a normal call the content-only window is hidden;
                        // in a content-only call it stays open and only its image is cleared.
                        if (state == DualStreamStateManaged.DS_DISCONNECT)
                        {
                            if (CallType != UIDialType.ContentOnly)
                            {
                                mContentOnlyWindow?.Hide();
                            }
                            else
                            {
                                (mContentOnlyWindow?.DataContext as ContentOnlyViewModel)?.clearContentImage();
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Only logs the report and keeps it as the latest whiteboard state in WhiteBoardData.
        /// </summary>
        private void onWhiteboardStateChanged_priv(WhiteboardStateInfoManaged info)
        {
            log.Info(String.Format("onContentSendLargeDelayDetected{0} ",info));
            WhiteBoardData = info;
        }

        /// <summary>
        /// Hides the send window's pause button and starts annotation in the engine. The flag it
        /// sets lets the dual-stream teardown close annotation only when this client started it.
        /// </summary>
        public void StartAnnotation()
        {
            if (mContentSendWindow != null) mContentSendWindow.ShowPauseButton(false);
            // Set before the engine is asked: it may report the started annotation before it returns.
            mIsAnnotationOpenBySelf = true;
            NemoServiceFactory.getNemoService()?.startAnnotation(CallIndex);
        }

        /// <summary>
        /// Reverse of StartAnnotation: shows the pause button again, stops annotation in the
        /// engine, then clears the ownership flag.
        /// </summary>
        public void StopAnnotation()
        {
            if (mContentSendWindow != null) mContentSendWindow.ShowPauseButton(true);
            NemoServiceFactory.getNemoService()?.stopAnnotation(CallIndex);
            mIsAnnotationOpenBySelf = false;
        }       

        /// <summary>
        /// Sends one ICMP echo with a 1000 ms timeout and blocks the caller until it finishes. Any
        /// exception, such as an unparsable address, yields false.
        /// </summary>
        public static bool IsPingIP(string strIP)
        {
            try
            {
                Ping ping = new Ping();
                PingReply pingReply = ping.Send(strIP, 1000);

                return pingReply != null && pingReply.Status == IPStatus.Success;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the first gateway, across all interfaces, that answers a ping, or an empty
        /// string if none does. Pings run one after another, so each unreachable gateway can add up
        /// to a second.
        /// </summary>
        private string GetGateway()
        {
            string gateway = "";//记录网关IP
            NetworkInterface[] nis = NetworkInterface.GetAllNetworkInterfaces();//获取物理地址信息
            //枚举本机所有网卡
            foreach (NetworkInterface ni in nis)  // foreach循环数组
            {
                
                IPInterfaceProperties ip = ni.GetIPProperties();//获取ip地址信息
                GatewayIPAddressInformationCollection gc = ip.GatewayAddresses;//枚举本机网关
                foreach (GatewayIPAddressInformation gci in gc)  //循环数组
                {
                    if (IsPingIP(gci.Address.ToString()))
                    {
                        gateway = gci.Address.ToString();
                        break;
                    }
                }

                // The inner break only leaves the gateway loop; this one also stops the interface
                // loop once a gateway is found.
                if (gateway.Length > 0)
                {
                    break;
                }
            }//foreach    

            return gateway;
        }

        /// <summary>
        /// Resets the shared NetTestData result, picks the test server, and starts mNNT with fixed
        /// bitrates. The auto-selected server replaces the configured one whenever routeOptions is
        /// set.
        /// </summary>
        public void NetTestStart()
        {
            var netTestServerIP = mNetTestServer.ip;
            var netTestServerPort = mNetTestServer.port;
            if (routeOptions != null)
            {
                netTestServerIP = mNetTestServer_auto.ip;
                netTestServerPort = mNetTestServer_auto.port;
            }
            NetTestData.GetInstance().NetTestCompleted = false;
            NetTestData.GetInstance().NetTestResult = null;
            // The gateway lookup runs synchronously on this thread before the test starts.
            var gateWayIP = GetGateway();
            log.Info("net test NetTestStart serverip:" + netTestServerIP + ", gwIp: " + gateWayIP + ", serverPort: " + netTestServerPort);
            // Both a non-empty IP and a non-zero port are required; otherwise the else branch
            // completes the test with no result.
            if (netTestServerIP != string.Empty && netTestServerPort != 0)
            {
                ClientParamManaged clientParamManaged = new ClientParamManaged();
                clientParamManaged.serverIp = netTestServerIP;
                clientParamManaged.serverPort = netTestServerPort;
                clientParamManaged.gwIp = gateWayIP;

                clientParamManaged.userId = (ulong)mUserDevice.id;
                // Start bitrate is 2*1024*1024 = 2,097,152. Upload and download bitrates are
                // 1000*2048 = 2,048,000, and both use 400 as packet size.
                clientParamManaged.startBitrate = (uint)2 * 1024 * 1024;
                clientParamManaged.uploadBitrate = (uint)(1000 * 2048);
                clientParamManaged.uploadPkgSize = 400;
                clientParamManaged.downloadBitrate = (uint)(1000 * 2048);
                clientParamManaged.downloadPkgSize = 400;
                clientParamManaged.isAutoDetect = true;
                mNNT.start(clientParamManaged);
            }
            else
            {
                // No test server is known: the test ends at once with no result.
                NetTestData.GetInstance().NetTestCompleted = true;
            }
        }

        /// <summary>
        /// Only stops mNNT; NetTestData is left as it is.
        /// </summary>
        public void NetTestStop()
        {
            log.Info("net test NetTestStop");

            mNNT.stop();
        }

        /// <summary>
        /// A null or empty URL is ignored. getPortait returns an image at once and registers the
        /// download callback. A default image is not applied, so the current portrait stays until
        /// the callback supplies the downloaded one.
        /// </summary>
        public void SetRemoteHeaderImage(string avtUrl)
        {
            if (avtUrl != null && avtUrl.Length > 0)
            {
                // start to try to download from cache
                BitmapImage imgSrc = PortraitMgr.getInstance().getPortait(avtUrl, onUserIamgeDownloadCompleted, true);

                if(!PortraitMgr.getInstance().isDefaultUserImage(imgSrc))
                {
                    setUserPortrait(imgSrc);
                }
            }
        }

        /// <summary>
        /// The decode and assignment run on the UI dispatcher, since the image is set on view-model
        /// and DataManager properties.
        /// </summary>
        private void onUserIamgeDownloadCompleted(string url, string localFileName)
        {
            App.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                BitmapImage imageSrc = decodeImage(localFileName);
                setUserPortrait(imageSrc);
            }));
        }

        /// <summary>
        /// Loads the image from an absolute file path. On any failure, including a relative path
        /// rejected by Uri, it logs a warning and returns the app's default contact image resource.
        /// </summary>
        private BitmapImage decodeImage(String fileName)
        {
            BitmapImage imageSrc = null;

            try
            {
                imageSrc = new BitmapImage();
                imageSrc.BeginInit();
                imageSrc.UriSource = new Uri(fileName, UriKind.Absolute);
                imageSrc.EndInit();
                return imageSrc;
            }
            catch (Exception ex)
            {
                log.Warn("fail to decode image after download " + fileName, ex);
                imageSrc = (BitmapImage)Application.Current.FindResource("imageDefaulContact");
            }

            return imageSrc;
        }

        /// <summary>
        /// The target depends on which window exists, checked in order: incoming call (through
        /// DataManager), call session, then content-only. If none exists, the image is dropped.
        /// Cast failures are caught and logged.
        /// </summary>
        private void setUserPortrait(BitmapImage image)
        {
            try
            {
                if (mIncomingCallWindow != null)
                    DataManager.GetInstance().IncomingDeviceImage = image;
                else if (mCallSessionWindow != null)
                    ((CallSessionViewModel)mCallSessionWindow.DataContext).RemoteHeaderImage = image;
                else if (mContentOnlyWindow != null)
                    ((ContentOnlyViewModel)mContentOnlyWindow.DataContext).RemoteHeaderImage = image;
            }
            catch (Exception ex)
            {
                log.Warn("bad portrait image " + ex.ToString());
            }
        }

        /// <summary>
        /// Acts only on NoError. On the UI thread it records the avatar URL under the call URL in
        /// UserHeader (insert or replace), then fetches that avatar.
        /// </summary>
        private void onMeetingCallUrlInfo_priv(CallUrlInfoResponse urlInfo,RestAPIResults result)
        {
            log.Info("onMeetingCallUrlInfo_priv,info:" + result.ToString());
            if(result == RestAPIResults.NoError)
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                    if (UserHeader.ContainsKey(urlInfo.callUrl))
                    {
                        UserHeader[urlInfo.callUrl] = urlInfo.avatar;
                    }
                    else
                    {
                        UserHeader.Add(urlInfo.callUrl, urlInfo.avatar);
                    }
                    SetRemoteHeaderUserImage(urlInfo.callUrl, urlInfo.avatar);
                }));
            }
        }

        /// <summary>
        /// Stores the image returned at once under the key, even a default one. The download
        /// callback later replaces it with the decoded file on the UI thread.
        /// </summary>
        private void SetRemoteHeaderUserImage(string key, string url)
        {
            BitmapImage imgSrc = PortraitMgr.getInstance().getPortait(url, (downloadUrl, localFileName) =>
            {
                App.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    setMeetingUserImage(key, decodeImage(localFileName));
                }));
            }, true);
            setMeetingUserImage(key, imgSrc);
        }

        /// <summary>
        /// True only when the key is present and its stored image is not null.
        /// </summary>
        private bool CheckUserRemoteHeaderImageHasDownload(string key)
        {
            return CallSessionViewModel.LatoutCellUserImagelist.ContainsKey(key) && CallSessionViewModel.LatoutCellUserImagelist[key] != null;
        }

        /// <summary>
        /// Insert-or-replace into the shared layout image map; the calls in this file reach it on
        /// the UI dispatcher.
        /// </summary>
        private void setMeetingUserImage(string key, BitmapImage image)
        {
            if (CallSessionViewModel.LatoutCellUserImagelist.ContainsKey(key))
            {
                CallSessionViewModel.LatoutCellUserImagelist[key] = image;
            }
            else
            {
                CallSessionViewModel.LatoutCellUserImagelist.Add(key, image);
            }
        }

        /// <summary>
        /// Skipped for anonymous calls or when call recovery is disabled. Each second the tick
        /// refreshes the recovery record's timestamp, which meetingResume later compares against
        /// its two-minute window. An existing timer object is reused.
        /// </summary>
        private void startRecallRecordTimer()
        {
            if (mAnonymousCall)
                return;

            if (!DataManager.GetInstance().ClientConfigs.enableCallRecovery)
                return;

            log.Info("startRecallRecordTimer!");
            if (mRecallRecordTimer == null)
                mRecallRecordTimer = new System.Timers.Timer();

            mRecallRecordTimer.AutoReset = true;
            mRecallRecordTimer.Interval = 1000; //The Interval has been set to 1 second.
            mRecallRecordTimer.Enabled = true;
            mRecallRecordTimer.Elapsed += onHandleRecallRecord;
            mRecallRecordTimer.Start();
        }

        /// <summary>
        /// Stops and drops the timer, with the same anonymous-call guard as the start; a later
        /// start creates a new timer.
        /// </summary>
        private void stopRecallRecordTimer()
        {
            if (mAnonymousCall)
                return;

            log.Info("stopRecallRecordTimer!");
            if (mRecallRecordTimer != null)
            {
                mRecallRecordTimer.Stop();
                mRecallRecordTimer = null;
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread. It locks mAutoRecallInfo, as updateDBAutoRecallInfo does,
        /// so the two writers never interleave. It writes the user, the current time in ticks and
        /// the mute states, then persists the record.
        /// </summary>
        private void onHandleRecallRecord(object source, ElapsedEventArgs e)
        {
            lock (mAutoRecallInfo)
            {
                mAutoRecallInfo.mCurrentUser = LoginUserInfo.Name;
                mAutoRecallInfo.mLastIncallTime = DateTime.Now.Ticks;
                mAutoRecallInfo.mAudioMute = ViewModelLocator.Instance.CallSessionVM.IsAudioMute;
                mAutoRecallInfo.mVideoMute = ViewModelLocator.Instance.CallSessionVM.IsVideoMute;

                NemoServiceFactory.getNemoService()?.dbUpdateAutoRecallInfo(mAutoRecallInfo);
            }
        }
               
        /// <summary>
        /// Records the call's number, disconnect reason, state and type for recovery. It clears
        /// mRecoveryingCall so a later meetingResume may redial. It returns early when recovery is
        /// disabled or no record has been loaded.
        /// </summary>
        private void updateDBAutoRecallInfo(CallInfoPureManaged callInfo)
        {
            if (!DataManager.GetInstance().ClientConfigs.enableCallRecovery)
                return;

            if (mAutoRecallInfo == null)
                return;
            lock (mAutoRecallInfo)
            {
                mAutoRecallInfo.mCurrentUser = LoginUserInfo.Name;
                mAutoRecallInfo.mLastIncallTime = DateTime.Now.Ticks;
                // meetingResume uses an empty versus non-empty value here to choose CallOnly or
                // NemoLive mode.
                mAutoRecallInfo.mLiveInfoJson = (CallSessionMode == UICallSessionMode.NemoLive) ? NemoLiveId : String.Empty;
                mAutoRecallInfo.mVcNumber = callInfo.vcNumber;
                mAutoRecallInfo.mDisconnectReason = callInfo.disconnectReason;
                mAutoRecallInfo.mRecoveryingCall = false;
                mAutoRecallInfo.mCallType = (int)CallType;

                log.Info("dbUpdateAutoRecallInfo - " + JsonUtil.toJson(callInfo));
                mAutoRecallInfo.mCallState = callInfo.callState;
                NemoServiceFactory.getNemoService()?.dbUpdateAutoRecallInfo(mAutoRecallInfo);
            }
        }

        /// <summary>
        /// Redials the last call when every check passes: recovery enabled, not anonymous, record
        /// owned by the logged-in user, updated within two minutes, has a VC number, and not
        /// already being recovered. Example: a record 90 s old gives TotalMinutes 1.5 and passes;
        /// 150 s gives 2.5 and fails.
        /// </summary>
        private void meetingResume()
        {
            log.Info("meetingResume!");

            if (mAnonymousCall)
                return;

            if (!DataManager.GetInstance().ClientConfigs.enableCallRecovery)
                return;


            var autoRecallInfo = NemoServiceFactory.getNemoService()?.dbGetAutoRecallInfo();
            if (autoRecallInfo == null)
                return;

            // The loaded record becomes the shared mAutoRecallInfo that the recall timer and
            // updateDBAutoRecallInfo write to later.
            mAutoRecallInfo = autoRecallInfo;

            if (mAutoRecallInfo.mCurrentUser != LoginUserInfo.Name)
                return;

            TimeSpan ts = new TimeSpan(DateTime.Now.Ticks - mAutoRecallInfo.mLastIncallTime);
            if(ts.TotalMinutes <= 2 && !String.IsNullOrEmpty(mAutoRecallInfo.mVcNumber)
                && !mAutoRecallInfo.mRecoveryingCall)
            {
                // This condition reduces to: the stored state is REMOTEUNREG, or
                // DBAutoRecallInfo.IsReCallReason accepts the stored disconnect reason.
                if ((DisconnectReasonType)mAutoRecallInfo.mCallState == DisconnectReasonType.UI_DISCONNECTREASON_REMOTEUNREG ||
                    ((DisconnectReasonType)mAutoRecallInfo.mCallState != DisconnectReasonType.UI_DISCONNECTREASON_REMOTEUNREG &&
                    DBAutoRecallInfo.IsReCallReason(mAutoRecallInfo.mDisconnectReason)))
                {
                    // The number is URL-encoded with the GB2312 encoding for PrepareToMakeCall,
                    // while the plain number goes into callNumber.
                    String text = HttpUtility.UrlEncode(mAutoRecallInfo.mVcNumber, System.Text.Encoding.GetEncoding("GB2312"));
                    DataManager.GetInstance().callNumber = mAutoRecallInfo.mVcNumber;
                    CallSessionMode = (string.IsNullOrEmpty(mAutoRecallInfo.mLiveInfoJson)) ?
                        UICallSessionMode.CallOnly : UICallSessionMode.NemoLive;
                    // A stored call type of -1 or below falls back to AudioVideo.
                    CallType = mAutoRecallInfo.mCallType > -1 ?
                        (UIDialType)mAutoRecallInfo.mCallType : UIDialType.AudioVideo;
                    IsScheduledMeeetingControl = false;
                    mAnonymousCall = false;
                    PrepareToMakeCall(text, false, true);
                    log.Info("recall-------------callNumber: " + mAutoRecallInfo.mVcNumber);
                    // Persisting mRecoveryingCall as true blocks another redial from this record
                    // until updateDBAutoRecallInfo clears the flag.
                    mAutoRecallInfo.mRetryCount++;
                    mAutoRecallInfo.mRecoveryingCall = true;
                    NemoServiceFactory.getNemoService()?.dbUpdateAutoRecallInfo(mAutoRecallInfo);
                }
                else
                {
                    log.Info("meetingResume Failed - CallState=" + mAutoRecallInfo.mCallState + ",Reason=" + mAutoRecallInfo.mDisconnectReason);
                }
            }
            else
            {
                // Logs ts.Minutes, the minutes component only, not TotalMinutes.
                log.Info("meetingResume Failed - ts.Minutes=" + ts.Minutes + ",mRecoveryingCall=" + mAutoRecallInfo.mRecoveryingCall + ",mVcNumber=" + mAutoRecallInfo.mVcNumber);
            }
        }

        /// <summary>
        /// Makes startCallingTipTimer return without starting; stopCallingTipTimer is the only
        /// place in this file that clears the flag.
        /// </summary>
        public void SetCurrentIsIncommintCall()
        {
            isIncommingCall = true;
        }
        /// <summary>
        /// Starts a one-shot tip timer of CALLING_TIP_INTERVAL, setting Enabled starts it. If a
        /// timer already exists nothing changes, so repeated calls do not restart the countdown.
        /// </summary>
        public void startCallingTipTimer()
        {
            if (isIncommingCall)
                return;
            if (callingTipTimer == null)
            {
                callingTipTimer = new System.Timers.Timer();
                callingTipTimer.Elapsed += new ElapsedEventHandler(OnTimedCallingTipEvent);
                callingTipTimer.Interval = CALLING_TIP_INTERVAL;
                callingTipTimer.AutoReset = false;
                callingTipTimer.Enabled = true;
            }
        }

        /// <summary>
        /// Runs once on a thread-pool thread. It picks the call session window over the
        /// content-only one and returns if neither exists. The "maybeOffline" popup is shown on the
        /// dispatcher, for the same interval the timer waited.
        /// </summary>
        private void OnTimedCallingTipEvent(Object source, ElapsedEventArgs e)
        {
            Window win = null;

            if (mCallSessionWindow != null)
                win = mCallSessionWindow;
            else if (mContentOnlyWindow != null)
                win = mContentOnlyWindow;

            if (win == null)
                return;

            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            { popupNotify((string)Application.Current.FindResource("maybeOffline"), win, 180, CALLING_TIP_INTERVAL); }));
        }
        /// <summary>
        /// Stops and closes the tip timer and clears the incoming-call flag. When no timer exists
        /// it does nothing, and isIncommingCall keeps its value.
        /// </summary>
        public void stopCallingTipTimer()
        {
            if (callingTipTimer != null)
            {
                callingTipTimer.Stop();
                callingTipTimer.Close();
                callingTipTimer = null;
                isIncommingCall = false;
            }
        }


        /// <summary>
        /// Polls remote audio meters every 500 ms. Removing the handler before adding it keeps
        /// exactly one subscription when the timer object is reused.
        /// </summary>
        private void startSyncRemoteVolumeTimer()
        {

            if(mSyncRemoteVolumeTimer == null)
                mSyncRemoteVolumeTimer = new System.Timers.Timer();

            mSyncRemoteVolumeTimer.AutoReset = true;
            mSyncRemoteVolumeTimer.Interval = 500; //500ms
            mSyncRemoteVolumeTimer.Enabled = true;
            mSyncRemoteVolumeTimer.Elapsed -= onHandleSyncRemoteVolume;
            mSyncRemoteVolumeTimer.Elapsed += onHandleSyncRemoteVolume;
            mSyncRemoteVolumeTimer.Start();
        }

        /// <summary>
        /// Only stops the timer; the object is kept so a later start reuses it.
        /// </summary>
        private void stopSyncRemoteVolumeTimer()
        {
            if (mSyncRemoteVolumeTimer != null)
                mSyncRemoteVolumeTimer.Stop();
        }

        /// <summary>
        /// Reads the meters on the timer thread into audioMeterInfos, then asks the call window on
        /// the UI thread to redraw its volume display from them.
        /// </summary>
        private void onHandleSyncRemoteVolume(object source, ElapsedEventArgs e)
        {
            audioMeterInfos = NemoServiceFactory.getNemoService()?.GetRemoteAudioMeters();
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (CallSessionWindow != null)
                {
                    CallSessionWindow.UpdateLayoutAudioValume();
                }
            }));
        }

        /// <summary>
        /// Shows a "share started" notice naming the sharer, whose name is stored base64-encoded.
        /// Once alreadyShow is set, later calls do nothing here.
        /// </summary>
        private void notifyShareEx()
        {
            UILayoutResultElementManaged element = LayoutResultHelper.GetContentElement(mStreamInfo);
            if (element != null && !alreadyShow)
            {
                alreadyShow = true;

                string text;
                text = UICommons.Base.Utils.DecodeBase64String(element.remoteName) + (string)Application.Current.FindResource("shareStart");

                Window win = null;
                // The notice goes to the call session window, else the content-only window; win
                // may stay null.
                if (mCallSessionWindow != null)
                {
                    win = mCallSessionWindow;
                }
                else if (mContentOnlyWindow != null)
                {
                    win = mContentOnlyWindow;
                }
                popupNotify(text, win, 180, 3000);

            }
        }

        /// <summary>
        /// True when a content element exists in StreamInfo and layoutInfos has entries. A null
        /// StreamInfo or null layoutInfos makes the lifted comparison with 0 false.
        /// </summary>
        public bool isReceivingContent
        {
            get
            {
                return LayoutResultHelper.IsContentExist(StreamInfo) && StreamInfo?.layoutInfos?.Length > 0;
            }
        }

        public bool AnonymousPhoneCall
        { get; internal set; }

        /// <summary>
        /// "on" replaces any open popup with a persistent one registered with PopupNotifyHelper.
        /// "off" hides the current popup and, only in normal window mode, shows one that times out
        /// after 6000 ms. Any other string does nothing.
        /// </summary>
        public void ConfMuteSpeaker(string isMute)
        {
            if (isMute.Equals("on"))
            {

                if (confnotifyPop != null)
                {
                    confnotifyPop.IsOpen = false;
                    confnotifyPop.Close();
                }
                confnotifyPop = new PopupNotify();
                var broadcastStr = (string)Application.Current.FindResource("confMute");
                confnotifyPop.SetParameterConf(broadcastStr, CallSessionWindow, -1, null, false, 0.6, 14);
                PopupNotifyHelper.GetInstance().AddItem(confnotifyPop);
                confnotifyPop.Open();
            }
            else if (isMute.Equals("off"))
            {
                if (confnotifyPop == null)
                {
                    return;
                }
                // In other window modes the hidden popup stays referenced and no un-mute notice is
                // shown.
                confnotifyPop.IsOpen = false;
                if (ViewModelLocator.Instance.CallSessionVM.WindowShowMode != WindowMode.NormalWindow)
                    return;
                confnotifyPop = new PopupNotify();
                var broadcastStr = (string)Application.Current.FindResource("confunMute");
                confnotifyPop.SetParameterConf(broadcastStr, CallSessionWindow, 6000, OnConfMuteSpeakerCallTimeOut, true, 1, 14);
                confnotifyPop.Open();

            }

        }
        /// <summary>
        /// Timeout callback of the un-mute popup: closes it and clears the reference so the next
        /// "on" starts fresh.
        /// </summary>
        public void OnConfMuteSpeakerCallTimeOut()
        {
            if (confnotifyPop != null)
            {
                confnotifyPop.IsOpen = false;
                confnotifyPop.Close();
                confnotifyPop = null;
            }
        }


        /// <summary>
        /// A null result is ignored. Otherwise it is forwarded on the UI thread, but only if the
        /// login window exists when the dispatcher runs the action.
        /// </summary>
        public void onLoginUserResult(UserLoginInfo userinfo)
        {
            if (userinfo != null)
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (mLoginWindow != null)
                        ((LoginViewModel)mLoginWindow.DataContext).onLoginUserResult(userinfo);
                }));
            }
        }

        /// <summary>
        /// Reads login and server settings from the scheme URL's query. Username and password are
        /// taken only when base64, decoded as UTF-8 without BOM, and otherwise left unset. Any
        /// exception is logged with its stack trace.
        /// </summary>
        public void SetLXSniffInfo(string schemeUrl)
        {
            try
            {
                string path = string.Empty;
                nvc = AppUtils.ParseUrl(schemeUrl, out path);
                string usermail = nvc?.Get("username");
                string pwd = nvc?.Get("userpwd");
                netSniffUserinfo = new UserLoginInfo();
                // 新协议增加print以支持unicode的用户名和密码
                if (AppUtils.IsBase64Formatted(usermail))
                {
                    UTF8Encoding u8encoding = new UTF8Encoding(false);                   
                    byte[] bytesUsername = Convert.FromBase64String(usermail);
                    netSniffUserinfo.Name = u8encoding.GetString(bytesUsername);
                }
                if (AppUtils.IsBase64Formatted(pwd))
                {
                    UTF8Encoding u8encoding = new UTF8Encoding(false);
                    byte[] bytesPwd = Convert.FromBase64String(pwd);
                    netSniffUserinfo.Password = u8encoding.GetString(bytesPwd);
                }
                // A missing or unparsable value leaves withMcuDetect false, since TryParse sets it
                // on failure.
                bool.TryParse(nvc?.Get("withMcuDetect"), out withMcuDetect);
                NemoServiceFactory.getNemoService()?.SetLoginPath(nvc?.Get("loginPath"), nvc?.Get("loginToken"), withMcuDetect);
                netSniffUserinfo.StorePassword = true;
                AnonymousServerAddress = nvc.Get("accessServer");
                // The server address from the URL is applied only before a successful login; ports
                // come from the query or, failing that, from mAddressinfo.
                if (!string.IsNullOrEmpty(AnonymousServerAddress) && !mIsLoginSuccessed)
                {
                    if (AddressInfo == null)
                    {
                        AddressInfo = new DBAddressInfo();
                    }
                    int httpPort, httpsPort;
                    string queryHttpPort = nvc.Get("httpPort");
                    // Example: httpPort=abc fails TryParse, so the existing mAddressinfo.mHttpPort
                    // is kept.
                    AddressInfo.mHttpPort = (!string.IsNullOrEmpty(queryHttpPort) && int.TryParse(queryHttpPort, out httpPort)) ? httpPort : mAddressinfo.mHttpPort;
                    string queryHttpsPort = nvc.Get("httpsPort");
                    AddressInfo.mHttpsPort = (!string.IsNullOrEmpty(queryHttpsPort) && int.TryParse(queryHttpsPort, out httpsPort)) ? httpsPort : mAddressinfo.mHttpsPort;
                    AddressInfo.mServerAddress = AnonymousServerAddress;
                    AddressInfo.mDisplayAddress = AnonymousServerAddress;
                    NemoServiceFactory.getNemoService()?.setServerAddress(AddressInfo);
                    AnonymousServerAddress = string.Empty;
                    // The address info is written to the log through LogUtil.Base64Log.
                    log.Info("Have set server address in SetNvcValue," + VellaLix.Utils.LogUtil.Base64Log(JsonUtil.toJson(AddressInfo)));
                }
            }
            catch (Exception e)
            {
                log.Error("Scheme---------- SetNvcValue error");
                log.Info(e.StackTrace);
            }

        }
    }
}
