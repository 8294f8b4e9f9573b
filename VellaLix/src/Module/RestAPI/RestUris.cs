/*
 * Builds the absolute URI of each REST job. Each URI is the server address (given https when it
 * has no scheme), then /api/rest/v3, the job's path, the name/value pairs whose value is
 * non-empty, and securityKey last. Every getter goes through build except getTokenLoginUrl, which
 * has no API path and no key. getUploadLogUrl and getZoneDomainUrl can move the path to another
 * host. The key, userid and customerKey are read at each call, so a URI built before they are set
 * lacks them; RestAPI.login relies on this, setting the key only while it builds its check
 * request.
 */
using System;
using System.Text;
using VellaLix.Utils;

namespace VellaLix.Module.RestAPI
{
    /// <summary>
    /// Builds the URLs of the REST jobs on the server set by setServerAddress ("host[:port]", https, or a URL with
    /// its scheme). securityKey, once set by the login, goes with every request.
    /// </summary>
    public class RestUris
    {
        /// <summary>
        /// Sits between the server URL and every job path, and is also appended after a given zone
        /// host in getZoneDomainUrl.
        /// </summary>
        private const string API_PATH = "/api/rest/v3";
        /// <summary>
        /// Sent as deviceType in the bodies of every login form RestAPI posts.
        /// </summary>
        private const string DEVICE_TYPE = "SOFT";

        private string mServerAddress = string.Empty;

        /// <summary>
        /// Read each time build runs, so setting or clearing it affects only URIs built afterwards;
        /// logout in RestAPI sets it back to null.
        /// </summary>
        public string securityKey { get; set; }
        /// <summary>
        /// Used only by getVersion, where a null or empty key drops the customerKey pair.
        /// </summary>
        public string customerKey { get; set; }
        /// <summary>
        /// Unlike the string parameters, userid always yields a non-empty value, so getDevicesList
        /// and getUploadLogUrl send userId=-1 until it is set.
        /// </summary>
        public int userid { get; set; } = -1;
        /// <summary>
        /// RestAPI stores the fetched server config here, startConnectTest reads its connectionTest
        /// list, and logout resets it to null.
        /// </summary>
        public ServerConfigResponse mServerCofig { get; set; }

        public void setServerAddress(string address)
        {
            // Trimming spaces and trailing slashes means " host:8443/ " becomes "host:8443", so
            // the API path joins with a single slash; null becomes empty.
            mServerAddress = address == null ? string.Empty : address.Trim().TrimEnd('/');
        }

        public string getServerAddress()
        {
            return mServerAddress;
        }

        public string deviceType()
        {
            return DEVICE_TYPE;
        }

        public Uri getConnectTestReportUrl()
        {
            return build("/connectionTest/report");
        }

        public Uri getGalvelioNumber()
        {
            return build("/device/number");
        }

        public Uri getDevicesList()
        {
            return build("/user/devices", "userId", userid.ToString());
        }

        public Uri getCallUriInfoWithUserId(string userId)
        {
            return build("/callUrlInfo/user", "userId", userId);
        }

        public Uri getCallUriInfo(string number, string password)
        {
            // Number and password are appended exactly as given, with no escaping here.
            return build("/callUrlInfo", "callNumber", number, "password", password);
        }

        public Uri getSDKCallUriInfo(string number, string password)
        {
            return build("/sdk/callUrlInfo", "callNumber", number, "password", password);
        }

        public Uri getIncomingCallUriInfo(string callUrl)
        {
            return build("/callUrlInfo/incoming", "callUrl", callUrl);
        }

        public Uri GetCheckAllowAnonymousCall(string callUrl)
        {
            return build("/callUrlInfo/anonymousCall", "callUrl", callUrl);
        }

        public Uri getShareConference(string conferenceNumber)
        {
            return build("/conference/share", "conferenceNumber", conferenceNumber);
        }

        public Uri getValidatePwd()
        {
            return build("/conference/validatePassword");
        }

        public Uri getCloudMettingRoomsList(int uid)
        {
            // -1 means no userId pair at all; any other value, 0 included, is sent.
            return uid == -1 ? build("/cloudMeetingRooms") : build("/cloudMeetingRooms", "userId", uid.ToString());
        }

        public Uri getCloudMettingRoomConfig(string cloudMeetingNumber)
        {
            return build("/cloudMeetingRooms/config", "number", cloudMeetingNumber);
        }

        public Uri getErrorCodeUrl()
        {
            return build("/errorCode");
        }

        public Uri getCircleOfGalvelio(string galvelioId)
        {
            return build("/device/circle", "deviceId", galvelioId);
        }

