/*
 * Two tip-window results, close (0) or confirm (1).
 */
namespace NemoClient.View.CallWindows
{
    public enum TipWindowResult
    {
        RET_CLOSE = 0,
        RET_CONFIRM = 1,
    }
}
