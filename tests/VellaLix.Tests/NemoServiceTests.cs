using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;
using VellaLix.Module.RestAPI;
using VellaLix.Service;
using VellaLix.Service.Types;
using VellaLix.Utils.Common;
using VellaLix.Utils.http;
using Xunit;

namespace VellaLix.Tests
{
    /// <summary>
    /// The facade as the client starts it: NemoServiceFactory.createNemoService with one observer, the server
    /// address pointed at the test's server.
    /// </summary>
    public class NemoServiceTests : IDisposable
    {
        private const string API = "/api/rest/v3";
        private const string LOGIN_REPLY = "{\"securityKey\":\"sk-1\",\"indentity\":\"id-1\",\"userInEnterprise\":true,"
            + "\"userProfile\":{\"id\":42,\"userId\":\"u42\",\"displayName\":\"Alice\"},\"userDevice\":{\"id\":7}}";

        private readonly RecordingCallbacks mObserver = new RecordingCallbacks();
        private readonly string mDataPath = Path.Combine(Path.GetTempPath(), "vellalix-service-" + Guid.NewGuid().ToString("N"));
        private TestHttpServer mServer;

        private NemoService Start(Func<TestHttpServer.Request, (int, string)> reply)
        {
            mServer = new TestHttpServer(reply);
            NemoService service = NemoServiceFactory.createNemoService(mObserver.As<INemoServiceObserver>(), mDataPath, false);
            service.setServerAddress(new DBAddressInfo { mServerAddress = mServer.BaseUrl });
            return service;
        }

        public void Dispose()
        {
            mServer?.Dispose();
            if (Directory.Exists(mDataPath))
            {
                Directory.Delete(mDataPath, true);
            }
        }

        // Password login: the profile, then the parsed reply.
        [Fact]
        public void RestLogin_ReportsTheProfileAndTheParsedReply()
        {
            NemoService service = Start(r => r.Path == API + "/login" ? (200, LOGIN_REPLY) : (404, string.Empty));

            service.restLogin("alice", "secret", null);

            TestHttpServer.Request login = mServer.Next();
            Assert.Equal("POST", login.Method);
            Assert.Equal("alice", (string)JObject.Parse(login.Body)["account"]);
            Assert.Equal("secret", (string)JObject.Parse(login.Body)["password"]);
            object[] profile = mObserver.Next("onRestUserProfileChanged");
            Assert.Equal("u42", ((UserProfile)profile[0]).userId);
            Assert.Equal(true, profile[1]);
            Assert.Equal("sk-1", profile[3]);
            object[] result = mObserver.Next("onRestLoginResult");
            Assert.Equal("id-1", ((LoginResponse)result[0]).indentity);
            Assert.Equal(RestAPIResults.NoError, result[1]);
        }

        // A login fills the user's own identity: the call URI "{profile id}@DESK", and from the number lookup it
        // starts, the provision id and the user id that the log upload carries.
        [Fact]
        public void RestLogin_FillsTheUsersOwnIdentity()
        {
            NemoService service = Start(r => r.Path == API + "/login" ? (200, LOGIN_REPLY)
                : r.Path == API + "/device/number" ? (200, "9001") : (404, string.Empty));

            service.restLogin("alice", "secret", null);

            mObserver.Next("onRestUserProfileChanged");
            mObserver.Next("onRestLoginResult");
            Assert.Equal("9001", mObserver.Next("onRestNemoNumberChanged")[0]);
            Assert.Equal("42@DESK", service.restGetProvision().uri);
            Assert.Equal("9001", service.restGetProvision().id);
            service.restUploadLog(null);
            TestHttpServer.Request upload;
            while ((upload = mServer.Next()).Path != API + "/log/upload")
            {
            }
            Assert.Equal("9001", upload.Query["userId"]);
        }

        // A refused login hands on the reply with its result: a 401 is a wrong password (an expired session for a
        // cached one), a numbered error code its own result.
        [Theory]
        [InlineData(401, "{\"errorCode\":1}", false, RestAPIResults.E_RESULT_USER_PASSWORD_ERROR)]
        [InlineData(403, "{\"errorCode\":2018}", false, RestAPIResults.E_RESULT_ERROR_2018)]
        [InlineData(401, "{\"errorCode\":1}", true, RestAPIResults.E_RESULT_TOKEN_EXPIRED)]
        public void RestLogin_Refused_ReportsTheResultWithTheReply(int status, string body, bool cached, RestAPIResults expected)
        {
            NemoService service = Start(r => (status, body));

            service.restLogin("alice", "wrong", cached ? JsonUtil.toObject<LoginResponse>(LOGIN_REPLY) : null);

            object[] result = mObserver.Next("onRestLoginResult");
            Assert.Equal(body, System.Text.Encoding.UTF8.GetString(((HttpResponse)result[0]).Data));
            Assert.Equal(expected, result[1]);
            Assert.False(mObserver.HasMore(300));
        }

