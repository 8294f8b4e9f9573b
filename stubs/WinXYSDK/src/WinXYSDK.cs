// Stand-in for the WinXYSDK media engine (WinXYSDK.dll and the entry class of its managed wrapper).
// The engine is a device and a renderer. This stand-in has no devices, captures, sends and renders no media
// (its video elements are blank) and opens no connection for a call. It keeps the calls, their content and
// recording and answers through the callbacks given to its constructor, on the calling thread and in the order
// the engine reports them: a started call goes through calling-out to connected, an answered one through connecting
// to connected, a call message of the access server comes in as an invitation, and a hang-up disconnects it; a
// layout request comes back as a layout result, an annotation started or stopped reports its state.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;

namespace WinXYSDK
{
    public class WinXYSDK
    {
        private class Call
        {
            public int Index;
            public string RemoteUri;
            public CallModeManaged Mode;
            public string Info;
            public DualStreamModeManaged? SharingMode;
            public bool Recording;
        }

        private readonly IWinXYSDKCallbacks mCallbacks;
        private readonly INativeMediaCallbacks mMediaCallbacks;
        private readonly object mLock = new object();
        private readonly Dictionary<int, Call> mCalls = new Dictionary<int, Call>();
        private int mNextCallIndex = 1;
        private int mActiveCallIndex = -1;
        private UILayoutResultManaged mLayout;
        private bool mScreenCapturing;
        private bool mScreenCapturePaused;
        private string mDisplayName = string.Empty;

        public WinXYSDK(IWinXYSDKCallbacks callbacks, INativeMediaCallbacks mediaCallbacks)
        {
            mCallbacks = callbacks;
            mMediaCallbacks = mediaCallbacks;
        }

        #region calls
        /// <summary>
        /// Places a call and returns its index; the call keeps its info (callInfo, the caller's JSON of it: password,
        /// extra data and the rest). It reports calling-out, then connected.
        /// </summary>
        public int startCall(string calleeUri, CallModeManaged callMode, string callInfo)
        {
            Call call;
            lock (mLock)
            {
                call = new Call { Index = mNextCallIndex++, RemoteUri = calleeUri ?? string.Empty, Mode = callMode, Info = callInfo };
                mCalls[call.Index] = call;
                mActiveCallIndex = call.Index;
            }
            ReportCallState(call, CallStateManaged.CALL_STATE_CALLING_OUT, string.Empty);
            Connect(call);
            return call.Index;
        }

        /// <summary>
        /// Answers call callIndex: it reports connecting, then connected. With replace, the active call gives way to it
        /// without a disconnect.
        /// </summary>
        public void acceptCall(int callIndex, CallModeManaged callMode, string calleeUri, bool replace)
        {
            Call call;
            lock (mLock)
            {
                if (replace && mActiveCallIndex != callIndex)
                {
                    mCalls.Remove(mActiveCallIndex);
                }
                if (!mCalls.TryGetValue(callIndex, out call))
                {
                    call = new Call { Index = callIndex };
                    mCalls[callIndex] = call;
                }
                call.RemoteUri = calleeUri ?? string.Empty;
                call.Mode = callMode;
                mActiveCallIndex = callIndex;
                mNextCallIndex = Math.Max(mNextCallIndex, callIndex + 1);
            }
            ReportCallState(call, CallStateManaged.CALL_STATE_CONNECTING, string.Empty);
            Connect(call);
        }

        /// <summary>Ends call callIndex: its content stream stops, then it reports disconnected with the reason given.</summary>
        public void hangup(int callIndex, string reason)
        {
            Call call;
            lock (mLock)
            {
                if (!mCalls.TryGetValue(callIndex, out call))
                {
                    return;
                }
                mCalls.Remove(callIndex);
                if (mActiveCallIndex == callIndex)
                {
                    mActiveCallIndex = -1;
                    mLayout = null;
                }
            }
            if (call.SharingMode.HasValue)
            {
                mCallbacks?.onDualStreamStateChanged(callIndex, DualStreamStateManaged.DS_DISCONNECT, call.SharingMode.Value, string.Empty);
            }
            ReportCallState(call, CallStateManaged.CALL_STATE_DISCONNECTED, reason ?? string.Empty);
        }

