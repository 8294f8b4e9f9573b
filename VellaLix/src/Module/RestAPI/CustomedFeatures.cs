/*
 * Declares no members; an instance holds nothing to read.
 */
namespace VellaLix.Module.RestAPI
{
    public class CustomedFeatures
    {
    }
}
