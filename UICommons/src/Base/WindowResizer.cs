using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;

namespace UICommons.Base
{
    /// <summary>
    /// Resizing and moving of a borderless window through thin edge elements. The element's name
    /// gives the edge: top, bottom, left, right, topLeft, topRight, bottomLeft or bottomRight.
    /// </summary>
    public class WindowResizer
    {
        private const int WM_SYSCOMMAND = 0x112;
        private const int SC_SIZE = 0xF000;

        private enum ResizeDirection
        {
            None = 0,
            Left = 1,
            Right = 2,
            Top = 3,
            TopLeft = 4,
            TopRight = 5,
            Bottom = 6,
            BottomLeft = 7,
            BottomRight = 8,
        }

        private readonly Window mWindow;

        public WindowResizer(Window window)
        {
            mWindow = window;
        }

        /// <summary>
        /// Starts the system's sizing loop for the edge under the mouse, so the window follows the
        /// mouse until the button is released.
        /// </summary>
        public void resizeWindow(object sender)
        {
            ResizeDirection direction = GetDirection(sender);
            if (direction == ResizeDirection.None || Mouse.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }
            IntPtr hwnd = new WindowInteropHelper(mWindow).Handle;
            if (hwnd == IntPtr.Zero)
            {
                return;
            }
            Mouse.Capture(null);
            Win32.SendMessage(hwnd, WM_SYSCOMMAND, SC_SIZE + (int)direction, 0);
        }

        public void displayResizeCursor(object sender)
        {
            switch (GetDirection(sender))
            {
                case ResizeDirection.Left:
                case ResizeDirection.Right:
                    mWindow.Cursor = Cursors.SizeWE;
                    break;
                case ResizeDirection.Top:
                case ResizeDirection.Bottom:
                    mWindow.Cursor = Cursors.SizeNS;
                    break;
                case ResizeDirection.TopLeft:
                case ResizeDirection.BottomRight:
                    mWindow.Cursor = Cursors.SizeNWSE;
                    break;
                case ResizeDirection.TopRight:
                case ResizeDirection.BottomLeft:
                    mWindow.Cursor = Cursors.SizeNESW;
                    break;
            }
        }

        public void resetCursor()
        {
            if (Mouse.LeftButton != MouseButtonState.Pressed)
            {
                mWindow.Cursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// Moves the window with the mouse; DragMove works only while the left button is down.
        /// </summary>
        public void dragWindow()
        {
            if (Mouse.LeftButton == MouseButtonState.Pressed)
            {
                mWindow.DragMove();
            }
        }

        private static ResizeDirection GetDirection(object sender)
        {
            FrameworkElement fe = sender as FrameworkElement;
            if (fe == null || string.IsNullOrEmpty(fe.Name))
            {
                return ResizeDirection.None;
            }
            ResizeDirection direction;
            return Enum.TryParse(fe.Name, true, out direction) ? direction : ResizeDirection.None;
        }
    }
}
