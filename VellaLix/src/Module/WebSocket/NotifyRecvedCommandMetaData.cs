namespace VellaLix.Module.WebSocket
{
    /// <summary>
    /// The acknowledgement of a drawn line: its drawer's id of the line (cid).
    /// </summary>
    public class NotifyRecvedCommandMetaData
    {
        public string cid { get; set; }
    }
}
