using System;
using System.Text;
using VellaLix.Utils;
using VellaLix.Utils.http;
using VellaLix.Utils.Common;

namespace VellaLix.Module.RestAPI
{
    /// <summary>
    /// Sign-in and session: the login forms, the QR-code login, logout, and what a new session fetches (server
    /// config, H5 page addresses, device config).
    /// </summary>
    public partial class RestAPI
    {
        private const long MAX_CLOCK_SKEW_MS = 5 * 60 * 1000;

        private LoginQRInfo mLoginQRInfo;

        /// <summary>
        /// Password login. A cached response from an earlier session of this account (auto-login) is taken as the
        /// session again only while the server still takes its key; a 401 to that check is an expired session.
        /// </summary>
        public void login(string account, string password, LoginResponse cachedResponse)
        {
            log.Info("<--login--> account: " + LogUtil.Base64Log(account) + ", cached: " + (cachedResponse != null));
            if (cachedResponse != null)
            {
                // the check goes with the cached key, which becomes the session's only once the server takes it
                mUris.securityKey = cachedResponse.securityKey;
                HttpRequest check = new HttpGet(mUris.getServerConfigUrl());
                mUris.securityKey = null;
                HttpConnector.postExecute(check, httpResponse =>
                {
                    if (httpResponse == null || httpResponse.Code < 200 || httpResponse.Code >= 300)
                    {
                        mCallbacks.onRestLoginResult(httpResponse, httpResponse?.Code == 401 ? RestAPIResults.E_RESULT_TOKEN_EXPIRED : GetRestResponseStatusCode(httpResponse));
                        return;
                    }
                    onLoginSucceeded(cachedResponse, httpResponse);
                });
                return;
            }
            // a login goes without an old session's key: a 401 to it is a wrong password, not an expired session
            mUris.securityKey = null;
            HttpRequest req = new HttpPost(mUris.getLoginUrl());
            req.setData(JsonUtil.toJson(new { account, password, deviceType = mUris.deviceType() }));
            HttpConnector.postExecute(req, handleLoginResponse);
        }

        public void anonymousLogin(string displayName)
        {
            log.Info("<--anonymousLogin-->");
            HttpRequest req = new HttpPost(mUris.getAnonymousLoginUrl());
            req.setData(JsonUtil.toJson(new { displayName, deviceType = mUris.deviceType() }));
            HttpConnector.postExecute(req, handleLoginResponse);
        }

        public void verifyCodeLogin(string account, string verifyCode, string displayName)
        {
            log.Info("<--verifyCodeLogin--> account: " + LogUtil.Base64Log(account));
            HttpRequest req = new HttpPost(mUris.getVerifyCodeLoginUrl());
            req.setData(JsonUtil.toJson(new { account, verifyCode, displayName, deviceType = mUris.deviceType() }));
            HttpConnector.postExecute(req, handleLoginResponse);
        }

        /// <summary>
        /// Login by the token of a link (torrera://...loginToken=...&amp;loginPath=...).
        /// </summary>
        public void tokenLogin(string loginToken, string loginPath)
        {
            log.Info("<--tokenLogin--> loginPath: " + loginPath);
            HttpRequest req = new HttpPost(mUris.getTokenLoginUrl(loginPath));
            req.setData(JsonUtil.toJson(new { loginToken, deviceType = mUris.deviceType() }));
            HttpConnector.postExecute(req, handleLoginResponse);
        }

        /// <summary>
        /// Sets the display name and password of an account just made by a verification code, and signs it in.
        /// </summary>
        public void registerAndLoginSetInfo(string displayName, string password, string anonymousName)
        {
            log.Info("<--registerAndLoginSetInfo-->");
            HttpRequest req = new HttpPut(mUris.getRegisterInfoUrl());
            req.setData(JsonUtil.toJson(new { displayName, password, anonymousName, deviceType = mUris.deviceType() }));
            HttpConnector.postExecute(req, handleLoginResponse);
        }

