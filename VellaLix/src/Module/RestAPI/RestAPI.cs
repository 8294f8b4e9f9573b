/*
 * Wraps a set of server REST calls: each public method builds a URI from mUris, wraps it in an
 * HttpGet, HttpPut or HttpPost, and hands it to HttpConnector.postExecute together with a handler
 * that runs when the reply arrives. Most handlers classify the reply with
 * GetRestResponseStatusCode, then decode the body as UTF-8 and turn the JSON into an object with
 * JsonUtil only when the result is NoError and data is present. They pass that object, or null,
 * plus the result to a method on mCallbacks. The connection-test path loops: a probe reply either
 * sends a report or starts the probe again, and the report PUT resends itself on failure. State
 * shared with the rest of the class includes mUris.userid, mProvision.id, mConnectTestSeq and the
 * contact-version records in mDbMgr.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Net.NetworkInformation;
using VellaLix.Utils;
using VellaLix.Utils.http;
using VellaLix.Utils.Common;
using VellaLix.Module.DataCenter;
using VellaLix.Service.Types;

namespace VellaLix.Module.RestAPI
{
	public partial class RestAPI
	{
		/// <summary>
		/// Turns one connection-test probe reply into a one-entry report. It returns without
		/// reporting when the callback data is missing or the probed address is not in the server
		/// config's connectionTest list. Otherwise it either sends the report or restarts the
		/// probe.
		/// </summary>
		private void handleConnectTestResponse(HttpResponse httpResponse)
		{
			log.Info("<--connectTestResponse-->");
			// The as cast yields null for callback data of any other type, so the guard below also
			// stops replies that carried unrelated data.
			ConnectTestCallBackData respCallbackData = httpResponse.RespCallbackData as ConnectTestCallBackData;
			if (respCallbackData == null)
			{
				log.Warn("connectTestResponse : RespCallbackData is null.");
				return;
			}

			// pre declaration
			ConnectTestResultReport reportResult = new ConnectTestResultReport {
				sequence = respCallbackData.sequence,
				type = mUris.deviceType(),
				test = new ConnectTestResultReport.testResult[1]
			};
			// The report holds exactly one test entry, prefilled as FAILURE with an empty reason.
			// Every later step reads and writes test[0], and only an exact body match turns it to
			// OK.
			ConnectTestResultReport.testResult testInfo = new ConnectTestResultReport.testResult();
			reportResult.test[0] = testInfo;
			reportResult.test[0].addr = respCallbackData.testTarget.addr;
			reportResult.test[0].result = "FAILURE";
			reportResult.test[0].reason = string.Empty;

			//
			RestAPIResults responseResult = GetRestResponseStatusCode(httpResponse);
			// The config entry is kept, not just checked, because its expected text is compared
			// below and its accessoriesParse is cleared after a final report.
			connectionTestInfo httpsTestInfo = null;
			// Linear search by exact string equality on addr. The first match wins, so a later
			// duplicate address in the config is never used.
			foreach(connectionTestInfo tmpInfo in mUris.mServerCofig.connectionTest)
			{
				if(tmpInfo.addr == reportResult.test[0].addr)
				{
					httpsTestInfo=tmpInfo;
					break;
				}
			}

			if (httpsTestInfo == null) {
				log.Info("connectTestResponse, can't find test url: " + reportResult.test[0].addr);
				return;
			}

			// set value
			if (responseResult == RestAPIResults.NoError && httpResponse != null) {
				if (httpResponse.hasData()) {
					string strResponse = Encoding.UTF8.GetString (httpResponse.Data);
					log.Info ("connectTestResponse, responsestr: " + strResponse + ", test.result: " + httpsTestInfo.test.result);
					// The comparison is ordinal and case-sensitive on the whole decoded body, with
					// no trimming. A reply of "ok\n" against an expected "ok" is therefore
					// reported as UNPARSABLE_RESPONSE.
					if (strResponse == httpsTestInfo.test.result)
						reportResult.test[0].result = "OK";
					else
						reportResult.test[0].reason = "UNPARSABLE_RESPONSE";
				} else {
					reportResult.test[0].reason = "UNPARSABLE_RESPONSE";
				}
			} else if (responseResult == RestAPIResults.NoResponse) {
				reportResult.test[0].reason = "TIMEOUT";
			} else {
				reportResult.test[0].reason = "UNREACHABLE";
			}

			// reportResult
			if ((reportResult.test[0].result == "OK") || (respCallbackData.testTarget.accessoriesParse.retry_count <= 0) ) {
				ConnectTestReportCallBackData callbackData = new ConnectTestReportCallBackData ();
				callbackData.reportResult = reportResult;
				// Each report starts at retry 0; handleConnectTestReportResponse raises it on
				// every resend.
				callbackData.retry = 0;
				sendConnectTestReport (callbackData);
				// Only a final report clears accessoriesParse on the config entry; the restart
				// branch leaves it in place.
				httpsTestInfo.accessoriesParse = null;
			} else {
				// Reached only when the first condition failed, which means result is not OK and
				// retry_count is above zero, so this check holds whenever it runs.
				if((respCallbackData.testTarget.accessoriesParse.retry_count > 0) && (reportResult.test[0].result != "OK"))
				{
					connectTestStart(respCallbackData);
				}
			}
		}

		/// <summary>
		/// Only reportResult is serialized as the PUT body. The whole callback data object,
		/// including its retry count, rides on the request so the response handler can resend the
		/// same object.
		/// </summary>
		void sendConnectTestReport(ConnectTestReportCallBackData reportResultData)
		{
			log.Info("reportResult, test url: " + reportResultData.reportResult.test[0].addr + ", result: " + reportResultData.reportResult.test[0].result);
			
			Uri uri = mUris.getConnectTestReportUrl();
			HttpPut req = new HttpPut(uri);
			req.RespCallbackData = reportResultData;
			req.setData(JsonUtil.toJson(reportResultData.reportResult));
			HttpConnector.postExecute (req, handleConnectTestReportResponse);
		}

		/// <summary>
		/// Resends a failed report with the same callback data object. Trace: the first send has
		/// retry 0, and failures raise it to 1, 2, 3 and 4 with a resend each time. A failure at
		/// retry 4 is no longer at most 3, so at most five sends happen. mCallbacks hears the
		/// result only on success or after that last failure.
		/// </summary>
		void handleConnectTestReportResponse(HttpResponse httpResponse) {
			if (httpResponse == null || (httpResponse.RespCallbackData as ConnectTestReportCallBackData) == null) {
				log.Warn("handleConnectTestReportResponse : httpResponse or RespCallbackData is null.");
				return;
			}

			RestAPIResults responseResult = GetRestResponseStatusCode(httpResponse);
			log.Info ("<--handleConnectTestReportResponse, result: " + responseResult.ToString() + " -->");

			if (responseResult != RestAPIResults.NoError) {
				ConnectTestReportCallBackData callbackData = httpResponse.RespCallbackData as ConnectTestReportCallBackData;
				log.Info ("<--handleConnectTestReportResponse, Code : " + httpResponse.Code + ", retry: " + callbackData.retry + " -->");

				if (callbackData.retry <= 3) {
					// Both values change together: mConnectTestSeq affects reports built later,
					// while the report object is what this resend serializes.
					if (httpResponse.Code == 409) { // reset sequence in case that server is waiting for sn ~ 0
						mConnectTestSeq = 0;
						callbackData.reportResult.sequence = 0;
					}

					callbackData.retry++;
					sendConnectTestReport (callbackData);
					return;
				}
			}

			mCallbacks.onRestReportConnectionTestResponse (responseResult);
		}

		/// <summary>
		/// Asks the server for the user's number; handleGalvelioNumberResponse stores it.
		/// </summary>
		public void getGalvelioNumber()
		{
			log.Info ("<--get galvelio number-->");
			Uri uri = mUris.getGalvelioNumber();
			HttpGet req = new HttpGet(uri);		
			HttpConnector.postExecute (req, handleGalvelioNumberResponse);
		}

		/// <summary>
		/// On success the body is parsed as an int into mUris.userid and kept as the raw string in
		/// mProvision.id. int.Parse throws on a non-numeric body or one outside the Int32 range,
		/// and in that case mProvision.id is not updated. The callback gets an empty string when
		/// the request fails.
		/// </summary>
		void handleGalvelioNumberResponse(HttpResponse httpResponse)
		{
			RestAPIResults responseResult = GetRestResponseStatusCode(httpResponse);

			string result = string.Empty;
			if (responseResult == RestAPIResults.NoError && httpResponse.hasData()) {
				result = Encoding.UTF8.GetString (httpResponse.Data);
				mUris.userid = int.Parse (result);
				mProvision.id = result;
			}

			mCallbacks.onRestNemoNumberChanged(result, responseResult);
		}

		public void getDeviceList()
		{
			log.Info ("<--get device list-->");
			Uri uri = mUris.getDevicesList();
			HttpGet req = new HttpGet(uri);		
			HttpConnector.postExecute (req, handleDeviceListResponse);
		}

		/// <summary>
		/// Passes a null list to the callback when the request fails or the body is empty.
		/// </summary>
		void handleDeviceListResponse(HttpResponse httpResponse)
		{
			RestAPIResults responseResult = GetRestResponseStatusCode(httpResponse);

			List<UserDevice> result = null;
			if (responseResult == RestAPIResults.NoError && httpResponse.hasData()) {
				string tmp = Encoding.UTF8.GetString (httpResponse.Data);
				result = JsonUtil.toObject (tmp, typeof(List<UserDevice>)) as List<UserDevice>;
			}

			mCallbacks.onRestUserDeviceListChanged(result, responseResult);
		}

		/// <summary>
		/// Shares handleCallUrlInfo with sdkGetCallUrlInfo, so its answer arrives as a NORMAL
		/// call-url-info callback that callers cannot tell apart from the SDK lookup.
		/// </summary>
		public void getUserIdCallUrlInfo(string userId)
		{
			log.Info ("<--getUserIdCallUrlInfo--> userId :" + userId);
			Uri uri = mUris.getCallUriInfoWithUserId(userId);
			HttpGet req = new HttpGet(uri);		
			HttpConnector.postExecute (req, handleCallUrlInfo);
		}

		/// <summary>
		/// handleShareConferenceInfo passes only the parsed object, with no status, so a failed
		/// request reaches the callback as null.
		/// </summary>
		public void getShareConferenceInfo(string mConferenceNumber)
		{
			log.Info ("<--getShareConferenceInfo--> ConferenceNumber :" + mConferenceNumber);
			Uri uri = mUris.getShareConference(mConferenceNumber);
			HttpGet req = new HttpGet(uri);		
			HttpConnector.postExecute (req, handleShareConferenceInfo);
		}

		/// <summary>
		/// Two-step check. It first looks up the number's call URL info, and any failure there, or
		/// a deviceType other than "CONFNO", answers false without a second request. A null parsed
		/// object also answers false, because ?. yields null. Otherwise it sends a GET for the
		/// returned callUrl and answers true exactly when that reply is NoError; the second body is
		/// not read.
		/// </summary>
		public void CheckCusClientAnonymousCall(string callNumber, Action<bool> resultAction)
		{
			log.Info($"CheckCusClientAnonymousCall, callNumber:{callNumber}");
			Uri uri = mUris.getCallUriInfo(callNumber, string.Empty);
			HttpGet req = new HttpGet(uri);
			HttpConnector.postExecute(req, infoResponse =>
			{
				RestAPIResults infoResult = GetRestResponseStatusCode(infoResponse);
				if (infoResult == RestAPIResults.NoError && infoResponse.hasData())
				{
					string infoRespStr = Encoding.UTF8.GetString(infoResponse.Data);
					log.Info($"CheckCusClientAnonymousCall, get call url info:{LogUtil.Base64Log(infoRespStr)}");
					CallUrlInfoResponse infoResp = JsonUtil.toObject(infoRespStr, typeof(CallUrlInfoResponse)) as CallUrlInfoResponse;
					if (infoResp?.deviceType != "CONFNO")
					{
						resultAction?.Invoke(false);
						return;
					}

					Uri uriAllow = mUris.GetCheckAllowAnonymousCall(infoResp?.callUrl);
					HttpGet reqAllow = new HttpGet(uriAllow);
					HttpConnector.postExecute(reqAllow, response =>
					{
						RestAPIResults resultAllow = GetRestResponseStatusCode(response);
						log.Info($"CheckCusClientAnonymousCall,check result:{resultAllow}");
						resultAction?.Invoke(resultAllow == RestAPIResults.NoError);
					});
				}
				else
				{
					resultAction?.Invoke(false);
				}
			});
		}

		/// <summary>
		/// isConfReplace picks the handler for the same incoming-call URI. True reports the result
		/// as NORMAL and false as INCOMING through onRestCallUrlInfo.
		/// </summary>
		public void getIncomingCallUrlInfo(string callUrl,bool isConfReplace)
		{
			log.Info ("<--getIncomingCallUrlInfo--> callUrl :" + callUrl);
			Uri uri = mUris.getIncomingCallUriInfo(callUrl);
			HttpGet req = new HttpGet(uri);	

			if(isConfReplace)
				HttpConnector.postExecute (req, handleReplaceIncomingCallUrlInfo);
			else 
				HttpConnector.postExecute (req, handleIncomingCallUrlInfo);
		}

		/// <summary>
		/// Uses the same incoming-call URI as getIncomingCallUrlInfo but routes the result to
		/// onRestMeetingUserUrlInfo instead.
		/// </summary>
		public void getMeetingUserUrlInfo(string callUrl)
		{
			log.Info ("<--getMeetingUserUrlInfo--> callUrl :" + callUrl);
			Uri uri = mUris.getIncomingCallUriInfo(callUrl);
			HttpGet req = new HttpGet(uri);	
			HttpConnector.postExecute (req, handleMeetingUserUrlInfo);
		}

		void handleMeetingUserUrlInfo(HttpResponse httpResponse)
		{
			RestAPIResults responseResult = GetRestResponseStatusCode(httpResponse);

			CallUrlInfoResponse result = null;
			if (responseResult == RestAPIResults.NoError && httpResponse.hasData()) {
				string tmp = Encoding.UTF8.GetString (httpResponse.Data);
				log.Info ("<--get call url info --> buf :" + LogUtil.Base64Log(tmp));
				result = JsonUtil.toObject (tmp, typeof(CallUrlInfoResponse)) as CallUrlInfoResponse;
			}

			mCallbacks.onRestMeetingUserUrlInfo(result, responseResult);
		}

		void handleReplaceIncomingCallUrlInfo(HttpResponse httpResponse)
		{
			RestAPIResults responseResult = GetRestResponseStatusCode(httpResponse);

			CallUrlInfoResponse result = null;
			if (responseResult == RestAPIResults.NoError && httpResponse.hasData()) {
				string tmp = Encoding.UTF8.GetString (httpResponse.Data);
				log.Info ("<--get call url info --> buf :" + LogUtil.Base64Log(tmp));
				result = JsonUtil.toObject (tmp, typeof(CallUrlInfoResponse)) as CallUrlInfoResponse;
			}

			mCallbacks.onRestCallUrlInfo (CallInfoType.NORMAL,result, responseResult);
		}

		void handleIncomingCallUrlInfo(HttpResponse httpResponse)
		{
			RestAPIResults responseResult = GetRestResponseStatusCode(httpResponse);

			CallUrlInfoResponse result = null;
			if (responseResult == RestAPIResults.NoError && httpResponse.hasData()) {
				string tmp = Encoding.UTF8.GetString (httpResponse.Data);
				log.Info ("<--get call url info --> buf :" + LogUtil.Base64Log(tmp));
				result = JsonUtil.toObject (tmp, typeof(CallUrlInfoResponse)) as CallUrlInfoResponse;
			}

			mCallbacks.onRestCallUrlInfo (CallInfoType.INCOMING,result, responseResult);
		}

		/// <summary>
		/// URL-encodes the number as UTF-8 before building the URI; HttpUtility.UrlEncode turns a
		/// space into "+" and non-ASCII characters into %XX byte escapes. The optional action runs
		/// first, and onRestCallUrlInfo NORMAL fires afterwards in every case, so passing an action
		/// does not suppress the general callback.
		/// </summary>
		public void getCallUrlInfo(string number, Action<RestAPIResults, CallUrlInfoResponse> action = null)
		{	
			string encodeNumber = System.Web.HttpUtility.UrlEncode(number, Encoding.GetEncoding("UTF-8"));
			log.Info("<--get call url info --> number : " + LogUtil.Base64Log(number) + ", encodeNumber:" + encodeNumber);
			Uri uri = mUris.getCallUriInfo(encodeNumber, "");
			HttpGet req = new HttpGet (uri);
			HttpConnector.postExecute (req, response=> 
			{
				RestAPIResults result = GetRestResponseStatusCode (response);

				CallUrlInfoResponse callResult = null;
				if (result == RestAPIResults.NoError && response.hasData ()) {
					string tmp = Encoding.UTF8.GetString (response.Data);
					log.Info ("<--get call url info --> buf :" + LogUtil.Base64Log(tmp));
					callResult = JsonUtil.toObject (tmp, typeof(CallUrlInfoResponse)) as CallUrlInfoResponse;
				}
		        // Gets null for callResult on any non-NoError result or empty body, with result
		        // telling which.
		        action?.Invoke(result, callResult);
				mCallbacks.onRestCallUrlInfo (CallInfoType.NORMAL, callResult, result);
			});
		}

		/// <summary>
		/// Builds the URI with the SDK variant of the call-info builder but reports through the
		/// shared handleCallUrlInfo.
		/// </summary>
		public void sdkGetCallUrlInfo(string number)
		{
			log.Info ("<--getSDKCallUriInfo--> number :" + number);
			Uri uri = mUris.getSDKCallUriInfo(number, "");
			HttpGet req = new HttpGet(uri);	
			HttpConnector.postExecute (req, handleCallUrlInfo);
		}

		void handleCallUrlInfo(HttpResponse httpResponse)
		{
			RestAPIResults responseResult = GetRestResponseStatusCode(httpResponse);

			CallUrlInfoResponse result = null;
			if (responseResult == RestAPIResults.NoError && httpResponse.hasData()) {
				string tmp = Encoding.UTF8.GetString (httpResponse.Data);
				log.Info ("<--get call url info --> buf :" + LogUtil.Base64Log(tmp));
				result = JsonUtil.toObject (tmp, typeof(CallUrlInfoResponse)) as CallUrlInfoResponse;
			}

			mCallbacks.onRestCallUrlInfo (CallInfoType.NORMAL,result, responseResult);
		}

		/// <summary>
		/// Passes the number to the URI builder as given. The reply is tagged PAIRQUERY, which lets
		/// receivers tell it apart from ordinary lookups.
		/// </summary>
		public void getCallUrlInfoFromPairDev(string number)
		{
			log.Info ("<--get call url info from pair dev--> number :" + LogUtil.Base64Log(number));
			Uri uri = mUris.getCallUriInfo(number, "");
			HttpGet req = new HttpGet(uri);
			HttpConnector.postExecute (req, handleCallUrlInfoFromPairDev);
		}

		void handleCallUrlInfoFromPairDev(HttpResponse httpResponse)
		{
			RestAPIResults responseResult = GetRestResponseStatusCode(httpResponse);

			CallUrlInfoResponse result = null;
			if (responseResult == RestAPIResults.NoError && httpResponse.hasData()) {
				string tmp = Encoding.UTF8.GetString (httpResponse.Data);
				log.Info ("<--get call url info from pair dev--> buf :" + LogUtil.Base64Log(tmp));
				result = JsonUtil.toObject (tmp, typeof(CallUrlInfoResponse)) as CallUrlInfoResponse;
			}

			mCallbacks.onRestCallUrlInfo (CallInfoType.PAIRQUERY, result, responseResult);
		}

		void handleShareConferenceInfo(HttpResponse httpResponse)
		{
			RestAPIResults responseResult = GetRestResponseStatusCode(httpResponse);

			ShareConferenceInfoResponse result = null;
			if (responseResult == RestAPIResults.NoError && httpResponse.hasData()) {
				string tmp = Encoding.UTF8.GetString (httpResponse.Data);
				// Unlike the call-url handlers, the body is logged as is rather than through
				// LogUtil.Base64Log.
				log.Info ("<--get shareConference info --> buf :" + tmp);
				result = JsonUtil.toObject (tmp, typeof(ShareConferenceInfoResponse)) as ShareConferenceInfoResponse;
			}

			mCallbacks.onRestShareConferenceInfo (result);
		}

		public void validateCalleePassword(string number, string password)
		{
			log.Info ("<--validate callee password-->, number=" + number);
			Uri uri = mUris.getValidatePwd();

			// The JSON is put together by string concatenation; the number and password go in as
			// JSON strings, quoted and escaped.
			string job = "{\"number\":" + JsonUtil.toJson(number) + ", " + "\"passwd\":" + JsonUtil.toJson(password) + "}";
			HttpRequest req = new HttpPut (uri);
			req.setData (job);
			HttpConnector.postExecute (req, handleValidatePWResponse);
		}

		/// <summary>
		/// Only the status reaches onRestValidatePasswordResult; any body in the reply is not read.
		/// </summary>
		void handleValidatePWResponse(HttpResponse httpResponse)
		{
			RestAPIResults result = GetRestResponseStatusCode (httpResponse);
			mCallbacks.onRestValidatePasswordResult (result);
		}

		public void getCloudMeetingShareCnt()
		{
		}

		/// <summary>
		/// uid defaults to -1, and both branches call getCloudMettingRoomsList with the value uid
		/// holds, so the URI is the same as passing uid directly.
		/// </summary>
		public void getCloudMeetingList(int uid = -1)
		{
			log.Info("<--get cloud meeting list-->");
			Uri uri;
			if (uid == -1) {
				// default
				uri = mUris.getCloudMettingRoomsList(-1);
			} else {
				// specific
				uri = mUris.getCloudMettingRoomsList(uid);
			}
			HttpGet req = new HttpGet(uri);
			HttpConnector.postExecute (req, handleCloudMeetingList);
		}

		/// <summary>
		/// Expects a JSON array of rooms; a failed request or empty body gives the callback null.
		/// </summary>
		void handleCloudMeetingList(HttpResponse httpResponse)
		{
			RestAPIResults responseResult = GetRestResponseStatusCode(httpResponse);

			List<CloudMeetingRoom> result = null;
			if (responseResult == RestAPIResults.NoError && httpResponse.hasData()) {
				string tmp = Encoding.UTF8.GetString (httpResponse.Data);
				log.Info ("handleCloudMeetingList:" + LogUtil.Base64Log(tmp));
				result = JsonUtil.toObject (tmp, typeof(List<CloudMeetingRoom>)) as List<CloudMeetingRoom>;
			}

			mCallbacks.onRestCloudMeetingListChanged (result, responseResult);
		}

		public void getCloudMeetingConfig(string cloudMeetingNumber)
		{
			log.Info("<--get cloud meeting config--> cloudMeetingNumber: " + cloudMeetingNumber);

			Uri uri = mUris.getCloudMettingRoomConfig(cloudMeetingNumber);
			HttpGet req = new HttpGet(uri);
			HttpConnector.postExecute (req, handleCloudMeetingConfigResponse);
		}

		/// <summary>
		/// Parses a single CloudMeetingRoom; the callback receives null on failure together with
		/// the status.
		/// </summary>
		void handleCloudMeetingConfigResponse(HttpResponse httpResponse)
		{
			RestAPIResults responseResult = GetRestResponseStatusCode(httpResponse);

			CloudMeetingRoom result = null;
			if (responseResult == RestAPIResults.NoError && httpResponse.hasData()) {
				string tmp = Encoding.UTF8.GetString (httpResponse.Data);
				log.Info ("<--get cloud meeting config --> buf :" + LogUtil.Base64Log(tmp));
				result = JsonUtil.toObject (tmp, typeof(CloudMeetingRoom)) as CloudMeetingRoom;
			}

			mCallbacks.onRestCloudMeetingConfigResult (result, responseResult);
		}

		public void getErrorCodePath()
		{
			log.Info("<--get ErrorCode Path-->");
			Uri uri = mUris.getErrorCodeUrl();
			HttpGet req = new HttpGet(uri);
			HttpConnector.postExecute (req, handleErroCodePathResponse);
		}

		/// <summary>
		/// On a parsed reply, hands link and version to the ErrorCode singleton to download the
		/// error-code file. No callback is raised, so a failed request leaves callers unaware.
		/// </summary>
		private void handleErroCodePathResponse(HttpResponse httpResponse)
		{
			RestAPIResults responseResult = GetRestResponseStatusCode(httpResponse);
			if (responseResult == RestAPIResults.NoError && httpResponse.hasData()) {
				string tmp = Encoding.UTF8.GetString (httpResponse.Data);
				log.Info ("handleErroCodePathResponse Data:" + LogUtil.Base64Log(tmp));
				ErrorCodeResource result = JsonUtil.toObject (tmp, typeof(ErrorCodeResource)) as ErrorCodeResource;
				if (result != null)
					ErrorCode.GetInstance().DownloadErrorCodeFile(result.link, result.version);
            }
		}

		public void getCircleOfGalvelio(string galvelioId)
		{
			log.Info("<--get circle--> galvelio id: " + galvelioId);
			Uri uri = mUris.getCircleOfGalvelio(galvelioId);
			HttpGet req = new HttpGet(uri);
			HttpConnector.postExecute (req, handleCirCleGalvelioResponse);
		}

		/// <summary>
		/// Only the status is logged here; nothing is passed to mCallbacks.
		/// </summary>
		private void handleCirCleGalvelioResponse(HttpResponse httpResponse)
		{
			RestAPIResults responseResult = GetRestResponseStatusCode(httpResponse);
			if (responseResult == RestAPIResults.NoError && httpResponse.hasData())
			{
				string tmp = Encoding.UTF8.GetString(httpResponse.Data);
				ServerConfigResponse result = JsonUtil.toObject(tmp, typeof(ServerConfigResponse)) as ServerConfigResponse;
			}
			log.Info("handleCirCleGalvelioResponse res: " + responseResult);
		}

		/// <summary>
		/// The version query combines the given platform with mGalvelioRoomSn.
		/// </summary>
		public void getLatestVersion(string platform)
		{
			log.Info("<--get lastest version-->");
			Uri uri = mUris.getVersion(platform,mGalvelioRoomSn);
			HttpGet req = new HttpGet(uri);
			HttpConnector.postExecute (req, handleSWVersionResponse);
		}

		/// <summary>
		/// Passes a null VersionResponse to onRestUpgradeEvent when the request fails or the body
		/// is empty.
		/// </summary>
		private void handleSWVersionResponse(HttpResponse httpResponse)
		{
			RestAPIResults responseResult = GetRestResponseStatusCode(httpResponse);

			VersionResponse result = null;

			if (responseResult == RestAPIResults.NoError && httpResponse.hasData())
			{
				string tmp = Encoding.UTF8.GetString(httpResponse.Data);
				log.Info ("handleSWVersionResponse Data:" + LogUtil.Base64Log(tmp));
				result = JsonUtil.toObject(tmp, typeof(VersionResponse)) as VersionResponse;
			}

			mCallbacks.onRestUpgradeEvent(result, responseResult);
		}

		/// <summary>
		/// Sends a POST whose body is a one-element JSON array holding the stored contact version
		/// for mProvision.id, for example "[" + the version's JSON + "]".
		/// </summary>
		public void getEnterpriseContacts()
		{
			Uri uri = mUris.getEnterContactUrl();
			HttpRequest req = new HttpPost (uri);

			EnterpriseContactVersion version = mDbMgr.getContactsVersion (mProvision.id);
			string msgBody = "[" + JsonUtil.toJson (version) + "]";
			req.setData (msgBody);

			log.Info ("<--get enterprise contacts--> msgBody: " + msgBody);
			HttpConnector.postExecute (req, handleEntContResponse);
		}

		void handleEntContResponse(HttpResponse httpResponse)
		{
			RestAPIResults responseResult = GetRestResponseStatusCode(httpResponse);

			EntContResponse result = null;
			if (responseResult == RestAPIResults.NoError && httpResponse.hasData()) {
				string tmp = Encoding.UTF8.GetString (httpResponse.Data);
				result = JsonUtil.toObject (tmp, typeof(EntContResponse)) as EntContResponse;
			}

			mCallbacks.onRestEnterpriseContactsResult (result, responseResult);
		}

		/// <summary>
		/// Clears both stored contact versions and contact info whenever the version record for
		/// mProvision.id is absent or incomplete. That covers a null record, a null or empty
		/// userID, a null enterpriseId, or a vs of 0. enterpriseId is checked only for null, so an
		/// empty enterpriseId keeps the data.
		/// </summary>
		private void checkContactVersion()
		{
			EnterpriseContactVersion version = mDbMgr.getContactsVersion (mProvision.id);
			if ((version == null) || 
			    (version.userID == null) || 
			    (version.enterpriseId == null) || 
			    (version.userID == string.Empty) || version.vs==0) 
			{
				mDbMgr.clearAllEntConVer ();
				mDbMgr.clearAllEntConInfo ();
			}
		}

		public void checkRecordAuth(string conferenceNo)
		{
			log.Info ("<--checkRecordAuth--> conferenceNo: " + conferenceNo);
			Uri uri = mUris.getRecordAuthorUrl(conferenceNo);
			HttpRequest req = new HttpGet (uri);
			HttpConnector.postExecute (req, handleRecordAuthResponse);
		}

		/// <summary>
		/// Starts from a fresh RecordAuthor, so a failed request gives the callback a default
		/// object rather than null. The as cast can still give null on the success path if the
		/// parsed object is not a RecordAuthor.
		/// </summary>
		void handleRecordAuthResponse(HttpResponse httpResponse)
		{
			RestAPIResults responseResult = GetRestResponseStatusCode (httpResponse);
			log.Info ("handleRecordAuthResponse res: " + responseResult);

			RecordAuthor result = new RecordAuthor ();
			if (responseResult == RestAPIResults.NoError && httpResponse.hasData()) {
				string tmp = Encoding.UTF8.GetString (httpResponse.Data);
				log.Info ("<--check Record Auth info --> buf :" + tmp);
				result = JsonUtil.toObject (tmp, typeof(RecordAuthor)) as RecordAuthor;
			}


			mCallbacks.onRestRecordAuthResult (result, responseResult);
		}

		public void checkChargeStorage(string recordingUrl)
		{
			log.Info("<--checkChargeStorage--> recordingUrl: " + recordingUrl);
			Uri uri = mUris.getChargeStorageUrl(recordingUrl);
			HttpRequest req = new HttpGet(uri);
			HttpConnector.postExecute(req, handleChargeStorageResponse, 10);
		}

		/// <summary>
		/// Splits on the result. On success the body becomes the ChargeStorage. On an error that
		/// has a body, the body is read as a RestAPIExecptionResponse, and its developerMessage is
		/// copied into owner and the whole object into APIExecption of the default ChargeStorage.
		/// The callback always receives the object built here.
		/// </summary>
		void handleChargeStorageResponse(HttpResponse httpResponse)
		{
			RestAPIResults responseResult = GetRestResponseStatusCode(httpResponse);
			log.Info("handleChargeStorageResponse res: " + responseResult);
			ChargeStorage result = new ChargeStorage();

			if (responseResult == RestAPIResults.NoError && httpResponse.hasData())
			{
				string tmp = Encoding.UTF8.GetString(httpResponse.Data);
				result = JsonUtil.toObject(tmp, typeof(ChargeStorage)) as ChargeStorage;
			}
			else if(responseResult != RestAPIResults.NoError && httpResponse.hasData())
			{
				string data= Encoding.UTF8.GetString(httpResponse.Data);
				log.Info("get developerMessage data is: " + data);
				RestAPIExecptionResponse restExecption = JsonUtil.toObject(data, typeof(RestAPIExecptionResponse)) as RestAPIExecptionResponse;
				if (restExecption != null)
				{
					result.owner = restExecption.developerMessage;
					result.APIExecption = restExecption;
				}
			}
			mCallbacks.onRestChargeStorageResult(result, responseResult);
		}
		/// <summary>
		/// Sends a PUT whose body is a DisplayNameData holding one DisplayName field with the given
		/// name. The callback fires before any error logging, and isManualSet is passed through
		/// unchanged so receivers know how the name was set.
		/// </summary>
		public void SetDisplayName(string name,bool isManualSet = false)
		{
			log.Info("<--SetDisplayName--> name: " + name);
			Uri uri = mUris.getSetDisplayNameUserprofileUrl();
			HttpRequest req = new HttpPut(uri);
			DisplayNameData data = new DisplayNameData();
			DisplayName displayNameData = new DisplayName();
			displayNameData.value = name;
			data.fields.Add(displayNameData);
			string jdata = JsonUtil.toJson(data);
			req.setData(jdata);
			HttpConnector.postExecute(req, httpResponse =>
			{
				RestAPIResults responseResult = GetRestResponseStatusCode(httpResponse);
				mCallbacks.onRestSaveDisplayName(responseResult, isManualSet);
				log.Info("handlSetDisplayNameResponse res: " + responseResult);
				if (responseResult != RestAPIResults.NoError)
				{
					string json = Encoding.UTF8.GetString(httpResponse.Data);
					log.Info("SetDisplayName error:handlSetDisplayNameResponse data is: " + json);
				}
			});
		}

		public void handsUp(string conferenceNo)
		{
			log.Info("<--handsUp--> conferenceNo: " + conferenceNo);
			Uri uri = mUris.getHandsUpUrl(conferenceNo);
			HttpRequest req = new HttpPost(uri);
			HttpConnector.postExecute(req, handleHandsUpResponse);
		}

		/// <summary>
		/// The hands-up reply is only logged; callers receive no result.
		/// </summary>
		void handleHandsUpResponse(HttpResponse httpResponse)
		{
			RestAPIResults responseResult = GetRestResponseStatusCode(httpResponse);
			log.Info("handleHandsUpResponse res: " + responseResult);
		}

		public void handsDown(string conferenceNo)
		{
			log.Info("<--handsDown--> conferenceNo: " + conferenceNo);
			Uri uri = mUris.getHandsDownUrl(conferenceNo);
			HttpRequest req = new HttpPost(uri);
			HttpConnector.postExecute(req, handleHandsDownResponse);
		}

		/// <summary>
		/// Mirrors handleHandsUpResponse: the status is logged and nothing is passed on.
		/// </summary>
		void handleHandsDownResponse(HttpResponse httpResponse)
		{
			RestAPIResults responseResult = GetRestResponseStatusCode(httpResponse);
			log.Info("handleHandsDownResponse res: " + responseResult);
		}

		/// <summary>
		/// Sends a POST with no body to the end-speaking URI for the conference, following the same
		/// pattern as handsUp and handsDown.
		/// </summary>
		public void endSpeaking(string conferenceNo)
		{
			log.Info("<--endSpeaking--> conferenceNo: " + conferenceNo);
			Uri uri = mUris.getEndSpeakingUrl(conferenceNo);
			HttpRequest req = new HttpPost(uri);
			HttpConnector.postExecute(req, handleEndSpeakingResponse);
		}
	}
}
