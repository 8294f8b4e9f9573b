/*
 * Stores a window's name, size, position, topmost flag and state so it can be saved in settings.
 * The DefaultValue attributes only describe defaults to serializers and designers and do not set
 * anything, so a new struct holds zeros, false and nulls.
 */
using System.ComponentModel;

// 注意: 存储在设置中的所有数据都应该定义成结构体，如果一个类型定义为类，那么存储到配置文件时存储的是ID。
namespace NemoClient.ViewModel
{
    /// <summary>
    /// 名称：窗体位置信息
    /// </summary>
    public struct WindowPositionStatus
    {
        public string window { get; set; }

        [DefaultValue(854)]
        public double Height { get; set; }

        [DefaultValue(566)]
        public double Width { get; set; }

        [DefaultValue(62)]
        public double Top { get; set; }

        [DefaultValue(213)]
        public double Left { get; set; }

        [DefaultValue(true)]
        public bool Topmost { get; set; }

        public string WindowState { get; set; }
    }
}
