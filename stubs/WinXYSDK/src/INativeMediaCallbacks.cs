// Stand-in for the device callback interface of the WinXYSDK media engine's managed API (WinXYSDKManaged.dll).
namespace WinXYSDK
{
    public interface INativeMediaCallbacks
    {
        void onMediaDeviceChanged(MediaDevEventParamManaged evtParam);
        void onMediaDeviceError(MediaDevErrorParamManaged errParam);
        void onAudioDeviceReset(AudioDeviceTypeManaged devType, AudioDeviceParamManaged devParam);
        void onAudioVolumeChanged(AudioDeviceTypeManaged devType, bool bySelf);
        void onAudioClientEvent(AudioClientEventManaged evt, AudioDeviceTypeManaged audioDevtype, AudioEndpointOrdinalManaged ordinal, bool isLoopbackCap);
        void onMicConnectionStatusChanged(MicConnectionStatusManaged statusParam);
        void onVideoCaptureEvent(VideoCaptureDevEventManaged evt, VideoCaptureDevEventParamManaged param);
        void onCameraCardHasContent(bool hasContent);
        void OnAppWindowCaptureState(bool isClosed, bool isOccluded, bool isPaused);
    }
}
