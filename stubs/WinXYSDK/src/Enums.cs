// Stand-in for the enums of the WinXYSDK media engine's managed API (WinXYSDKManaged.dll).
// The client names several values under more than one name; names that mean the same value share it.
namespace WinXYSDK
{
    public enum CallStateManaged
    {
        CALL_IDLE = 0,
        CSM_Idle = 0,
        InIdle = 0,
        CALLSTATE_UNKNOWN = 0,
        CALL_STATE_CALLING_OUT = 1,
        CALL_STATE_CONNECTING = 2,
        CALL_INCOMING = 3,
        CALL_ALERTING = 4,
        CALL_UNHANDLE = 5,
        CALL_STATE_CONNECTED = 6,
        Connected = 6,
        IN_CALL = 6,
        D_Connect = 6,
        CALL_STATE_DISCONNECTED = 7,
        Disconnected = 7,
        CSM_Error = 7,
        CALL_STATE_DISCONNECTED_NEED_ESCAPE = 8,
    }

    public enum CallModeManaged
    {
        kAudioVideo = 0,
        VIDEO = 0,
        called = 0,
        AUDIO = 1,
        kContentOnly = 2,
        MODE_VIDEO_VIEWONLY = 2,
        HOLD = 3,
    }

    public enum PeerTypeManaged
    {
    }

    public enum CallEventTypeManaged
    {
        NALERT = 0,
    }

    public enum MediaDevTypeManaged
    {
        AudioCapture = 0,
        AudioIn = 0,
        Microphone = 0,
        kAudioIn = 0,
        AudioRender = 1,
        AudioOut = 1,
        kAudioOut = 1,
        MediaDevVideoCapture = 2,
        VIDEO_CAPTURER = 2,
        VideoIn = 2,
        VideoInput = 2,
    }

    public enum MediaDevEventManaged
    {
        MediaDevEvenIDevEnumComplention = 0,
        MediaDevEvenIDevRemove = 1,
        kRemoved = 1,
        APP_DEVICE_INFO_REMOVED = 1,
        MediaDevEvenIDevFormatChange = 2,
        DEFAULT_UPDATED = 2,
        MediaDevEvenIDevDataError = 3,
    }

    public enum VideoCaptureOrdinalManaged
    {
        // the main (local) camera
        VideoCaptureMain = 0,
        VIDEOLOCAL = 0,
        CaptureVideoLocal = 0,
        FirstCam = 0,
        MAIN = 0,
        PRIMARY = 0,
        VIDEO_CAMERA_NORMAL = 0,
        VIDEO_CAPTURE_CAMERA_MAIN = 0,
        kLocalPrimary = 0,
        vCapOrdinalDefault = 0,
        eCameraOrdinal = 0,
        VideoCaptureOrdinal_CaptureSetting = 0,
        // the second camera, shared as content
        CaptureVideoContent = 1,
        VIDEO_CAPTURE_ORDINAL_CAMERA_SECONDARY = 1,
    }

    public enum VideoCaptureDevEventManaged
    {
    }

    public enum AudioClientEventManaged
    {
    }

    public enum AudioDeviceTypeManaged
    {
        kAudioRecording = 0,
    }

    public enum AudioEndpointOrdinalManaged
    {
        eConnectedAudioDevice_Default = 0,
        kRemote = 1,
    }

    public enum MediaSourceManaged
    {
        MediaSourceCamera = 0,
        MediaSourceContentCamera = 1,
    }

    public enum VideoStatusManaged
    {
        VIDEO_NONE_EXCEPTION = 0,
        VIDEO_SOCKET_OPEN = 1,
        VIDEO_SOCKET_FAILUE = 2,
        VIDEO_SOCKET_CLOSE = 3,
        TIMEOUT_DEVICE_EXCEPTION = 4,
        TIMEOUT_NONE_EXCEPTION = 5,
        TIMEOUT_EXCEPTION = 6,
        NONE_EXCEPTION = 7,
        CLOSE = 8,
    }

    public enum VideoStreamNameManaged
    {
        ContentName = 0,
    }

    public enum DualStreamModeManaged
    {
        DualStream_none = 0,
        DualStreamModeUnsupported = 0,
        // content (screen, application, presentation), sent and received
        DSM_Content = 1,
        DUAL_STREAM_SHOW_CONTENT = 1,
        DualStreamModePresentationPreferred = 1,
        DUALSTREAM_MODE_SEND_RECV = 1,
        eDualStreamModeReceiveAndSend = 1,
        DUALSTREAM_MODE_SCREEN = 1,
        DUALSTREAM_MODE_NEW_APP = 1,
        // content with its audio
        DualStreamModeManagedShareAudio = 2,
        DUAL_STREAM_SHOW_ALL = 2,
        DUALSTREAM_MODE_SEND_RECV_WITH_AUDIO = 2,
        DUALSTREAM_MODE_SCREEN_AUDIO = 2,
        DUALSTREAM_MODE_NEW_APP_AUDIO = 2,
        DSM_Audio = 3,
        DUAL_STREAM_SHOW_AUDIO = 3,
        DualStreamModeAudioOnly = 3,
        DSM_Video = 4,
        DUAL_STREAM_SHOW_VIDEO = 4,
        DualStreamModePPTOrVideo = 4,
        DSM_VideoOnly = 5,
        DSMM_Auto = 6,
        DUALSTREAM_TYPE_AUTO = 6,
    }

