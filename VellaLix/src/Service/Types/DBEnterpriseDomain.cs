/*
 * A domain name with a flag for whether to remember it, set at construction or afterwards.
 */
namespace VellaLix.Service.Types
{
    public class DBEnterpriseDomain
    {
        /// <summary>
        /// Leaves Domain null and RememberDomain false.
        /// </summary>
        public DBEnterpriseDomain()
        {
        }

        public DBEnterpriseDomain(string domain, bool rememberDomain)
        {
            Domain = domain;
            RememberDomain = rememberDomain;
        }

        public string Domain { get; set; }
        public bool RememberDomain { get; set; }
    }
}
