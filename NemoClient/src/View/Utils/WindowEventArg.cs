using System;

namespace NemoClient.View.Utils
{
    /// <summary>
    /// A top-level window that was created or destroyed.
    /// </summary>
    public class WindowEventArg : EventArgs
    {
        public IntPtr WindowHandle { get; set; }

        public string WindowTitle { get; set; }

        /// <summary>
        /// File name of the program that owns the window, e.g. "WINWORD.EXE".
        /// </summary>
        public string ExeName { get; set; }
    }
}
