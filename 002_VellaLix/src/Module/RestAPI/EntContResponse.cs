namespace VellaLix.Module.RestAPI
{
    public class EntContResponse
    {
        public long vs { get; set; }
    }
}
