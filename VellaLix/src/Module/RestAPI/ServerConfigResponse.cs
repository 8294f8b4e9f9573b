/*
 * Server settings: addresses to test, error code and net test resources, and several server
 * addresses as strings that stay null when absent.
 */
using System.Collections.Generic;

namespace VellaLix.Module.RestAPI
{
    public class ServerConfigResponse
    {
        /// <summary>
        /// Each entry keeps accessories as JSON text, and its parsed form is a member Json.NET
        /// skips, so the server never fills it.
        /// </summary>
        public List<connectionTestInfo> connectionTest { get; set; }
        public ErrorCodeResource errorCode { get; set; }
        public NetTestServer netTestServer { get; set; }
        public string clientDownloadUrl { get; set; }
        public string clientIm { get; set; }
        public string webServerUrl { get; set; }
        public string whiteBoard { get; set; }
        public string accessServer { get; set; }
        public string logServer { get; set; }
    }
}
