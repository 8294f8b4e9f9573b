namespace VellaLix.Module.RestAPI
{
    public class RecordAuthor
    {
        public bool recordAuth { get; set; }
    }
}
