/*
 * Sends account, configuration and meeting requests and reports each outcome through mCallbacks.
 * Each public method builds an HttpGet, HttpPost or HttpPut on an address from mUris, adds a body
 * (mostly made by JsonUtil.toJson) when it sends data, and hands the request to
 * HttpConnector.postExecute with a lambda for the reply. The lambda turns the reply into a
 * RestAPIResults code, through GetRestErrorResult for the seven account jobs and
 * GetRestResponseStatusCode elsewhere, and where data is wanted it parses the body with
 * parseResponse or reads it with responseText. Most jobs then call one callback member, but
 * setDeviceConfig and setCallHistory only log the outcome, and the two route jobs call back only
 * on a usable reply. No method returns a value.
 */
using System.Collections.Generic;
using VellaLix.Utils;
using VellaLix.Utils.http;
using VellaLix.Utils.Common;

namespace VellaLix.Module.RestAPI
{
    /// <summary>
    /// Account jobs (verification codes, register, password, e-mail), the server's configuration for this client
    /// (zone, custom and multi config, routes) and the data jobs of the settings, main and call windows.
    /// </summary>
    public partial class RestAPI
    {
        /// <summary>
        /// Logs the phone only through LogUtil.Base64Log, while the body carries it as given.
        /// </summary>
        public void anonymousVerficationCode(string phone)
        {
            log.Info("<--anonymousVerficationCode--> phone: " + LogUtil.Base64Log(phone));
            HttpRequest req = new HttpPost(mUris.getAnonymousVerificationCodeUrl());
            // The anonymous member takes its name from the variable, so renaming the parameter
            // also renames the field in the body.
            req.setData(JsonUtil.toJson(new { phone }));
            HttpConnector.postExecute(req, httpResponse => mCallbacks.onGetAnonymousVerficationCodeResult(GetRestErrorResult(httpResponse)));
        }

        /// <summary>
        /// A code to register the account, or (isRegister false) to set a forgotten password.
        /// </summary>
        public void verficationCode(string account, bool isRegister)
        {
            log.Info("<--verficationCode--> account: " + LogUtil.Base64Log(account) + ", register: " + isRegister);
            HttpRequest req = new HttpPost(mUris.getVerificationCodeUrl());
            // The explicit name keeps the body field as register even though the parameter is
            // isRegister.
            req.setData(JsonUtil.toJson(new { account, register = isRegister }));
            HttpConnector.postExecute(req, httpResponse => mCallbacks.onRestGetVerficationCodeResult(GetRestErrorResult(httpResponse)));
        }

        /// <summary>
        /// Sends account and code together without logging either; only a result code comes back.
        /// </summary>
        public void verifyVerficationCode(string account, string code)
        {
            HttpRequest req = new HttpPost(mUris.getVerifyVerificationCodeUrl());
            req.setData(JsonUtil.toJson(new { account, code }));
            HttpConnector.postExecute(req, httpResponse => mCallbacks.onRestVerifyVerficationCodeResult(GetRestErrorResult(httpResponse)));
        }

        public void registerAccount(string account, string displayName, string password, string email, string code)
        {
            // Only the account is logged, through Base64Log; the other four values, password
            // included, go into the body unchanged.
            log.Info("<--registerAccount--> account: " + LogUtil.Base64Log(account));
            HttpRequest req = new HttpPost(mUris.getRegisterUrl());
            req.setData(JsonUtil.toJson(new { account, displayName, password, email, code }));
            HttpConnector.postExecute(req, httpResponse => mCallbacks.onRestRegisterResult(GetRestErrorResult(httpResponse)));
        }

        /// <summary>
        /// Changes the password: with the old one when signed in, or with a verification code when forgotten.
        /// </summary>
        public void modifyPassword(string oldPassword, string newPassword, string account, string code)
        {
            log.Info("<--modifyPassword--> account: " + LogUtil.Base64Log(account));
            // Uses PUT rather than POST. oldPassword and code travel in one body, so the caller
            // fills whichever one its case uses.
            HttpRequest req = new HttpPut(mUris.getModifyPasswordUrl());
            req.setData(JsonUtil.toJson(new { oldPassword, newPassword, account, code }));
            // The lambda captures newPassword, so the callback gets back exactly what was sent.
            HttpConnector.postExecute(req, httpResponse => mCallbacks.onRestChangedPasswordResult(newPassword, GetRestErrorResult(httpResponse)));
        }

        public void checkRegisterFormat(int type, string value)
        {
            // type and value go to mUris to build the GET address, and the request has no body.
            HttpConnector.postExecute(new HttpGet(mUris.getCheckRegisterFormatUrl(type, value)),
                httpResponse => mCallbacks.onRestCheckRegisterFormatResult(GetRestErrorResult(httpResponse)));
        }