        public Uri getVersion(string platform, string sn)
        {
            // Any of platform, sn or customerKey that is null or empty is left out of the query.
            return build("/version", "platform", platform, "sn", sn, "customerKey", customerKey);
        }

        public Uri getEnterContactUrl()
        {
            return build("/enterprise/contacts");
        }

        public Uri getRecordAuthorUrl(string conferenceNo)
        {
            return build("/record/auth", "conferenceNumber", conferenceNo);
        }

        public Uri getChargeStorageUrl(string recordingUrl)
        {
            // A null URL becomes "", which escapes to "" and is then skipped by build, so the
            // request has no recordingUrl pair.
            return build("/record/storage", "recordingUrl", Uri.EscapeDataString(recordingUrl ?? string.Empty));
        }

        public Uri getSetDisplayNameUserprofileUrl()
        {
            return build("/user/profile");
        }

        public Uri getHandsUpUrl(string conferenceNo)
        {
            return build("/conference/handsUp", "conferenceNumber", conferenceNo);
        }

        public Uri getHandsDownUrl(string conferenceNo)
        {
            return build("/conference/handsDown", "conferenceNumber", conferenceNo);
        }

        public Uri getEndSpeakingUrl(string conferenceNo)
        {
            return build("/conference/endSpeaking", "conferenceNumber", conferenceNo);
        }

        public Uri getEndMeetingUrl(string conferenceNo)
        {
            return build("/conference/end", "conferenceNumber", conferenceNo);
        }

        /// <summary>
        /// The log upload, on the log server when one is given, else on the REST server.
        /// </summary>
        public Uri getUploadLogUrl(string logServer, string type)
        {
            // Built against the REST server so the path, query and securityKey are in place before
            // any host swap.
            Uri url = build("/log/upload", "userId", userid.ToString(), "type", type);
            return string.IsNullOrEmpty(logServer) ? url : ResourceHelper.CreateUri(serverUrl(logServer) + url.PathAndQuery);
        }

        public Uri getLoginUrl()
        {
            return build("/login");
        }

        public Uri getAnonymousLoginUrl()
        {
            return build("/login/anonymous");
        }

        public Uri getVerifyCodeLoginUrl()
        {
            return build("/login/verifyCode");
        }

        public Uri getThirdLoginUrl()
        {
            return build("/login/third");
        }

        /// <summary>
        /// A link login posts its token to the path the link names, on the server set here.
        /// </summary>
        public Uri getTokenLoginUrl(string loginPath)
        {
            return ResourceHelper.CreateUri(serverUrl() + "/" + (loginPath ?? string.Empty).TrimStart('/'));
        }

        public Uri getLoginQRCodeUrl()
        {
            return build("/login/qrcode");
        }

        public Uri getLoginQRCodeStatusUrl(string id)
        {
            // Before any QR info exists the id is null, and build then drops the id pair.
            return build("/login/qrcode/status", "id", id);
        }

        public Uri getQRLoginUrl(string id)
        {
            return build("/login/qrcode/login", "id", id);
        }

        public Uri getQRLoginRefreshUrl()
        {
            return build("/login/qrcode/refresh");
        }

        public Uri getLogoutUrl()
        {
            return build("/logout");
        }

        public Uri getRegisterInfoUrl()
        {
            return build("/user/registerInfo");
        }

        public Uri getServerConfigUrl()
        {
            return build("/serverConfig");
        }

        public Uri getHtml5UrlsUrl()
        {
            return build("/html5Urls");
        }

        public Uri getDeviceConfigUrl()
        {
            return build("/device/config");
        }

        public Uri getCustomConfigUrl()
        {
            return build("/customConfig");
        }

        public Uri getServerTimeUrl()
        {
            return build("/time");
        }

        /// <summary>
        /// The zone lookup goes to the zone host when one is given, else to the server set here.
        /// </summary>
        public Uri getZoneDomainUrl(string zoneHost)
        {
            // With a zone host the URI has no securityKey; with none, build adds the key if one is
            // set.
            return string.IsNullOrEmpty(zoneHost) ? build("/zone/domain") : ResourceHelper.CreateUri(serverUrl(zoneHost) + API_PATH + "/zone/domain");
        }

        public Uri getAnonymousVerificationCodeUrl()
        {
            return build("/verificationCode/anonymous");
        }

        public Uri getVerificationCodeUrl()
        {
            return build("/verificationCode");
        }

        public Uri getVerifyVerificationCodeUrl()
        {
            return build("/verificationCode/verify");
        }

