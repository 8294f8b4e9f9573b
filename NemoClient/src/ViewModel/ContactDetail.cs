namespace NemoClient.ViewModel
{

    /// <summary>
    /// 接听会议请求
    /// 0 是入会URL地址
    /// 2 是邀请会议 入会的会议控制，邀请后需要入会的时候调用
    /// 3 为主持会议
    /// </summary>
    public enum ParticipateMeetingEnum
    {
        /// <summary>
        /// Only the first two members have explicit values; the rest count on from 2, so
        /// InviteMeeting is 2 and HostMeeting is 3 as the summary states. Inserting a member before
        /// them shifts these numbers.
        /// </summary>
        LoginJoinMeeting = 0, // 点击入会链接，在Client登录状态下登入会议
        JoinMeeting = 1, // 点击入会链接，在Client未登录状态下入会
        InviteMeeting, //邀请好友进入会议
        HostMeeting, //二维码登录，主持人进会
        AcceptCall, //接听来宾
        ScheduleMeeting, //预约会议
        Live, //NemoLive进入会议厅
        Contact, //通讯录页面进入会议
        CallHistory, //最近通话进入会议
        LinkUrl, //链接识别
        None, //未知

    }

    /// <summary>
    /// 终端FECC能力集定义：
    /// 遥控操作分为 左右，上下，近远，分别对应FECC的能力集，
    /// 每个能力集，使用了bit位中的2， 4，8，16
    /// 0x0002 左右
    /// 0x0004 上下
    /// 0x0008 前后
    /// 0x0010 缩放
    /// 0x0006  组合能力左右上下
    /// 0x0012 组合能力缩放 左右+缩放
    /// 0x0014 组合能力缩放 上下+ 缩放
    /// </summary>
    public enum FeccCapability : int
    {
        /// <summary>
        /// Bits combine, so test with a bitwise AND; 0x0001 is not used.
        /// </summary>
        FECC_CAP_NONE = 0x0000, // 无FECC能力
        FECC_CAP_HORIZONTAL = 0x0002, // 左右
        FECC_CAP_VERTICAL = 0x0004, // 上下
        FECC_CAP_FRONT_BACK = 0x0008, // 前后（远近）
        FECC_CAP_ZOOM = 0x0010, // 放大/缩小
        /// <summary>
        /// 0x0002 | 0x0004 gives 0x0006.
        /// </summary>
        FECC_CAP_HORIZONTAL_VERTICAL = FECC_CAP_HORIZONTAL | FECC_CAP_VERTICAL,
        /// <summary>
        /// 0x0002 | 0x0004 | 0x0010 gives 0x0016.
        /// </summary>
        FECC_CAP_HVZ = (FECC_CAP_HORIZONTAL | FECC_CAP_VERTICAL | FECC_CAP_ZOOM),
    }
}
