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
        private const string API_PATH = "/api/rest/v3";
        private const string DEVICE_TYPE = "SOFT";

        private string mServerAddress = string.Empty;

        public string securityKey { get; set; }
        public int userid { get; set; } = -1;
        public ServerConfigResponse mServerCofig { get; set; }

        public void setServerAddress(string address)
        {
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
            return build("/version", "platform", platform, "sn", sn);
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

        /// <summary>
        /// Server address + API path + path, then the name/value pairs that have a value. Values go in as the
        /// callers give them: a caller encodes what needs it (getCallUrlInfo its number).
        /// </summary>
        private Uri build(string path, params string[] query)
        {
            string server = mServerAddress.Contains("://") ? mServerAddress : "https://" + mServerAddress;
            StringBuilder url = new StringBuilder(server).Append(API_PATH).Append(path);
            char sep = '?';
            for (int i = 0; i + 1 < query.Length; i += 2)
            {
                string value = query[i + 1];
                if (string.IsNullOrEmpty(value))
                {
                    continue;
                }
                url.Append(sep).Append(query[i]).Append('=').Append(value);
                sep = '&';
            }
            if (!string.IsNullOrEmpty(securityKey))
            {
                url.Append(sep).Append("securityKey=").Append(Uri.EscapeDataString(securityKey));
            }
            return ResourceHelper.CreateUri(url.ToString());
        }
    }
}
