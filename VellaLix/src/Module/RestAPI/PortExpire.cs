/*
 * Declares no members; an instance holds no data.
 */
namespace VellaLix.Module.RestAPI
{
    public class PortExpire
    {
    }
}
