/*
 * Remembers which video session a view is forced onto: a session id, a session type and a call
 * uri. Set assigns all three together, and Clear resets them to 0, AVM_COMMON_VIDEO and an empty
 * string. SELF_URL gives a fixed uri for the local preview.
 */
using System;
using WinXYSDK;

namespace NemoClient.ViewModel
{
    #region ForceTarget
    public class ForceTarget
    {
        public static readonly String SELF_URL = "localpreview@self";

        private UInt32 mSessionId = 0;
        public UInt32 SessionId { get => this.mSessionId; }

        private AVSessionTypeManaged mSessionType = AVSessionTypeManaged.AVM_COMMON_VIDEO;
        public AVSessionTypeManaged SessionType { get => this.mSessionType; }

        private String mCalluri = String.Empty;
        public String CallUri { get => this.mCalluri; }

        /// <summary>
        /// 设置强制窗口
        /// </summary>
        /// <param name="sessionId">会话ID</param>
        /// <param name="sessionType">会话类型</param>
        /// <param name="callUri">通话地址</param>
        public void Set(UInt32 sessionId, AVSessionTypeManaged sessionType, String callUri)
        {
            this.mSessionId = sessionId;
            this.mSessionType = sessionType;
            this.mCalluri = callUri;
        }

        /// <summary>
        /// 清除强制信息
        /// </summary>
        public void Clear()
        {
            this.mSessionId = 0;
            this.mSessionType = AVSessionTypeManaged.AVM_COMMON_VIDEO;
            this.mCalluri = String.Empty;
        }

        /// <summary>
        /// 数据是否有效
        /// </summary>
        /// <returns>true: 是 false：否</returns>
        public Boolean IsValid()
        {
            // mSessionId is unsigned, so the first test always holds and validity depends only on
            // the uri. Example: Set(0, type, SELF_URL) is valid, and after Clear it is not.
            return this.mSessionId >= 0 && !String.IsNullOrEmpty(this.mCalluri);
        }
    }
    #endregion
}
