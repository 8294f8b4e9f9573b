/*
 * Describes one display for binding: its name, its tag, a text flag for the primary monitor ("0"
 * by default), whether it is usable, and its rectangle. Only IsCanUse reports changes, through
 * MvvmLight's RaisePropertyChanged.
 */
using GalaSoft.MvvmLight;
using System;
using System.Drawing;

namespace NemoClient.ViewModel
{
    /// <summary>
    /// 名称：ScreenInfo的数据操作类
    /// </summary>
    public class ScreenInfo : ObservableObject
    {
        private String isOriginal = "0";    //显示屏是否为主显示器
        public String name { get; set; }    //显示器名称
        public UInt32 Tag { get; set; }     //显示器Tag
        /// <summary>
        /// Assigning this does not raise a change notification.
        /// </summary>
        public String IsOriginal { get => isOriginal; set => isOriginal = value; }

        private Boolean isCanUse = true;    //显示器是否插拔
        public Boolean IsCanUse {
            get { return isCanUse; }
            set
            {
                isCanUse = value;
                RaisePropertyChanged("IsCanUse");
            }
        }

        public Rectangle rect { get; set; } //显示器分辨率
    }
}
