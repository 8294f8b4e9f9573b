// Stand-in for the conference and layout data classes of the WinXYSDK media engine's managed API
// (WinXYSDKManaged.dll).
using System;

namespace WinXYSDK
{
    public class ConfInfoManaged
    {
        public int participantCount;
        public string chairManUrl;
        public bool isAnnotationEnable;
        public SessionInfoManaged[] sessionInfos;
    }

    public class SessionInfoManaged
    {
        public AVSessionTypeManaged sessionType;
        public uint endpointCount;
    }

    public class ConfMgmtInfoManaged
    {
        public bool isChairmanMode;
        public string chairmanUri;
        public string operation;
        public string layoutMode;
        // "on" or "off"
        public string isMuteSpeaker;
        public bool muteIsDisabled;
        public bool contentIsDisabled;
        public bool whiteboardIsDisabled;
        public bool recordIsDisabled;
        public bool feccIsDisabled;
    }

    public class UILayoutReqManaged
    {
        public bool isRealtime;
        public int layoutMode;
        public int pageIndex;
        public UILayoutCommonReqManaged commonReq;
    }

    public class UILayoutCommonReqManaged
    {
        public UIViewReqInfoManaged[] reqList;
        public string[] callUriOrderListByConfMgmt;
    }

    public class UIViewReqInfoManaged
    {
        public string callUri;
        // 0 people, 1 content
        public uint sessionId;
        public UIViewBasicInfoManaged uiSubViewInfo;
    }

    public class UIViewBasicInfoManaged
    {
        public uint resolution;
        public uint quality;
        public bool reqFaceDetect;
        public string renderDeviceId;
        public string uiDefineData;
    }

    public class UILayoutResultManaged
    {
        public UILayoutResultElementManaged[] layoutInfos;
    }

    public class UILayoutResultElementManaged
    {
        public string callUri;
        // Base64 of the UTF-8 name
        public string remoteName;
        public uint sessionId;
        public AVSessionTypeManaged sessionType;
        public DevTypeManaged remoteType;
        public string dataSourceID;
        public LayoutVideoStateManaged layoutState;
        public MuteReasonManaged videoMuteReason;
        public bool isActiveSpeaker;
        public bool isAudioMute;
        public bool isVideoMute;
        public uint feccOri;
        public int videoWidth;
        public int videoHeight;
        public int oriWidth;
        public int oriHeight;
        public UIResourceManaged uiResource = new UIResourceManaged();
    }

    public class UIResourceManaged
    {
        public IntPtr viewId;
    }

    public class LayoutChangedInfoManaged
    {
    }

    public class CustomLayoutInfoManaged
    {
        public string layoutMode;
        public CustomLayoutElementManaged[] layoutElements;
    }

    public class CustomLayoutElementManaged
    {
        public int participantId;
        public int width;
        public int height;
    }

    public class AudioMeterInfoManaged
    {
        public string callUri;
        // 0..127
        public int energy;
    }

    public class VideoStreamInfoManagedAnnotation
    {
        public int participantId;
        public ushort width;
        public ushort height;
        public ushort originalWidth;
        public ushort originalHeight;
    }

    public class AIParamManaged
    {
        public int participantId;
        public string callUri;
        public FacePositionInfo[] positionVec;
    }

    public class FacePositionInfo
    {
        public int faceId;
        // 0..10000 of the picture
        public ushort left;
        public ushort top;
        public ushort right;
        public ushort bottom;
    }

    public class RecordStateChangedManaged
    {
        public bool isRecorded;
        public RecordingStateManaged state;
        public string reason;
    }

    public class RecordStateNotifyManaged
    {
        public bool isStart;
        public string uri;
        public string status;
    }

    public class AnnotationStateInfoManaged
    {
        public bool isStart;
        public AnnotationStateManaged annotationState;
    }

    public class WhiteboardStateInfoManaged
    {
        public string reason;
        public string data;

        public WhiteboardStateInfoManaged(string data)
        {
            this.data = data;
        }
    }

    public class ExStreamStateManaged
    {
    }

    public class ExStreamVideoInfoManaged
    {
    }

    public class SourceIDInfoManaged
    {
    }

    public class VideoStreamRequestInfoManaged
    {
    }
}