        public void bindEmail(string email)
        {
            // PUTs one email field; the outcome is a code only.
            HttpRequest req = new HttpPut(mUris.getBindEmailUrl());
            req.setData(JsonUtil.toJson(new { email }));
            HttpConnector.postExecute(req, httpResponse => mCallbacks.onRestBindEmailResult(GetRestErrorResult(httpResponse)));
        }

        /// <summary>
        /// Whether the account's enterprise asks for strong passwords; no answer counts as no.
        /// </summary>
        public void enhancePasswordConfig(string account)
        {
            HttpConnector.postExecute(new HttpGet(mUris.getPasswordConfigUrl(account)), httpResponse =>
            {
                // Whatever makes config null, the ?. and ?? turn it into false. A parsed reply
                // that lacks enhance also gives false, because a new bool property starts as
                // false.
                PasswordConfig config = parseResponse<PasswordConfig>(httpResponse, GetRestResponseStatusCode(httpResponse));
                mCallbacks.onRestEnhancePasswordConfig(config?.enhance ?? false);
            });
        }

        /// <summary>
        /// Declares only enhance, the one field this job reads.
        /// </summary>
        private class PasswordConfig
        {
            public bool enhance { get; set; }
        }

        public void getMultiConfig(string identity, long timestamp, string type)
        {
            HttpConnector.postExecute(new HttpGet(mUris.getMultiConfigUrl(identity, timestamp, type)), httpResponse =>
            {
                // The code is computed once and given both to parseResponse and to the callback,
                // so the two always see the same value; most jobs below repeat this shape.
                RestAPIResults result = GetRestResponseStatusCode(httpResponse);
                mCallbacks.onRestMultiConfig(parseResponse<MultiConfig>(httpResponse, result), result);
            });
        }

        public void getMakeCallBaseInfo()
        {
            HttpConnector.postExecute(new HttpGet(mUris.getMakeCallBaseInfoUrl()), httpResponse =>
            {
                RestAPIResults result = GetRestResponseStatusCode(httpResponse);
                mCallbacks.onRestMakeCallBaseInfo(parseResponse<MakeCallBaseInfo>(httpResponse, result), result);
            });
        }

        /// <summary>
        /// The domain that serves an account (the reply's text); params go as the JSON body.
        /// </summary>
        public void getZoneDomain(string zoneHost, Dictionary<string, object> param)
        {
            log.Info("<--getZoneDomain-->");
            HttpRequest req = new HttpPost(mUris.getZoneDomainUrl(zoneHost));
            // The dictionary is serialised as it stands, so each key becomes a body field and the
            // job adds none of its own.
            req.setData(JsonUtil.toJson(param));
            HttpConnector.postExecute(req, httpResponse =>
            {
                RestAPIResults result = GetRestResponseStatusCode(httpResponse);
                // ?.Trim() keeps a null text null rather than throwing, and it strips outer white
                // space: " abc\n" arrives as "abc".
                mCallbacks.onRestGetZoneDomain(responseText(httpResponse, result)?.Trim(), result);
            });
        }

        /// <summary>
        /// The customized configuration of this client; a failed fetch is reported as null.
        /// </summary>
        public void getCustomConfig()
        {
            // The code steers the parse but is not passed on; the callback gets only the parsed
            // object.
            HttpConnector.postExecute(new HttpGet(mUris.getCustomConfigUrl()),
                httpResponse => mCallbacks.onRestCustomConfigResponse(parseResponse<CustomConfigs>(httpResponse, GetRestResponseStatusCode(httpResponse))));
        }

        public void getDefaultSite(string deviceId)
        {
            HttpConnector.postExecute(new HttpGet(mUris.getDefaultSiteUrl(deviceId)), httpResponse =>
            {
                RestAPIResults result = GetRestResponseStatusCode(httpResponse);
                // The parsed AutonetTestServer reaches the callback typed as object, so the
                // receiver must cast it before using its members.
                mCallbacks.onRestGetDefaultSite(parseResponse<AutonetTestServer>(httpResponse, result), result);
            });
        }

        public void getRouteOptions()
        {
            HttpConnector.postExecute(new HttpGet(mUris.getRouteOptionsUrl()), httpResponse =>
            {
                RouteOptionsResponse options = parseResponse<RouteOptionsResponse>(httpResponse, GetRestResponseStatusCode(httpResponse));
                // A null parse ends the job with no callback and no log, so a caller waiting for
                // route options hears nothing on failure.
                if (options != null)
                {
                    mCallbacks.onRestGetRouteOptions(options);
                }
            });
        }

