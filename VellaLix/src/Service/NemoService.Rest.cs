/*
 * Forwards each account, login, config, meeting and call-history request to mRestAPI, so results
 * reach the observer asynchronously. A few members differ from plain forwarding: both logouts
 * first disconnect from the access server, restSetDefaultRouteOption sends an empty route id,
 * restGetProvision returns its value directly, and restGetCallUrlInfo and
 * restCheckCusClientAnonymousCall take callbacks of their own. Several members are mapped to
 * RestAPI methods with other names, such as restCheckWssTime to checkServerTime and
 * getmeetingSchduler to getSchedule.
 */
using System;
using System.Collections.Generic;
using VellaLix.Module.RestAPI;

namespace VellaLix.Service
{
    /// <summary>
    /// The REST members: each sends its job through RestAPI, which reports to the observer as IRestAPICallBacks.
    /// </summary>
    public partial class NemoService
    {
        public void restLogin(string account, string password, LoginResponse cachedResponse)
        {
            // cachedResponse is passed along with the credentials; RestAPI decides what to do with
            // it.
            mRestAPI.login(account, password, cachedResponse);
        }

        public void restAnonymousLogin(string displayName)
        {
            mRestAPI.anonymousLogin(displayName);
        }

        public void restVerifyCodeLogin(string account, string verifyCode, string displayName)
        {
            mRestAPI.verifyCodeLogin(account, verifyCode, displayName);
        }

        public void restThirdLogin(string platformCode, string code, string personId)
        {
            mRestAPI.thirdLogin(platformCode, code, personId);
        }

        public void RestRegisterAndLoginSetInfo(string displayName, string password, string anonymousName)
        {
            mRestAPI.registerAndLoginSetInfo(displayName, password, anonymousName);
        }

        public void getLoginQRInfo()
        {
            mRestAPI.getLoginQRInfo();
        }

        public void getLoginQRcodeStatus()
        {
            mRestAPI.getLoginQRcodeStatus();
        }

        public void QRLogin()
        {
            mRestAPI.qrLogin();
        }

        public void RestCheckAutoScanLogin(ScanLoginTickets tickets)
        {
            mRestAPI.checkAutoScanLogin(tickets);
        }

        public void restLogout(string userNumber)
        {
            // The access server connection is closed before the REST logout is sent, so it goes
            // down even when the logout request fails.
            mAccessMgr.disconnect();
            mRestAPI.logout(userNumber);
        }

        public void restAnonymousLogout()
        {
            mAccessMgr.disconnect();
            // The same logout call is used with an empty user number, which stands for the
            // anonymous session.
            mRestAPI.logout(string.Empty);
        }

        public void restCheckWssTime()
        {
            // Maps to RestAPI.checkServerTime; the result goes to the observer.
            mRestAPI.checkServerTime();
        }

        public void restAnonymousVerficationCode(string phone)
        {
            mRestAPI.anonymousVerficationCode(phone);
        }

        public void restVerficationCode(string account, bool isRegister)
        {
            mRestAPI.verficationCode(account, isRegister);
        }

        public void restVerifyVerficationCode(string account, string code)
        {
            mRestAPI.verifyVerficationCode(account, code);
        }

        public void restRegisterAccountCode(string account, string displayName, string password, string email, string code)
        {
            mRestAPI.registerAccount(account, displayName, password, email, code);
        }

        public void restModifyPassword(string oldPassword, string newPassword, string account, string code)
        {
            mRestAPI.modifyPassword(oldPassword, newPassword, account, code);
        }

        public void restCheckRegisterFormat(int type, string value)
        {
            // type is passed through as a number together with the value to be checked.
            mRestAPI.checkRegisterFormat(type, value);
        }

        public void restBindEmail(string email)
        {
            mRestAPI.bindEmail(email);
        }

        public void restEnhancePasswordConfig(string account)
        {
            mRestAPI.enhancePasswordConfig(account);
        }

        public void restSetDisplayName(string displayName, bool isManualSet)
        {
            mRestAPI.SetDisplayName(displayName, isManualSet);
        }

        public void restSetDeviceConfig(string config)
        {
            mRestAPI.setDeviceConfig(config);
        }

        public void restGetMultiConfig(string identity, long timestamp, string type)
        {
            mRestAPI.getMultiConfig(identity, timestamp, type);
        }

        public void restMakeCallBaseInfo()
        {
            mRestAPI.getMakeCallBaseInfo();
        }

        public void restGetZoneDomain(string zoneHost, Dictionary<string, object> param)
        {
            // param is handed over as given, together with the zone host.
            mRestAPI.getZoneDomain(zoneHost, param);
        }

        public void restGetCustomConfig()
        {
            mRestAPI.getCustomConfig();
        }

        public void restGetDefaultSite(string deviceId)
        {
            mRestAPI.getDefaultSite(deviceId);
        }

