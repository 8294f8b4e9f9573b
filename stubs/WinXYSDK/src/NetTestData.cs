// Stand-in for the network-test data classes of the WinXYSDK media engine's managed API (WinXYSDKManaged.dll).
namespace WinXYSDK
{
    public class ClientParamManaged
    {
        public string serverIp;
        public int serverPort;
        public string gwIp;
        public ulong userId;
        // bit/s
        public uint startBitrate;
        public uint uploadBitrate;
        public uint downloadBitrate;
        public int uploadPkgSize;
        public int downloadPkgSize;
        public bool isAutoDetect;
    }

    public class BwTestResultManaged
    {
        public DetectResultDetailManaged[] recvDetail;
        public DetectResultDetailManaged[] sendDetail;
    }

    public class DetectResultDetailManaged
    {
        // bit/s: measured, and as asked for
        public uint bandwidth;
        public uint setBandwidth;
        // ms
        public int rtt;
        public int jitter;
        // percent
        public int lostRate;
        public int pktNum;
        public int missorder;
    }

    public class BwTestExceptionManaged
    {
    }

    public class StateInfoManaged
    {
        public string endpointId;
        public bool isSend;
    }

    public class DisplayManaged
    {
    }

    public class PingResultManaged
    {
    }

    public class PingExceptionManaged
    {
    }

    public class TracerouteResultManaged
    {
    }
}