    public enum DualStreamTypeManaged
    {
        // the engine picks the source it was last given
        DEFALUT = 0,
        DUALSTREAM_TYPE_PREFERJSON = 0,
        // screen or application capture
        DSTM_Desktop = 1,
        DUALSTREAM_RDP = 1,
        DUALSTREAM_SOURCE_SCREENCAP = 1,
        DUAL_STREAM_TYPE_CONTENT = 1,
        DualStreamTypeMeetingContent = 1,
        eDualStreamTypeContent = 1,
        // a local media file
        DUAL_STREAM_TRANSFER_MEDIA = 2,
        DualStreamStart = 2,
        eDualStreamTypeCamera = 3,
    }

    public enum DualStreamStateManaged
    {
        DS_DISCONNECT = 0,
        DUALSTREAM_STOP = 0,
        DS_TCP_CONNECTED = 1,
        DS_WORKING = 2,
        DSSM_Sender = 2,
        DualStreamStart = 2,
        DS_ERRORRECOVERING = 3,
        DS_ERRORRECOVERFAILED = 4,
        DUAL_STREAM_STATE_PAUSED = 5,
        Dual_Stream_State_Receiving = 6,
    }

    public enum AVSessionTypeManaged
    {
        AV_SESSION_TYPE_PEOPLE = 0,
        AVSESSION_TYPE_NORMAL = 0,
        eSesTypePeopleOnly = 0,
        AVM_COMMON_VIDEO = 0,
        AV_SESSION_TYPE_CONTENT = 1,
        content = 1,
        AVSessionTypeDualstreamRecv = 1,
        AVSESSION_CCM_SCREEN_SHARING = 1,
        AV_LOCAL_SESSION = 2,
        AVSESSION_TYPE_CAPTURE_MERGE = 3,
        AV_NONE = 4,
    }

    public enum LayoutVideoStateManaged
    {
        STATE_READY = 0,
        LayoutVideoStateStart = 0,
        UILAYOUT_CONTENT = 0,
        STATE_REQUESTING = 1,
        STATE_MUTE = 2,
        STATE_NETBAD = 3,
        STATE_NOT_SUPPORT_BY_CODEC = 4,
        ILLEGAL = 4,
        STATE_TELEPHONE = 5,
        STATE_AUDIO_ONLY = 6,
        STATE_AUDIO_ONLY_MUTE = 7,
        STATE_NO_CPU_RESOURCE = 8,
        LAYOUT_VIDEO_STATE_CODEC_ABILITY_SHORTAGE = 9,
        VIDEO_STATE_BROADCAST = 10,
        CV_STAT_ENABLE = 11,
    }

    public enum MuteReasonManaged
    {
        MUTE_BY_USER = 0,
        MUTE_BY_BWLIMIT = 1,
        MUTE_BY_NOINPUT = 2,
        MUTE_BY_CONFMANAGER = 3,
    }

    public enum DevTypeManaged
    {
        // 0 is an ordinary endpoint
        DevTypeManaged_ControlChannel = 1,
    }

    public enum MediaFileTypeManaged
    {
        NEMO_MEDIA_FILE_TYPE_UNKNOW = 0,
        MEDIA_FILE_TYPE_AUDIO = 1,
        MFT_AUDIO_ONLY = 1,
        NEMO_MEDIA_FILE_TYPE_AUDIO = 1,
        MEDIA_FILE_TYPE_AUDIO_VIDEO = 2,
        MFT_AUDIO_VIDEO = 2,
        MEDIA_FILE_TYPE_VIDEO = 3,
        MFT_VIDEO_ONLY = 3,
        NEMO_MEDIA_FILE_TYPE_VIDEO = 3,
        MEDIA_FILE_TYPE_IMAGE = 4,
        NEMO_MEDIA_FILE_TYPE_IMAGE = 4,
    }

    public enum RecordingStateManaged
    {
        RECORDING_STATE_RECORD_STOPED = 0,
        RECORDING_STATE_RECORDING = 1,
    }

    public enum AnnotationStateManaged
    {
        // 0 is the plain (not editing) state
        edit = 1,
    }

    public enum NetworkTypeManaged
    {
        Unknown = 0,
        XlinkInternet = 1,
    }
}