        public int getActiveCallIndex()
        {
            lock (mLock)
            {
                return mActiveCallIndex;
            }
        }

        public void changeCallMode(int callIndex, CallModeManaged callMode, bool audioMute, bool byServerRequest)
        {
            lock (mLock)
            {
                if (mCalls.TryGetValue(callIndex, out Call call))
                {
                    call.Mode = callMode;
                }
            }
        }

        /// <summary>The tones go to the far end, which the stand-in does not have.</summary>
        public void dialDtmf(int callIndex, string uri, string content)
        {
        }

        /// <summary>The far end's join and leave reminders; the stand-in's far end sends none.</summary>
        public void subscribeInOutReminder(bool subscribe)
        {
        }

        /// <summary>Information for the participants at uris; the stand-in has no far end to carry it to.</summary>
        public void sendInformation(int callIndex, List<string> uris, string info)
        {
        }

        /// <summary>
        /// A call message of the access server. The stand-in has no call signalling: it takes the message as an
        /// invitation from the caller whose URI it carries (UTF-8) and reports it; acceptCall or hangup answers it.
        /// </summary>
        public void notifyCallMsgReceived(byte[] msg, bool isSurv)
        {
            string remoteUri = msg == null ? string.Empty : Encoding.UTF8.GetString(msg).Trim();
            if (remoteUri.Length == 0)
            {
                return;
            }
            Call call;
            lock (mLock)
            {
                call = new Call { Index = mNextCallIndex++, RemoteUri = remoteUri, Mode = CallModeManaged.kAudioVideo };
                mCalls[call.Index] = call;
            }
            mCallbacks?.onCallInvitation(new IncomingCallInfoManaged
            {
                callIndex = call.Index,
                callInfo = new CallInfoManaged { remoteURI = remoteUri, remoteName = remoteUri, callMode = call.Mode }
            });
        }

        private void Connect(Call call)
        {
            ReportCallState(call, CallStateManaged.CALL_STATE_CONNECTED, string.Empty);
            // The far end is the one participant: one people stream, no content.
            mCallbacks?.onConfInfoChanged(new ConfInfoManaged
            {
                participantCount = 1,
                chairManUrl = string.Empty,
                sessionInfos = new[]
                {
                    new SessionInfoManaged { sessionType = AVSessionTypeManaged.AV_SESSION_TYPE_PEOPLE, endpointCount = 1 },
                    new SessionInfoManaged { sessionType = AVSessionTypeManaged.AV_SESSION_TYPE_CONTENT, endpointCount = 0 },
                },
            });
        }

        private void ReportCallState(Call call, CallStateManaged state, string reason)
        {
            mCallbacks?.onCallStateUpdated(new CallStateChangedInfoManaged
            {
                callIndex = call.Index,
                state = state,
                reason = reason,
                remoteURI = call.RemoteUri,
                vcnumber = ConferenceNumber(call.RemoteUri),
                meetingId = ConferenceNumber(call.RemoteUri),
                commonStr = string.Empty,
            });
        }

        /// <summary>"12345@CONFNO" is conference 12345; other addresses name no conference.</summary>
        private static string ConferenceNumber(string uri)
        {
            const string suffix = "@CONFNO";
            return uri.EndsWith(suffix, StringComparison.OrdinalIgnoreCase) ? uri.Substring(0, uri.Length - suffix.Length) : string.Empty;
        }
        #endregion