        public void thirdLogin(string platformCode, string code, string personId)
        {
            log.Info("<--thirdLogin--> platformCode: " + platformCode);
            HttpRequest req = new HttpPost(mUris.getThirdLoginUrl());
            req.setData(JsonUtil.toJson(new { platformCode, code, personId, deviceType = mUris.deviceType() }));
            HttpConnector.postExecute(req, httpResponse =>
            {
                RestAPIResults result = GetRestErrorResult(httpResponse);
                ThirdLoginResponse resp = parseResponse<ThirdLoginResponse>(httpResponse, result);
                if (resp?.data == null)
                {
                    mCallbacks.onRestLoginResult(httpResponse, result == RestAPIResults.NoError ? RestAPIResults.RequestFailed : result);
                    return;
                }
                mUris.securityKey = resp.data.securityKey;
                mProvision.uri = resp.data.userProfile.id + "@DESK";
                mCallbacks.onRestUserProfileChanged(resp.data.userProfile, resp.data.userInEnterprise, resp.data.userDevice, resp.data.securityKey, false, true);
                mCallbacks.onRestLoginResult(resp, RestAPIResults.NoError);
                getSessionConfig(null);
                getGalvelioNumber();
            });
        }

        /// <summary>
        /// A new QR code to scan with the phone app; its id is kept for the status polls and the login.
        /// </summary>
        public void getLoginQRInfo()
        {
            log.Info("<--getLoginQRInfo-->");
            HttpConnector.postExecute(new HttpGet(mUris.getLoginQRCodeUrl()), httpResponse =>
            {
                RestAPIResults result = GetRestResponseStatusCode(httpResponse);
                LoginQRInfo info = parseResponse<LoginQRInfo>(httpResponse, result);
                if (info != null)
                {
                    mLoginQRInfo = info;
                }
                mCallbacks.onRestLoginQRinfo(info, result);
            });
        }

        public void getLoginQRcodeStatus()
        {
            HttpConnector.postExecute(new HttpGet(mUris.getLoginQRCodeStatusUrl(mLoginQRInfo?.id)), httpResponse =>
            {
                RestAPIResults result = GetRestResponseStatusCode(httpResponse);
                mCallbacks.onRestLoginQRCodeStatus(parseResponse<LoginQRstatus>(httpResponse, result), result);
            });
        }

        /// <summary>
        /// Signs in with the QR code the phone app has confirmed.
        /// </summary>
        public void qrLogin()
        {
            log.Info("<--qrLogin-->");
            HttpConnector.postExecute(new HttpPost(mUris.getQRLoginUrl(mLoginQRInfo?.id)), httpResponse =>
            {
                handleLoginResponse(httpResponse);
                if (httpResponse?.Code >= 200 && httpResponse.Code < 300)
                {
                    mCallbacks.OnRestQRloginSuccessful();
                }
            });
        }

        /// <summary>
        /// Scan auto-login: the tickets of the last QR login are exchanged for new ones and a session.
        /// </summary>
        public void checkAutoScanLogin(ScanLoginTickets tickets)
        {
            log.Info("<--checkAutoScanLogin-->");
            HttpRequest req = new HttpPost(mUris.getQRLoginRefreshUrl());
            req.setData(JsonUtil.toJson(tickets));
            HttpConnector.postExecute(req, httpResponse =>
            {
                RestAPIResults result = GetRestErrorResult(httpResponse);
                LoginResponse resp = parseResponse<LoginResponse>(httpResponse, result);
                mCallbacks.onRestQRAutoLoginRefreshToken(resp?.tickets, resp == null && result == RestAPIResults.NoError ? RestAPIResults.RequestFailed : result);
                if (resp != null)
                {
                    onLoginSucceeded(resp);
                }
            });
        }

        public void logout(string userNumber)
        {
            log.Info("<--logout--> number: " + LogUtil.Base64Log(userNumber));
            HttpRequest req = new HttpPost(mUris.getLogoutUrl());
            req.setData(JsonUtil.toJson(new { number = userNumber }));
            HttpConnector.postExecute(req, httpResponse =>
            {
                RestAPIResults result = GetRestResponseStatusCode(httpResponse);
                mUris.securityKey = null;
                mUris.mServerCofig = null;
                mCallbacks.onRestLogoutResult(result);
            });
        }

        /// <summary>
        /// Compares this machine's clock with the server's; signed requests need them close.
        /// </summary>
        public void checkServerTime()
        {
            HttpConnector.postExecute(new HttpGet(mUris.getServerTimeUrl()), httpResponse =>
            {
                RestAPIResults result = GetRestResponseStatusCode(httpResponse);
                long serverTime;
                if (result == RestAPIResults.NoError && httpResponse.hasData()
                    && long.TryParse(Encoding.UTF8.GetString(httpResponse.Data).Trim(), out serverTime))
                {
                    long localTime = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
                    log.Info("checkServerTime, local clock is off by " + (localTime - serverTime) + " ms");
                    if (Math.Abs(localTime - serverTime) > MAX_CLOCK_SKEW_MS)
                    {
                        mCallbacks.onRestLocalTimeError(result);
                    }
                }
            });
        }

