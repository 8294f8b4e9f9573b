/*
 * Per-account local flags and times: camera and microphone defaults for calls, the mini window
 * while sharing, password-expiry hint state and two last-update timestamps.
 */
namespace VellaLix.Service.Types
{
    public class LocalSetting
    {
        public string account { get; set; }
        public bool isCallDisableCamera { get; set; }
        public bool isCallDisableMicrophone { get; set; }
        public bool isCallHintedCloseCameraOrMic { get; set; }
        public bool hideMiniWindowInSharing { get; set; }
        public bool isNeedHandlePwdExpire { get; set; }
        public bool isNotHintPwdWillExpireChecked { get; set; }
        public bool isPasswordWillExpireHinted { get; set; }
        public long lastCheckPwdWillExpireTime { get; set; }
        public long LastUpdateMakeCallBaseInfoTime { get; set; }

        /// <summary>
        /// The setting of an account that has none stored.
        /// </summary>
        public static LocalSetting DefaultSetting()
        {
            // A new instance on each call, with every flag false, every time zero and account
            // null, so a caller can change it without touching another caller's copy.
            return new LocalSetting();
        }
    }
}
