using VellaLix.Utils;
using VellaLix.Utils.http;
using VellaLix.Utils.Common;

namespace VellaLix.Module.RestAPI
{
    /// <summary>
    /// The meeting's end for everyone in it.
    /// </summary>
    public partial class RestAPI
    {
        /// <summary>
        /// Ends meeting meetingId, the conference conferenceNo (its call address callUri) for all participants.
        /// </summary>
        public void endMeeting(string meetingId, string callUri, string conferenceNo)
        {
            log.Info("<--endMeeting--> conferenceNo: " + LogUtil.Base64Log(conferenceNo));
            HttpRequest req = new HttpPost(mUris.getEndMeetingUrl(conferenceNo));
            req.setData(JsonUtil.toJson(new { meetingId, callUri }));
            HttpConnector.postExecute(req, httpResponse =>
            {
                RestAPIResults result = GetRestResponseStatusCode(httpResponse);
                mCallbacks.onRestEndMeeting(parseResponse<EndMeetingResponse>(httpResponse, result), result);
            });
        }
    }
}
