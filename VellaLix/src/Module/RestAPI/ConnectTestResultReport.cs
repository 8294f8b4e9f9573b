/*
 * One report: a sequence number, a type string and an array of testResult entries, each holding an
 * address with result and reason strings.
 */
namespace VellaLix.Module.RestAPI
{
    public class ConnectTestResultReport
    {
        public class testResult
        {
            public string addr { get; set; }
            public string result { get; set; }
            public string reason { get; set; }
        }

        public int sequence { get; set; }
        public string type { get; set; }
        public testResult[] test { get; set; }
    }
}
