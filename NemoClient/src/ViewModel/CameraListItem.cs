/*
 * Wraps a media device record so that a list displays it by its friendly name through ToString.
 */
using WinXYSDK;

namespace NemoClient.ViewModel
{
    class CameraListItem
    {
        public MediaDevInfoManaged devinfo;
        
        public CameraListItem(MediaDevInfoManaged di)
        {
            devinfo = di;
        }

        public override string ToString()
        {
            return devinfo.devFriendlyName;
        }
    }
}
