/*
 * Plain settable properties for a link token login: login type, path, token, access server and a
 * withMcuDetect flag.
 */
namespace VellaLix.Service.RestAPI
{
    public class LinkTokenLogin
    {
        public string loginType { get; set; }
        public string loginPath { get; set; }
        public string loginToken { get; set; }
        public string accessServer { get; set; }
        public bool withMcuDetect { get; set; }
    }
}
