using Newtonsoft.Json;

namespace VellaLix.Module.RestAPI
{
    public class ChargeStorage
    {
        public string owner { get; set; }
        [JsonIgnore]
        public RestAPIExecptionResponse APIExecption { get; set; }
    }
}
