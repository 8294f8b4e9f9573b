using WinXYSDK;

namespace VellaLix.Service.Types
{
    /// <summary>
    /// The last meeting of the user, kept while it runs so that a call the network dropped can be dialled again.
    /// </summary>
    public class DBAutoRecallInfo
    {
        public string mCurrentUser { get; set; }
        public string mVcNumber { get; set; }
        public string mLiveInfoJson { get; set; }
        public long mLastIncallTime { get; set; }
        public int mCallType { get; set; } = -1;
        public CallStateManaged mCallState { get; set; }
        public string mDisconnectReason { get; set; }
        public bool mAudioMute { get; set; }
        public bool mVideoMute { get; set; }
        public bool mRecoveryingCall { get; set; }
        public int mRetryCount { get; set; }

        /// <summary>
        /// A call ended by a hang-up ("STATE:"), refused by the far end ("SIG:") or by the service's charging
        /// ("CHARGE:") is not dialled again; any other reason is a dropped call.
        /// </summary>
        public static bool IsReCallReason(string reason)
        {
            return !string.IsNullOrEmpty(reason) && !reason.StartsWith("STATE:") && !reason.StartsWith("SIG:")
                && !reason.StartsWith("CHARGE:");
        }
    }
}
