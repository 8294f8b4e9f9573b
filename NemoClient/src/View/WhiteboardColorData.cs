using System.Windows.Media;

namespace NemoClient.View
{
    /// <summary>
    /// A pen colour of the whiteboard and annotation: the "#rrggbbaa" text sent to the server
    /// and the colour drawn.
    /// </summary>
    public class WhiteboardColorData
    {
        /// <summary>
        /// The colour is read from rgbaStr ("#rrggbbaa").
        /// </summary>
        public WhiteboardColorData(string rgbaStr)
        {
            RgbaStr = rgbaStr;
            uint rgba = System.Convert.ToUInt32(rgbaStr.TrimStart('#'), 16);
            Color = Color.FromArgb((byte)rgba, (byte)(rgba >> 24), (byte)(rgba >> 16), (byte)(rgba >> 8));
        }

        /// <summary>
        /// For a text that is not a colour, such as the eraser's "#0".
        /// </summary>
        public WhiteboardColorData(string rgbaStr, Color color)
        {
            RgbaStr = rgbaStr;
            Color = color;
        }

        public string RgbaStr { get; private set; }

        public Color Color { get; private set; }
    }
}
