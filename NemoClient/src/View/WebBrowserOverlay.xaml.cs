using System;
using System.Windows;
using System.Windows.Navigation;

namespace NemoClient.View
{
    /// <summary>
    /// Borderless window that carries a WebBrowser over an element of another window. The
    /// browser is a native control, which cannot be layered inside the client's windows, so it
    /// lives in its own window that follows the element's place and size.
    /// </summary>
    public partial class WebBrowserOverlay : Window
    {
        public delegate void delegateBtnClicked(NavigatingCancelEventArgs e);
        public delegate void delegateLoadCompleted(NavigationEventArgs e);

        /// <summary>
        /// Raised before each navigation; handlers may cancel it to catch the page's links.
        /// </summary>
        public event delegateBtnClicked DelegateNavigating;
        public event delegateLoadCompleted DelegateWbLoadCompleted;

        /// <summary>
        /// Native handle of this window, filled in by the owner when it needs it.
        /// </summary>
        public IntPtr Handle { get; set; } = IntPtr.Zero;

        private readonly FrameworkElement mPlacementTarget;
        private Window mOwnerWindow;
        private string mUrl = string.Empty;
        private bool mHiddenWithOwner = false;

        public WebBrowserOverlay(FrameworkElement placementTarget)
            : this(placementTarget, Window.GetWindow(placementTarget), null)
        {
        }

        public WebBrowserOverlay(FrameworkElement placementTarget, Window owner, string name)
        {
            InitializeComponent();
            mPlacementTarget = placementTarget;
            mOwnerWindow = owner;
            if (!string.IsNullOrEmpty(name))
            {
                Name = name;
            }
            if (mOwnerWindow != null)
            {
                // A window can only own others once it has been shown.
                if (mOwnerWindow.IsLoaded)
                {
                    Owner = mOwnerWindow;
                }
                else
                {
                    mOwnerWindow.Loaded += (s, e) => Owner = mOwnerWindow;
                }
                mOwnerWindow.LocationChanged += (s, e) => UpdatePosition();
            }
            mPlacementTarget.LayoutUpdated += (s, e) => UpdatePosition();
            IsVisibleChanged += (s, e) => UpdatePosition();
        }

        /// <summary>
        /// Setting the address navigates the browser to it.
        /// </summary>
        public string Url
        {
            get { return mUrl; }
            set
            {
                mUrl = value ?? string.Empty;
                if (mUrl.Length > 0)
                {
                    _wb.Navigate(mUrl);
                }
            }
        }

        /// <summary>
        /// Called when the owner shows or hides: the overlay goes away with the owner and comes
        /// back with it if it was showing.
        /// </summary>
        public void VisibleChanged()
        {
            if (mOwnerWindow == null)
            {
                return;
            }
            if (!mOwnerWindow.IsVisible && IsVisible)
            {
                mHiddenWithOwner = true;
                Hide();
            }
            else if (mOwnerWindow.IsVisible && mHiddenWithOwner)
            {
                mHiddenWithOwner = false;
                Show();
            }
        }

        /// <summary>
        /// Forgets the link handlers of the page shown before, so that only the page loaded next
        /// catches the links.
        /// </summary>
        public void ClearNavigating()
        {
            DelegateNavigating = null;
        }

        private void UpdatePosition()
        {
            if (!IsVisible)
            {
                return;
            }
            PresentationSource source = PresentationSource.FromVisual(mPlacementTarget);
            if (source == null)
            {
                return;
            }
            // PointToScreen gives device pixels; the window is placed in device-independent units.
            Point topLeft = source.CompositionTarget.TransformFromDevice.Transform(mPlacementTarget.PointToScreen(new Point(0, 0)));
            if (Left != topLeft.X) Left = topLeft.X;
            if (Top != topLeft.Y) Top = topLeft.Y;
            if (Width != mPlacementTarget.ActualWidth) Width = mPlacementTarget.ActualWidth;
            if (Height != mPlacementTarget.ActualHeight) Height = mPlacementTarget.ActualHeight;
        }

        private void Wb_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            DelegateNavigating?.Invoke(e);
        }

        private void Wb_LoadCompleted(object sender, NavigationEventArgs e)
        {
            DelegateWbLoadCompleted?.Invoke(e);
        }
    }
}