        /// <summary>
        /// Selects the media route of a site path; an empty id selects the default route.
        /// </summary>
        public void setRouteSelectedOption(string sitePathId)
        {
            log.Info("<--setRouteSelectedOption--> sitePathId: " + sitePathId);
            HttpRequest req = new HttpPut(mUris.getRouteSelectedUrl());
            req.setData(JsonUtil.toJson(new { sitePathId }));
            HttpConnector.postExecute(req, httpResponse =>
            {
                // Only NoError reaches the callback, which reports the id this call sent, not
                // anything read from the reply. Other codes are dropped without a log.
                if (GetRestResponseStatusCode(httpResponse) == RestAPIResults.NoError)
                {
                    mCallbacks.onRestSetRouteSelectedOption(sitePathId);
                }
            });
        }

        /// <summary>
        /// Device settings (auto answer, do not disturb, call recovery) as the JSON the settings page makes.
        /// </summary>
        public void setDeviceConfig(string config)
        {
            log.Info("<--setDeviceConfig--> config: " + config);
            HttpRequest req = new HttpPut(mUris.getDeviceConfigUrl());
            // The string is sent exactly as given, without passing through JsonUtil, so its format
            // is the caller's concern; it is also logged in full above.
            req.setData(config);
            // The outcome is only logged; no callback reports it.
            HttpConnector.postExecute(req, httpResponse => log.Info("setDeviceConfig res: " + GetRestResponseStatusCode(httpResponse)));
        }

        /// <summary>
        /// The number of faces the enterprise may have recognised (the reply's text).
        /// </summary>
        public void getFaceDetectAbility(string enterpriseId)
        {
            HttpConnector.postExecute(new HttpGet(mUris.getFaceDetectAbilityUrl(enterpriseId)), httpResponse =>
            {
                RestAPIResults result = GetRestResponseStatusCode(httpResponse);
                // Hands on the raw reply text, not a number; any conversion is left to the
                // callback.
                mCallbacks.onRestFaceDetectAbility(responseText(httpResponse, result), result);
            });
        }

        public void getAiUserInfo(int faceId)
        {
            HttpConnector.postExecute(new HttpGet(mUris.getAiUserInfoUrl(faceId)), httpResponse =>
            {
                RestAPIResults result = GetRestResponseStatusCode(httpResponse);
                mCallbacks.onRestAiUserProfile(parseResponse<AiUserProfileResponse>(httpResponse, result), result);
            });
        }

        /// <summary>
        /// The recent meetings, handed on as the reply's JSON text.
        /// </summary>
        public void getCallHistory()
        {
            HttpConnector.postExecute(new HttpGet(mUris.getCallHistoryUrl()), httpResponse =>
            {
                RestAPIResults result = GetRestResponseStatusCode(httpResponse);
                mCallbacks.onRestCallHistoryResult(responseText(httpResponse, result), result);
            });
        }

        public void setCallHistory(CallHistory callHistory)
        {
            // Posts to the same address that getCallHistory reads, with the whole CallHistory
            // serialised as the body; the result is only logged.
            HttpRequest req = new HttpPost(mUris.getCallHistoryUrl());
            req.setData(JsonUtil.toJson(callHistory));
            HttpConnector.postExecute(req, httpResponse => log.Info("setCallHistory res: " + GetRestResponseStatusCode(httpResponse)));
        }

        public void getCloudMeetingResource(string meetingNumber)
        {
            HttpConnector.postExecute(new HttpGet(mUris.getCloudMeetingResourceUrl(meetingNumber)), httpResponse =>
            {
                RestAPIResults result = GetRestResponseStatusCode(httpResponse);
                // The callback takes an object, so the receiver must cast it back to
                // CloudMeetingResource.
                mCallbacks.onRestGetMeetingNum(parseResponse<CloudMeetingResource>(httpResponse, result), result);
            });
        }

        public void modifyCloudMeeting(CloudMeetingRoom room)
        {
            // room?.meetingNumber keeps the log line from throwing on a null room, but the request
            // is still built and sent.
            log.Info("<--modifyCloudMeeting--> number: " + room?.meetingNumber);
            HttpRequest req = new HttpPut(mUris.getModifyCloudMeetingUrl());
            req.setData(JsonUtil.toJson(room));
            HttpConnector.postExecute(req, httpResponse => mCallbacks.onRestModifyCloudMeetingResponse(GetRestResponseStatusCode(httpResponse)));
        }

        /// <summary>
        /// Whether the room takes scheduled calls only.
        /// </summary>
        public void modifyConferenceConfig(string meetingNumber, bool onlyScheduledCall)
        {
            // Uses the same address as getOnlyScheduledCall: PUT writes here and GET reads there.
            HttpRequest req = new HttpPut(mUris.getScheduledCallUrl(meetingNumber));
            // The flag goes as the text true or false, a JSON string rather than a boolean, just
            // as MeetingRoomScheduledCallData keeps it as a string.
            req.setData(JsonUtil.toJson(new { onlyScheduledCall = onlyScheduledCall ? "true" : "false" }));
            HttpConnector.postExecute(req, httpResponse => mCallbacks.onRestModifyConferenceConfig(GetRestResponseStatusCode(httpResponse)));
        }

