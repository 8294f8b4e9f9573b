/*
 * An authorize flag and a recording address, reported through onRestRecordAuthResult.
 */
namespace VellaLix.Module.RestAPI
{
    public class RecordAuthor
    {
        public bool authorize { get; set; }
        public string recordingUrl { get; set; }
    }
}
