/*
 * Describes one running application window for a WPF view: its name, its numeric category, its
 * main window handle, its monitor rectangle, a thumbnail, its process name and its process id.
 * Only IsVisible raises PropertyChanged, so a bound view sees later changes to the other
 * properties only if it reads them again.
 */
using VellaLix.Module.RestAPI;
using VellaLix.Utils.Common;
using System;
using System.ComponentModel;
using System.Drawing;
using WinXYSDK;

namespace NemoClient.ViewModel
{
    public class AppInfoManagedWrapped : INotifyPropertyChanged
    {
        public String AppName { get; set; }
        public int category { get; set; }//媒体1，演示2，IM:3
        public String categeryDescription { get; set; }//应用描述
        public IntPtr HAppMainWnd { get; set; }//句柄
        public Rectangle monitorRect { get; set; }
        public System.Windows.Media.Imaging.BitmapSource Thumbnail { get; set; }//缩略图
        public String ProcessName { get; set; }//进程名称
        public uint ProcessId { get; set; }//进程号
        /// <summary>
        /// Held as text rather than a bool, and starts as an empty string.
        /// </summary>
        private String isVisible = ""; 
        public event PropertyChangedEventHandler PropertyChanged;
        public String IsVisible
        {
            get => isVisible;
            set
            {
                isVisible = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("IsVisible"));
                }
            }
        }
    }
}
