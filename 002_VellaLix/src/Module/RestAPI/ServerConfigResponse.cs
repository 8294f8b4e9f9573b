using System.Collections.Generic;

namespace VellaLix.Module.RestAPI
{
    public class ServerConfigResponse
    {
        public List<connectionTestInfo> connectionTest { get; set; }
        public ErrorCodeResource errorCode { get; set; }
    }
}
