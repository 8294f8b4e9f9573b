namespace NemoClient.ViewModel
{
    /// <summary>
    /// The kind of device this client reports itself as to the server.
    /// </summary>
    public enum WinDeviceType
    {
        /// <summary>
        /// The Windows desktop client.
        /// </summary>
        NEMO_WIN,
    }
}
