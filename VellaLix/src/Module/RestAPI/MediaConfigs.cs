/*
 * An int receive-stream limit and two resolution strings, all plain properties.
 */
namespace VellaLix.Module.RestAPI
{
    public class MediaConfigs
    {
        public int pvrxMaxRecvStream { get; set; }
        public string pvrxResolution { get; set; }
        public string pvtxResolution { get; set; }
    }
}