        public Uri getRegisterUrl()
        {
            return build("/register");
        }

        public Uri getCheckRegisterFormatUrl(int type, string value)
        {
            // type is an int and is always sent; value is escaped, and null or empty drops it.
            return build("/register/check", "type", type.ToString(), "value", Uri.EscapeDataString(value ?? string.Empty));
        }

        public Uri getModifyPasswordUrl()
        {
            return build("/user/password");
        }

        public Uri getBindEmailUrl()
        {
            return build("/user/email");
        }

        public Uri getPasswordConfigUrl(string account)
        {
            return build("/password/config", "account", Uri.EscapeDataString(account ?? string.Empty));
        }

        public Uri getMultiConfigUrl(string identity, long timestamp, string type)
        {
            // timestamp is always sent since a long never formats as empty; identity or type is
            // dropped when empty.
            return build("/multiConfig", "identity", identity, "timestamp", timestamp.ToString(), "type", type);
        }

        public Uri getMakeCallBaseInfoUrl()
        {
            return build("/user/makeCallBaseInfo");
        }

        public Uri getDefaultSiteUrl(string deviceId)
        {
            return build("/site/default", "deviceId", Uri.EscapeDataString(deviceId ?? string.Empty));
        }

        public Uri getRouteOptionsUrl()
        {
            return build("/route/options");
        }

        public Uri getRouteSelectedUrl()
        {
            return build("/route/selected");
        }

        public Uri getFaceDetectAbilityUrl(string enterpriseId)
        {
            return build("/ai/faceDetect", "enterpriseId", enterpriseId);
        }

        public Uri getAiUserInfoUrl(int faceId)
        {
            return build("/ai/user", "faceId", faceId.ToString());
        }

        public Uri getCallHistoryUrl()
        {
            return build("/callHistory");
        }

        public Uri getCloudMeetingResourceUrl(string meetingNumber)
        {
            return build("/cloudMeetingRooms/resource", "number", meetingNumber);
        }

        public Uri getModifyCloudMeetingUrl()
        {
            return build("/cloudMeetingRooms");
        }

        public Uri getScheduledCallUrl(string meetingNumber)
        {
            return build("/cloudMeetingRooms/scheduledCall", "number", meetingNumber);
        }

        public Uri getScheduleUrl(double time)
        {
            // The cast truncates toward zero: 12.7 gives "12", and -1.5 gives "-1".
            return build("/schedule", "time", ((long)time).ToString());
        }

        public Uri getShareCodeUrl(string number)
        {
            return build("/shareCode", "number", Uri.EscapeDataString(number ?? string.Empty));
        }

        public Uri getVodFolderUrl()
        {
            return build("/vod/folder");
        }

        public Uri getThirdPlatformUrl()
        {
            return build("/thirdPlatforms");
        }

        public Uri getLdapDomainUrl(string domain)
        {
            return build("/enterprise/ldap", "domain", Uri.EscapeDataString(domain ?? string.Empty));
        }

        public Uri getSoftSignUrl()
        {
            return build("/vote/sign");
        }

        /// <summary>
        /// Server address + API path + path, then the name/value pairs that have a value. Values go in as the
        /// callers give them: a caller encodes what needs it (getCallUrlInfo its number).
        /// </summary>
        private Uri build(string path, params string[] query)
        {
            // serverUrl() with no argument uses the address from setServerAddress.
            StringBuilder url = new StringBuilder(serverUrl()).Append(API_PATH).Append(path);
            // Starts as '?' and becomes '&' after the first appended pair, so the key gets '?'
            // when every pair was skipped.
            char sep = '?';
            // Reads name/value pairs two at a time; a trailing name with no value, as in
            // ("a","1","b"), is ignored.
            for (int i = 0; i + 1 < query.Length; i += 2)
            {
                string value = query[i + 1];
                // A null or empty value drops its name too: getCallUriInfo("123", null) gives only
                // "?callNumber=123".
                if (string.IsNullOrEmpty(value))
                {
                    continue;
                }
                url.Append(sep).Append(query[i]).Append('=').Append(value);
                sep = '&';
            }
            if (!string.IsNullOrEmpty(securityKey))
            {
                // The key is escaped here, unlike the other values, and always comes last.
                url.Append(sep).Append("securityKey=").Append(Uri.EscapeDataString(securityKey));
            }
            return ResourceHelper.CreateUri(url.ToString());
        }

        private string serverUrl(string address = null)
        {
            address = address ?? mServerAddress;
            return address.Contains("://") ? address : "https://" + address;
        }
    }
}
