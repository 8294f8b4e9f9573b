namespace NemoClient.ViewModel
{
    /// <summary>
    /// Why a call ended, as the client keeps it for call recovery.
    /// </summary>
    public enum DisconnectReasonType
    {
        /// <summary>
        /// The far end unregistered from the server.
        /// </summary>
        UI_DISCONNECTREASON_REMOTEUNREG,
    }
}
