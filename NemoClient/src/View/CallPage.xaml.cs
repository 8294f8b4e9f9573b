namespace NemoClient.View
{
    public enum CommandType
    {
        /// <summary>
        /// Values are explicit, so reordering members keeps their numeric meaning.
        /// </summary>
        Mouse = 0, //鼠标
        Pencil = 1,//铅笔
        Highlighter = 2,//荧光笔
        Eraser = 3,//橡皮檫
        Clear = 4,//清除所有标记
    }
}