        #region layout
        /// <summary>
        /// Answers with the streams of the active call that were asked for: the far end's people stream. No one
        /// sends content to this engine, so content views come back empty.
        /// </summary>
        public void requestLayout(UILayoutReqManaged req)
        {
            UILayoutResultManaged result;
            lock (mLock)
            {
                if (!mCalls.TryGetValue(mActiveCallIndex, out Call call))
                {
                    return;
                }
                var views = req?.commonReq?.reqList ?? new UIViewReqInfoManaged[0];
                bool peopleAsked = views.Any(v => v.sessionId == 0
                    && (string.IsNullOrEmpty(v.callUri) || v.callUri == call.RemoteUri));
                var elements = new List<UILayoutResultElementManaged>();
                if (peopleAsked)
                {
                    elements.Add(new UILayoutResultElementManaged
                    {
                        callUri = call.RemoteUri,
                        remoteName = Convert.ToBase64String(Encoding.UTF8.GetBytes(call.RemoteUri)),
                        sessionId = 0,
                        sessionType = AVSessionTypeManaged.AV_SESSION_TYPE_PEOPLE,
                        // the party the call was placed to takes the call's tones
                        remoteType = DevTypeManaged.DevTypeManaged_ControlChannel,
                        dataSourceID = call.RemoteUri + "#0",
                        layoutState = call.Mode == CallModeManaged.AUDIO ? LayoutVideoStateManaged.STATE_AUDIO_ONLY : LayoutVideoStateManaged.STATE_READY,
                        isActiveSpeaker = true,
                    });
                }
                result = new UILayoutResultManaged { layoutInfos = elements.ToArray() };
                mLayout = result;
            }
            mCallbacks?.onVideoStreamChanged(result);
        }

        /// <summary>Reports the last layout result again.</summary>
        public void requestLayoutInfo()
        {
            UILayoutResultManaged result;
            lock (mLock)
            {
                result = mLayout;
            }
            if (result != null)
            {
                mCallbacks?.onVideoStreamChanged(result);
            }
        }

        /// <summary>The layout the far end is asked to show; the stand-in's far end shows one stream.</summary>
        public void customLayout(CustomLayoutInfoManaged info)
        {
        }

        /// <summary>The element a stream is shown in.</summary>
        public VideoHWND getVideoElement(string dataSourceID)
        {
            return VideoHWND.ForSource(dataSourceID ?? string.Empty);
        }

        /// <summary>The element the local preview of a camera is shown in.</summary>
        public VideoHWND getVideoElement4Camera(VideoCaptureOrdinalManaged ordinal)
        {
            return VideoHWND.ForSource("camera#" + (int)ordinal);
        }

        /// <summary>Silence: every participant of the current layout at energy 0.</summary>
        public AudioMeterInfoManaged[] GetRemoteAudioMeters()
        {
            lock (mLock)
            {
                return (mLayout?.layoutInfos ?? new UILayoutResultElementManaged[0])
                    .Select(e => new AudioMeterInfoManaged { callUri = e.callUri, energy = 0 }).ToArray();
            }
        }
        #endregion

        #region devices
        /// <summary>The devices of a type: the stand-in has none.</summary>
        public MediaDevInfoManaged[] GetMediaDevList(MediaDevTypeManaged type)
        {
            return new MediaDevInfoManaged[0];
        }

        public void ChooseMediaDev(ChooseDevParamManaged param)
        {
        }

        public void StartCamera(VideoCaptureOrdinalManaged ordinal)
        {
        }

        public void StopCamera(VideoCaptureOrdinalManaged ordinal)
        {
        }

        // The preview, the microphone, the camera's stream and the speaker carry nothing here: their settings
        // change nothing.
        public void SetLocalPreviewFlipping(VideoCaptureOrdinalManaged ordinal, bool flip)
        {
        }

        public void SetMicMute(int callIndex, bool mute)
        {
        }

        public void SetVideoMute(int callIndex, bool mute)
        {
        }

        public void SetSpeakerMute(bool mute)
        {
        }

        public void SetSpeakerVolume(int volume)
        {
        }

        private float mMicEndpointVolume = 1f;
        private float mSpeakerEndpointVolume = 1f;

        /// <summary>The system volume of the microphone, 0..1.</summary>
        public float GetMicEndpointVolumeScaler() => mMicEndpointVolume;

        public void SetMicEndpointVolumeScaler(float value)
        {
            mMicEndpointVolume = Math.Max(0f, Math.Min(1f, value));
        }

        /// <summary>The system volume of the speaker, 0..1.</summary>
        public float GetSpeakerEndpointVolumeScaler() => mSpeakerEndpointVolume;

        public void SetSpeakerEndpointVolumeScaler(float value)
        {
            mSpeakerEndpointVolume = Math.Max(0f, Math.Min(1f, value));
        }

