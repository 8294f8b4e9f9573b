using log4net;
using VellaLix.Utils;
using VellaLix.Utils.http;
using VellaLix.Utils.Common;
using VellaLix.Module.DataCenter;

namespace VellaLix.Module.RestAPI
{
    public partial class RestAPI
    {
        private static ILog log = LogManager.GetLogger(typeof(RestAPI).Name);

        private RestUris mUris = new RestUris();
        private IRestAPICallBacks mCallbacks;
        private DatabaseMgr mDbMgr;
        private Provision mProvision = new Provision();
        private int mConnectTestSeq = 0;
        private string mGalvelioRoomSn = string.Empty;

        public RestAPI(IRestAPICallBacks callbacks, DatabaseMgr dbMgr)
        {
            mCallbacks = callbacks;
            mDbMgr = dbMgr;
        }

        public RestUris getRestUris()
        {
            return mUris;
        }

        public Provision getProvision()
        {
            return mProvision;
        }

        /// <summary>
        /// Tests every address of the server config's connectionTest list; each result is reported once.
        /// </summary>
        public void startConnectTest()
        {
            if (mUris.mServerCofig?.connectionTest == null)
            {
                log.Info("startConnectTest, no connection test in the server config");
                return;
            }
            foreach (connectionTestInfo info in mUris.mServerCofig.connectionTest)
            {
                info.accessoriesParse = JsonUtil.toObject<connectionTestInfo.accessoriesInfo>(info.accessories ?? string.Empty)
                    ?? new connectionTestInfo.accessoriesInfo();
                connectTestStart(new ConnectTestCallBackData { sequence = mConnectTestSeq++, testTarget = info });
            }
        }

        /// <summary>
        /// One try of a connection test: uses up one of the target's tries and fetches its address.
        /// </summary>
        void connectTestStart(ConnectTestCallBackData testData)
        {
            log.Info("<--connectTestStart--> addr: " + testData.testTarget.addr + ", tries left: " + testData.testTarget.accessoriesParse.retry_count);
            testData.testTarget.accessoriesParse.retry_count--;
            HttpGet req = new HttpGet(ResourceHelper.CreateUri(testData.testTarget.addr));
            req.RespCallbackData = testData;
            HttpConnector.postExecute(req, handleConnectTestResponse);
        }

        void handleEndSpeakingResponse(HttpResponse httpResponse)
        {
            RestAPIResults responseResult = GetRestResponseStatusCode(httpResponse);
            log.Info("handleEndSpeakingResponse res: " + responseResult);
        }

        /// <summary>
        /// A 2xx status is NoError; no reply (connection failed or timed out, which HttpConnector gives as 504 or
        /// no response) is NoResponse; any other status is RequestFailed. A 401 while signed in (the session key
        /// is no longer valid) is reported as such too.
        /// </summary>
        private RestAPIResults GetRestResponseStatusCode(HttpResponse httpResponse)
        {
            if (httpResponse == null || httpResponse.Code == 0 || httpResponse.Code == 504)
            {
                return RestAPIResults.NoResponse;
            }
            if (httpResponse.Code >= 200 && httpResponse.Code < 300)
            {
                return RestAPIResults.NoError;
            }
            if (httpResponse.Code == 401 && !string.IsNullOrEmpty(mUris.securityKey))
            {
                log.Info("GetRestResponseStatusCode, 401 while signed in");
                mCallbacks.onRestResponseWith401Error();
            }
            return RestAPIResults.RequestFailed;
        }
    }
}
