/*
 * Nine whiteboard colors numbered 0 to 8; each base color except White has an even value, with its
 * light variant one higher.
 */
namespace NemoClient.View
{
    /// <summary>
    /// 白板颜色
    /// </summary>
    public enum WhiteboardColorType
    {
        Yellow = 0,
        LightYellow = 1,
        Black = 2,
        LightBlack = 3,
        Blue = 4,
        LightBlue = 5,
        Red = 6,
        LightRed = 7,
        White = 8,
    }
}