        // The stand-in plays, hears, dumps and measures no sound and sees no face.
        public void StartPlayRing(string file, int loop)
        {
        }

        public void StopPlayRing()
        {
        }

        public void EnableListenTest(AudioEndpointOrdinalManaged ordinal, bool enable)
        {
        }

        public void setAudioPeakMeterEnabled(bool enable)
        {
        }

        public void enableAEDumper(string path, int maxSizeMB)
        {
        }

        public void disableAEDumper()
        {
        }

        public void markAEDumper()
        {
        }

        public void setAudioInDRCParam(int gain)
        {
        }

        public void enableLocalFD(bool enable)
        {
        }
        #endregion

        #region content sharing
        /// <summary>Starts sending content in call callIndex and reports the stream working.</summary>
        public void dualStreamStart(int callIndex, DualStreamModeManaged mode, DualStreamTypeManaged type, bool enableAnnotation)
        {
            bool known;
            lock (mLock)
            {
                known = mCalls.TryGetValue(callIndex, out Call call);
                if (known)
                {
                    call.SharingMode = mode;
                }
            }
            mCallbacks?.onDualStreamStateChanged(callIndex, known ? DualStreamStateManaged.DS_WORKING : DualStreamStateManaged.DS_DISCONNECT, mode, string.Empty);
        }

        /// <summary>Stops the content stream of call callIndex, if one runs, and reports it disconnected.</summary>
        public void dualStreamStop(int callIndex, DualStreamModeManaged mode, DualStreamTypeManaged type)
        {
            DualStreamModeManaged? stopped = null;
            lock (mLock)
            {
                if (mCalls.TryGetValue(callIndex, out Call call))
                {
                    stopped = call.SharingMode;
                    call.SharingMode = null;
                }
            }
            if (stopped.HasValue)
            {
                mCallbacks?.onDualStreamStateChanged(callIndex, DualStreamStateManaged.DS_DISCONNECT, stopped.Value, string.Empty);
            }
        }

        /// <summary>Starts capturing, or resumes a paused capture and reports it resumed.</summary>
        public void startScreenCapture()
        {
            bool resumed = mScreenCapturing && mScreenCapturePaused;
            mScreenCapturing = true;
            mScreenCapturePaused = false;
            if (resumed)
            {
                mMediaCallbacks?.OnAppWindowCaptureState(false, false, false);
            }
        }

        public void pauseScreenCapture()
        {
            if (mScreenCapturing && !mScreenCapturePaused)
            {
                mScreenCapturePaused = true;
                mMediaCallbacks?.OnAppWindowCaptureState(false, false, true);
            }
        }

        public void stopScreenCapture()
        {
            mScreenCapturing = false;
            mScreenCapturePaused = false;
        }

        // What is captured (an area, a window) and its sound: the stand-in captures nothing.
        public void setSeleteScreenRect(Rectangle rect)
        {
        }

        public void SelectAppWindowToShare(IntPtr hwnd)
        {
        }

        public void AppSharingIgnoreCoveredWindow(IntPtr hwnd, bool ignore)
        {
        }

        public void suspendAudioShareContent(bool suspend)
        {
        }

        /// <summary>The windows that can be shared; the stand-in captures none.</summary>
        public AppInfoManaged[] GetTopLevelAppList()
        {
            return new AppInfoManaged[0];
        }

        /// <summary>The system's monitors, without thumbnails.</summary>
        public MonitorInfoManaged[] getMonitorList()
        {
            return System.Windows.Forms.Screen.AllScreens
                .Select(s => new MonitorInfoManaged { monitorName = s.DeviceName, monitorRect = s.Bounds }).ToArray();
        }

        public IntPtr GetAppTopmostWindow(IntPtr hwnd)
        {
            return hwnd;
        }

