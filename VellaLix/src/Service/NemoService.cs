using log4net;
using WinXYSDK;
using VellaLix.Module.DataCenter;
using VellaLix.Module.Log;
using VellaLix.Module.RestAPI;
using VellaLix.Module.WebSocket;
using VellaLix.Service.Types;
using VellaLix.Utils;
using VellaLix.Utils.Common;

namespace VellaLix.Service
{
    /// <summary>
    /// The SDK layer's facade: the client reaches the REST jobs, the local store, the media engine, the access
    /// server and the log upload through it. It is one partial class: NemoService.Rest.cs holds the REST
    /// members, NemoService.LocalStore.cs the store's, NemoService.Media.cs the calls' and media's, and
    /// NemoService.AccessServerAndLogs.cs the access server's, whiteboard's, annotation's and log upload's.
    /// </summary>
    public partial class NemoService : INemoService
    {
        private static ILog log = LogManager.GetLogger(typeof(NemoService).Name);

        private readonly DatabaseMgr mDbMgr;
        private readonly IDatabaseMgrCallbacks mDbCallbacks;
        private readonly Module.RestAPI.RestAPI mRestAPI;
        private readonly WinXYSDK.WinXYSDK mSdk;
        // the service's worker thread: the store's asynchronous reads answer on it
        private readonly Handler mHandler = new Handler("NemoService");

        private string mLoginPath = string.Empty;
        private string mLoginToken = string.Empty;

        static NemoService()
        {
            HttpConnector.initServerAuthCallback();
        }

        /// <summary>
        /// Each part gets the observer as the callback interface it reports through. The server address and the
        /// proxy are taken from the store.
        /// </summary>
        public NemoService(INemoServiceObserver observer, string appPath)
        {
            mDbMgr = new DatabaseMgr(appPath);
            mDbCallbacks = observer as IDatabaseMgrCallbacks;
            mRestAPI = new Module.RestAPI.RestAPI(observer as IRestAPICallBacks, mDbMgr);
            mSdk = new WinXYSDK.WinXYSDK(observer as IWinXYSDKCallbacks, observer as INativeMediaCallbacks);
            mAccessMgr = new AccessMgr(observer, observer as IAnnotationMgrCallbacks, observer as IWhiteboardMgrCallbacks, mRestAPI.getRestUris());
            mAnnotationMgr = new AnnotationMgr(mAccessMgr, mSdk);
            mWhiteboardMgr = new WhiteboardMgr(mAccessMgr, mSdk, observer as IWhiteboardMgrCallbacks);
            mLogUploader = new LogUploader(observer as ILogUploaderCallbacks, mRestAPI.getRestUris(), appPath);

            DBAddressInfo addressInfo = mDbMgr.read(d => d.serverAddress);
            if (addressInfo != null)
            {
                setServerAddress(addressInfo);
            }
            DBProxyInfo proxyInfo = JsonUtil.toObject<DBProxyInfo>(mDbMgr.read(d => d.proxyInfo) ?? string.Empty);
            if (proxyInfo?.type == 1 && !string.IsNullOrEmpty(proxyInfo.host) && proxyInfo.port > 0)
            {
                setWebProxy(proxyInfo.host, proxyInfo.port, 0);
            }
            if (proxyInfo?.socks5Type == 1 && !string.IsNullOrEmpty(proxyInfo.socks5Host))
            {
                setSOCKS5ProxyParm(proxyInfo.socks5Host, proxyInfo.socks5Port, proxyInfo.username, proxyInfo.password);
            }
        }

        public void shutdown()
        {
            log.Info("shutdown");
            mAccessMgr.disconnect();
            mSdk.shutdown();
            mHandler.shutdown();
            HttpConnector.shutdown();
        }

        /// <summary>
        /// The REST jobs go to the address's server: an address with its scheme as it is, else https on its
        /// https port when it names one.
        /// </summary>
        public void setServerAddress(DBAddressInfo addressInfo)
        {
            string address = addressInfo?.mServerAddress ?? string.Empty;
            if (!address.Contains("://") && addressInfo?.mHttpsPort > 0)
            {
                address += ":" + addressInfo.mHttpsPort;
            }
            log.Info("setServerAddress: " + LogUtil.Base64Log(address));
            mRestAPI.getRestUris().setServerAddress(address);
        }

        /// <summary>
        /// The HTTP proxy of the REST jobs; the third value is not used by them.
        /// </summary>
        public void setWebProxy(string host, int port, int reserved)
        {
            log.Info("setWebProxy: " + host + ":" + port);
            HttpConnector.SetProxy(host, port);
        }

        public void setSOCKS5ProxyParm(string host, int port, string username, string password)
        {
            mSdk.setSOCKS5ProxyParm(host, port, username, password);
        }

        /// <summary>
        /// Tries the SOCKS5 proxy; the engine reports the outcome (onSocksProxyValidateCompleted).
        /// </summary>
        public void validateSocksProxy(string host, int port, string username, string password)
        {
            mSdk.validateSocksProxy(host, port, username, password);
        }

        /// <summary>
        /// The customized build's key; the version check asks for that build's versions.
        /// </summary>
        public void setCustomerKey(string customerKey)
        {
            mRestAPI.getRestUris().customerKey = customerKey;
        }

        public void SetJsonConfig(string json)
        {
            mSdk.SetJsonConfig(json);
        }

        public void setDisplayName(string displayName)
        {
            mSdk.setDisplayName(displayName);
        }

        /// <summary>
        /// The device config's media settings go to the engine.
        /// </summary>
        public void setDeviceConfig(DeviceConfigs devConfig)
        {
            if (!string.IsNullOrEmpty(devConfig?.config?.mediaConfig))
            {
                mSdk.SetJsonConfig(devConfig.config.mediaConfig);
            }
        }

        /// <summary>
        /// The token login of a link (path and token), kept until a logout clears it.
        /// </summary>
        public void SetLoginPath(string loginPath, string loginToken, bool withMcuDetect)
        {
            mLoginPath = loginPath ?? string.Empty;
            mLoginToken = loginToken ?? string.Empty;
        }

        public void LXLogin(string loginToken, string loginPath)
        {
            mRestAPI.tokenLogin(string.IsNullOrEmpty(loginToken) ? mLoginToken : loginToken, string.IsNullOrEmpty(loginPath) ? mLoginPath : loginPath);
        }
    }
}
