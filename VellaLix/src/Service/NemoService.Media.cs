/*
 * Hands calls, layout, devices, content sharing and recording to the media engine mSdk; nearly
 * every method passes its arguments through unchanged. The only state kept here is mActiveContent,
 * which setActiveContent sets and hangup reads to decide whether screen capture must be stopped.
 * hangup and dualStreamStop first close any open whiteboard through WhiteboardMgr, so the others
 * get WhiteboardClosed before the engine ends the call or the content. startCall and
 * sendInformation serialize their whole info objects to JSON for the engine.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using WinXYSDK;
using VellaLix.Service.Types;
using VellaLix.Utils;
using VellaLix.Utils.Common;

namespace VellaLix.Service
{
    /// <summary>
    /// The calls and the media: each goes to the media engine, whose callbacks reach the observer. The service keeps
    /// whether this client is the source of its call's content.
    /// </summary>
    public partial class NemoService
    {
        /// <summary>
        /// Starts false and keeps its last value until setActiveContent is called again; hangup
        /// reads it but does not reset it.
        /// </summary>
        private bool mActiveContent;

        #region calls
        public void startCall(MakeCallInfo info)
        {
            log.Info("startCall: " + LogUtil.Base64Log(info.callee_uri) + ", mode: " + info.call_mode);
            // call_mode is cast from the info's number to CallModeManaged; the whole MakeCallInfo
            // also goes to the engine as JSON, so the engine gets its other fields too.
            mSdk.startCall(info.callee_uri, (CallModeManaged)info.call_mode, JsonUtil.toJson(info));
        }

        public void acceptCall(AcceptCallInfo info)
        {
            log.Info("acceptCall: " + info.call_index + ", replace: " + info.replace);
            // replace is passed to the engine as given.
            mSdk.acceptCall(info.call_index, (CallModeManaged)info.call_mode, info.callee_uri, info.replace);
        }

        /// <summary>
        /// Ends the call; a whiteboard or a capture this client shares in it ends with it.
        /// </summary>
        public void hangup(int callIndex, string reason)
        {
            log.Info("hangup: " + callIndex + ", reason: " + reason);
            // stopWhiteboard returns at once when no whiteboard is open, so this is harmless on
            // calls without one; when one is open it sends WhiteboardClosed and fires
            // onWhiteboardClosed before the call ends.
            mWhiteboardMgr.stopWhiteboard();
            // Screen capture is stopped only when setActiveContent last marked this client as the
            // content source; with a remote source the capture is left alone.
            if (mActiveContent)
            {
                mSdk.stopScreenCapture();
            }
            // The engine's hangup comes last, after the whiteboard and the capture are stopped.
            mSdk.hangup(callIndex, reason);
        }

        /// <summary>
        /// Ends the meeting for everyone in it (REST); the result goes to onRestEndMeeting.
        /// </summary>
        public void endMeeting(string meetingId, string callUri, string conferenceNo)
        {
            // Goes through REST, not the engine, and changes no local call state; leaving the call
            // itself still takes hangup.
            mRestAPI.endMeeting(meetingId, callUri, conferenceNo);
        }

        public int getActiveCallIndex()
        {
            // Asks the engine each time; the service does not cache the index.
            return mSdk.getActiveCallIndex();
        }

        public void changeCallMode(int callIndex, CallModeManaged callMode, bool audioMute, bool byServerRequest)
        {
            // byServerRequest and audioMute are handed to the engine unchanged.
            mSdk.changeCallMode(callIndex, callMode, audioMute, byServerRequest);
        }

        public void dialDtmf(int callIndex, string uri, string content)
        {
            mSdk.dialDtmf(callIndex, uri, content);
        }

        public void sendInformation(int callIndex, List<string> uris, Information info)
        {
            // The Information object goes as JSON text to the uris listed, inside the call given
            // by callIndex.
            mSdk.sendInformation(callIndex, uris, JsonUtil.toJson(info));
        }

        public void subscribeInOutReminder(bool subscribe)
        {
            mSdk.subscribeInOutReminder(subscribe);
        }

        public void notifyCallMsgReceived(byte[] callMsg, bool isSurv)
        {
            // The raw message bytes are handed to the engine unchanged; isSurv is passed through
            // as given.
            mSdk.notifyCallMsgReceived(callMsg, isSurv);
        }

        public void notifyNetworkChanged(string localIp, NetworkTypeManaged type, string reason)
        {
            mSdk.notifyNetworkChanged(localIp, type, reason);
        }
        #endregion

        #region layout and video
        public void requestLayout(UILayoutReqManaged req)
        {
            mSdk.requestLayout(req);
        }

        public void requestLayoutInfo()
        {
            mSdk.requestLayoutInfo();
        }

        public void customLayout(CustomLayoutInfoManaged info)
        {
            mSdk.customLayout(info);
        }

        public AudioMeterInfoManaged[] GetRemoteAudioMeters()
        {
            return mSdk.GetRemoteAudioMeters();
        }

        /// <summary>
        /// Returns the engine's video element for that data source.
        /// </summary>
        public VideoHWND getVideoElement(string dataSourceID)
        {
            return mSdk.getVideoElement(dataSourceID);
        }

        public VideoHWND getVideoElement4Camera(VideoCaptureOrdinalManaged ordinal)
        {
            return mSdk.getVideoElement4Camera(ordinal);
        }
        #endregion

        #region devices and sound
        public MediaDevInfoManaged[] GetMediaDevList(MediaDevTypeManaged type)
        {
            return mSdk.GetMediaDevList(type);
        }

        public void ChooseMediaDev(ChooseDevParamManaged param)
        {
            mSdk.ChooseMediaDev(param);
        }

        public void StartCamera(VideoCaptureOrdinalManaged ordinal)
        {
            mSdk.StartCamera(ordinal);
        }

        public void StopCamera(VideoCaptureOrdinalManaged ordinal)
        {
            mSdk.StopCamera(ordinal);
        }

        public void SetLocalPreviewFlipping(VideoCaptureOrdinalManaged ordinal, bool flip)
        {
            mSdk.SetLocalPreviewFlipping(ordinal, flip);
        }

        public void SetMicMute(int callIndex, bool mute)
        {
            mSdk.SetMicMute(callIndex, mute);
        }

        public void SetVideoMute(int callIndex, bool mute)
        {
            mSdk.SetVideoMute(callIndex, mute);
        }

        public void SetSpeakerMute(bool mute)
        {
            mSdk.SetSpeakerMute(mute);
        }

        public void SetSpeakerVolume(int volume)
        {
            mSdk.SetSpeakerVolume(volume);
        }

        public float GetMicEndpointVolumeScaler()
        {
            return mSdk.GetMicEndpointVolumeScaler();
        }

        public void SetMicEndpointVolumeScaler(float value)
        {
            mSdk.SetMicEndpointVolumeScaler(value);
        }

        public float GetSpeakerEndpointVolumeScaler()
        {
            return mSdk.GetSpeakerEndpointVolumeScaler();
        }

        public void SetSpeakerEndpointVolumeScaler(float value)
        {
            mSdk.SetSpeakerEndpointVolumeScaler(value);
        }

        public void StartPlayRing(string file, int loop)
        {
            mSdk.StartPlayRing(file, loop);
        }

        public void StopPlayRing()
        {
            mSdk.StopPlayRing();
        }

        public void EnableListenTest(AudioEndpointOrdinalManaged ordinal, bool enable)
        {
            mSdk.EnableListenTest(ordinal, enable);
        }

        public void setAudioPeakMeterEnabled(bool enable)
        {
            mSdk.setAudioPeakMeterEnabled(enable);
        }

        /// <summary>
        /// The dump goes to path, with maxSizeMB passed to the engine as its size limit.
        /// </summary>
        public void enableAEDumper(string path, int maxSizeMB)
        {
            mSdk.enableAEDumper(path, maxSizeMB);
        }

        public void disableAEDumper()
        {
            mSdk.disableAEDumper();
        }

        public void markAEDumper()
        {
            mSdk.markAEDumper();
        }

        public void setAudioInDRCParam(int gain)
        {
            mSdk.setAudioInDRCParam(gain);
        }

        public void enableLocalFD(bool enable)
        {
            mSdk.enableLocalFD(enable);
        }

        public void setMediaProxy(string host, int port)
        {
            mSdk.setMediaProxy(host, port);
        }

        public void setHiddenWatermark(bool enable, int mode, string text)
        {
            mSdk.setHiddenWatermark(enable, mode, text);
        }
        #endregion

        #region content
        /// <summary>
        /// Whether this client is the source of the call's content (it shares a local file or its screen).
        /// </summary>
        public void setActiveContent(bool isLocal)
        {
            // Only records the flag; it neither starts nor stops any capture, and
            // startScreenCapture does not set it.
            mActiveContent = isLocal;
        }

        public void dualStreamStart(int callIndex, DualStreamModeManaged mode, DualStreamTypeManaged type, bool enableAnnotation)
        {
            mSdk.dualStreamStart(callIndex, mode, type, enableAnnotation);
        }

        /// <summary>
        /// Stops the call's content; a whiteboard shared as it closes.
        /// </summary>
        public void dualStreamStop(int callIndex, DualStreamModeManaged mode, DualStreamTypeManaged type)
        {
            // As in hangup, the whiteboard is closed first, so its WhiteboardClosed message goes
            // out before the content stops; with no whiteboard open this does nothing.
            mWhiteboardMgr.stopWhiteboard();
            mSdk.dualStreamStop(callIndex, mode, type);
        }

        public void startScreenCapture()
        {
            // The caller is expected to call setActiveContent itself; this call leaves
            // mActiveContent unchanged.
            mSdk.startScreenCapture();
        }

        public void pauseScreenCapture()
        {
            mSdk.pauseScreenCapture();
        }

        public void stopScreenCapture()
        {
            mSdk.stopScreenCapture();
        }

        public void setSeleteScreenRect(Rectangle rect)
        {
            mSdk.setSeleteScreenRect(rect);
        }

        public void SelectAppWindowToShare(IntPtr hwnd)
        {
            mSdk.SelectAppWindowToShare(hwnd);
        }

        public void AppSharingIgnoreCoveredWindow(IntPtr hwnd, bool ignore)
        {
            mSdk.AppSharingIgnoreCoveredWindow(hwnd, ignore);
        }

        public void suspendAudioShareContent(bool suspend)
        {
            mSdk.suspendAudioShareContent(suspend);
        }

        public AppInfoManaged[] GetTopLevelAppList()
        {
            return mSdk.GetTopLevelAppList();
        }

        public MonitorInfoManaged[] getMonitorList()
        {
            return mSdk.getMonitorList();
        }

        public IntPtr GetAppTopmostWindow(IntPtr hwnd)
        {
            return mSdk.GetAppTopmostWindow(hwnd);
        }

        public void GetAppWindowVisibleArea(IntPtr hwnd, ref Rectangle rect)
        {
            // rect is passed by reference so the engine can write the visible area into the
            // caller's variable.
            mSdk.GetAppWindowVisibleArea(hwnd, ref rect);
        }

        public void mediaFilePrepare(string path, float volume)
        {
            // volume is passed to the engine together with the file path.
            mSdk.mediaFilePrepare(path, volume);
        }

        public void mediaFileAdjustVolume(float volume)
        {
            mSdk.mediaFileAdjustVolume(volume);
        }

        public MediaFileInfoManaged getMediaFileType(string fileName)
        {
            return mSdk.getMediaFileType(fileName);
        }
        #endregion

        #region recording
        public void requestStartRecording(int callIndex, string recordingUrl, bool isLive)
        {
            // isLive is passed to the engine together with the recording address.
            mSdk.requestStartRecording(callIndex, recordingUrl, isLive);
        }

        public void requestPauseRecording(int callIndex, string recordingUrl)
        {
            mSdk.requestPauseRecording(callIndex, recordingUrl);
        }

        public void requestResumeRecoring(int callIndex, string recordingUrl)
        {
            mSdk.requestResumeRecoring(callIndex, recordingUrl);
        }

        public void requestStopRecording(int callIndex, string recordingUrl)
        {
            mSdk.requestStopRecording(callIndex, recordingUrl);
        }
        #endregion
    }
}
