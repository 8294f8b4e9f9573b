// Stand-in for VideoHWND of the WinXYSDK media engine's managed API (WinXYSDKManaged.dll), the element that hosts
// the engine's video window. The stand-in renders nothing: the element is blank.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace WinXYSDK
{
    public class VideoHWND : FrameworkElement, IVideoElement
    {
        private static readonly Dictionary<string, VideoHWND> sElements = new Dictionary<string, VideoHWND>();

        /// <summary>The element of a video source: one a source, made on first use (on the UI thread).</summary>
        internal static VideoHWND ForSource(string sourceId)
        {
            lock (sElements)
            {
                if (!sElements.TryGetValue(sourceId, out VideoHWND element))
                {
                    element = new VideoHWND();
                    sElements[sourceId] = element;
                }
                return element;
            }
        }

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
