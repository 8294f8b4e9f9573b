namespace NemoClient.Controls.UserControl
{
    public enum MarqueeType
    {
        /// <summary>
        /// Direction in which the marquee text scrolls.
        /// </summary>
        LeftToRight, //左到右
        RightToLeft, //右到左
        TopToBottom, //上到下
        BottomToTop  //下到上
    }
}
