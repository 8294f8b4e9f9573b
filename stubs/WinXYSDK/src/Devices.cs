// Stand-in for the device, capture and media-file data classes of the WinXYSDK media engine's managed API
// (WinXYSDKManaged.dll).
using System;
using System.Drawing;
using System.Windows.Media.Imaging;

namespace WinXYSDK
{
    public class MediaDevInfoManaged
    {
        public string devFriendlyName;
        public string deviceId;
        // the id the engine chooses a device by
        public string symbolicLink;
        public AudioDevInfoManaged audioDevInfo = new AudioDevInfoManaged();
    }

    public class AudioDevInfoManaged
    {
        // the system's default communications device
        public bool bCommunicationsRole;
        public bool bHdmi;
    }

    public class ChooseDevParamManaged
    {
        public MediaDevTypeManaged devType;
        public string symbolicLink;
        public VideoCaptureOrdinalManaged vidCapOrdinal;
    }

    public class MediaDevEventParamManaged
    {
        public MediaDevTypeManaged devType;
        public MediaDevEventManaged devEvent;
        public string devInstancePath;
    }

    public class MediaDevErrorParamManaged
    {
    }

    public class AudioDeviceParamManaged
    {
    }

    public class VideoCaptureDevEventParamManaged
    {
    }

    public class MicConnectionStatusManaged
    {
        public int channel;
        public int status;
    }

    public class MicArrayBestMicInfoManaged
    {
        public int bestMic;
    }

    public class MicVolumeInfoManaged
    {
    }

    public class CameraOperateManaged
    {
    }

    public class VideoExceptionInfoManaged
    {
        public bool inException;
        public MediaSourceManaged dataSource;
    }

    public class MediaFileInfoManaged
    {
        public MediaFileTypeManaged type;
        public int width;
        public int height;
    }

    public class MediaFileEventArgMananged
    {
    }

    public class AppInfoManaged
    {
        public IntPtr hAppMainWnd;
        public string appName;
        public uint processId;
        public BitmapSource thumbnail;
    }

    public class MonitorInfoManaged
    {
        public string monitorName;
        public Rectangle monitorRect;
        public BitmapSource thumbnail;
    }
}
