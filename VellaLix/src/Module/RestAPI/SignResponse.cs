/*
 * Holds a single status string.
 */
namespace VellaLix.Module.RestAPI
{
    public class SignResponse
    {
        public string status { get; set; }
    }
}
