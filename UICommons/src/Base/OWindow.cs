using System;
using System.Windows;

namespace UICommons.Base
{
    /// <summary>
    /// Base window of the client's main windows. It records whether it has been closed, and lets
    /// subclasses take part in Show and in the Closed event.
    /// </summary>
    public class OWindow : Window
    {
        public OWindow()
        {
            this.Closed += OnClosed;
        }

        /// <summary>
        /// True once the window has closed; a closed window cannot be shown again.
        /// </summary>
        public bool IsClosed { get; private set; } = false;

        public bool IsShowing
        {
            get { return !IsClosed && IsVisible; }
        }

        public new virtual void Show()
        {
            base.Show();
        }

        /// <summary>
        /// Handler of the Closed event. Overrides must call the base, which marks the window
        /// closed.
        /// </summary>
        protected virtual void OnClosed(object sender, EventArgs e)
        {
            IsClosed = true;
        }
    }
}
