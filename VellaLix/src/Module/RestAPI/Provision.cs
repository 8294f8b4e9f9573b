/*
 * An id and uri pair, both plain string properties.
 */
namespace VellaLix.Module.RestAPI
{
    public class Provision
    {
        public string id { get; set; }
        public string uri { get; set; }
    }
}
