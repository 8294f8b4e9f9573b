/*
 * The JSON error body of a failed REST reply; RestAPI.GetRestErrorResult maps its errorCode onto
 * RestAPIResults.
 */
namespace VellaLix.Module.RestAPI
{
    public class RestAPIExecptionResponse
    {
        public class ExecptionDetail
        {
            public string account { get; set; }
        }

        public int errorCode { get; set; }
        public string developerMessage { get; set; }
        public ExecptionDetail detail { get; set; }
    }
}
