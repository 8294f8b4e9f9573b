using System;
using System.Windows.Media.Imaging;

namespace NemoClient.ViewModel
{
    /// <summary>
    /// One window shown on the current page of the share-content picker, with the live DWM
    /// thumbnail registered for it.
    /// </summary>
    public class ListItemTemplate
    {
        public ListItemTemplate(int id, IntPtr handle, string windowName, BitmapSource thumbnail, AppInfoManagedWrapped selectedAppinfo)
        {
            Id = id;
            Handle = handle;
            WindowName = windowName;
            Thumbnail = thumbnail;
            this.selectedAppinfo = selectedAppinfo;
        }

        /// <summary>
        /// The slot on the page, from 0.
        /// </summary>
        public int Id { get; private set; }

        public IntPtr Handle { get; private set; }

        public string WindowName { get; private set; }

        /// <summary>
        /// The still picture shown when no live thumbnail can be registered.
        /// </summary>
        public BitmapSource Thumbnail { get; private set; }

        public AppInfoManagedWrapped selectedAppinfo { get; private set; }

        /// <summary>
        /// The registered DWM thumbnail; IntPtr.Zero when none.
        /// </summary>
        public IntPtr ThumbnailHandle { get; set; }
    }
}
