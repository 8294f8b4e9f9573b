// Stand-in for the call data classes of the WinXYSDK media engine's managed API (WinXYSDKManaged.dll).
namespace WinXYSDK
{
    public class CallInfoManaged
    {
        public string remoteURI;
        public string remoteName;
        public string remoteTel;
        public string remoteDeviceType;
        public string vcNumber;
        public string meetingId;
        public string commonStr;
        public string append;
        public string caller;
        public string disconnectReason;
        public CallModeManaged callMode;
        public CallStateManaged callState;
        public PeerTypeManaged peerType;
        public int callRate;
        public bool autoAnswer;
        public bool forceAutoAnswer;
        public bool groupvc;
    }

    public class IncomingCallInfoManaged
    {
        public int callIndex;
        public CallInfoManaged callInfo;
    }

    public class CallStateChangedInfoManaged
    {
        public int callIndex;
        public CallStateManaged state;
        public string reason;
        public string remoteURI;
        public string vcnumber;
        public string meetingId;
        public string commonStr;
    }

    public class CallReplaceInfoManaged
    {
        public int callIndex;
        public int oldCallIndex;
        public CallModeManaged callMode;
        public string newRemoteUri;
        public string vcNmuber;
        public string newMeetingId;
        public string commonStr;
    }

    public class CallExceptionInfoManaged
    {
        public int callIndex;
        public string exception;
    }

    public class CallEventReportInfoManaged
    {
        public int callIndex;
        public CallEventTypeManaged callEventType;
        public string eventContent;
    }

    public class CallModeInfoManaged
    {
        public int callIndex;
        public CallModeManaged callMode;
        public string reason;
    }

    public class ConfereeStateInfoManaged
    {
        public int callIndex;
    }

    public class CDREventInfoManaged
    {
    }

    public class EventReportInfoManaged
    {
    }

    public class IMNotificationManaged
    {
        public string msg;
    }

    public class InOutReminderManaged
    {
        public ReminderInfo[] reminderUserList;
    }

    public class ReminderInfo
    {
        public string remotename;
        public string reminderType;
    }

    public class InspectionInfoManaged
    {
    }

    public class RosterInfoManaged
    {
    }
}
