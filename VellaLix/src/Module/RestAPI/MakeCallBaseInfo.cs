/*
 * Three strings parsed by getMakeCallBaseInfo; hide is text, not a bool.
 */
namespace VellaLix.Module.RestAPI
{
    public class MakeCallBaseInfo
    {
        public string phone { get; set; }
        public string callNum { get; set; }
        public string hide { get; set; }
    }
}
