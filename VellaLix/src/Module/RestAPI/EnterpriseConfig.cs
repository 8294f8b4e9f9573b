/*
 * A single switch, enableApplySpeak, read as MultiConfig's enterpriseConfig member.
 */
namespace VellaLix.Module.RestAPI
{
    public class EnterpriseConfig
    {
        public bool enableApplySpeak { get; set; }
    }
}
