namespace NemoClient.ViewModel
{
    /// <summary>
    /// 定义和页面交互使用到的常量
    /// xylink://call?number=188188
    /// </summary>
    public class H5Constant
    {
        /// <summary>
        /// 呼叫协议
        /// </summary>
        public const string SchemeTypeXylink = "xylink";
        /// <summary>
        /// 视频呼叫，呼叫随系云上的设备/IM联系人
        /// </summary>
        public const string HostTypeCall = "call";
        /// <summary>
        /// 视频呼叫，根据ID查询视频会议室
        /// </summary>
        public const string HostTypeCallUserRoom = "calluserroom";
        /// <summary>
        /// 语音呼叫
        /// </summary>
        public const string HostTypeAudioCall = "audiocall";
        /// <summary>
        /// 日志查看
        /// </summary>
        public const string HostTypeLog = "log";
        /// <summary>
        /// 主持会议
        /// </summary>
        public const string HostTypeHostMeeting = "hostmeeting";
    }
}
