/*
 * A link and a version string, both plain settable properties.
 */
namespace VellaLix.Module.RestAPI
{
    public class ErrorCodeResource
    {
        public string link { get; set; }
        public string version { get; set; }
    }
}
