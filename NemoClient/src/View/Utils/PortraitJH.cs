using System;
using System.Windows.Media.Imaging;

namespace NemoClient.View.Utils
{
    /// <summary>
    /// Pictures of the call history rows: PortraitMgr's cache, with the row's id handed back to
    /// the callback so the finished download finds its row.
    /// </summary>
    public class PortraitJH
    {
        private static readonly PortraitJH mInstance = new PortraitJH();

        public static PortraitJH getInstance()
        {
            return mInstance;
        }

        public BitmapImage getPortait(string url, string id, Action<string, string, string> onDownloaded, bool useDefault)
        {
            return PortraitMgr.getInstance().getPortait(url, (u, localFile) => onDownloaded?.Invoke(u, id, localFile), useDefault);
        }
    }
}
