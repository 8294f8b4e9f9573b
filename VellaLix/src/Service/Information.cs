namespace VellaLix.Service
{
    /// <summary>
    /// A notice sent to the participants of a call (a request to speak and its cancel): its kind, when it was
    /// made (Unix time), and who made it (name as Base64 of its UTF-8 bytes, and uri).
    /// </summary>
    public class Information
    {
        public string type { get; set; }
        public string startTime { get; set; }
        public string name { get; set; }
        public string uri { get; set; }
    }
}
