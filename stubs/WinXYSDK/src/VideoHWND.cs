// Stand-in for VideoHWND of the WinXYSDK media engine's managed API (WinXYSDKManaged.dll), the element that hosts
// the engine's video window. The stand-in renders nothing: the element is blank.
using System.Windows;
using System.Windows.Controls;

namespace WinXYSDK
{
    public class VideoHWND : FrameworkElement, IVideoElement
    {
        /// <summary>Takes the element out of the element that holds it, so that it can be placed elsewhere.</summary>
        public void ResetParent()
        {
            switch (Parent)
            {
                case Decorator decorator:
                    decorator.Child = null;
                    break;
                case Panel panel:
                    panel.Children.Remove(this);
                    break;
                case ContentControl content:
                    content.Content = null;
                    break;
            }
        }
    }
}
