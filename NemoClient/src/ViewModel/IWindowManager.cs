/*
 * Window display modes and client window states; both enums number implicitly from zero.
 */
using VellaLix;

namespace NemoClient.ViewModel
{
    public enum WindowMode
    {
        NormalWindow,
        MiniWindow
    }

    public enum ClientWindowState
    {
        Login,
        MainwindowShow,
        MainwindowHide,
        InVideoCall,
        InContentOnly,
    }
}
