/*
 * Holds only the enterprise name string; no other data is kept.
 */
namespace VellaLix.Module.RestAPI
{
    public class EnterpriseInfo
    {
        public string enterpriseName { get; set; }
    }
}
