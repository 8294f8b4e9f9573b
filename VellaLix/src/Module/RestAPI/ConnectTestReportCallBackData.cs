/*
 * Wraps a ConnectTestResultReport together with an int named retry.
 */
namespace VellaLix.Module.RestAPI
{
    public class ConnectTestReportCallBackData
    {
        public ConnectTestResultReport reportResult { get; set; }
        public int retry { get; set; }
    }
}
