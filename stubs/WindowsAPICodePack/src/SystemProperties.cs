// Stand-in for SystemProperties of the Windows API Code Pack (Microsoft.WindowsAPICodePack.dll): the one
// shell property key the client sets, System.AppUserModel.ID (PKEY_AppUserModel_ID of the Windows SDK).
using Guid = System.Guid;

namespace Microsoft.WindowsAPICodePack.Shell.PropertySystem
{
    public static class SystemProperties
    {
        public static class System
        {
            public static class AppUserModel
            {
                public static PropertyKey ID => new PropertyKey(new Guid("9F4C2855-9F79-4B39-A8D0-E1D42DE1D5F3"), 5);
            }
        }
    }
}
