using System;
using System.Collections.Generic;
using System.Windows;

namespace UICommons.Base
{
    /// <summary>
    /// Window that belongs to another window and is registered under a name, so it can be found
    /// or closed by that name from anywhere. A name holds one window; a newer window with the
    /// same name replaces the older one in the register.
    /// </summary>
    public class OChildWindow : OWindow
    {
        private static readonly Dictionary<string, OChildWindow> sChildWindows = new Dictionary<string, OChildWindow>();

        private string mChildName;

        public OChildWindow(string name, Window owner)
        {
            mChildName = name;
            if (owner != null && owner != this && owner.IsLoaded)
            {
                Owner = owner;
            }
            if (!string.IsNullOrEmpty(name))
            {
                sChildWindows[name] = this;
            }
        }

        protected override void OnClosed(object sender, EventArgs e)
        {
            OChildWindow registered;
            if (mChildName != null && sChildWindows.TryGetValue(mChildName, out registered) && registered == this)
            {
                sChildWindows.Remove(mChildName);
            }
            base.OnClosed(sender, e);
        }

        /// <summary>
        /// The open window registered under name, or null.
        /// </summary>
        public static OChildWindow FindChildWindowByName(string name)
        {
            OChildWindow win;
            if (name != null && sChildWindows.TryGetValue(name, out win) && !win.IsClosed)
            {
                return win;
            }
            return null;
        }

        public static void CloseChildWindowByName(string name)
        {
            FindChildWindowByName(name)?.Close();
        }
    }
}
