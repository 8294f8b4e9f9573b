/*
 * Wrapper whose data member holds a single AiUserInfoResponse.
 */
namespace VellaLix.Module.RestAPI
{
    public class AiUserProfileResponse
    {
        public AiUserInfoResponse data { get; set; }
    }
}