        // In the re-login window after a session expired (its key still set), a wrong password is a wrong password,
        // not the session gone once more.
        [Fact]
        public void RestLogin_WrongPasswordAfterAnExpiredSession_IsAWrongPassword()
        {
            int logins = 0;
            NemoService service = Start(r => r.Path == API + "/login" ? (++logins == 1 ? (200, LOGIN_REPLY) : (401, "{\"errorCode\":1}"))
                : r.Path == API + "/device/number" ? (401, string.Empty) : (404, string.Empty));
            service.restLogin("alice", "secret", null);
            mObserver.Next("onRestUserProfileChanged");
            mObserver.Next("onRestLoginResult");
            mObserver.Next("onRestResponseWith401Error");
            mObserver.Next("onRestNemoNumberChanged");

            service.restLogin("alice", "wrong", null);

            Assert.Equal(RestAPIResults.E_RESULT_USER_PASSWORD_ERROR, mObserver.Next("onRestLoginResult")[1]);
            Assert.False(mObserver.HasMore(300));
        }

        // A cached session is taken again once the server takes its key (the reply is the session's server config);
        // a later 401 reports the session as gone.
        [Fact]
        public void CachedLogin_ThenA401_ReportsTheSessionAsGone()
        {
            int requests = 0;
            NemoService service = Start(r => ++requests == 1 ? (200, "{}") : (401, string.Empty));

            service.restLogin("alice", "secret", JsonUtil.toObject<LoginResponse>(LOGIN_REPLY));

            TestHttpServer.Request check = mServer.Next();
            Assert.Equal(API + "/serverConfig", check.Path);
            Assert.Equal("sk-1", check.Query["securityKey"]);
            mObserver.Next("onRestUserProfileChanged");
            Assert.Equal(RestAPIResults.NoError, mObserver.Next("onRestLoginResult")[1]);
            mObserver.Next("onRestServerConfigChanged");
            mObserver.Next("onRestResponseWith401Error");
        }

        // A remembered account and the server address are in the store of the next service instance: its REST jobs
        // go to that server, and the asynchronous account list answers through IDatabaseMgrCallbacks.
        [Fact]
        public void StoredAccountAndServerAddress_SurviveANewServiceInstance()
        {
            NemoService service = Start(r => (200, "{\"callUrl\":\"9001@CONFNO\",\"deviceType\":\"CONFNO\"}"));
            service.dbUpdateLoginUser(new DBLoginUserInfo { userID = "alice", password = PasswordProtection.protect("secret"), storePassword = true });
            service.dbUpdateServerAddress(new DBAddressInfo { mServerAddress = mServer.BaseUrl });

            NemoService restarted = NemoServiceFactory.createNemoService(mObserver.As<INemoServiceObserver>(), mDataPath, false);
            restarted.dbGetLoginUserList();
            restarted.restGetCallUrlInfo("9001");

            List<DBLoginUserInfo> users = (List<DBLoginUserInfo>)mObserver.Next("onDBGetLoginUserListResult")[0];
            Assert.Equal("alice", users[0].userID);
            Assert.Equal("secret", PasswordProtection.unprotect(users[0].password));
            Assert.Equal(API + "/callUrlInfo", mServer.Next().Path);
            Assert.Equal("9001@CONFNO", ((CallUrlInfoResponse)mObserver.Next("onRestCallUrlInfo")[1]).callUrl);
        }

        // Auto recall: the record of the last call is in the store of the next service instance, and only a call that
        // dropped is dialled again, not one hung up, refused or ended by the charging.
        [Theory]
        [InlineData("NET:timeout", true)]
        [InlineData("STATE:200", false)]
        [InlineData("SIG:486", false)]
        [InlineData("CHARGE:expired", false)]
        [InlineData("", false)]
        public void AutoRecallRecord_SurvivesANewServiceInstance_AndOnlyADroppedCallIsRecalled(string reason, bool recall)
        {
            long time = DateTime.Now.Ticks;
            NemoServiceFactory.createNemoService(mObserver.As<INemoServiceObserver>(), mDataPath, false).dbUpdateAutoRecallInfo(
                new DBAutoRecallInfo { mCurrentUser = "alice", mVcNumber = "9001", mLastIncallTime = time, mDisconnectReason = reason });

            DBAutoRecallInfo stored = NemoServiceFactory.createNemoService(mObserver.As<INemoServiceObserver>(), mDataPath, false).dbGetAutoRecallInfo();
            Assert.Equal("alice", stored.mCurrentUser);
            Assert.Equal("9001", stored.mVcNumber);
            Assert.Equal(time, stored.mLastIncallTime);
            Assert.Equal(recall, DBAutoRecallInfo.IsReCallReason(stored.mDisconnectReason));
        }
    }
}
