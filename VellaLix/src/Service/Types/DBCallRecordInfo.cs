/*
 * One call record as plain settable properties: who was dialled and how, when, and whether a
 * password is needed.
 */
namespace VellaLix.Service.Types
{
    public class DBCallRecordInfo
    {
        public string id { get; set; }
        public string displayName { get; set; }
        public string dialNumber { get; set; }
        public string portrailUrl { get; set; }
        public int type { get; set; }
        public bool needPassword { get; set; }
        public long date { get; set; }
        public int category { get; set; }
    }
}
