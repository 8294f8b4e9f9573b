namespace VellaLix.Module.RestAPI
{
    public class ShareConferenceInfoResponse
    {
        public string shareUrl { get; set; }
        public string content { get; set; }
    }
}
