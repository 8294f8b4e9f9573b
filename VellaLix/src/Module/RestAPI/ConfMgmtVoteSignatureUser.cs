/*
 * Carries only a conference number string and nothing else.
 */
namespace VellaLix.Module.RestAPI
{
    public class ConfMgmtVoteSignatureUser
    {
        public string conferenceNo { get; set; }
    }
}
