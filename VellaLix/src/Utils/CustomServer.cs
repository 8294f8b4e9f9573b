namespace VellaLix.Utils
{
    /// <summary>
    /// One preset server of a customer build, as listed in its function config.
    /// </summary>
    public class CustomServer
    {
        public string Name { get; set; }
        public string Host { get; set; }
        public int HttpPort { get; set; } = 80;
        public int HttpsPort { get; set; } = 443;
    }
}
