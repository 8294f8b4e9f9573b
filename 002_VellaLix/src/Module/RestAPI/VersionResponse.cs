namespace VellaLix.Module.RestAPI
{
    public class VersionResponse
    {
        public string version { get; set; }
        public string downloadUrl { get; set; }
    }
}
