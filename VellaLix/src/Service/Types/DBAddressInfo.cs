/*
 * Server address settings kept by the store; setServerAddress appends mHttpsPort when it is above
 * zero and the address has no "://".
 */
namespace VellaLix.Service.Types
{
    public class DBAddressInfo
    {
        public string mServerAddress { get; set; }
        public string mDisplayAddress { get; set; }
        public int mHttpPort { get; set; }
        public int mHttpsPort { get; set; }
        public bool isUserAssignDomain { get; set; }
        public bool hadReplaceDomain { get; set; }
        public bool isInDefaultPartition { get; set; } = true;
    }
}
