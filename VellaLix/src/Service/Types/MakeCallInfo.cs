namespace VellaLix.Service.Types
{
    /// <summary>
    /// A call to place: the callee's address and other names of it, the call mode (WinXYSDK.CallModeManaged), the
    /// meeting password and the extras the call carries.
    /// </summary>
    public class MakeCallInfo
    {
        public string callee_uri { get; set; }
        public string[] callee_uri_alias { get; set; }
        public int call_mode { get; set; }
        public string password { get; set; }
        public string append { get; set; }
        public string live_id { get; set; }
        public string hide_id { get; set; }
        public string associated_entity { get; set; }
        public string scheduledEventId { get; set; }
    }
}
