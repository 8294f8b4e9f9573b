/*
 * Members that the access server's messages reach through AccessMgr. For every member except
 * onAccessServerConnChanged, the message type is the name without "on", and the content's values
 * fill the parameters by name. For example,
 * {"type":"AccessServerRecordControlNotify","content":{"isStart":true}} calls
 * onAccessServerRecordControlNotify(true), and the same message without isStart passes false.
 * Calls come one at a time on AccessMgr's thread in the order received, and an exception a member
 * throws is logged while the connection goes on.
 */
using System;
using VellaLix.Module.RestAPI;
using VellaLix.Service.Types;

namespace VellaLix.Module.WebSocket
{
    /// <summary>
    /// What the access server pushes: the state of the connection, then one member a message type (the type is the
    /// member's name without "on"; the message's content holds the parameters by name).
    /// </summary>
    public interface IAccessMgrCallbacks
    {
        /// <summary>
        /// AccessMgr calls this itself, never on a message. It passes connected with NONE and the
        /// local address, or not connected with the reason and an empty address, and a disconnect
        /// the client asks for gets no call.
        /// </summary>
        void onAccessServerConnChanged(WSConnectionStatus status);
        /// <summary>
        /// A JSON object or array given for content arrives as its compact text, which the message
        /// nests as content.content.
        /// </summary>
        void onAccessServerQueryDomain(string content);
        void onAccessServerCallMsgReceived(byte[] callMsg, bool isSurv);
        void onAccessServerUserDeviceChanged(DeviceUpdateOp type, UserDevice device);
        void onAccessServerUpdateProfilePicture(String pictureURL);
        void onAccessServerUserinfoUpdate(string content);
        void onAccessServerScheduleMeetingNotify(ScheduleMeetingContent smContent, ScheduledMeetingMsgType type);
        void onAccessServerScheduleEventNotify(ScheduledEvent scheduleEvent, ScheduledEventType type);
        void onAccessServerDeviceConfigChangedNotify(DeviceConfigs devConfig);
        void onAccessServerFeatureProvisionChangedNotify(FeatureProvision provision);
        void onAccessServerCustomedFeaturesChangedNotify(CustomedFeatures features);
        void onAccessServerStateReport(StateReportRequest stateRequest);
        void onAccessServerTranslationSource(TranslationSource source);
        void onAccessServerTranslator(Translator translator);
        void onAccessServerInviteCallNotify(CallUrlInfoResponse callInfo);
        /// <summary>
        /// Takes no parameters, so any content its message carries is ignored.
        /// </summary>
        void onAccessServerRebootNotify();
        void onAccessServerRecoveryNotify();
        void onAccessServerUpgradeNotify();
        void onAccessServerRecordControlNotify(bool isStart);
        void onAccessServerContentControlNotify(bool isStart);
        void onAccessServerCaptionNotify(CaptionNotify caption);
        void onAccessServerInDRCNotify(InDRCNotify inDRC);
        void onAccessServerDeltaTimeNotify(long deltaTime);
        void onAccessServerVoteSignature(ConfMgmtVoteSignature votesig);
        void onAccessServerVoteSignatureUser(ConfMgmtVoteSignatureUser user);
        void onAccessServerAnswerPublish(ConfMgmtAnswerPublish result);
        void onAccessServerCloseAnswerResult();
        void onAccessServerHandDownNotify();
        void onAccessServerValidateMailSuccessed();
        void onAccessServerExpDateInfoUpdate(string expDate, int effectiveDays);
        void onAccessServerUIStateNotify(string uiStateInfo);
        void onAccessServerPortExpireNotify();
        void onAccessServerInspection(bool start, string inspectionid);
        void onAccessServerHangUp();
        void onAccessServerSwitchCamera();
        void onAccessServerLayoutList(LayoutList list);
    }
}
