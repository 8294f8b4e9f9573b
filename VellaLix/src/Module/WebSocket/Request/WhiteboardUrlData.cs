namespace VellaLix.Module.WebSocket.Request
{
    /// <summary>
    /// The data of the engine's whiteboard state: who opened the whiteboard.
    /// </summary>
    public class WhiteboardUrlData
    {
        public string ownerName { get; set; }
    }
}
