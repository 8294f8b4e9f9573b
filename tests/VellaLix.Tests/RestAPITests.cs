/*
 * Checks RestAPI jobs end to end. Each test builds a RestAPI over a recording proxy and a
 * DatabaseMgr in its own temp folder, and points its URIs at a TestHttpServer whose reply function
 * decides every answer. It then runs one job and reads the server's requests and the proxy's
 * callbacks in arrival order. Reads wait up to ten seconds, so an expected request or callback
 * that never comes fails the test instead of hanging it. The connection-test and error-code tests
 * also set shared state directly: the server config on the URIs and the ErrorCode instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Newtonsoft.Json.Linq;
using VellaLix.Module.DataCenter;
using VellaLix.Module.RestAPI;
using VellaLix.Utils.Common;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VellaLix.Tests
{
    public class RestAPITests : IDisposable
    {
        /// <summary>
        /// Prefix of every REST path the server sees.
        /// </summary>
        private const string API = "/api/rest/v3";
        private const string CALL_INFO = "{\"callUrl\":\"9001@CONFNO\",\"deviceType\":\"CONFNO\",\"displayName\":\"Room 9001\"}";

        /// <summary>
        /// xUnit makes a new class instance per test, so each test has its own recorder, data
        /// folder and server.
        /// </summary>
        private readonly RecordingCallbacks mCallbacks = new RecordingCallbacks();
        /// <summary>
        /// A new folder per instance, so data stored by one test never meets another's.
        /// </summary>
        private readonly string mDataPath = Path.Combine(Path.GetTempPath(), "vellalix-tests-" + Guid.NewGuid().ToString("N"));
        private TestHttpServer mServer;
        private RestAPI mRest;

        /// <summary>
        /// Must run first in each test: it starts the server, so BaseUrl exists before the RestAPI
        /// is built and pointed at it.
        /// </summary>
        private void Start(Func<TestHttpServer.Request, (int, string)> reply)
        {
            mServer = new TestHttpServer(reply);
            mRest = new RestAPI(mCallbacks.As<IRestAPICallBacks>(), new DatabaseMgr(mDataPath));
            mRest.getRestUris().setServerAddress(mServer.BaseUrl);
        }

        /// <summary>
        /// Called by xUnit after each test; closing the server stops its thread, and the data
        /// folder is removed with its contents.
        /// </summary>
        public void Dispose()
        {
            mServer?.Dispose();
            if (Directory.Exists(mDataPath))
            {
                Directory.Delete(mDataPath, true);
            }
        }

        // Joining a meeting: the number is looked up (URL-encoded, signed), the caller's action and the NORMAL
        // callback both get the parsed reply.
        [Fact]
        public void GetCallUrlInfo_HandsTheParsedReplyToTheActionAndTheCallback()
        {
            Start(r => (200, CALL_INFO));
            RestAPIResults actionResult = RestAPIResults.RequestFailed;
            CallUrlInfoResponse actionInfo = null;
            ManualResetEvent acted = new ManualResetEvent(false);

            // The number has a plus and a space; a plus in a query decodes as a space, so reading
            // back "+86 9001" shows the job percent-encoded it.
            mRest.getCallUrlInfo("+86 9001", (result, info) => { actionResult = result; actionInfo = info; acted.Set(); });

            TestHttpServer.Request request = mServer.Next();
            Assert.Equal("GET", request.Method);
            Assert.Equal(API + "/callUrlInfo", request.Path);
            Assert.Equal("+86 9001", request.Query["callNumber"]);
            // Only that a signature is present is checked, not its value.
            Assert.False(string.IsNullOrEmpty(request.Query["sign"]));
            object[] call = mCallbacks.Next("onRestCallUrlInfo");
            // Checked without waiting: the action must have run by the time the callback was read.
            Assert.True(acted.WaitOne(0));
            Assert.Equal(RestAPIResults.NoError, actionResult);
            Assert.Equal("9001@CONFNO", actionInfo.callUrl);
            Assert.Equal(CallInfoType.NORMAL, call[0]);
            Assert.Equal("Room 9001", ((CallUrlInfoResponse)call[1]).displayName);
            Assert.Equal(RestAPIResults.NoError, call[2]);
        }

        /// <summary>
        /// Rows are label, expected path and expected callback type. The (replace) row passes true
        /// and expects NORMAL in place of INCOMING. The null row means the onRestMeetingUserUrlInfo
        /// callback, which carries no type, so its info and result sit one argument earlier.
        /// </summary>
        public static IEnumerable<object[]> CallUrlLookups()
        {
            yield return new object[] { "sdkGetCallUrlInfo", "/sdk/callUrlInfo", CallInfoType.NORMAL };
            yield return new object[] { "getUserIdCallUrlInfo", "/callUrlInfo/user", CallInfoType.NORMAL };
            yield return new object[] { "getIncomingCallUrlInfo", "/callUrlInfo/incoming", CallInfoType.INCOMING };
            yield return new object[] { "getIncomingCallUrlInfo(replace)", "/callUrlInfo/incoming", CallInfoType.NORMAL };
            yield return new object[] { "getCallUrlInfoFromPairDev", "/callUrlInfo", CallInfoType.PAIRQUERY };
            yield return new object[] { "getMeetingUserUrlInfo", "/callUrlInfo/incoming", null };
        }

        // The other call-URL lookups: each reaches its URL and hands the parsed reply on under its own type.
        [Theory]
        [MemberData(nameof(CallUrlLookups))]
        public void CallUrlLookups_HandTheParsedReplyOn(string job, string path, CallInfoType? type)
        {
            Start(r => (200, CALL_INFO));
            switch (job)
            {
                case "sdkGetCallUrlInfo": mRest.sdkGetCallUrlInfo("9001"); break;
                case "getUserIdCallUrlInfo": mRest.getUserIdCallUrlInfo("42"); break;
                case "getIncomingCallUrlInfo": mRest.getIncomingCallUrlInfo("9001@CONFNO", false); break;
                case "getIncomingCallUrlInfo(replace)": mRest.getIncomingCallUrlInfo("9001@CONFNO", true); break;
                case "getCallUrlInfoFromPairDev": mRest.getCallUrlInfoFromPairDev("9001"); break;
                case "getMeetingUserUrlInfo": mRest.getMeetingUserUrlInfo("9001@CONFNO"); break;
            }

            Assert.Equal(API + path, mServer.Next().Path);
            if (type == null)
            {
                object[] call = mCallbacks.Next("onRestMeetingUserUrlInfo");
                Assert.Equal("9001@CONFNO", ((CallUrlInfoResponse)call[0]).callUrl);
                Assert.Equal(RestAPIResults.NoError, call[1]);
            }
            else
            {
                object[] call = mCallbacks.Next("onRestCallUrlInfo");
                Assert.Equal(type, call[0]);
                Assert.Equal("9001@CONFNO", ((CallUrlInfoResponse)call[1]).callUrl);
                Assert.Equal(RestAPIResults.NoError, call[2]);
            }
        }

        // A failure status gives no info and RequestFailed; a server that does not answer gives NoResponse.
        [Theory]
        [InlineData(404, RestAPIResults.RequestFailed)]
        [InlineData(0, RestAPIResults.NoResponse)]
        public void GetCallUrlInfo_OnAFailure_ReportsNoInfo(int status, RestAPIResults expected)
        {
            // Both rows reply 404 with an error body, yet the info handed on must be null.
            Start(r => (status, "{\"errorCode\":404}"));
            if (status == 0)
            {
                // For the no-response row the server keeps running, but the API is sent to another
                // free port where nothing listens, so the connection fails.
                mRest.getRestUris().setServerAddress("http://127.0.0.1:" + TestHttpServer.FreePort());
            }
            // Starts at NoError, which neither row expects, so only the action's own write can
            // make the last assertion pass.
            RestAPIResults actionResult = RestAPIResults.NoError;

            mRest.getCallUrlInfo("9001", (result, info) => actionResult = result);

            object[] call = mCallbacks.Next("onRestCallUrlInfo");
            Assert.Null(call[1]);
            Assert.Equal(expected, call[2]);
            Assert.Equal(expected, actionResult);
        }

        // Only a CONFNO number goes on to the anonymous-call check; its answer decides.
        [Theory]
        [InlineData("CONFNO", true, 2)]
        [InlineData("SOFT", false, 1)]
        public void CheckCusClientAnonymousCall_AllowsOnlyAllowedMeetingNumbers(string deviceType, bool allowed, int requests)
        {
            // The lookup and the anonymous-call check both get this same 200 body; only the
            // deviceType changes per row.
            Start(r => (200, "{\"callUrl\":\"9001@CONFNO\",\"deviceType\":\"" + deviceType + "\"}"));
            bool? result = null;
            ManualResetEvent done = new ManualResetEvent(false);

            mRest.CheckCusClientAnonymousCall("9001", allow => { result = allow; done.Set(); });

            // The decision comes back through the delegate, so the test waits on that event.
            Assert.True(done.WaitOne(10000));
            Assert.Equal(allowed, result);
            Assert.Equal(API + "/callUrlInfo", mServer.Next().Path);
            if (requests == 2)
            {
                TestHttpServer.Request check = mServer.Next();
                Assert.Equal(API + "/callUrlInfo/anonymousCall", check.Path);
                Assert.Equal("9001@CONFNO", check.Query["callUrl"]);
            }
            // No further request within 200 ms; for SOFT this shows the anonymous-call check was
            // never sent.
            Assert.False(mServer.HasMore(200));
        }

        /// <summary>
        /// The reply function answers /probe with the text the connection test expects, so the
        /// probe passes. Every other request is taken as a report: it is parsed as JSON, added to
        /// reports, and answered by report with its 1-based count.
        /// </summary>
        private void StartConnectTest(Func<int, (int, string)> report, List<JObject> reports)
        {
            Start(r =>
            {
                if (r.Path == "/probe")
                {
                    return (200, "probe-ok");
                }
                reports.Add(JObject.Parse(r.Body));
                return report(reports.Count);
            });
            // The server config is set directly rather than fetched, with one probe entry pointing
            // at this server.
            mRest.getRestUris().mServerCofig = new ServerConfigResponse
            {
                connectionTest = new List<connectionTestInfo>
                {
                    new connectionTestInfo
                    {
                        addr = mServer.BaseUrl + "/probe",
                        test = new connectionTestInfo.testInfo { result = "probe-ok" },
                        accessories = "{\"retry_count\":1}"
                    }
                }
            };
        }

        // A failing report is sent five times in all; only then does the callback get the error, once.
        [Fact]
        public void ConnectTestReport_IsResentFourTimesThenReportsTheFailure()
        {
            List<JObject> reports = new List<JObject>();
            // Every report gets a 500, so each send fails.
            StartConnectTest(n => (500, string.Empty), reports);

            mRest.startConnectTest();

            Assert.Equal(RestAPIResults.RequestFailed, mCallbacks.Next("onRestReportConnectionTestResponse")[0]);
            // No second callback within 300 ms: the failure is reported once.
            Assert.False(mCallbacks.HasMore(300));
            // Five reports: the first send and four resends.
            Assert.Equal(5, reports.Count);
            // Each report carries the probe's outcome as OK, with its address.
            Assert.Equal("OK", (string)reports[0]["test"][0]["result"]);
            Assert.Equal(mServer.BaseUrl + "/probe", (string)reports[0]["test"][0]["addr"]);
        }

        // A 409 restarts the sequence at zero for the resent report and for the next test.
        [Fact]
        public void ConnectTestReport_409ResetsTheSequence()
        {
            List<JObject> reports = new List<JObject>();
            // Worked trace: report 1 gets 200 and has sequence 0. In the second test, report 2 has
            // sequence 1 and gets 409; it is resent as report 3 with sequence 0 and gets 200. The
            // third test's report 4 then goes out with sequence 0.
            StartConnectTest(n => n == 2 ? (409, string.Empty) : (200, string.Empty), reports);

            mRest.startConnectTest();
            Assert.Equal(RestAPIResults.NoError, mCallbacks.Next("onRestReportConnectionTestResponse")[0]);
            mRest.startConnectTest();
            Assert.Equal(RestAPIResults.NoError, mCallbacks.Next("onRestReportConnectionTestResponse")[0]);
            mRest.startConnectTest();
            Assert.Equal(RestAPIResults.NoError, mCallbacks.Next("onRestReportConnectionTestResponse")[0]);

            Assert.Equal(new[] { 0, 1, 0, 0 }, reports.ConvertAll(r => (int)r["sequence"]).ToArray());
        }

        // A refused recording check hands on the server's error: its code and message.
        [Fact]
        public void CheckChargeStorage_OnAnErrorStatus_HandsOnTheErrorBody()
        {
            // The 403 body carries an error code and a developer message; the assertions show the
            // message ends up as owner and the code in APIExecption.
            Start(r => (403, "{\"errorCode\":639,\"developerMessage\":\"Alice\"}"));

            mRest.checkChargeStorage("rec://9001");

            // The recording URL reaches the server as a query value and reads back unchanged.
            Assert.Equal("rec://9001", mServer.Next().Query["recordingUrl"]);
            object[] call = mCallbacks.Next("onRestChargeStorageResult");
            ChargeStorage storage = (ChargeStorage)call[0];
            Assert.Equal(RestAPIResults.RequestFailed, call[1]);
            Assert.Equal("Alice", storage.owner);
            Assert.Equal(639, storage.APIExecption.errorCode);
            // A refused check leaves available false.
            Assert.False(storage.available);
        }

        // A refusal with no body still reaches the callback, with no owner.
        [Fact]
        public void CheckChargeStorage_OnAnErrorStatusWithNoBody_StillReports()
        {
            // A 500 with an empty body: only a non-NoError result and a null owner are required,
            // so any failure result passes.
            Start(r => (500, string.Empty));

            mRest.checkChargeStorage("rec://9001");

            object[] call = mCallbacks.Next("onRestChargeStorageResult");
            Assert.NotEqual(RestAPIResults.NoError, call[1]);
            Assert.Null(((ChargeStorage)call[0]).owner);
        }

        // A meeting password with a quote and a backslash is sent as itself, in valid JSON.
        [Fact]
        public void ValidateCalleePassword_SendsAQuoteInThePasswordAsItIs()
        {
            Start(r => (200, string.Empty));

            // The password holds a quote and a backslash; if either went out unescaped,
            // JObject.Parse below would throw or read a different value.
            mRest.validateCalleePassword("9001", "a\"b\\c");

            JObject body = JObject.Parse(mServer.Next().Body);
            Assert.Equal("9001", (string)body["number"]);
            Assert.Equal("a\"b\\c", (string)body["passwd"]);
            Assert.Equal(RestAPIResults.NoError, mCallbacks.Next("onRestValidatePasswordResult")[0]);
        }

        [Fact]
        public void GetLatestVersion_HandsTheVersionOn()
        {
            Start(r => (200, "{\"versionName\":\"3.2.1\",\"appUrl\":\"https://dl.test/app.exe\"}"));

            mRest.getLatestVersion("desktop_pc");

            TestHttpServer.Request request = mServer.Next();
            Assert.Equal(API + "/version", request.Path);
            // The platform goes out as a query value.
            Assert.Equal("desktop_pc", request.Query["platform"]);
            object[] call = mCallbacks.Next("onRestUpgradeEvent");
            Assert.Equal("3.2.1", ((VersionResponse)call[0]).versionName);
            Assert.Equal("https://dl.test/app.exe", ((VersionResponse)call[0]).appUrl);
            Assert.Equal(RestAPIResults.NoError, call[1]);
        }

        [Fact]
        public void SetDisplayName_PutsTheNameField()
        {
            Start(r => (200, string.Empty));

            // The name holds quotes, so the PUT body must escape them to parse.
            mRest.SetDisplayName("Alice \"A\"", true);

            TestHttpServer.Request request = mServer.Next();
            Assert.Equal("PUT", request.Method);
            Assert.Equal(API + "/user/profile", request.Path);
            JObject body = JObject.Parse(request.Body);
            Assert.Equal("displayName", (string)body["fields"][0]["name"]);
            Assert.Equal("Alice \"A\"", (string)body["fields"][0]["value"]);
            object[] call = mCallbacks.Next("onRestSaveDisplayName");
            Assert.Equal(RestAPIResults.NoError, call[0]);
            // The callback's second argument echoes the flag passed in.
            Assert.Equal(true, call[1]);
        }

        /// <summary>
        /// Rows are job label, HTTP method, path, reply body and callback name; the same reply
        /// answers every request of that job.
        /// </summary>
        public static IEnumerable<object[]> OtherJobs()
        {
            // job, method, path, reply, callback (null: the result is only logged)
            yield return new object[] { "getGalvelioNumber", "GET", "/device/number", "12345", "onRestNemoNumberChanged" };
            yield return new object[] { "getDeviceList", "GET", "/user/devices", "[{},{}]", "onRestUserDeviceListChanged" };
            yield return new object[] { "getShareConferenceInfo", "GET", "/conference/share", "{\"number\":\"9001\"}", "onRestShareConferenceInfo" };
            yield return new object[] { "validateCalleePassword", "PUT", "/conference/validatePassword", "", "onRestValidatePasswordResult" };
            yield return new object[] { "getCloudMeetingList", "GET", "/cloudMeetingRooms", "[{\"meetingNumber\":\"9001\"}]", "onRestCloudMeetingListChanged" };
            yield return new object[] { "getCloudMeetingConfig", "GET", "/cloudMeetingRooms/config", "{\"meetingNumber\":\"9001\"}", "onRestCloudMeetingConfigResult" };
            yield return new object[] { "getEnterpriseContacts", "POST", "/enterprise/contacts", "{}", "onRestEnterpriseContactsResult" };
            yield return new object[] { "checkRecordAuth", "GET", "/record/auth", "{\"authorize\":true}", "onRestRecordAuthResult" };
            yield return new object[] { "getCircleOfGalvelio", "GET", "/device/circle", "{}", null };
            yield return new object[] { "handsUp", "POST", "/conference/handsUp", "", null };
            yield return new object[] { "handsDown", "POST", "/conference/handsDown", "", null };
            yield return new object[] { "endSpeaking", "POST", "/conference/endSpeaking", "", null };
        }

        // The remaining jobs: each sends its request and hands the parsed reply to its callback.
        [Theory]
        [MemberData(nameof(OtherJobs))]
        public void OtherJobs_SendTheirRequestAndHandTheReplyOn(string job, string method, string path, string reply, string callback)
        {
            Start(r => (200, reply));
            switch (job)
            {
                case "getGalvelioNumber": mRest.getGalvelioNumber(); break;
                case "getDeviceList": mRest.getDeviceList(); break;
                case "getShareConferenceInfo": mRest.getShareConferenceInfo("9001"); break;
                case "validateCalleePassword": mRest.validateCalleePassword("9001", "pw"); break;
                case "getCloudMeetingList": mRest.getCloudMeetingList(); break;
                case "getCloudMeetingConfig": mRest.getCloudMeetingConfig("9001"); break;
                case "getEnterpriseContacts": mRest.getEnterpriseContacts(); break;
                case "checkRecordAuth": mRest.checkRecordAuth("9001"); break;
                case "getCircleOfGalvelio": mRest.getCircleOfGalvelio("7"); break;
                case "handsUp": mRest.handsUp("9001"); break;
                case "handsDown": mRest.handsDown("9001"); break;
                case "endSpeaking": mRest.endSpeaking("9001"); break;
            }

            TestHttpServer.Request request = mServer.Next();
            Assert.Equal(method, request.Method);
            Assert.Equal(API + path, request.Path);
            // Jobs without a callback are checked on method and path alone.
            if (callback == null)
            {
                return;
            }
            object[] call = mCallbacks.Next(callback);
            // Callbacks differ in shape; only when the last argument is a RestAPIResults must it
            // be NoError.
            if (call[call.Length - 1] is RestAPIResults result)
            {
                Assert.Equal(RestAPIResults.NoError, result);
            }
            switch (job)
            {
                case "getGalvelioNumber":
                    Assert.Equal("12345", call[0]);
                    // The number is both handed to the callback and kept as the provision id.
                    Assert.Equal("12345", mRest.getProvision().id);
                    break;
                // The reply [{},{}] parses to a list of two devices.
                case "getDeviceList": Assert.Equal(2, ((System.Collections.ICollection)call[0]).Count); break;
                case "getShareConferenceInfo": Assert.Equal("9001", ((ShareConferenceInfoResponse)call[0]).number); break;
                // Compared as text, so this body's exact layout, space after the comma included,
                // is fixed.
                case "validateCalleePassword": Assert.Equal("{\"number\":\"9001\", \"passwd\":\"pw\"}", request.Body); break;
                case "getCloudMeetingList": Assert.Equal("9001", ((List<CloudMeetingRoom>)call[0])[0].meetingNumber); break;
                case "getCloudMeetingConfig": Assert.Equal("9001", ((CloudMeetingRoom)call[0]).meetingNumber); break;
                // The contacts request body must be exactly [null].
                case "getEnterpriseContacts": Assert.Equal("[null]", request.Body); break;
                case "checkRecordAuth": Assert.True(((RecordAuthor)call[0]).authorize); break;
            }
        }

        // The error-code file the server names is fetched and its texts are then shown.
        [Fact]
        public void GetErrorCodePath_FetchesTheErrorTexts()
        {
            // The errorCode reply links back to this server's /files/errorcode.json and gives a
            // version that differs on every run; that file maps one key to an English text.
            Start(r => r.Path == "/files/errorcode.json"
                ? (200, "{\"CHARGE:636\":{\"en\":\"Room {0} is full\"}}")
                : (200, "{\"link\":\"" + mServer.BaseUrl + "/files/errorcode.json\",\"version\":\"" + Guid.NewGuid() + "\"}"));
            // English is selected with "default" as the fallback text, which the last assertion
            // shows an unknown key returns.
            ErrorCode.GetInstance().SetLanguage(ErrorCode.ErrorCodeLanguage.ENGLISH, "default");

            mRest.getErrorCodePath();

            Assert.Equal(API + "/errorCode", mServer.Next().Path);
            Assert.Equal("/files/errorcode.json", mServer.Next().Path);
            // The texts are applied after the file request is served, so the test polls up to 100
            // times at 50 ms each, five seconds in all, until the key no longer returns the
            // fallback.
            for (int i = 0; i < 100 && ErrorCode.GetInstance().GetErrorCodeNotifyText("CHARGE:636") == "default"; i++)
            {
                Thread.Sleep(50);
            }
            Assert.Equal("Room {0} is full", ErrorCode.GetInstance().GetErrorCodeNotifyText("CHARGE:636"));
            // A key absent from the file still gives the fallback.
            Assert.Equal("default", ErrorCode.GetInstance().GetErrorCodeNotifyText("CHARGE:999"));
        }
    }
}