        private void handleLoginResponse(HttpResponse httpResponse)
        {
            RestAPIResults result = GetRestErrorResult(httpResponse);
            LoginResponse resp = parseResponse<LoginResponse>(httpResponse, result);
            if (resp == null)
            {
                log.Info("handleLoginResponse, login failed: " + result);
                mCallbacks.onRestLoginResult(httpResponse, result == RestAPIResults.NoError ? RestAPIResults.RequestFailed : result);
                return;
            }
            onLoginSucceeded(resp);
        }

        /// <summary>
        /// The session key goes with every later request; the profile is reported before the login result, then
        /// the session's configuration is fetched (the server config only when no reply of it is at hand), then the
        /// user's number.
        /// </summary>
        private void onLoginSucceeded(LoginResponse resp, HttpResponse serverConfigReply = null)
        {
            mUris.securityKey = resp.securityKey;
            mProvision.uri = resp.userProfile.id + "@DESK";
            mCallbacks.onRestUserProfileChanged(resp.userProfile, resp.userInEnterprise, resp.userDevice, resp.securityKey, resp.enterpriseAdmin);
            mCallbacks.onRestLoginResult(resp, RestAPIResults.NoError);
            getSessionConfig(serverConfigReply);
            getGalvelioNumber();
        }

        private void getSessionConfig(HttpResponse serverConfigReply)
        {
            if (serverConfigReply != null)
            {
                handleServerConfigResponse(serverConfigReply);
            }
            else
            {
                HttpConnector.postExecute(new HttpGet(mUris.getServerConfigUrl()), handleServerConfigResponse);
            }
            HttpConnector.postExecute(new HttpGet(mUris.getHtml5UrlsUrl()), httpResponse =>
            {
                Html5Urls urls = parseResponse<Html5Urls>(httpResponse, GetRestResponseStatusCode(httpResponse));
                if (urls != null)
                {
                    mCallbacks.onRestHtml5UrlChanged(urls);
                }
            });
            HttpConnector.postExecute(new HttpGet(mUris.getDeviceConfigUrl()), httpResponse =>
            {
                DeviceConfigs config = parseResponse<DeviceConfigs>(httpResponse, GetRestResponseStatusCode(httpResponse));
                if (config != null)
                {
                    mCallbacks.onRestDeviceConfigResponse(config);
                }
            });
        }

        private void handleServerConfigResponse(HttpResponse httpResponse)
        {
            ServerConfigResponse config = parseResponse<ServerConfigResponse>(httpResponse, GetRestResponseStatusCode(httpResponse));
            if (config != null)
            {
                mUris.mServerCofig = config;
                mCallbacks.onRestServerConfigChanged(config);
                startConnectTest();
            }
        }

        /// <summary>
        /// The result of an account job: the status, refined by the server's error code where the body names one
        /// of the numbered results; a 401 is a wrong account or password.
        /// </summary>
        private RestAPIResults GetRestErrorResult(HttpResponse httpResponse)
        {
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            if (result != RestAPIResults.RequestFailed)
            {
                return result;
            }
            RestAPIExecptionResponse error = httpResponse.hasData()
                ? JsonUtil.toObject<RestAPIExecptionResponse>(Encoding.UTF8.GetString(httpResponse.Data)) : null;
            if (error != null && error.errorCode >= 1000 && Enum.IsDefined(typeof(RestAPIResults), error.errorCode))
            {
                return (RestAPIResults)error.errorCode;
            }
            return httpResponse.Code == 401 ? RestAPIResults.E_RESULT_USER_PASSWORD_ERROR : result;
        }

        /// <summary>
        /// The reply's JSON as T, when the job succeeded and the reply has a body.
        /// </summary>
        private T parseResponse<T>(HttpResponse httpResponse, RestAPIResults result) where T : class
        {
            string text = responseText(httpResponse, result);
            return text == null ? null : JsonUtil.toObject<T>(text);
        }

        private static string responseText(HttpResponse httpResponse, RestAPIResults result)
        {
            if (result != RestAPIResults.NoError || !httpResponse.hasData())
            {
                return null;
            }
            string text = Encoding.UTF8.GetString(httpResponse.Data);
            log.Info("response: " + LogUtil.Base64Log(text));
            return text;
        }
    }
}
