using VellaLix.Utils.Common;

namespace NemoClient.Util
{
    /// <summary>
    /// The meeting's watermark (AppUIState.Watermark): "0" none, "1" visible, "2" concealed,
    /// "3" visible and concealed.
    /// </summary>
    public static class WatermarkUtil
    {
        public static bool IsShowApparentWatermark()
        {
            string watermark = AppUIState.getIntance().Watermark;
            return watermark == "1" || watermark == "3";
        }

        /// <summary>
        /// The text drawn over the video: the user's display name, and with withPhoneTail the
        /// last four digits of their phone number.
        /// </summary>
        public static string GetApparentWatermarkText(bool withPhoneTail)
        {
            string text = AppUIState.getIntance().DisplayName ?? string.Empty;
            string phone = AppUIState.getIntance().UserProfile?.cellPhone;
            if (withPhoneTail && !string.IsNullOrEmpty(phone))
            {
                text += " " + phone.GetLast(4);
            }
            return text;
        }

        /// <summary>
        /// The text the media engine hides in the sent video: the user's id.
        /// </summary>
        public static string GetConcealedWatermarkText()
        {
            return System.Convert.ToString(AppUIState.getIntance().UserProfile?.id);
        }
    }
}
