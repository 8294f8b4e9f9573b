/*
 * Declares popup flow directions, with TopToBottom as 0, and a state-change delegate that receives
 * a PopupInfo.
 */
using NemoClient.View.PopupWindows;
using System.Windows;
using System.Windows.Threading;

namespace NemoClient.View.Utils
{
    enum PopupFlowDirection
    {
        TopToBottom = 0,
        BottomToTop,
        LeftToRight,
        RightToLeft
    }

    internal delegate void StateChangedHandler(PopupInfo info);
}
