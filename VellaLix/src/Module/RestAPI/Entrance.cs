/*
 * One entry of MultiConfig's entrance list: flag, visibility and address.
 */
namespace VellaLix.Module.RestAPI
{
    public class Entrance
    {
        public string flag { get; set; }
        public bool display { get; set; }
        public string url { get; set; }
    }
}
