/*
 * Three state enums for in-call message visibility, upgrade progress and the result of a user's
 * call. Each starts at an initial or hidden value of zero, which is also what an unset field of
 * that type holds.
 */
namespace NemoClient.ViewModel
{
    /// <summary>
    /// 会中消息显示状态
    /// </summary>
    public enum MsgIncallShowState
    {
        MsgIncallHide = 0,
        MsgIncallShow = 1,
        MsgIncallLongInfoShow = 2,
    }

    /// <summary>
    /// 升级状态
    /// </summary>
    public enum UpgradeState
    {
        E_INIT = 0,
        E_HAS_NEW_VERSOIN = 1,
        E_MANDATORY_UPGRADE = 2,
        E_DOWNLOADING = 3,
        E_FAILURE = 4,
        E_COMPLETED = 5,
    }

    /// <summary>
    /// 用户呼叫状态
    /// </summary>
    public enum UserCallState
    {
        CallStateInit = 0,
        CallStateOutCalling = 1,
        CallStateSucceed = 2,
        CAllStateFailToGetUrl = 3,
        CallStatrFailure = 4,
    }
}
