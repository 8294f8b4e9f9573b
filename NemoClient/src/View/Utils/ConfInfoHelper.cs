using System.Linq;
using WinXYSDK;

namespace NemoClient.View.Utils
{
    public static class ConfInfoHelper
    {
        /// <summary>
        /// True while someone in the conference sends content.
        /// </summary>
        public static bool IsContentExist(ConfInfoManaged confInfo)
        {
            return confInfo?.sessionInfos?.Any(s => s != null && s.sessionType == AVSessionTypeManaged.AV_SESSION_TYPE_CONTENT && s.endpointCount > 0) ?? false;
        }
    }
}
