namespace VellaLix.Module.RestAPI
{
    public class NotificationUserinfo
    {
        public string displayName { get; set; }
    }
}
