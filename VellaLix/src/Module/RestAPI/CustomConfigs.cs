/*
 * Returned by getCustomConfig through parseResponse: two service contacts, a site address and two
 * feature switches.
 */
namespace VellaLix.Module.RestAPI
{
    public class CustomConfigs
    {
        public string customerServiceNemo { get; set; }
        public string customerServicePhone { get; set; }
        public string officialSite { get; set; }
        public bool enableLive { get; set; }
        public bool enableShareCenter { get; set; }
    }
}
