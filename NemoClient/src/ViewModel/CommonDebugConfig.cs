/*
 * Debug settings: a switch for honoring incremental upgrade commands, which defaults to true, plus
 * separate TCP and UDP proxy settings, each with an enable flag, a host and a port.
 */
using Newtonsoft.Json;
using System;
using WinXYSDK;

namespace NemoClient.ViewModel
{
    class ProxyConfig
    {
        public Boolean enable;
        public String host;
        public int port;
    }
    /// <summary>
    /// 用于调试功能配置
    /// </summary>
    class CommonDebugConfig
    {
        public Boolean upgradeEnable = true; //升级开关，是否响应差量升级指令。
        public ProxyConfig tcpProxyConfig;
        public ProxyConfig udpProxyConfig;
    }
}
