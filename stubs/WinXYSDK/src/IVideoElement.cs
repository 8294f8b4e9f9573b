// Stand-in for the video element interface of the WinXYSDK media engine's managed API (WinXYSDKManaged.dll):
// what the engine shows a stream in.
namespace WinXYSDK
{
    public interface IVideoElement
    {
    }
}
