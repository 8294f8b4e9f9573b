/*
 * Declares no members, so an instance carries no data.
 */
namespace VellaLix.Module.RestAPI
{
    public class FeatureProvision
    {
    }
}
