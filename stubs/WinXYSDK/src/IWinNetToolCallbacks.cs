// Stand-in for the network-test callback interface of the WinXYSDK media engine's managed API
// (WinXYSDKManaged.dll). WinNetTool calls these from its test thread.
namespace WinXYSDK
{
    public interface IWinNetToolCallbacks
    {
        void oBwTestResult(BwTestResultManaged result);
        void onBwTestException(BwTestExceptionManaged exception);
        void onComplete();
        void onDisplay(DisplayManaged display);
        void onPingResult(PingResultManaged result);
        void onPingException(PingExceptionManaged exception);
        void onStatInfo(StateInfoManaged stateInfo);
        void onTracerouteResult(TracerouteResultManaged result);
    }
}
