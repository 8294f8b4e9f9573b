/*
 * Profile fields of one user plus a needUpdate flag; AiUserProfileResponse wraps this object in
 * its data member.
 */
namespace VellaLix.Module.RestAPI
{
    public class AiUserInfoResponse
    {
        public int userId { get; set; }
        public bool needUpdate { get; set; }
        public string userName { get; set; }
        public string userNickName { get; set; }
        public string userTitle { get; set; }
        public string userPhone { get; set; }
        public string userIdentifyCard { get; set; }
    }
}
