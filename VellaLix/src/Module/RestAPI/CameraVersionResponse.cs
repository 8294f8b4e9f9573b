/*
 * Declares no members, so an instance carries no data at all.
 */
namespace VellaLix.Module.RestAPI
{
    public class CameraVersionResponse
    {
    }
}
