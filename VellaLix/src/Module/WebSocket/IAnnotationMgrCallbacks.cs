using VellaLix.Service.Types;

namespace VellaLix.Module.WebSocket
{
    /// <summary>
    /// The annotation of the shared content: its server connection, its opening and closing, the lines drawn on it
    /// and their acknowledgements.
    /// </summary>
    public interface IAnnotationMgrCallbacks
    {
        void onAnnotationServerConnChanged(WSConnectionStatus status);
        void onAnnotationOpened(int width, int height);
        void onAnnotationClosed();
        void onAnnotationLineDrawed(DrawLineResponseData data);
        void onAnnotationAllLinesCleared();
        void onAnnotationNotifyLineRecved(NotifyRecvedCommandMetaData data);
    }
}