        public void getOnlyScheduledCall(string meetingNumber)
        {
            // Only the parsed data is passed on; with no code, the receiver can judge failure only
            // from that data.
            HttpConnector.postExecute(new HttpGet(mUris.getScheduledCallUrl(meetingNumber)),
                httpResponse => mCallbacks.onOnlyAllowScheduledcall(parseResponse<MeetingRoomScheduledCallData>(httpResponse, GetRestResponseStatusCode(httpResponse))));
        }

        /// <summary>
        /// The meetings scheduled from the given time (milliseconds since 1970) on.
        /// </summary>
        public void getSchedule(double time)
        {
            // A double holds every whole millisecond count up to 2^53, about 9.0e15, exactly, so a
            // time given as such a count is not rounded.
            HttpConnector.postExecute(new HttpGet(mUris.getScheduleUrl(time)), httpResponse =>
            {
                RestAPIResults result = GetRestResponseStatusCode(httpResponse);
                mCallbacks.onRestSchedule(parseResponse<ScheduleResponse>(httpResponse, result), result);
            });
        }

        public void getShareCodeInfo(string number)
        {
            HttpConnector.postExecute(new HttpGet(mUris.getShareCodeUrl(number)), httpResponse =>
            {
                RestAPIResults result = GetRestResponseStatusCode(httpResponse);
                // Parsed as ShareCodeVO but passed on typed as object.
                mCallbacks.onRestShareCodeInfo(parseResponse<ShareCodeVO>(httpResponse, result), result);
            });
        }

        public void getVodFolderInfo()
        {
            HttpConnector.postExecute(new HttpGet(mUris.getVodFolderUrl()), httpResponse =>
            {
                RestAPIResults result = GetRestResponseStatusCode(httpResponse);
                // Like getCallHistory, this hands on reply text rather than a parsed type, and so
                // does getThirdPlatform below.
                mCallbacks.onRestVodFolderInfoResult(responseText(httpResponse, result), result);
            });
        }

        public void getThirdPlatform()
        {
            HttpConnector.postExecute(new HttpGet(mUris.getThirdPlatformUrl()), httpResponse =>
            {
                RestAPIResults result = GetRestResponseStatusCode(httpResponse);
                mCallbacks.onRestThirdPlatformResult(responseText(httpResponse, result), result);
            });
        }

        /// <summary>
        /// The single sign-on address of an enterprise domain, handed on as the reply's JSON text.
        /// </summary>
        public void getLdapEnterpriseDomain(string domain)
        {
            HttpConnector.postExecute(new HttpGet(mUris.getLdapDomainUrl(domain)), httpResponse =>
            {
                RestAPIResults result = GetRestResponseStatusCode(httpResponse);
                // Passes the raw text on, so the receiver does its own parsing.
                mCallbacks.onEnterpriseDomainResponse(responseText(httpResponse, result), result);
            });
        }

        public void softSign(SignVo vo)
        {
            HttpRequest req = new HttpPost(mUris.getSoftSignUrl());
            // The whole SignVo becomes the POST body, and the reply is parsed as SignResponse.
            req.setData(JsonUtil.toJson(vo));
            HttpConnector.postExecute(req, httpResponse =>
            {
                RestAPIResults result = GetRestResponseStatusCode(httpResponse);
                mCallbacks.onRestGetSoftSign(parseResponse<SignResponse>(httpResponse, result), result);
            });
        }

        /// <summary>
        /// Ends meeting meetingId, the conference conferenceNo (its call address callUri) for all participants.
        /// </summary>
        public void endMeeting(string meetingId, string callUri, string conferenceNo)
        {
            log.Info("<--endMeeting--> conferenceNo: " + LogUtil.Base64Log(conferenceNo));
            HttpRequest req = new HttpPost(mUris.getEndMeetingUrl(conferenceNo));
            // conferenceNo goes into the address and is logged through Base64Log, while meetingId
            // and callUri travel in the body.
            req.setData(JsonUtil.toJson(new { meetingId, callUri }));
            HttpConnector.postExecute(req, httpResponse =>
            {
                RestAPIResults result = GetRestResponseStatusCode(httpResponse);
                // EndMeetingResponse declares no members, so the object passed on carries no reply
                // fields and the code alone tells the outcome.
                mCallbacks.onRestEndMeeting(parseResponse<EndMeetingResponse>(httpResponse, result), result);
            });
        }
    }
}