        public void restGetRouteOptions()
        {
            mRestAPI.getRouteOptions();
        }

        public void restSetRouteSelectedOption(string sitePathId)
        {
            mRestAPI.setRouteSelectedOption(sitePathId);
        }

        public void restSetDefaultRouteOption()
        {
            // Reuses setRouteSelectedOption with an empty id in place of a chosen site path id.
            mRestAPI.setRouteSelectedOption(string.Empty);
        }

        public void restGetFaceDetectAbility(string enterpriseId)
        {
            mRestAPI.getFaceDetectAbility(enterpriseId);
        }

        public void restGetAiUserInfo(int faceId)
        {
            mRestAPI.getAiUserInfo(faceId);
        }

        public Provision restGetProvision()
        {
            // Unlike the other members here, it returns a value directly to the caller instead of
            // answering through the observer.
            return mRestAPI.getProvision();
        }

        public void restGetLatestVersion(string platform)
        {
            mRestAPI.getLatestVersion(platform);
        }

        public void restGetCallUrlInfo(string number, Action<RestAPIResults, CallUrlInfoResponse> action = null)
        {
            // action is optional; when the caller passes none, RestAPI receives null.
            mRestAPI.getCallUrlInfo(number, action);
        }

        public void restGetUserIdCallUrlInfo(string userId)
        {
            mRestAPI.getUserIdCallUrlInfo(userId);
        }

        public void restGetIncomingCallUrlInfo(string callUrl, bool isConfReplace)
        {
            mRestAPI.getIncomingCallUrlInfo(callUrl, isConfReplace);
        }

        public void restGetMeetingUserUrlInfo(string callUrl)
        {
            mRestAPI.getMeetingUserUrlInfo(callUrl);
        }

        public void restCheckCusClientAnonymousCall(string callNumber, Action<bool> resultAction)
        {
            // The yes/no answer goes to resultAction instead of the observer.
            mRestAPI.CheckCusClientAnonymousCall(callNumber, resultAction);
        }

        public void restValidateCalleePassword(string number, string password)
        {
            mRestAPI.validateCalleePassword(number, password);
        }

        public void restGetShareConference(string conferenceNumber)
        {
            // Maps to RestAPI.getShareConferenceInfo.
            mRestAPI.getShareConferenceInfo(conferenceNumber);
        }

        public void restCheckRecordAuth(string conferenceNo)
        {
            mRestAPI.checkRecordAuth(conferenceNo);
        }

        public void restCheckChargeStorage(string recordingUrl)
        {
            mRestAPI.checkChargeStorage(recordingUrl);
        }

        public void restHandsup(string conferenceNo)
        {
            mRestAPI.handsUp(conferenceNo);
        }

        public void restHandsdown(string conferenceNo)
        {
            mRestAPI.handsDown(conferenceNo);
        }

        public void restEndSpeaking(string conferenceNo)
        {
            mRestAPI.endSpeaking(conferenceNo);
        }

        public void restGetCallHistory()
        {
            mRestAPI.getCallHistory();
        }

        public void RestSetCallHistory2Server(CallHistory callHistory)
        {
            // The CallHistory object is handed to RestAPI.setCallHistory unchanged.
            mRestAPI.setCallHistory(callHistory);
        }

        public void getCloudMeetingList(int uid)
        {
            mRestAPI.getCloudMeetingList(uid);
        }

        public void restGetcloudMeetingNum(string meetingNumber)
        {
            // Maps to RestAPI.getCloudMeetingResource with the meeting number.
            mRestAPI.getCloudMeetingResource(meetingNumber);
        }

        public void restModifyCloudMeeting(CloudMeetingRoom room)
        {
            mRestAPI.modifyCloudMeeting(room);
        }

        public void restModifyConferenceConfig(string meetingNumber, bool onlyScheduledCall)
        {
            mRestAPI.modifyConferenceConfig(meetingNumber, onlyScheduledCall);
        }

        public void restGetOnlyScheduledCall(string meetingNumber)
        {
            mRestAPI.getOnlyScheduledCall(meetingNumber);
        }

        public void getmeetingSchduler(double time)
        {
            // time is handed to RestAPI.getSchedule as a double, unchanged.
            mRestAPI.getSchedule(time);
        }

        public void restGetShareCodeInfo(string number)
        {
            mRestAPI.getShareCodeInfo(number);
        }

        public void restGetVodFolderInfo()
        {
            mRestAPI.getVodFolderInfo();
        }

        public void restGetThirdPlatform()
        {
            mRestAPI.getThirdPlatform();
        }

        public void getLdapEnterpriseDomain(string domain)
        {
            mRestAPI.getLdapEnterpriseDomain(domain);
        }

        public void restSoftSign(SignVo vo)
        {
            // The SignVo is handed to RestAPI.softSign unchanged.
            mRestAPI.softSign(vo);
        }
    }
}