        /// <summary>The window's rectangle on the screen; rect stays as it is when the window is gone.</summary>
        public void GetAppWindowVisibleArea(IntPtr hwnd, ref Rectangle rect)
        {
            if (GetWindowRect(hwnd, out RECT r))
            {
                rect = Rectangle.FromLTRB(r.Left, r.Top, r.Right, r.Bottom);
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct RECT
        {
            public int Left, Top, Right, Bottom;
        }

        [DllImport("user32.dll")]
        private static extern bool GetWindowRect(IntPtr hWnd, out RECT lpRect);

        // A media file to share and its volume: the stand-in plays none.
        public void mediaFilePrepare(string path, float volume)
        {
        }

        public void mediaFileAdjustVolume(float volume)
        {
        }

        private static readonly string[] AudioFiles = { ".mp3", ".wav", ".wma", ".aac", ".m4a", ".flac", ".ogg" };
        private static readonly string[] VideoFiles = { ".mp4", ".avi", ".mkv", ".mov", ".wmv", ".flv", ".mpg", ".mpeg", ".m4v", ".3gp" };
        private static readonly string[] ImageFiles = { ".jpg", ".jpeg", ".png", ".bmp", ".gif", ".tif", ".tiff" };

        /// <summary>The kind of a media file, by its extension; the size is not read (0).</summary>
        public MediaFileInfoManaged getMediaFileType(string fileName)
        {
            string ext = Path.GetExtension(fileName ?? string.Empty).ToLowerInvariant();
            var type = AudioFiles.Contains(ext) ? MediaFileTypeManaged.MEDIA_FILE_TYPE_AUDIO
                : VideoFiles.Contains(ext) ? MediaFileTypeManaged.MEDIA_FILE_TYPE_VIDEO
                : ImageFiles.Contains(ext) ? MediaFileTypeManaged.MEDIA_FILE_TYPE_IMAGE
                : MediaFileTypeManaged.NEMO_MEDIA_FILE_TYPE_UNKNOW;
            return new MediaFileInfoManaged { type = type };
        }
        #endregion

        #region annotation, whiteboard, recording
        /// <summary>Annotation of call callIndex's content starts, in edit mode, and is reported.</summary>
        public void startAnnotation(int callIndex)
        {
            mCallbacks?.onAnnotationStateChanged(new AnnotationStateInfoManaged { isStart = true, annotationState = AnnotationStateManaged.edit });
        }

        public void stopAnnotation(int callIndex)
        {
            mCallbacks?.onAnnotationStateChanged(new AnnotationStateInfoManaged { isStart = false });
        }

        /// <summary>The annotation state the client has taken over; the stand-in's far end does not annotate.</summary>
        public void updateAnnotation(AnnotationStateInfoManaged info, bool openBySelf)
        {
        }

        public void setDisplayName(string name)
        {
            mDisplayName = name ?? string.Empty;
        }

        /// <summary>Opens the whiteboard in call callIndex and reports it, owned by this user.</summary>
        public void startWhiteboard(int callIndex, string type)
        {
            string data = new JavaScriptSerializer().Serialize(new { ownerName = mDisplayName });
            mCallbacks?.onWhiteboardStateChanged(new WhiteboardStateInfoManaged(data) { reason = "start" });
        }

        private bool IsRecording(int callIndex)
        {
            lock (mLock)
            {
                return mCalls.TryGetValue(callIndex, out Call call) && call.Recording;
            }
        }

        public void requestStartRecording(int callIndex, string recordingUrl, bool isLive)
        {
            if (SetRecording(callIndex, true))
            {
                mCallbacks?.onRecordingStateChanged(new RecordStateChangedManaged
                {
                    isRecorded = true,
                    state = RecordingStateManaged.RECORDING_STATE_RECORDING,
                    reason = string.Empty,
                });
            }
        }

        public void requestStopRecording(int callIndex, string recordingUrl)
        {
            if (SetRecording(callIndex, false))
            {
                mCallbacks?.onRecordingStateChanged(new RecordStateChangedManaged
                {
                    isRecorded = true,
                    state = RecordingStateManaged.RECORDING_STATE_RECORD_STOPED,
                    reason = "STATE:200",
                });
            }
        }

        public void requestPauseRecording(int callIndex, string recordingUrl)
        {
            AckRecording(callIndex, "PAUSE_RECORD");
        }

        public void requestResumeRecoring(int callIndex, string recordingUrl)
        {
            AckRecording(callIndex, "RESUME_RECORD");
        }

        /// <summary>Sets the recording state of a call; false when the call is unknown or already in that state.</summary>
        private bool SetRecording(int callIndex, bool recording)
        {
            lock (mLock)
            {
                if (!mCalls.TryGetValue(callIndex, out Call call) || call.Recording == recording)
                {
                    return false;
                }
                call.Recording = recording;
                return true;
            }
        }

        private void AckRecording(int callIndex, string operType)
        {
            if (IsRecording(callIndex))
            {
                mCallbacks?.onOperateRecordAck(new JavaScriptSerializer().Serialize(new { callIndex, operType }));
            }
        }
        #endregion

        #region settings and network
        // The media settings, the network and the proxies of the media: the stand-in sends no media.
        public void SetJsonConfig(string json)
        {
        }

        public void notifyNetworkChanged(string localIp, NetworkTypeManaged type, string reason)
        {
        }

        public void setMediaProxy(string host, int port)
        {
        }

        public void setSOCKS5ProxyParm(string host, int port, string username, string password)
        {
        }

        public void setHiddenWatermark(bool enable, int mode, string text)
        {
        }

        /// <summary>
        /// Checks a SOCKS5 proxy by its greeting (RFC 1928) and, when it asks for one, the username/password
        /// login (RFC 1929), off the calling thread, and reports "Ok" or the failure's SOCK_ERROR_* code.
        /// </summary>
        public void validateSocksProxy(string host, int port, string username, string password)
        {
            ThreadPool.QueueUserWorkItem(_ =>
                mCallbacks?.onSocksProxyValidateCompleted(CheckSocks5(host, port, username ?? string.Empty, password ?? string.Empty)));
        }

        private static string CheckSocks5(string host, int port, string username, string password)
        {
            const int timeoutMs = 5000;
            try
            {
                using (var client = new TcpClient())
                {
                    if (!client.ConnectAsync(host, port).Wait(timeoutMs))
                    {
                        return "SOCK_ERROR_TIMEOUT";
                    }
                    var stream = client.GetStream();
                    stream.ReadTimeout = timeoutMs;
                    stream.WriteTimeout = timeoutMs;
                    stream.Write(new byte[] { 5, 2, 0, 2 }, 0, 4);
                    byte[] reply = ReadExactly(stream, 2);
                    if (reply == null || reply[0] != 5)
                    {
                        return "SOCK_ERROR_SERVER_REFUSED";
                    }
                    if (reply[1] == 0)
                    {
                        return "Ok";
                    }
                    if (reply[1] != 2)
                    {
                        return "SOCK_ERROR_AUTH_METHOD";
                    }
                    byte[] user = Encoding.UTF8.GetBytes(username);
                    byte[] pass = Encoding.UTF8.GetBytes(password);
                    var login = new List<byte> { 1, (byte)user.Length };
                    login.AddRange(user);
                    login.Add((byte)pass.Length);
                    login.AddRange(pass);
                    stream.Write(login.ToArray(), 0, login.Count);
                    reply = ReadExactly(stream, 2);
                    return reply != null && reply[1] == 0 ? "Ok" : "SOCK_ERROR_USER_PASSWORD";
                }
            }
            catch (AggregateException)
            {
                return "SOCK_ERROR_NETWORK";
            }
            catch (IOException e) when (e.InnerException is SocketException se && se.SocketErrorCode == SocketError.TimedOut)
            {
                return "SOCK_ERROR_TIMEOUT";
            }
            catch (IOException)
            {
                return "SOCK_ERROR_NETWORK";
            }
            catch (SocketException)
            {
                return "SOCK_ERROR_NETWORK";
            }
        }

        private static byte[] ReadExactly(Stream stream, int count)
        {
            var buffer = new byte[count];
            for (int read = 0; read < count;)
            {
                int n = stream.Read(buffer, read, count - read);
                if (n == 0)
                {
                    return null;
                }
                read += n;
            }
            return buffer;
        }

        /// <summary>Ends every call and capture without reporting them.</summary>
        public void shutdown()
        {
            lock (mLock)
            {
                mCalls.Clear();
                mActiveCallIndex = -1;
                mLayout = null;
            }
            mScreenCapturing = false;
        }
        #endregion
    }
}
