/*
 * Extends the SDK's CallInfoManaged with call mode, call state and peer type enums that Json.NET
 * writes as their names instead of numbers, plus a CallBySchedule flag, and a ToString that lists
 * the call fields in one line.
 */
using WinXYSDK;

namespace NemoClient.ViewModel
{
    public class CallInfoPureManaged : CallInfoManaged
    {
        //CallMode
        [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public CallModeManaged callMode
        {
            get;
            set;
        }

        /// <summary>
        /// callState and peerType are public fields rather than properties; Json.NET serializes
        /// public fields as well.
        /// </summary>
        [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public CallStateManaged callState;

        // 同上
        [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public PeerTypeManaged peerType;

        // 这货不使用SDK中提供的
        public bool CallBySchedule { get; set; }


        public override string ToString()
        {
            // The values not declared here, such as append, meetingId and vcNumber, come from
            // CallInfoManaged.
            return string.Format("CallInfoPureManaged items:append:{0},autoAnswer:{1},caller:{2},callMode:{3},callRate:{4},callState:{5},disconnectReason:{6},groupvc:{7},meetingId:{8},PeerTypeManaged:{9},remoteDeviceType:{10},remoteName:{11},remoteTel:{12},remoteURI:{13},vcNumber:{14}",
                append, autoAnswer, caller, callMode.ToString(), callRate, callState.ToString(), disconnectReason, groupvc, meetingId, peerType.ToString(), remoteDeviceType, remoteName, remoteTel, remoteURI, vcNumber);
        }

    }
}
