namespace VellaLix.Service.Types
{
    public class DBEnterpriseDomain
    {
        public string Domain { get; set; }
        public bool RememberDomain { get; set; }
    }
}
