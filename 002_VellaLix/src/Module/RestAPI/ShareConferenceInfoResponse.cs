namespace VellaLix.Module.RestAPI
{
    public class ShareConferenceInfoResponse
    {
        public string number { get; set; }
        public string shareUrl { get; set; }
    }
}
