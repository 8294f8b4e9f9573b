/*
 * RestAPI keeps one implementer of these members as mCallbacks. When an HTTP reply arrives, it
 * calls the matching member with whatever the job parsed or read from the reply, usually together
 * with a RestAPIResults code. Several members take only data and no code, so an implementer must
 * judge success from the data alone.
 */
using System.Collections.Generic;
using VellaLix.Service.Types;

namespace VellaLix.Module.RestAPI
{
    /// <summary>
    /// The results of the REST jobs, as RestAPI hands them on.
    /// </summary>
    public interface IRestAPICallBacks
    {
        void onRestCallUrlInfo(CallInfoType type, CallUrlInfoResponse urlInfo, RestAPIResults result);
        void onRestMeetingUserUrlInfo(CallUrlInfoResponse urlInfo, RestAPIResults result);
        void onRestShareConferenceInfo(ShareConferenceInfoResponse result);
        void onRestValidatePasswordResult(RestAPIResults result);
        void onRestNemoNumberChanged(string number, RestAPIResults result);
        void onRestUserDeviceListChanged(List<UserDevice> devices, RestAPIResults result);
        void onRestCloudMeetingListChanged(List<CloudMeetingRoom> rooms, RestAPIResults result);
        void onRestCloudMeetingConfigResult(CloudMeetingRoom config, RestAPIResults result);
        void onRestUpgradeEvent(VersionResponse version, RestAPIResults result);
        void onRestEnterpriseContactsResult(EntContResponse enterpriseContacts, RestAPIResults result);
        void onRestRecordAuthResult(RecordAuthor recordAuthor, RestAPIResults result);
        void onRestChargeStorageResult(ChargeStorage chargeStorage, RestAPIResults result);
        /// <summary>
        /// This default, like those of onRestUserProfileChanged, applies only when the call goes
        /// through this interface; an implementation's own defaults are ignored then.
        /// </summary>
        void onRestSaveDisplayName(RestAPIResults result, bool isManualSet = false);
        void onRestReportConnectionTestResponse(RestAPIResults result);
        void onRestEndMeeting(EndMeetingResponse response, RestAPIResults results);

        // sign-in and session
        void onRestLoginResult(object resp, RestAPIResults result);
        void onRestUserProfileChanged(UserProfile userProfile, bool isEnterprise, UserDevice userDevice, string secureKey, bool isAdmin = false, bool isThirdLogin = false);
        void onRestLogoutResult(RestAPIResults result);
        void onRestResponseWith401Error();
        void onRestLocalTimeError(RestAPIResults result);
        void onRestServerConfigChanged(ServerConfigResponse serverConfig);
        void onRestHtml5UrlChanged(Html5Urls h5Urls);
        void onRestDeviceConfigResponse(DeviceConfigs devConfig);
        /// <summary>
        /// buf is the reply text with surrounding white space trimmed.
        /// </summary>
        void onRestGetZoneDomain(string buf, RestAPIResults result);
        void onRestCustomConfigResponse(CustomConfigs customCfg);
        void onRestLoginQRinfo(LoginQRInfo buf, RestAPIResults result);
        void onRestLoginQRCodeStatus(LoginQRstatus lqr, RestAPIResults result);
        /// <summary>
        /// Starts with an upper-case O, unlike its neighbours.
        /// </summary>
        void OnRestQRloginSuccessful();
        void onRestQRAutoLoginRefreshToken(ScanLoginTickets response, RestAPIResults result);
        void onRestThirdPlatformResult(object response, RestAPIResults result);
        void onEnterpriseDomainResponse(string buf, RestAPIResults result);

        // account
        void onGetAnonymousVerficationCodeResult(RestAPIResults result);
        void onRestGetVerficationCodeResult(RestAPIResults result);
        void onRestVerifyVerficationCodeResult(RestAPIResults result);
        void onRestRegisterResult(RestAPIResults result);
        /// <summary>
        /// newPass is the password modifyPassword sent, passed back whether or not the change
        /// succeeded.
        /// </summary>
        void onRestChangedPasswordResult(string newPass, RestAPIResults result);
        void onRestCheckRegisterFormatResult(RestAPIResults result);
        void onRestBindEmailResult(RestAPIResults result);
        /// <summary>
        /// Gets false whenever the reply does not parse into a password configuration.
        /// </summary>
        void onRestEnhancePasswordConfig(bool enhance);
        void onRestMultiConfig(MultiConfig config, RestAPIResults results);
        void onRestMakeCallBaseInfo(MakeCallBaseInfo info, RestAPIResults results);

        // meetings, routes and the rest
        void onRestCallHistoryResult(object response, RestAPIResults result);
        /// <summary>
        /// The object is a CloudMeetingResource parsed by getCloudMeetingResource.
        /// </summary>
        void onRestGetMeetingNum(object resp, RestAPIResults result);
        void onRestModifyCloudMeetingResponse(RestAPIResults result);
        void onRestModifyConferenceConfig(RestAPIResults result);
        void onOnlyAllowScheduledcall(MeetingRoomScheduledCallData meetingroomsData);
        void onRestSchedule(ScheduleResponse scheduleData, RestAPIResults result);
        /// <summary>
        /// The object is an AutonetTestServer parsed by getDefaultSite.
        /// </summary>
        void onRestGetDefaultSite(object resp, RestAPIResults result);
        /// <summary>
        /// Called only when the reply parsed; a failed fetch makes no call.
        /// </summary>
        void onRestGetRouteOptions(RouteOptionsResponse _routeOptions);
        /// <summary>
        /// Called only on NoError, with the id the caller passed; a failure makes no call.
        /// </summary>
        void onRestSetRouteSelectedOption(string _sitePathId);
        void onRestFaceDetectAbility(string buf, RestAPIResults results);
        void onRestAiUserProfile(AiUserProfileResponse aiUserProfile, RestAPIResults result);
        /// <summary>
        /// The object is a ShareCodeVO, while onRestVodFolderInfoResult below gets reply text
        /// instead.
        /// </summary>
        void onRestShareCodeInfo(object response, RestAPIResults result);
        void onRestVodFolderInfoResult(object response, RestAPIResults result);
        void onRestGetSoftSign(SignResponse rlt, RestAPIResults result);
    }
}
