using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using UICommons.Base;

namespace NemoClient.View
{
    /// <summary>
    /// A Popup that is not kept above every other window, unless IsTopmost is set. A plain WPF
    /// Popup is always topmost and would stay over other programs' windows.
    /// </summary>
    public class PopupNonTopmost : Popup
    {
        private static readonly IntPtr HWND_TOPMOST = new IntPtr(-1);
        private static readonly IntPtr HWND_NOTOPMOST = new IntPtr(-2);
        private const uint SWP_NOSIZE = 0x0001;
        private const uint SWP_NOMOVE = 0x0002;
        private const uint SWP_NOACTIVATE = 0x0010;
        private const uint SWP_NOOWNERZORDER = 0x0200;

        public static readonly DependencyProperty IsTopmostProperty = DependencyProperty.Register(
            "IsTopmost", typeof(bool), typeof(PopupNonTopmost), new FrameworkPropertyMetadata(false, OnIsTopmostChanged));

        public bool IsTopmost
        {
            get { return (bool)GetValue(IsTopmostProperty); }
            set { SetValue(IsTopmostProperty, value); }
        }

        private static void OnIsTopmostChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            PopupNonTopmost popup = (PopupNonTopmost)obj;
            if (popup.IsOpen)
            {
                popup.SetTopmostState((bool)e.NewValue);
            }
        }

        protected override void OnOpened(EventArgs e)
        {
            base.OnOpened(e);
            SetTopmostState(IsTopmost);
        }

        /// <summary>
        /// Moves the open popup's window into or out of the topmost band.
        /// </summary>
        public void SetTopmostState(bool isTop)
        {
            if (Child == null)
            {
                return;
            }
            HwndSource hwndSource = PresentationSource.FromVisual(Child) as HwndSource;
            if (hwndSource == null)
            {
                return;
            }
            Win32.SetWindowPos(hwndSource.Handle, isTop ? HWND_TOPMOST : HWND_NOTOPMOST, 0, 0, 0, 0,
                SWP_NOMOVE | SWP_NOSIZE | SWP_NOACTIVATE | SWP_NOOWNERZORDER);
        }
    }
}
