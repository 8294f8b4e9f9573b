/*
 * One name-value field whose name starts as the text displayName.
 */
namespace VellaLix.Module.RestAPI
{
    public class DisplayName
    {
        public string name { get; set; } = "displayName";
        public string value { get; set; }
    }
}
