/*
 * P/Invoke declarations for the user32 and kernel32 hook, key-state, module-handle and last-error
 * functions. ShowMainWindow calls Win32.OpenIcon and then Win32.ShowWindow with 9 on the handle,
 * and returns ShowWindow's result.
 */
using NemoClient.ViewModel;
using System;
using System.Runtime.InteropServices;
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

        [DllImport("user32.dll", SetLastError = true)]
        public static extern IntPtr SetWindowsHookEx(int idHook, Win32.HookHandlerDelegate lpfn, IntPtr hMod, uint dwThreadId);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool UnhookWindowsHookEx(IntPtr hhk);

        [DllImport("user32.dll")]
        public static extern int CallNextHookEx(IntPtr hhk, int nCode, int wParam, IntPtr lParam);

        /// <summary>
        /// The returned short has its high-order bit set, so it is negative, while the key is down.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern short GetKeyState(int nVirtKey);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr GetModuleHandle(string lpModuleName);

        [DllImport("kernel32.dll")]
        public static extern uint GetLastError();
    }
}
