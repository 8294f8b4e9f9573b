namespace VellaLix.Module.Log
{
    /// <summary>
    /// How an upload of the log uploader goes: its progress in percent, then its result.
    /// </summary>
    public interface ILogUploaderCallbacks
    {
        void onLogUploadProgress(LogType type, int progress);
        void onLogUploadResult(LogType type, bool result, int errorCode);
    }
}
