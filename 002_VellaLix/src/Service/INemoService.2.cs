using WinXYSDK;

namespace VellaLix.Service
{
    /// <summary>
    /// The media members the client calls through INemoService.
    /// </summary>
    public partial interface INemoService
    {
        void notifyNetworkChanged(string localIp, NetworkTypeManaged type, string reason);
    }
}
