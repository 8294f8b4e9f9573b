using System.Windows;

namespace NemoClient.View
{
    /// <summary>
    /// Borderless window laid over an element of another window, holding native video (the
    /// camera preview) in CameraBorder. It keeps to the element's place and size.
    /// </summary>
    public partial class WindowOverlay : Window
    {
        private readonly FrameworkElement mPlacementTarget;

        public WindowOverlay(FrameworkElement placementTarget, Window owner)
        {
            InitializeComponent();
            mPlacementTarget = placementTarget;
            if (owner != null)
            {
                Owner = owner;
                owner.LocationChanged += (s, e) => OnSizeLocationChanged();
            }
            mPlacementTarget.SizeChanged += (s, e) => OnSizeLocationChanged();
            Loaded += (s, e) => OnSizeLocationChanged();
        }

        public void OnSizeLocationChanged()
        {
            PresentationSource source = PresentationSource.FromVisual(mPlacementTarget);
            if (source == null)
            {
                return;
            }
            // PointToScreen gives device pixels; the window is placed in device-independent units.
            Point topLeft = source.CompositionTarget.TransformFromDevice.Transform(mPlacementTarget.PointToScreen(new Point(0, 0)));
            Left = topLeft.X;
            Top = topLeft.Y;
            Width = mPlacementTarget.ActualWidth;
            Height = mPlacementTarget.ActualHeight;
        }
    }
}
