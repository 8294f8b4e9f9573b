/*
 * Stored contacts version of one user within one enterprise, matched by userID.
 */
namespace VellaLix.Module.DataCenter
{
    public class EnterpriseContactVersion
    {
        public string userID { get; set; }
        public string enterpriseId { get; set; }
        public long vs { get; set; }
    }
}
