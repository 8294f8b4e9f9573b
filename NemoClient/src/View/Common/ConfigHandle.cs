/*
 * Handles two debug files in the user profile folder. One is an audio debug file that is written
 * with fixed content or deleted. The other is a JSON debug file; when it parses, its enabled proxy
 * settings are passed to the Nemo service and the parsed object is stored in the shared UI state.
 */
using log4net;
using NemoClient.ViewModel;
using VellaLix.Service;
using VellaLix.Utils.Common;
using System;
using System.IO;
using System.Text;

namespace NemoClient.View.Common
{
    class ConfigHandle
    {
        static readonly ILog log = LogManager.GetLogger(typeof(ConfigHandle).Name);
        public static void CreateAecDebugConfigFile()
        {
            string fileName = Environment.ExpandEnvironmentVariables("%USERPROFILE%") + "\\aelog.config";
            string cfgContent = "Enabled 1\nDumpMask 3\nAll 3\n";
            // Overwrites any existing file with the fixed three-line content.
            File.WriteAllText(fileName, cfgContent, Encoding.Default);
        }
        public static void DeleteAecDebugConfigFile()
        {
            string fileName = Environment.ExpandEnvironmentVariables("%USERPROFILE%") + "\\aelog.config";
            // Nothing happens when the file is absent.
            if (File.Exists(fileName))
                File.Delete(fileName);
        }
        public static void CheckCommonDebugConfigFile()
        {
            string fileName = Environment.ExpandEnvironmentVariables("%USERPROFILE%") + "\\nemoDebug.config";
            // Any failure while reading, parsing or applying proxies is only logged at debug
            // level, so a bad file cannot stop the caller.
            try
            {
                if (File.Exists(fileName))
                {
                    string cfgContent = File.ReadAllText(fileName, Encoding.UTF8);
                    log.Debug("common debug file cfgContent:　" + cfgContent);
                    CommonDebugConfig configObj = (CommonDebugConfig)JsonUtil.toObject(cfgContent, typeof(CommonDebugConfig));
                    // A proxy is applied only when its section exists, is enabled and has a
                    // non-empty host. Without these, the service's proxy settings are left
                    // untouched.
                    if (configObj != null)
                    {
                        //代理处理
                        if (configObj.tcpProxyConfig != null && configObj.tcpProxyConfig.enable && (object)configObj.tcpProxyConfig.host!=null&& configObj.tcpProxyConfig.host.Length>0)
                            NemoServiceFactory.getNemoService()?.setWebProxy(configObj.tcpProxyConfig.host, configObj.tcpProxyConfig.port, 1024);
                        if (configObj.udpProxyConfig != null && configObj.udpProxyConfig.enable && (object)configObj.udpProxyConfig.host != null && configObj.udpProxyConfig.host.Length > 0)
                            NemoServiceFactory.getNemoService()?.setMediaProxy(configObj.udpProxyConfig.host, configObj.udpProxyConfig.port);

                        // The parsed config is stored whether or not any proxy was enabled.
                        AppUIState.getIntance().CommonDebugConfig = configObj;
                    }
                }
            }
            catch (Exception ex)
            {
                log.Debug("common debug file error:　" + ex.ToString());
            }
        }
    }
}
