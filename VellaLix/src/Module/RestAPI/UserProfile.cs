/*
 * A user's account data: a numeric id beside a string userId, contact details, a validate flag,
 * the enterprise, picture strings and a long passwordExpireTime. When Json.NET reads it, a missing
 * long reads as 0 and a missing string as null.
 */
namespace VellaLix.Module.RestAPI
{
    public class UserProfile
    {
        public long id { get; set; }
        public string userId { get; set; }
        public string displayName { get; set; }
        public string cellPhone { get; set; }
        public string email { get; set; }
        public bool validate { get; set; }
        public string identityKey { get; set; }
        public string enterpriseId { get; set; }
        public long passwordExpireTime { get; set; }
        public string profilePicture { get; set; }
        public string roundPicture { get; set; }
        public string userFlag { get; set; }
    }
}
