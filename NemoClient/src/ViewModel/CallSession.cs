/*
 * Tracks one call reported by the SDK: its call info, its call index, its state when created,
 * flags for how it is handled, and a removal callback. A periodic caller invokes UnhanleTimeCount.
 * Once 60 counted ticks pass outside the incoming, alerting and unhandled states, the removal
 * callback runs once. A second constructor builds a session from CallPeerInfo alone, and
 * CallDisplayName prefers the SDK's remote name over the peer name. The static flags are shared by
 * every session.
 */
using log4net;
using VellaLix.Module.RestAPI;
using VellaLix.Utils.Common;
using System;
using WinXYSDK;

namespace NemoClient.ViewModel
{
    #region CallSession
    
    public class CallSession
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(CallSession).Name);
        /// <summary>
        /// Counted in calls to UnhanleTimeCount, not in seconds.
        /// </summary>
        private const int UNHANLE_TIMEOUT =60;
        private int mTimeCount = 0;
        /// <summary>
        /// Becomes true when the count reaches 60 and stays true, because the count is never reset.
        /// </summary>
        public bool IsUnhandleTimeOut { get => mTimeCount >= UNHANLE_TIMEOUT; }

        public CallInfoManaged mCallInfoManaged = null;
        public CallStateManaged mPreCallState = CallStateManaged.CALL_IDLE;
        /// <summary>
        /// Stays at -1 for sessions built from CallPeerInfo, which have no SDK index.
        /// </summary>
        public int mCallIndex = -1;
        public Boolean mIsActiveCall = false;
        public Boolean mIsPopedWindow = false;
        public OnCallInfoRmvCallBack mRmvCallBack = null;
        public Boolean mIsNemoAddBruce = false;
        public Boolean mIsAutoAnswer = false;
        public Boolean mIsConfCall = false;
        public Boolean mIsCallAnswered = false;
        public CallUrlInfoResponse mIncomingCallUrlInfo = null;

        /// <summary>
        /// 副号（没有摄像头、没有麦克风、不显示窗口）组呼主号发起的组呼进来时，副号的组呼会话的当前出局状态
        /// </summary>
        public static Boolean mIsPairNemoConfActiveCall = false;        
        /// <summary>
        /// Nemo主号发起的双流呼叫不会触发OperationCallReceived（随后的OPERATION_UPDATE）。此标志指示：Nemo主号发起的双流呼叫时创建CallSession但需要忽略IN_CALL状态。
        /// </summary>
        public static Boolean mIsCallerFromBruce = false;

        /// <summary>
        /// 是否正在呼叫替换中。包括：Nemo组呼语音中呼叫了另外号码。呼叫之前挂断语音会话
        /// </summary>
        public static Boolean mIsRunningCallReplace = false;

        /// <summary>
        /// 组呼等消息透传到CallReceived
        /// </summary>
        /// <param name="callInfoManaged">通话信息</param>
        /// <param name="callIndex">索引</param>
        public CallSession(CallInfoManaged callInfoManaged, int callIndex)
        {
            // mPreCallState is logged before it is assigned below, so this line shows its starting
            // value, CALL_IDLE.
            log.Info(string.Format("new CallSession info:callIndex:{0},mPreCallState:{1}", callIndex, mPreCallState));
            // The whole call info is serialized to JSON for the log.
            log.Info("new CallSession,info:" + JsonUtil.toJson(callInfoManaged));
            mCallInfoManaged = callInfoManaged;
            mCallIndex = callIndex;
            mPreCallState = callInfoManaged.callState;
        }

        /// <summary>
        /// 未接入会话的会话超时计算时间 各会议室同步修改
        /// </summary>
        public void UnhanleTimeCount()
        {
            // 呼入/响铃或未处理状态下不计时
            if (mCallInfoManaged != null && 
                (!(mCallInfoManaged.callState != CallStateManaged.CALL_INCOMING && mCallInfoManaged.callState != CallStateManaged.CALL_ALERTING) ||
                mCallInfoManaged.callState == CallStateManaged.CALL_UNHANDLE))
                return;

            // A session built from CallPeerInfo has no call info, so the return above does not
            // apply and it always counts.
            mTimeCount = mTimeCount + 1;
            if (mTimeCount == UNHANLE_TIMEOUT)
            {
                // The test is for equality, so the callback is triggered only on the 60th counted
                // tick even though the count keeps rising afterwards.
                RunRmvCallBack();
            }
        }

        /// <summary>
        /// The field is cleared before the callback runs. A repeated or re-entrant call, including
        /// one from the timeout, then finds null and does nothing, so the callback runs at most
        /// once per assignment.
        /// </summary>
        public void RunRmvCallBack()
        {
            if (mRmvCallBack != null)
            {
                var executeCallback = mRmvCallBack;
                mRmvCallBack = null;                  
                executeCallback();
            }
        }

        #region 会议预告
        #region Constructor

        /// <summary>
        /// Leaves mCallInfoManaged null, mCallIndex at -1 and mPreCallState at CALL_IDLE.
        /// </summary>
        public CallSession(CallPeerInfo peerCallInfo)
        {
            this.mPeerCallInfo = peerCallInfo;
        }
        #endregion

        #region Attribute
        public CallPeerInfo mPeerCallInfo = null;
        /// <summary>
        /// If both sources exist, the SDK remote name wins; if neither exists, the result is an
        /// empty string.
        /// </summary>
        public String CallDisplayName
        {
            get
            {
                if (mCallInfoManaged != null)
                {
                    return this.mCallInfoManaged.remoteName;
                }
                else if (mPeerCallInfo != null)
                {
                    return this.mPeerCallInfo.DisplayName;
                }
                return String.Empty;
            }
        }
        #endregion
        #endregion
        #region EventsAndDelegates

        /// <summary>
        /// Takes no arguments, so the callback must capture whatever session data it needs.
        /// </summary>
        public delegate void OnCallInfoRmvCallBack();

        #endregion
    }
    #endregion
}
