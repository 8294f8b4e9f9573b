/*
 * Wraps LDAPData, a domain and a return address, as the data member, which stays null until set.
 */
namespace VellaLix.Module.RestAPI
{
    public class LDAPResponse
    {
        public class LDAPData
        {
            public string domain { get; set; }
            public string returnUrl { get; set; }
        }

        public LDAPData data { get; set; }
    }
}
