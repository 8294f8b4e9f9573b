/*
 * A named server address: an ip string and a ushort port, so the port stays within 0 to 65535.
 */
namespace VellaLix.Module.RestAPI
{
    public class NetTestServer
    {
        public string name { get; set; }
        public string ip { get; set; }
        public ushort port { get; set; }
    }
}
