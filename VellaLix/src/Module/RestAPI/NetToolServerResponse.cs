/*
 * Holds netTestServer as one string, not as a NetTestServer object.
 */
namespace VellaLix.Module.RestAPI
{
    public class NetToolServerResponse
    {
        public string netTestServer { get; set; }
    }
}
