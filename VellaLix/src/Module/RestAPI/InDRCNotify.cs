/*
 * Carries a single int gain value and nothing else.
 */
namespace VellaLix.Module.RestAPI
{
    public class InDRCNotify
    {
        public int gain { get; set; }
    }
}
