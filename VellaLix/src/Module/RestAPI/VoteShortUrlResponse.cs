/*
 * Declares no members, so an instance carries no values.
 */
namespace VellaLix.Module.RestAPI
{
    public class VoteShortUrlResponse
    {
    }
}
