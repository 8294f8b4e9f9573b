namespace VellaLix.Service.Types
{
    /// <summary>
    /// An incoming call to answer: its index, the call mode (WinXYSDK.CallModeManaged), the caller's address, and
    /// whether it replaces the active call.
    /// </summary>
    public class AcceptCallInfo
    {
        public int call_index { get; set; }
        public int call_mode { get; set; }
        public string callee_uri { get; set; }
        public bool replace { get; set; }
    }
}
