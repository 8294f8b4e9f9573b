/*
 * Enums describing a call session: its state, direction and mode, the kind of content being
 * shared, the layout and dial type, and page routes for the conference hall, preferences and main
 * window.
 */
namespace NemoClient.ViewModel
{
    /// <summary>
    /// 会议状态
    /// </summary>
    public enum CallSessionState
    {
        /// <summary>
        /// States carry explicit numbers 0 to 9, so a stored or exchanged value keeps its meaning
        /// if members are moved.
        /// </summary>
        eCallInit = 0, //呼叫中
        eCallRequirePassword = 1, //需要输入密码
        eCalling = 2,

        eAudioCalling = 3,
        eIncomingCall = 4,
        eDropping = 5,
        eCallFailure = 6,
        eCallLongInfoFailure = 7,
        eCallConnected = 8,
        eCallInContentRecv = 9,

    };



    /// <summary>
    /// 会议类型
    /// </summary>
    public enum CallType
    {
        /// <summary>
        /// Members have no explicit numbers, so CALL_INCOMING is 0 and CALL_NONE is 4; inserting a
        /// member renumbers every member after it.
        /// </summary>
        CALL_INCOMING, //呼入
        CALL_OUTGOING, //呼出
        CALL_ADD_IN, //外部会议添加
        CALL_ADD_OUT, //添加会议
        CALL_NONE, //空类型
    }



    /// <summary>
    /// 会议模式
    /// </summary>
    public enum UICallSessionMode
    {
        CallOnly, // 普通呼叫
        NemoLive, // Nemo上云
    };

    /// <summary>
    /// 分享类型
    /// </summary>
    public enum UIDualStreamSharingType
    {
        /// <summary>
        /// NONE is 0, so an unset sharing type reads as no sharing.
        /// </summary>
        NONE,
        Screen,
        App,
        Camera,
        MediaLocal,
        MediaUrl,
    }

    /// <summary>
    /// 布局模式
    /// </summary>
    public enum UILayoutMode
    {
        NORMAL,
        CONTENT,
        GALLERY
    };

    /// <summary>
    /// 内容共享特有的布局模式
    /// </summary>
    public enum UILayoutContentRecvMode
    {
        /// <summary>
        /// Implicit numbering runs from 0 here to UNKNOWN at 5.
        /// </summary>
        MULTI_PIC_CONTENT_HIGH_PRIORITY,
        MULTI_PIC_ACTIVE_HIGH_PRIORITY,
        TWO_PIC_PIP,    //内容共享出现时，只保留两画面  
        CONTENT_ONLY,
        TWO_PIC_SYMMETRIC,
        UNKNOWN
    };

    /// <summary>
    /// 视频对话类型
    /// </summary>
    public enum UIDialType
    {
        ContentOnly,
        AudioVideo,
        MeetingMgr
    };


    /// <summary>
    /// 会议厅页面
    /// </summary>
    public enum ConfPageRoute
    {
        ConfAddPage = 0,
        ConfLaunchPage = 1,
        ConfHostPage = 2,
        ConfLivePage = 3,
        ConfMeetingPage = 4,
        ConfMySchedulePage = 5,
        ConfShareScreen = 6,

    }

    /// <summary>
    /// 首选项页面
    /// </summary>
    public enum SetPageRoute
    {
        SetGereralPage = 0,
        SetCloudPage = 1,
        SetAudioPage = 2,
        SetVideoPage = 3,
        SetFeedbackPage = 4,
        SetAboutPage = 5,
        SetManagePage = 6,

    }

    /// <summary>
    /// 会议厅页面跳转
    /// </summary>
    public enum MainWindowRoute
    {
        /// <summary>
        /// Four main window pages, fixed at 0 to 3.
        /// </summary>
        ConferencesPage = 0,
        ContactsPage = 1,
        FoldersPage = 2,
        SettingsPage = 3,
    }



}
