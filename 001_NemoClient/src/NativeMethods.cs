using NemoClient.ViewModel;
using System;
using System.Security.Principal;
using System.Windows;
using UICommons.Base;

namespace NemoClient
{
    class NativeMethods
    {
        public static bool ShowMainWindow(IntPtr hWnd)
        {
            Win32.OpenIcon(hWnd);
            return Win32.ShowWindow(hWnd, 9);
        }
    }
}
