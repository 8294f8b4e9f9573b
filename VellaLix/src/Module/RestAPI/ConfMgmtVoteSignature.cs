/*
 * Vote state for a conference as plain properties. duration and endUtcTime are longs whose unit
 * this type does not fix.
 */
namespace VellaLix.Module.RestAPI
{
    public class ConfMgmtVoteSignature
    {
        public string conferenceNo { get; set; }
        public int voteType { get; set; }
        public bool stop { get; set; }
        public long duration { get; set; }
        public long endUtcTime { get; set; }
        public string questionnaireId { get; set; }
        public string newWebViewUrl { get; set; }
    }
}
