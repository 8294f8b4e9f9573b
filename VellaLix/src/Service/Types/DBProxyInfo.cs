using VellaLix.Utils.Common;

namespace VellaLix.Service.Types
{
    /// <summary>
    /// The proxy settings as the store keeps them (JSON text): web proxy (type 1 user-set, 2 from the system),
    /// media (UDP) proxy, SOCKS5 proxy, and the anonymous display name kept beside them.
    /// </summary>
    public class DBProxyInfo
    {
        public int type { get; set; }
        public string host { get; set; }
        public int port { get; set; }
        public int udpType { get; set; }
        public string udpHost { get; set; }
        public int udpPort { get; set; }
        public int socks5Type { get; set; }
        public string socks5Host { get; set; }
        public int socks5Port { get; set; }
        public string username { get; set; }
        public string password { get; set; }
        public string displayName { get; set; }

        /// <summary>
        /// The JSON text the store keeps (dbUpdateProxyInfo takes it).
        /// </summary>
        public override string ToString()
        {
            return JsonUtil.toJson(this);
        }
    }
}
