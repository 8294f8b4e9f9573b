using NemoClient.ViewModel;

namespace NemoClient.View.Utils
{
    public static class UIConstants
    {
        /// <summary>
        /// The dial type of an audio-only call. The client places no audio-only calls (no
        /// UIDialType means one), so no CallType equals it.
        /// </summary>
        public const UIDialType VOICE_CALL = (UIDialType)(-1);
    }
}
