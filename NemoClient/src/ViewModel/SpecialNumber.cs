namespace NemoClient.ViewModel
{
    /// <summary>
    /// Kept as string constants, so compare them with string equality rather than parsing.
    /// </summary>
    public class SpecialNumber
    {
        /// <summary>
        /// 188视频服务号
        /// </summary>
        public const string Service188 = "188188";
        /// <summary>
        /// 288语音服务号
        /// </summary>
        public const string Service288 = "288288";
        /// <summary>
        /// 400测试会议号
        /// </summary>
        public const string Service400100 = "400100";
    }
}
