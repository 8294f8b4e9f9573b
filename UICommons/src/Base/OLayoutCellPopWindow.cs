using System;
using System.Windows;
using log4net;

namespace UICommons.Base
{
    /// <summary>
    /// Borderless window that lies over a layout cell, inset by mMargin2ParentFe, and shows what
    /// CreatePopWinContent builds. While CanShow is false, Show keeps it hidden.
    /// </summary>
    public abstract class OLayoutCellPopWindow : ODyncChildWindow
    {
        private ILog log = LogManager.GetLogger(typeof(OLayoutCellPopWindow).Name);

        protected Thickness mMargin2ParentFe = new Thickness(0);

        public bool CanShow { get; set; } = true;

        public OLayoutCellPopWindow(string name, OLayoutCell cell, bool isToolWindow)
            : base(name, Window.GetWindow(cell) as OWindow, cell, isToolWindow)
        {
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            AllowsTransparency = true;
            Background = System.Windows.Media.Brushes.Transparent;
            ShowActivated = false;
            Content = CreatePopWinContent();
            cell.SizeChanged += OnParentFeSizeChanged;
        }

        protected abstract FrameworkElement CreatePopWinContent();

        public override void Show()
        {
            if (IsClosed)
            {
                return;
            }
            if (!CanShow || mParentFe == null || !mParentFe.IsVisible)
            {
                Hide();
                return;
            }
            base.Show();
            OnParentFeSizeChanged(null, null);
        }

        protected override void OnClosed(object sender, EventArgs e)
        {
            mParentFe.SizeChanged -= OnParentFeSizeChanged;
            base.OnClosed(sender, e);
        }

        /// <summary>
        /// Places the window over the cell. The cell's screen point is in device pixels and is
        /// divided by the DPI scale, so at 150% a point at 300 gives 200.
        /// </summary>
        public void OnParentFeSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (IsClosed || mParentFe == null || !mParentFe.IsVisible)
            {
                return;
            }
            try
            {
                PresentationSource source = PresentationSource.FromVisual(mParentFe);
                if (source == null)
                {
                    return;
                }
                double scaleX = source.CompositionTarget.TransformToDevice.M11;
                double scaleY = source.CompositionTarget.TransformToDevice.M22;
                Point p = mParentFe.PointToScreen(new Point(0, 0));
                Left = p.X / scaleX + mMargin2ParentFe.Left;
                Top = p.Y / scaleY + mMargin2ParentFe.Top;
                Width = Math.Max(0, mParentFe.ActualWidth - mMargin2ParentFe.Left - mMargin2ParentFe.Right);
                Height = Math.Max(0, mParentFe.ActualHeight - mMargin2ParentFe.Top - mMargin2ParentFe.Bottom);
            }
            catch (Exception ex)
            {
                log.Error("OnParentFeSizeChanged, ex", ex);
            }
        }
    }
}
