// Stand-in for the WinXYSDK media engine (WinXYSDK.dll and the entry class of its managed wrapper).
// The engine is a device and a renderer. This stand-in captures, sends and renders no media and opens no
// connection for a call. It keeps what it is told (calls, devices, mute states, content sharing, recording)
// and answers through the callbacks given to its constructor, on the calling thread and in the order the
// engine reports them: a started call goes through calling-out to connected and a hang-up disconnects it,
// a layout request comes back as a layout result, a device list is the one last set.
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
        private readonly Dictionary<MediaDevTypeManaged, MediaDevInfoManaged[]> mDevices = new Dictionary<MediaDevTypeManaged, MediaDevInfoManaged[]>();
        private readonly Dictionary<(MediaDevTypeManaged, VideoCaptureOrdinalManaged), string> mChosenDevices = new Dictionary<(MediaDevTypeManaged, VideoCaptureOrdinalManaged), string>();
        private readonly HashSet<VideoCaptureOrdinalManaged> mStartedCameras = new HashSet<VideoCaptureOrdinalManaged>();
        private readonly List<List<System.Windows.Point>> mAnnotationLines = new List<List<System.Windows.Point>>();

        public WinXYSDK(IWinXYSDKCallbacks callbacks, INativeMediaCallbacks mediaCallbacks)
        {
            mCallbacks = callbacks;
            mMediaCallbacks = mediaCallbacks;
        }

        #region calls
        /// <summary>Places a call and returns its index; it reports calling-out, then connected.</summary>
        public int startCall(string calleeUri, CallModeManaged callMode)
        {
            Call call;
            lock (mLock)
            {
                call = new Call { Index = mNextCallIndex++, RemoteUri = calleeUri ?? string.Empty, Mode = callMode };
                mCalls[call.Index] = call;
                mActiveCallIndex = call.Index;
            }
            ReportCallState(call, CallStateManaged.CALL_STATE_CALLING_OUT, string.Empty);
            Connect(call);
            return call.Index;
        }

        /// <summary>Answers call callIndex; with replace, the active call gives way to it without a disconnect.</summary>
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
            MicMuted = audioMute;
        }

        /// <summary>Tones sent, in order, to the participant at uri.</summary>
        public string DtmfSent { get; private set; } = string.Empty;

        public void dialDtmf(int callIndex, string uri, string content)
        {
            DtmfSent += content;
        }

        public bool InOutReminderSubscribed { get; private set; }

        public void subscribeInOutReminder(bool subscribe)
        {
            InOutReminderSubscribed = subscribe;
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
                meetingId = string.Empty,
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

        public CustomLayoutInfoManaged CustomLayout { get; private set; }

        public void customLayout(CustomLayoutInfoManaged info)
        {
            CustomLayout = info;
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
        /// <summary>The devices of a type, as last set; none until set.</summary>
        public MediaDevInfoManaged[] GetMediaDevList(MediaDevTypeManaged type)
        {
            lock (mLock)
            {
                return mDevices.TryGetValue(type, out MediaDevInfoManaged[] list) ? (MediaDevInfoManaged[])list.Clone() : new MediaDevInfoManaged[0];
            }
        }

        /// <summary>
        /// The devices of a type that the system now has. Reports a removal when a listed device is gone and an
        /// arrival when one is new; a removed device is no longer chosen.
        /// </summary>
        public void SetMediaDevList(MediaDevTypeManaged type, MediaDevInfoManaged[] list)
        {
            list = list ?? new MediaDevInfoManaged[0];
            MediaDevInfoManaged[] old;
            lock (mLock)
            {
                old = mDevices.TryGetValue(type, out MediaDevInfoManaged[] prev) ? prev : new MediaDevInfoManaged[0];
                mDevices[type] = (MediaDevInfoManaged[])list.Clone();
                foreach (var key in mChosenDevices.Keys.Where(k => k.Item1 == type).ToList())
                {
                    if (!list.Any(d => d.symbolicLink == mChosenDevices[key]))
                    {
                        mChosenDevices.Remove(key);
                    }
                }
            }
            var removed = old.FirstOrDefault(o => !list.Any(d => d.symbolicLink == o.symbolicLink));
            var added = list.FirstOrDefault(d => !old.Any(o => o.symbolicLink == d.symbolicLink));
            if (removed != null)
            {
                ReportDevice(type, MediaDevEventManaged.MediaDevEvenIDevRemove, removed);
            }
            if (added != null)
            {
                ReportDevice(type, MediaDevEventManaged.MediaDevEvenIDevEnumComplention, added);
            }
        }

        private void ReportDevice(MediaDevTypeManaged type, MediaDevEventManaged evt, MediaDevInfoManaged device)
        {
            mMediaCallbacks?.onMediaDeviceChanged(new MediaDevEventParamManaged
            {
                devType = type,
                devEvent = evt,
                devInstancePath = device.deviceId ?? string.Empty,
            });
        }

        public void ChooseMediaDev(ChooseDevParamManaged param)
        {
            var ordinal = param.devType == MediaDevTypeManaged.VideoIn ? param.vidCapOrdinal : VideoCaptureOrdinalManaged.VideoCaptureMain;
            lock (mLock)
            {
                mChosenDevices[(param.devType, ordinal)] = param.symbolicLink;
            }
        }

        /// <summary>The symbolic link of the chosen device, or null.</summary>
        public string GetChosenMediaDev(MediaDevTypeManaged type, VideoCaptureOrdinalManaged ordinal = VideoCaptureOrdinalManaged.VideoCaptureMain)
        {
            lock (mLock)
            {
                return mChosenDevices.TryGetValue((type, type == MediaDevTypeManaged.VideoIn ? ordinal : VideoCaptureOrdinalManaged.VideoCaptureMain), out string link) ? link : null;
            }
        }

        public void StartCamera(VideoCaptureOrdinalManaged ordinal)
        {
            lock (mLock)
            {
                mStartedCameras.Add(ordinal);
            }
        }

        public void StopCamera(VideoCaptureOrdinalManaged ordinal)
        {
            lock (mLock)
            {
                mStartedCameras.Remove(ordinal);
            }
        }

        public bool IsCameraStarted(VideoCaptureOrdinalManaged ordinal)
        {
            lock (mLock)
            {
                return mStartedCameras.Contains(ordinal);
            }
        }

        public bool LocalPreviewFlipped { get; private set; }

        public void SetLocalPreviewFlipping(VideoCaptureOrdinalManaged ordinal, bool flip)
        {
            LocalPreviewFlipped = flip;
        }

        public bool MicMuted { get; private set; }
        public bool VideoMuted { get; private set; }
        public bool SpeakerMuted { get; private set; }
        public int SpeakerVolume { get; private set; } = 100;

        public void SetMicMute(int callIndex, bool mute)
        {
            MicMuted = mute;
        }

        public void SetVideoMute(int callIndex, bool mute)
        {
            VideoMuted = mute;
        }

        public void SetSpeakerMute(bool mute)
        {
            SpeakerMuted = mute;
        }

        public void SetSpeakerVolume(int volume)
        {
            SpeakerVolume = volume;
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

        /// <summary>The sound file being rung, or null; the stand-in plays no sound.</summary>
        public string RingFile { get; private set; }

        public void StartPlayRing(string file, int loop)
        {
            RingFile = file;
        }

        public void StopPlayRing()
        {
            RingFile = null;
        }

        public bool ListenTestOn { get; private set; }

        public void EnableListenTest(AudioEndpointOrdinalManaged ordinal, bool enable)
        {
            ListenTestOn = enable;
        }

        public bool AudioPeakMeterEnabled { get; private set; }

        public void setAudioPeakMeterEnabled(bool enable)
        {
            AudioPeakMeterEnabled = enable;
        }

        /// <summary>The folder audio dumps would go to while dumping, else null.</summary>
        public string AEDumperPath { get; private set; }

        public void enableAEDumper(string path, int maxSizeMB)
        {
            AEDumperPath = path;
        }

        public void disableAEDumper()
        {
            AEDumperPath = null;
        }

        public void markAEDumper()
        {
        }

        public bool LocalFaceDetection { get; private set; }

        public void enableLocalFD(bool enable)
        {
            LocalFaceDetection = enable;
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

        public bool ScreenCapturing { get; private set; }
        public bool ScreenCapturePaused { get; private set; }
        public Rectangle SharedScreenRect { get; private set; }
        public IntPtr SharedAppWindow { get; private set; }
        public bool ContentAudioSuspended { get; private set; }

        /// <summary>Starts capturing, or resumes a paused capture and reports it resumed.</summary>
        public void startScreenCapture()
        {
            bool resumed = ScreenCapturing && ScreenCapturePaused;
            ScreenCapturing = true;
            ScreenCapturePaused = false;
            if (resumed)
            {
                mMediaCallbacks?.OnAppWindowCaptureState(false, false, false);
            }
        }

        public void pauseScreenCapture()
        {
            if (ScreenCapturing && !ScreenCapturePaused)
            {
                ScreenCapturePaused = true;
                mMediaCallbacks?.OnAppWindowCaptureState(false, false, true);
            }
        }

        public void stopScreenCapture()
        {
            ScreenCapturing = false;
            ScreenCapturePaused = false;
        }

        public void setSeleteScreenRect(Rectangle rect)
        {
            SharedScreenRect = rect;
        }

        public void SelectAppWindowToShare(IntPtr hwnd)
        {
            SharedAppWindow = hwnd;
        }

        public void AppSharingIgnoreCoveredWindow(IntPtr hwnd, bool ignore)
        {
        }

        public void suspendAudioShareContent(bool suspend)
        {
            ContentAudioSuspended = suspend;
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

        public string MediaFilePath { get; private set; }
        public float MediaFileVolume { get; private set; }

        public void mediaFilePrepare(string path, float volume)
        {
            MediaFilePath = path;
            MediaFileVolume = volume;
        }

        public void mediaFileAdjustVolume(float volume)
        {
            MediaFileVolume = volume;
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
        public bool Annotating { get; private set; }
        public bool ClearAnnotationOnStart { get; private set; }
        public AnnotationStateInfoManaged AnnotationState { get; private set; }

        public void startAnnotation(int callIndex)
        {
            Annotating = true;
            if (ClearAnnotationOnStart)
            {
                clearAnnotation();
            }
        }

        public void stopAnnotation(int callIndex)
        {
            Annotating = false;
        }

        public void SetStartAnnotationWithClear(bool clear)
        {
            ClearAnnotationOnStart = clear;
        }

        public void updateAnnotation(AnnotationStateInfoManaged info, bool openBySelf)
        {
            AnnotationState = info;
        }

        /// <summary>The lines drawn since the last clear, as point lists.</summary>
        public int AnnotationLineCount
        {
            get
            {
                lock (mLock)
                {
                    return mAnnotationLines.Count;
                }
            }
        }

        public void startAnnotationDrawing(string rgbaColor, int width, List<System.Windows.Point> points, string lineId)
        {
            lock (mLock)
            {
                mAnnotationLines.Add(new List<System.Windows.Point>(points ?? new List<System.Windows.Point>()));
            }
        }

        public void continueAnnotationDrawing(List<System.Windows.Point> points, bool lineGoesOn, string lineId)
        {
            lock (mLock)
            {
                if (mAnnotationLines.Count == 0)
                {
                    mAnnotationLines.Add(new List<System.Windows.Point>());
                }
                mAnnotationLines[mAnnotationLines.Count - 1].AddRange(points ?? new List<System.Windows.Point>());
            }
        }

        public void clearAnnotation()
        {
            lock (mLock)
            {
                mAnnotationLines.Clear();
            }
        }

        public string DisplayName { get; private set; } = string.Empty;

        public void setDisplayName(string name)
        {
            DisplayName = name ?? string.Empty;
        }

        /// <summary>Opens the whiteboard in call callIndex and reports it, owned by this user.</summary>
        public void startWhiteboard(int callIndex, string type)
        {
            string data = new JavaScriptSerializer().Serialize(new { ownerName = DisplayName });
            mCallbacks?.onWhiteboardStateChanged(new WhiteboardStateInfoManaged(data) { reason = "start" });
        }

        public bool IsRecording(int callIndex)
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
        public string JsonConfig { get; private set; }
        public string NetworkIp { get; private set; }
        public NetworkTypeManaged NetworkType { get; private set; }
        public string MediaProxy { get; private set; }
        public string Socks5Proxy { get; private set; }
        public bool HiddenWatermark { get; private set; }

        public void SetJsonConfig(string json)
        {
            JsonConfig = json;
        }

        public void notifyNetworkChanged(string localIp, NetworkTypeManaged type, string reason)
        {
            NetworkIp = localIp;
            NetworkType = type;
        }

        public void setMediaProxy(string host, int port)
        {
            MediaProxy = host + ":" + port;
        }

        public void setSOCKS5ProxyParm(string host, int port, string username, string password)
        {
            Socks5Proxy = host + ":" + port;
        }

        public void setHiddenWatermark(bool enable, int mode, string text)
        {
            HiddenWatermark = enable;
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
                mStartedCameras.Clear();
            }
            ScreenCapturing = false;
            RingFile = null;
        }
        #endregion
    }
}
