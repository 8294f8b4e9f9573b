/*
 * Two string settings, carried inside MultiConfig as its EOPCustomizedConfig member.
 */
namespace VellaLix.Module.RestAPI
{
    public class EOPCustomizedConfig
    {
        public string showService188 { get; set; }
        public string hideInviteTypeConfig { get; set; }
    }
}
