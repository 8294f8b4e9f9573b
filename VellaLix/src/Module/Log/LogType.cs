namespace VellaLix.Module.Log
{
    /// <summary>
    /// What an upload carries: the client's log folder, or an audio dump (its name also goes to the server as the
    /// upload's type).
    /// </summary>
    public enum LogType
    {
        LogType_Log,
        LogType_AudioRecord,
        AUDIO_ENHANCEMENT
    }
}
