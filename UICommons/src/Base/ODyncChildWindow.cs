using System.Windows;

namespace UICommons.Base
{
    /// <summary>
    /// Child window that belongs to an element of another window (mParentFe) rather than to a
    /// fixed owner. When it loads, the window holding the element becomes its owner, so it stays
    /// above that window, minimizes with it and closes with it.
    /// </summary>
    public class ODyncChildWindow : OChildWindow
    {
        protected FrameworkElement mParentFe = null;

        /// <summary>
        /// A tool window stays out of the taskbar.
        /// </summary>
        public ODyncChildWindow(string name, OWindow owner, FrameworkElement parentFe, bool isToolWindow)
            : base(name, owner)
        {
            mParentFe = parentFe;
            ShowInTaskbar = !isToolWindow;
            this.Loaded += OnLoaded;
        }

        protected virtual void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (Owner == null && mParentFe != null)
            {
                Window win = Window.GetWindow(mParentFe);
                if (win != null && win != this && win.IsLoaded)
                {
                    Owner = win;
                }
            }
        }
    }
}
