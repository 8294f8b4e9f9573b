/*
 * Holds one string naming the network test server.
 */
namespace VellaLix.Module.RestAPI
{
    public class AutonetTestServer
    {
        public string netTestServer { get; set; }
    }
}
