using System;

namespace NemoClient.View
{
    /// <summary>
    /// A pen colour chosen on the annotation toolbar.
    /// </summary>
    public class ColorEventArgs : EventArgs
    {
        public ColorEventArgs(WhiteboardColorType color)
        {
            Color = color;
        }

        public WhiteboardColorType Color { get; private set; }
    }
}
