/*
 * Pairs a sequence number with the connectionTestInfo target it refers to.
 */
namespace VellaLix.Module.RestAPI
{
    public class ConnectTestCallBackData
    {
        public int sequence { get; set; }
        public connectionTestInfo testTarget { get; set; }
    }
}
