// Stand-in for the engine callback interface of the WinXYSDK media engine's managed API (WinXYSDKManaged.dll).
// The engine (WinXYSDK.WinXYSDK) calls these on the caller's thread, in the order the events happen.
namespace WinXYSDK
{
    public interface IWinXYSDKCallbacks
    {
        // calls
        void onCallStateUpdated(CallStateChangedInfoManaged info);
        void onCallInvitation(IncomingCallInfoManaged info);
        void onConfCall(IncomingCallInfoManaged info);
        void onCallReplace(CallReplaceInfoManaged info);
        void onCallException(CallExceptionInfoManaged info);
        void onCallEventReport(CallEventReportInfoManaged info);
        void onCallMsgSendRequest(byte[] info, bool isSurv);
        void OnNeedChangeCallMode(CallModeInfoManaged info);
        void onHoldMedia(int callIndex, bool onHold);
        void onCDRReport(CDREventInfoManaged info);
        void onEventReport(EventReportInfoManaged info);
        void onInformation(int callIndex, string info);
        void onBroadcastRecv(string info);
        void onIMNotification(IMNotificationManaged info);
        void onInOutReminder(InOutReminderManaged inOutObj);
        void onLiveStatusNotification(int callIndex, bool isStart, string uri);
        void onNetworkIndicatorLevel(int level);
        void onUdpBlockReport();
        void onRelayInfoChanged();
        void onSocksProxyValidateCompleted(string errorCode);

        // conference and layout
        void onConfInfoChanged(ConfInfoManaged info);
        void onConfMgmtStateChanged(ConfMgmtInfoManaged info);
        void onConfereeStateChanged(ConfereeStateInfoManaged info);
        void onRosterChanged(RosterInfoManaged rosterInfo);
        void onVideoStreamChanged(LayoutChangedInfoManaged info);
        void onVideoStreamChanged(UILayoutResultManaged info);
        void onVideoStreamInfo(VideoStreamInfoManagedAnnotation info);
        void onSurveillanceLayoutInfoChanged(string layoutStr);
        void onAiFaceRecv(AIParamManaged info);
        void onFaceDetected();
        void onMotionDetected();

        // content, annotation, whiteboard, recording
        void onDualStreamStateChanged(int callIndex, DualStreamStateManaged state, DualStreamModeManaged mode, string reason);
        void onContentSendLargeDelayDetected(long sendDelay);
        void onEncoderCapabilityChanged(VideoStreamNameManaged streamName, bool available);
        void onAnnotationStateChanged(AnnotationStateInfoManaged info);
        void onWhiteboardStateChanged(WhiteboardStateInfoManaged info);
        void onRecordingStateChanged(RecordStateChangedManaged info);
        void onRecordingStateNotification(RecordStateNotifyManaged info);
        void onOperateRecordAck(string ackData);
        void onRecordExpired();
        void onMediaFileEvent(MediaFileEventArgMananged arg);
        void onFileReady();
        void onUploadFile();

        // media sources and devices
        void onAudioSinkRequested(SourceIDInfoManaged info);
        void onAudioSinkReleased(SourceIDInfoManaged info);
        void onAudioSourceRequested(SourceIDInfoManaged info);
        void onAudioSourceReleased(SourceIDInfoManaged info);
        void onVideoSourceRequested(VideoStreamRequestInfoManaged info);
        void onVideoSourceReleased(SourceIDInfoManaged info);
        void onExStreamStateChanged(ExStreamStateManaged info);
        void onExStreamVideoReceived(ExStreamVideoInfoManaged info);
        void onExStreamVideoRemoved(ExStreamVideoInfoManaged info);
        void onVideoStatusChange(int status);
        void onVideoInputException(VideoExceptionInfoManaged info);
        void onVideoInputAbnormalDetected(bool bFrozen, bool bPureColor);
        void onDummyKeyFrameRequest();
        void onEVBiasChange();
        void onEVBiasReset();
        void onMediaException();
        void onHowlingDetected();
        void onMicClippingDetected();
        void onMicArrayBestMicChanged(MicArrayBestMicInfoManaged info);
        void onSetMicVolumeRequest(MicVolumeInfoManaged info);
        void onInspectionInfoChange(InspectionInfoManaged info);
        void onStartMotor(CameraOperateManaged info);
        void onStopMotor();
        void onStopTiltCamera();
        void onStopZoom();
    }
}
