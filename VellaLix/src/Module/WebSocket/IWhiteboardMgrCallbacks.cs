using VellaLix.Service.Types;

namespace VellaLix.Module.WebSocket
{
    /// <summary>
    /// The whiteboard of the call: its server connection, its opening and closing, and the lines drawn on it.
    /// </summary>
    public interface IWhiteboardMgrCallbacks
    {
        void onWhiteboardServerConnChanged(WSConnectionStatus status);
        void onWhiteboardOpened(int width, int height);
        void onWhiteboardClosed();
        void onWhiteboardLineDrawed(DrawLineResponseData data);
        void onWhiteboardAllLinesCleared();
    }
}
