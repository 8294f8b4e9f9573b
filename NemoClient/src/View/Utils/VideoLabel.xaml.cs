using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace NemoClient.View.Utils
{
    /// <summary>
    /// Transparent window that lays a label, such as the caption text, over the video of a call
    /// window. Its place is given relative to an element (or the owner): x and y offset it from the
    /// aligned edge, so a bottom-aligned label with y = -height sits just inside the bottom edge.
    /// </summary>
    public partial class VideoLabel : Window
    {
        private int mX = 0;
        private int mY = 0;
        private int mWidth = 0;
        private int mHeight = 0;
        private HorizontalAlignment mHorizontal = HorizontalAlignment.Center;
        private VerticalAlignment mVertical = VerticalAlignment.Center;
        private FrameworkElement mRelativeTo = null;

        public VideoLabel(Window owner)
        {
            InitializeComponent();
            if (owner != null)
            {
                // A window can only own others once it has been shown.
                if (owner.IsLoaded)
                {
                    Owner = owner;
                }
                else
                {
                    owner.Loaded += (s, e) => Owner = owner;
                }
            }
        }

        public void SetPosition(int x, int y, int width, int height, HorizontalAlignment horizontal, VerticalAlignment vertical, FrameworkElement relativeTo = null)
        {
            mX = x;
            mY = y;
            mWidth = width;
            mHeight = height;
            mHorizontal = horizontal;
            mVertical = vertical;
            mRelativeTo = relativeTo;
            UpdatePosition();
        }

        public void SetSize(int width, int height, FrameworkElement relativeTo)
        {
            mWidth = width;
            mHeight = height;
            if (relativeTo != null)
            {
                mRelativeTo = relativeTo;
            }
            UpdatePosition();
        }

        public void SetChild(UIElement child)
        {
            // An element has one parent, so it is taken out of an earlier label first.
            Panel oldParent = System.Windows.Media.VisualTreeHelper.GetParent(child) as Panel;
            oldParent?.Children.Remove(child);
            mGrid.Children.Clear();
            mGrid.Children.Add(child);
        }

        /// <summary>
        /// A full-screen call window covers the task bar, so the label then stays on top.
        /// </summary>
        public void SetParentFullScreenState(bool isFullScreen)
        {
            Topmost = isFullScreen;
        }

        public void UpdatePosition()
        {
            FrameworkElement reference = mRelativeTo ?? Owner;
            if (reference == null)
            {
                return;
            }
            PresentationSource source = PresentationSource.FromVisual(reference);
            if (source == null)
            {
                return;
            }
            Point topLeft = source.CompositionTarget.TransformFromDevice.Transform(reference.PointToScreen(new Point(0, 0)));
            double width = reference.ActualWidth;
            double height = reference.ActualHeight;

            double left = topLeft.X + mX;
            if (mHorizontal == HorizontalAlignment.Right)
            {
                left = topLeft.X + width + mX;
            }
            else if (mHorizontal != HorizontalAlignment.Left)
            {
                left = topLeft.X + (width - mWidth) / 2 + mX;
            }

            double top = topLeft.Y + mY;
            if (mVertical == VerticalAlignment.Bottom)
            {
                top = topLeft.Y + height + mY;
            }
            else if (mVertical != VerticalAlignment.Top)
            {
                top = topLeft.Y + (height - mHeight) / 2 + mY;
            }

            Left = left;
            Top = top;
            Width = mWidth;
            Height = mHeight;
        }

        /// <summary>
        /// Scrolls the label's content by animating the margin of its grid.
        /// </summary>
        public void RunGridThicknessAnimation(ThicknessAnimation animation)
        {
            mGrid.BeginAnimation(MarginProperty, animation);
        }

        public void EndThicknessScroll()
        {
            mGrid.BeginAnimation(MarginProperty, null);
            mGrid.Margin = new Thickness(0);
        }
    }
}
