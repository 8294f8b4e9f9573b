/*
 * Its only field, ccs, is an integer array that stays null until filled.
 */
namespace NemoClient.ViewModel
{
    /// <summary>
    /// 名称：消息对象，用于解析接收的JSON对象
    /// </summary>
    public class IMNotifyInfo
    {
        public int[] ccs;
    }
}
