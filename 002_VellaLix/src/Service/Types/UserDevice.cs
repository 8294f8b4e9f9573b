namespace VellaLix.Service.Types
{
    public class UserDevice
    {
        public long id { get; set; }
        public string deviceSn { get; set; }
        public string displayName { get; set; }
    }
}
