/*
 * Availability and owner with an optional RestAPIExecptionResponse, reported through
 * onRestChargeStorageResult.
 */
namespace VellaLix.Module.RestAPI
{
    public class ChargeStorage
    {
        public bool available { get; set; }
        public string owner { get; set; }
        public RestAPIExecptionResponse APIExecption { get; set; }
    }
}
