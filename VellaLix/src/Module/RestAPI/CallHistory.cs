/*
 * One call history entry: an integer call type, a call URL and a target.
 */
namespace VellaLix.Module.RestAPI
{
    public class CallHistory
    {
        public int callType { get; set; }
        public string callUrl { get; set; }
        public string target { get; set; }
    }
}
