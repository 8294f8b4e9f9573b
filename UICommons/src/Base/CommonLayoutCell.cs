/*
 * Shows one video cell of a layout in one of three ways: it hosts a render element in place, shows
 * a placeholder panel with an avatar, a title and a notice (NotifyRenderSource), or moves the
 * rendering into a separate picture-in-picture window (PIPVideoWin) that holds its own inner
 * CommonLayoutCell. Overlays such as the mute icon, the display name and a rotated watermark live
 * in a TipContent. Each cell's TipContent sits in the grid of a transparent VideoTipWin, which
 * LayoutCellPopWin keeps over its parent element on every parent resize and on a one-second timer.
 * While a PIP window is open, the cell hides its own tips and forwards tip updates to the inner
 * cell. Static properties hold the images, brushes and sizes the cells share, and LayoutNum
 * switches TipContent and NotifyRenderSource between normal and compact sizing.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using log4net;

using System.Runtime.CompilerServices;
using System.Windows.Interop;
using WinForms = System.Windows.Forms;
namespace UICommons.Base
{
    public class CommonLayoutCell : OLayoutCell
    {
        ILog log = LogManager.GetLogger(typeof(OLayoutCell).Name);

        // 大水印大小默认26号字体
        public const double WaterMarkBigTextSize = 26;
        // 小水印大小默认18号字体
        public const double WaterMarkSmallTextSize = 18;

        /// <summary>
        /// Overlay for this cell; it is created in the constructor and placed in the host tip
        /// window, so every later call expects it to be non-null.
        /// </summary>
        private TipContent mTipContent = null;
        /// <summary>
        /// Set by the update methods; UpdateVolume reads it to decide whether volume reports clear
        /// the mute icon.
        /// </summary>
        private bool mIsLocalView = false;
        private VideoTipWin mTipHostWin = null;
        /// <summary>
        /// Non-null only while PIP rendering is in use; the non-PIP update paths close it and reset
        /// it to null.
        /// </summary>
        private PIPVideoWin mPIPVideoWin = null;
        /// <summary>
        /// tipHostWin may be null, and then the overlay is created but placed in no window.
        /// </summary>
        public CommonLayoutCell(VideoTipWin tipHostWin)
        {
            mTipHostWin = tipHostWin;
            this.HorizontalAlignment = HorizontalAlignment.Stretch;
            this.VerticalAlignment = VerticalAlignment.Stretch;
            BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#53bbff"));
            mTipContent = new TipContent(this);
            // Registering the tip here means Dispose must remove it again, or the host grid keeps
            // a stale overlay.
            mTipHostWin?.AddTipContent(mTipContent);
            
        }
        /// <summary>
        /// Takes the overlay out of the host window and closes any PIP window before the base
        /// cleanup runs.
        /// </summary>
        public override void Dispose()
        {
            mTipHostWin?.RemoveTipContent(mTipContent); 
            if (mPIPVideoWin != null)
            {
                mPIPVideoWin.Close();
            }
            base.Dispose();
        }
        /// <summary>
        /// Keeps the overlay on the same grid row, column and spans as the cell, so the tip window
        /// lines up with the layout grid.
        /// </summary>
        public override void UpdateCellPosition(int row, int column, int rSpan, int cSpan)
        {
            mTipContent.UpdatePosition(row, column, rSpan, cSpan);
            base.UpdateCellPosition(row, column, rSpan, cSpan);
        }
        public override void ValidatePopWinPostion()
        {

        }

        /// <summary>
        /// Clears the content and makes every overlay invisible. The PIP window is only hidden, not
        /// closed, so a later PIP update can show it again as long as IsClosed is still false.
        /// </summary>
        public void Hide()
        {
            this.Child = null;
            UpdateActiveSpeakerBorder(false);
            mTipContent.CanShow = false;
            mTipContent.UpdateShowState();

            if (mPIPVideoWin != null)
            {
                mPIPVideoWin.Hide();
            }
        }

        /// <summary>
        /// Shared by all cells; when false, no cell draws the active speaker border whatever isAS
        /// says.
        /// </summary>
        public static bool DrawActiveSpeakerBorder { get; set; } = true;
        /// <summary>
        /// Written by TipContent_SizeChanged on every size pass, so a value set here from outside
        /// can be overwritten.
        /// </summary>
        public static double DisplayNameFontSize { get; set; } = 12;
        public static Brush DisplayNameBackground { get; set; } = new SolidColorBrush(
            (Color)ColorConverter.ConvertFromString("#2a2e33"));

        public static double WatermarkTextSize { get; set; } = 30;
        public static Brush WatermarkTextBrush { get; set; } = System.Windows.Media.Brushes.White;


        public static BitmapImage MicMuteImage { get; set; } = null;
        public static BitmapImage MicBaseImage { get; set; } = null;
        public static BitmapImage MicVolumeImage { get; set; } = null;
        public static Brush MicVolumeBrush { get; set; } = null;
        public static BitmapImage LayoutCellBgImage { get; set; } = null;
        public static BitmapImage DefaultRoundHeadImage { get; set; } = null;
        /// <summary>
        /// Number of cells in the current layout; above 24, TipContent and NotifyRenderSource use
        /// compact padding, margins and a 16-pixel icon.
        /// </summary>
        public static int LayoutNum { get; set; } = 0;
        public virtual void UpdateLocalPreview(FrameworkElement tartget, string displayname, bool isAudioMute, bool isVideoMute,
            bool delayPopWin = false, bool hidePopWin = false, bool isPIP = false)
        {


        }
        /// <summary>
        /// Shows a placeholder (title, notice text and round avatar) instead of video. With isPIP
        /// the placeholder goes into the PIP window's inner cell and this cell is blanked.
        /// Otherwise the PIP window is closed and the placeholder is shown in place.
        /// </summary>
        public void UpdateNotify(string title, string notify,
            bool isAudioMute = false, bool isAS = false, BitmapImage roundHead = null, bool localView = false,
            bool delayPopWin = false, bool hidePopWin = false, bool isPIP = false, string watermarkText = null)
        {
            // In PIP mode this cell shows nothing itself: no child, no border, and tips are turned
            // off, so only the PIP window displays content.
            if (isPIP)
            {
                this.Child = null;
                UpdateActiveSpeakerBorder(false);
                mTipContent.CanShow = false;
                mTipContent.UpdateShowState();

                //PIP 不支持通知
                if (mPIPVideoWin == null || mPIPVideoWin.IsClosed)
                {
                    mPIPVideoWin = new PIPVideoWin("PIPVideoWin", this);
                }
                // The inner cell gets isPIP false so it renders in place and doesn't open a PIP
                // window of its own. The active-speaker flag and the watermark are dropped for it.
                mPIPVideoWin.LayoutCell?.UpdateNotify(title, notify, isAudioMute, false, roundHead, localView, delayPopWin, hidePopWin,false,null);
                mPIPVideoWin.Show();
            }
            else
            {
                if (mPIPVideoWin != null)
                {
                    mPIPVideoWin.Close();
                }
                mPIPVideoWin = null;

                mIsLocalView = localView;
                // An existing placeholder child is reused and only its texts change; any other
                // child, such as a video element, is replaced.
                if (!(this.Child is NotifyRenderSource))
                {
                    this.Child = new NotifyRenderSource(this);
                }
                ((NotifyRenderSource)this.Child).UpdateNotifyInfo(title, notify, roundHead);
                UpdateActiveSpeakerBorder(isAS);

                // With delayPopWin the overlay keeps its old state until the caller runs
                // UpdateTipState later.
                if (!delayPopWin)
                {
                    UpdateTipState(hidePopWin, null, isAudioMute, watermarkText);
                }
            }
        }
        public override void UpdateLayoutCell(Object layoutInfo,
            bool hidePopWin = false, bool delayPopWin = false, bool isPIP = false, bool displayNameLeftTop = false)
        {

        }

        /// <summary>
        /// Same three-way switch as UpdateNotify, but for a live render element; the non-PIP path
        /// hands the element to the base class.
        /// </summary>
        protected override void UpdateFrameworkElement(FrameworkElement element, string displayname, string nullLog,
            bool isAudioMute, bool isAS = false, bool localView = false,
            bool delayPopWin = false, bool hidePopWin = false, bool isPIP = false, bool displayNameLeftTop = false, string watermarkText = "")
        {

            if (isPIP)
            {
                this.Child = null;
                UpdateActiveSpeakerBorder(false);
                mTipContent.CanShow = false;
                mTipContent.UpdateShowState();

                if (mPIPVideoWin == null || mPIPVideoWin.IsClosed)
                {
                    mPIPVideoWin = new PIPVideoWin("PIPVideoWin", this);
                }
                // The inner cell gets false as isPIP and keeps the requested displayNameLeftTop.
                mPIPVideoWin.LayoutCell?.UpdateFrameworkElement(element, displayname, nullLog, isAudioMute, false, localView, delayPopWin, hidePopWin,false,displayNameLeftTop,"");
                mPIPVideoWin.Show();
            }
            else
            {
                if (mPIPVideoWin != null)
                {
                    mPIPVideoWin.Close();
                }
                mPIPVideoWin = null;

                mIsLocalView = localView;
                // The base call runs before the border and tip updates, so the overlay is
                // refreshed only after the new element is in place.
                base.UpdateFrameworkElement(element, displayname, nullLog, isAudioMute, isAS, localView, delayPopWin, hidePopWin, isPIP, displayNameLeftTop, watermarkText);
                UpdateActiveSpeakerBorder(isAS);

                if (!delayPopWin)
                {
                    UpdateTipState(hidePopWin, displayname, isAudioMute, watermarkText, displayNameLeftTop);
                }
            }
        }
        /// <summary>
        /// Refreshes only the watermark, and only while tips may show. The text size follows the
        /// cell width: at 400 wide it gets 18, at 421 wide it gets 26.
        /// </summary>
        public void UpdateWatermarkState(string watermarkText = null)
        {
            if (mTipContent != null && mTipContent.CanShow)
            {
                double watermarkTextSize = this.ActualWidth <= 420 ? CommonLayoutCell.WaterMarkSmallTextSize : CommonLayoutCell.WaterMarkBigTextSize;
                mTipContent.UpdateWatermark(watermarkText, watermarkTextSize);
                mTipContent.UpdateShowState();
            }
        }
        /// <summary>
        /// Applies all overlay inputs and then recomputes visibility. When displayNameLeftTop is
        /// null, the name badge keeps its current vertical position.
        /// </summary>
        public void UpdateTipState(bool hide = false, string displayname = null, bool audioMute = false,string watermarkText="",bool? displayNameLeftTop=null)
        {

            // While the PIP window is open, the update goes to its inner cell and this cell's
            // overlay stays hidden, as set when PIP mode began.
            if (mPIPVideoWin != null && !mPIPVideoWin.IsClosed)
            {
                mPIPVideoWin.LayoutCell.UpdateTipState(hide, displayname, audioMute, watermarkText, displayNameLeftTop);
                return;
            }

            mTipContent.CanShow = !hide;
            // No size is passed here, so the watermark keeps whatever font size the last size pass
            // set.
            mTipContent.UpdateWatermark(watermarkText);
            mTipContent.UpdateMuteState(audioMute);
            mTipContent.UpdateDisplayName(displayname);
            mTipContent.UpdateFontSize(DisplayNameFontSize);
            // UpdateShowState must come last because it reads CanShow, the watermark flag, the
            // mute flag and the name text set just above.
            mTipContent.UpdateShowState(displayNameLeftTop);
        }
        /// <summary>
        /// Draws a 2-pixel border in the color set in the constructor, but only when the static
        /// switch is on and the cell is the active speaker.
        /// </summary>
        private void UpdateActiveSpeakerBorder(bool isAS)
        {
            BorderThickness = (DrawActiveSpeakerBorder && isAS == true) ? new Thickness(2) : new Thickness(0);
        }
        /// <summary>
        /// For a local view, any volume report clears the mute flag and refreshes the overlay. For
        /// other views it does nothing.
        /// </summary>
        public void UpdateVolume(double dVolumePersent)
        {
            if (mIsLocalView)
            {
                mTipContent.UpdateMuteState(false);
                mTipContent.UpdateShowState();
            }
        }
    }

    /// <summary>
    /// Borderless, non-activating child window that keeps itself over its parent element's screen
    /// area. It syncs again on each parent SizeChanged and on a one-second timer, which also picks
    /// up moves that bring no size change.
    /// </summary>
    public class LayoutCellPopWin : ODyncChildWindow
    {
        ILog log = LogManager.GetLogger(typeof(LayoutCellPopWin).Name);
        private System.Windows.Threading.DispatcherTimer mTimer = null;
        public LayoutCellPopWin(string name, FrameworkElement parentFe)
            : base(name, Window.GetWindow(parentFe) as OWindow, parentFe, true)
        {
            BorderThickness = new Thickness(0, 0, 0, 0);
            WindowStyle = WindowStyle.None;

            ResizeMode = ResizeMode.NoResize;
            this.SnapsToDevicePixels = true;
            ShowActivated = false;


            this.HorizontalAlignment = HorizontalAlignment.Left;
            this.VerticalAlignment = VerticalAlignment.Top;

            // The empty Grid is the content that subclasses fill: VideoTipWin adds overlays to it,
            // and PIPVideoWin adds its inner cell.
            Grid g = new Grid();
            this.Content = g;

            parentFe.SizeChanged += this.OnParentFeSizeChanged;

            mTimer = new DispatcherTimer();
            mTimer.Tick += this.TimerCallback;
            mTimer.Interval = new TimeSpan(0, 0, 0, 0, 1000);
            // The timer starts at once, but each tick returns early until the window is loaded and
            // visible.
            mTimer.Start();
        }

        protected override void OnLoaded(object sender, RoutedEventArgs e)
        {
            HanleWindowPosChanged();
            base.OnLoaded(sender, e);
        }
        protected override void OnClosed(EventArgs e)
        {
            // Stops the timer so ticks no longer reach a closed window.
            mTimer.Stop();
            base.OnClosed(e);
        }

        private void TimerCallback(object sender, EventArgs e)
        {
            HanleWindowPosChanged();
        }

        private void OnParentFeSizeChanged(object sender, SizeChangedEventArgs e)
        {
            HanleWindowPosChanged();
        }

        /// <summary>
        /// Moves and resizes this window to cover mParentFe. PointToScreen gives device pixels, and
        /// dividing by the DPI scale turns them into the units Left and Top use. For example, at
        /// 150 percent scaling (M11 = 1.5) a parent at screen x 300 gives Left 200.
        /// </summary>
        public void HanleWindowPosChanged()
        {
            // Does nothing before load, while hidden, or without a parent, so the early timer
            // ticks are harmless.
            if (!IsLoaded || !IsVisible || mParentFe == null)
                return;

            try
            {
                Window win = Window.GetWindow(mParentFe);
                if (null != win)
                {

                    PresentationSource vis = PresentationSource.FromVisual(win);
                    if (null != vis)
                    {
                        Point scale = new Point(1, 1);
                        scale.X = vis.CompositionTarget.TransformToDevice.M11;
                        scale.Y = vis.CompositionTarget.TransformToDevice.M22;

                        Point p = mParentFe.PointToScreen(new Point(0, 0));
                        double x = p.X / scale.X;
                        // Left and Top are written only when they change, which avoids a window
                        // move on every timer tick.
                        if (Left != x)
                            Left = x;
                        double y = p.Y / scale.Y;
                        if (Top != y)
                            Top = y;

                        // An explicit Width on the parent wins; when it is unset (NaN), the
                        // laid-out ActualWidth is used.
                        double dw = double.IsNaN(mParentFe.Width) ? mParentFe.ActualWidth : mParentFe.Width;
                        // A difference of up to one unit is tolerated, so rounding doesn't cause a
                        // resize on every tick.
                        if (Math.Abs(ActualWidth - dw) > 1)
                        {
                            Width = dw;
                        }
                        double dh = double.IsNaN(mParentFe.Height) ? mParentFe.ActualHeight : mParentFe.Height;
                        if (Math.Abs(ActualHeight - dh) > 1)
                        {
                            Height = dh;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("HanleWindowPosChanged, ex", ex);
            }

        }
    }

    /// <summary>
    /// Separate window that renders one cell on a black background. It has its own VideoTipWin and
    /// an inner CommonLayoutCell, and the outer cell forwards its updates to that inner cell.
    /// </summary>
    public class PIPVideoWin : LayoutCellPopWin
    {
        public CommonLayoutCell LayoutCell { get; private set; } = null;
        private VideoTipWin mVideoTipWin = null;

        public PIPVideoWin(string name, FrameworkElement parentFe) : base(name, parentFe)
        {
            this.Background = System.Windows.Media.Brushes.Black;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            // Small start size; the inherited sync sets the real size once the window is loaded
            // and visible.
            Width = 10;
            Height = 10;

            // The tip window covers this window's own grid, so the inner cell's overlay follows
            // the PIP window rather than the main layout.
            mVideoTipWin = new VideoTipWin("PIPTipWin", this.Content as Grid);
            // A 1 by 1 grid, matching the single cell placed at row 0, column 0 just below.
            mVideoTipWin.InitGrid(1);

            LayoutCell = new CommonLayoutCell(mVideoTipWin);
            (this.Content as Grid).Children.Add(LayoutCell);
            LayoutCell.UpdateCellPosition(0, 0, 1, 1);
        }
        /// <summary>
        /// Replaced with an empty body, so loading runs neither the initial position sync nor the
        /// base handler.
        /// </summary>
        protected override void OnLoaded(object sender, RoutedEventArgs e)
        {
            //不需要hook窗口事件Parent发生变化，因为PIP摄像头渲染的cell的Parent是pipwin对象
        }
    }

    /// <summary>
    /// Transparent overlay window whose grid mirrors the layout grid; each cell's TipContent is
    /// placed in it on the same row and column as the cell.
    /// </summary>
    public class VideoTipWin : LayoutCellPopWin
    {
        ILog log = LogManager.GetLogger(typeof(VideoTipWin).Name);

        public VideoTipWin(string name, FrameworkElement parentFe) : base(name, parentFe)
        {
            this.Background = System.Windows.Media.Brushes.Transparent;

            // Transparency lets the video under the overlay show through everywhere except the tip
            // elements.
            AllowsTransparency = true;
        }

        /// <summary>
        /// Builds an N by N grid of equal star-sized rows and columns. For example, N = 3 gives 9
        /// slots for TipContent.UpdatePosition to address. Old definitions are cleared first, so
        /// calling it again replaces the layout.
        /// </summary>
        public void InitGrid(int CommonMultiple)
        {
            Grid grid = this.Content as Grid;

            grid.RowDefinitions.Clear();
            grid.ColumnDefinitions.Clear();

            grid.HorizontalAlignment = HorizontalAlignment.Stretch;
            grid.VerticalAlignment = VerticalAlignment.Stretch;


            for (int i = 0; i < CommonMultiple; i++)
            {
                ColumnDefinition col = new ColumnDefinition();
                grid.ColumnDefinitions.Add(col);

                RowDefinition row = new RowDefinition();
                grid.RowDefinitions.Add(row);
            }
        }


        public void AddTipContent(TipContent tip)
        {
            Grid grid = this.Content as Grid;
            // A tip is added at most once, and removing one that isn't present does nothing, so
            // repeated calls are harmless.
            if (!grid.Children.Contains(tip))
            {
                grid.Children.Add(tip);
            }
        }
        public void RemoveTipContent(TipContent tip)
        {
            Grid grid = this.Content as Grid;
            if (grid.Children.Contains(tip))
            {
                grid.Children.Remove(tip);
            }
        }
    }

    /// <summary>
    /// Overlay for one cell: a watermark, a mute icon at top left and a display-name badge at the
    /// bottom left, or at the top left when asked. Its child elements are built only on first load,
    /// and every update method checks for that first.
    /// </summary>
    public class TipContent : Grid
    {
        private UICommons.CustomControl.OutlineTextView watermarkTv2;
        private bool isShowWatermark
        {
            get
            {
                return showWatermark;
            }
            set
            {
                showWatermark = value;
            }
        }
        private Grid watermarkGrid = null;
        private bool showWatermark = false;
        private bool? lastDisplayNameLeftTop = null;
        /// <summary>
        /// Master gate for the overlay; when false, UpdateShowState hides the watermark and fades
        /// the icon and the name.
        /// </summary>
        public bool CanShow { get; set; } = true;

        private Image imgMute = null;
        /// <summary>
        /// Size of the mute icon and height of the name badge; the size pass sets it to 30, or to
        /// 16 once LayoutNum exceeds 24.
        /// </summary>
        double dIconSize = 30;

        private Border bdDisplayName = null;
        private TextBlock mDisplayNameTb = null;

        private bool mAudioMute = false;

        /// <summary>
        /// The cell this overlay belongs to; the overlay shows only while that cell is visible and
        /// loaded.
        /// </summary>
        private System.Windows.FrameworkElement mOwnerFe = null;


        public TipContent(System.Windows.FrameworkElement ownerFe)
        {
            mOwnerFe = ownerFe;
            this.SizeChanged += TipContent_SizeChanged;
            this.Loaded += OnLoaded;
        }


        /// <summary>
        /// Loaded can fire again when the element is re-parented, so an existing text block means
        /// the children are already built.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (mDisplayNameTb != null)
                return;

            // Children added later draw on top, so the watermark goes in first and stays under the
            // icon and the badge.
            InitWatermarkImage();

            imgMute = new Image();
            imgMute.Source = CommonLayoutCell.MicMuteImage;
            imgMute.Width = imgMute.Height = dIconSize;
            imgMute.VerticalAlignment = VerticalAlignment.Top;
            imgMute.HorizontalAlignment = HorizontalAlignment.Left;
            imgMute.Margin = new System.Windows.Thickness(4, 4, 0, 0);
            // Starts collapsed; UpdateShowState makes it visible and then hides it by opacity.
            imgMute.Visibility = Visibility.Collapsed;
            this.Children.Add(imgMute);



            bdDisplayName = new Border();
            bdDisplayName.Height = dIconSize;

            mDisplayNameTb = new TextBlock();
            bdDisplayName.Child = mDisplayNameTb;

            bdDisplayName.Background = CommonLayoutCell.DisplayNameBackground;
            bdDisplayName.Padding = new System.Windows.Thickness(6, 8, 6, 8);
            bdDisplayName.Margin = new System.Windows.Thickness(4, 4, 0, 4);
            bdDisplayName.CornerRadius = new System.Windows.CornerRadius(3);
            bdDisplayName.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
            bdDisplayName.HorizontalAlignment = HorizontalAlignment.Left;

            mDisplayNameTb.Text = "";


            mDisplayNameTb.TextTrimming = TextTrimming.CharacterEllipsis;
            mDisplayNameTb.TextAlignment = TextAlignment.Left;
            mDisplayNameTb.VerticalAlignment = VerticalAlignment.Center;
            mDisplayNameTb.HorizontalAlignment = HorizontalAlignment.Left;
            mDisplayNameTb.Foreground = System.Windows.Media.Brushes.White;
            mDisplayNameTb.TextWrapping = TextWrapping.NoWrap;

            bdDisplayName.Visibility = Visibility.Visible;
            this.Children.Add(bdDisplayName);
        }
        /// <summary>
        /// Creates a collapsed grid holding the watermark text. Its size comes from Width and
        /// Height here and from the actual size later in UpdateWatermarkSize.
        /// </summary>
        private void InitWatermarkImage()
        {
            watermarkGrid = new Grid();
            watermarkGrid.Width = this.Width;
            watermarkGrid.Height = this.Height;
            watermarkGrid.Visibility = Visibility.Collapsed;

            watermarkTv2 = GetWatermarkTextBlock();
            watermarkTv2.HorizontalAlignment = HorizontalAlignment.Left;
            watermarkTv2.VerticalAlignment = VerticalAlignment.Bottom;
            watermarkGrid.Children.Add(watermarkTv2);
            this.Children.Add(watermarkGrid);
        }

        private UICommons.CustomControl.OutlineTextView GetWatermarkTextBlock()
        {
            UICommons.CustomControl.OutlineTextView tv = new UICommons.CustomControl.OutlineTextView();
            tv.FontSize = 26;
            tv.Italic = false;
            tv.Bold = true;
            tv.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2EFFFFFF"));
            tv.Stroke = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#26202124"));
            tv.StrokeThickness = 1;
            // The -30 degree layout transform makes the text run diagonally up across the cell.
            tv.LayoutTransform = new System.Windows.Media.RotateTransform() { Angle = -30, CenterX = 0, CenterY = 0 };

            return tv;
        }

        /// <summary>
        /// Resizes the badge and the icon for the current layout density and scales the watermark
        /// text to the width. It reads neither argument, which lets UpdateShowState call it with
        /// nulls.
        /// </summary>
        private void TipContent_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (mDisplayNameTb == null || !this.IsLoaded)
                return;

            // Three quarters of the set Width; if the badge Width is unset (NaN), the comparison
            // is false and the badge keeps its automatic width.
            double dtb_width_1_4 = this.Width * 3 / 4;

            bdDisplayName.Width = bdDisplayName.Width > dtb_width_1_4 ? dtb_width_1_4 : bdDisplayName.Width;


            if (CommonLayoutCell.LayoutNum <= 24)
            {
                // This writes the static shared by all cells, not a value for this overlay alone.
                CommonLayoutCell.DisplayNameFontSize = 12;
                bdDisplayName.Padding = new System.Windows.Thickness(6, 8, 6, 8);
                bdDisplayName.Margin = new System.Windows.Thickness(4, 4, 0, 4);
                dIconSize = 30;
            }
            else
            {
                CommonLayoutCell.DisplayNameFontSize = 12;
                bdDisplayName.Padding = new Thickness(1, 1, 1, 1);
                bdDisplayName.Margin = new Thickness(0);

                dIconSize = 16;
            }

            UpdateFontSize(CommonLayoutCell.DisplayNameFontSize);
            if (imgMute != null)
            {
                imgMute.Width = imgMute.Height = dIconSize;
            }
            if (bdDisplayName != null)
            {
                bdDisplayName.Height = dIconSize;
            }

            if (watermarkGrid != null)
            {
                // Same 420 threshold as UpdateWatermarkState: narrow cells get 18-point text,
                // wider ones 26-point.
                if (ActualWidth <= 420)
                {
                    UpdateWatermarkSize(18);
                }
                else
                {
                    UpdateWatermarkSize(26);
                }
            }
        }

        public void UpdateDisplayName(string displayName)
        {
            if (mDisplayNameTb == null)
                return;

            // Writes only on change; a null or empty name collapses the text block, which also
            // makes UpdateShowState fade the badge.
            if (mDisplayNameTb.Text != displayName)
            {
                mDisplayNameTb.Text = displayName;

                if (string.IsNullOrEmpty(displayName))
                    mDisplayNameTb.Visibility = Visibility.Collapsed;
                else
                    mDisplayNameTb.Visibility = Visibility.Visible;
            }
        }

        public void UpdateFontSize(double fontSize)
        {
            if (mDisplayNameTb == null)
                return;

            // Sizes of zero or below are ignored, and so is an unchanged size.
            if (mDisplayNameTb.FontSize != fontSize && fontSize > 0)
            {
                mDisplayNameTb.FontSize = fontSize;
            }
        }

        /// <summary>
        /// Fits the watermark area to the overlay's actual size and allows lines up to 1.5 times
        /// the diagonal, so the rotated text can span the cell. For example, a 300 by 400 overlay
        /// has a diagonal of 500 and gets a limit of 750.
        /// </summary>
        public void UpdateWatermarkSize(double textSize = 26)
        {
            watermarkGrid.Width = this.ActualWidth;
            watermarkGrid.Height = this.ActualHeight;
            watermarkTv2.FontSize = textSize;
            watermarkTv2.MaxTextWidth = 1.5 * Math.Sqrt(ActualWidth * ActualWidth + ActualHeight * ActualHeight);
        }

        public void UpdateWatermark(string watermarkText = null, double? textSize = null)
        {
            // A null or empty text turns the watermark off. Before load, the flag is set but the
            // text is not stored.
            isShowWatermark = !string.IsNullOrEmpty(watermarkText);
            if (isShowWatermark && watermarkTv2 != null)
            {
                watermarkTv2.Text = watermarkText;
                if (textSize != null)
                {
                    UpdateWatermarkSize((double)textSize);
                }
            }
        }
        /// <summary>
        /// Only stores the flag; nothing changes on screen until UpdateShowState runs.
        /// </summary>
        public void UpdateMuteState(bool isAudioMute)
        {
            mAudioMute = isAudioMute;
        }

        public bool IsWatermarkShow()
        {
            return isShowWatermark;
        }

        public bool? GetLastDissplayNameLefyTop()
        {
            return lastDisplayNameLeftTop;
        }
        /// <summary>
        /// Computes visibility from CanShow, the owner's state, the watermark flag, the mute flag
        /// and the name text. The last alignment request is stored even before load, when nothing
        /// else happens.
        /// </summary>
        public void UpdateShowState(bool? displayNameLeftTop = null)
        {
            lastDisplayNameLeftTop = displayNameLeftTop;
            if (mDisplayNameTb == null)
                return;

            bool bShow = CanShow && mOwnerFe != null && mOwnerFe.Visibility == Visibility.Visible && mOwnerFe.IsLoaded;
            // Runs the size pass first, so icon and badge sizes match the current LayoutNum before
            // they are shown.
            TipContent_SizeChanged(null, null);
            if (bShow && isShowWatermark)
            {
                watermarkGrid.Visibility = Visibility.Visible;
            }
            else
            {
                watermarkGrid.Visibility = Visibility.Collapsed;
            }

            // The icon stays Visible once built and is hidden by near-zero opacity, so it keeps
            // its place in the layout.
            if (imgMute.Visibility != Visibility.Visible)
            {
                imgMute.Visibility = Visibility.Visible;
            }
            imgMute.Opacity = bShow && mAudioMute ? 0.9 : 0.001;


            // The badge shows only when the overlay may show and there is name text; otherwise the
            // badge and the text fade to near zero.
            bool bDisplayShow = bShow && !string.IsNullOrEmpty(mDisplayNameTb.Text);
            bdDisplayName.Opacity = bDisplayShow ? 0.9 : 0.001;
            mDisplayNameTb.Opacity = bDisplayShow ? 0.9 : 0.001;

            if (displayNameLeftTop.HasValue)
            {
                if (displayNameLeftTop == true)
                {
                    bdDisplayName.VerticalAlignment = VerticalAlignment.Top;
                }
                else
                {
                    bdDisplayName.VerticalAlignment = VerticalAlignment.Bottom;
                }
            }
        }

        /// <summary>
        /// Writes the grid attached properties only when one of them differs, so an unchanged
        /// position causes no new layout pass.
        /// </summary>
        public void UpdatePosition(int row, int column, int rSpan, int cSpan)
        {
            if (((int)GetValue(Grid.RowProperty) != row)
                || ((int)GetValue(Grid.RowSpanProperty) != rSpan)
                || ((int)GetValue(Grid.ColumnProperty) != column)
                || ((int)GetValue(Grid.ColumnSpanProperty) != cSpan))
            {
                SetValue(Grid.RowProperty, row);
                SetValue(Grid.RowSpanProperty, rSpan);
                SetValue(Grid.ColumnProperty, column);
                SetValue(Grid.ColumnSpanProperty, cSpan);
            }
        }
    }
    /// <summary>
    /// Placeholder shown in a cell without video: a background image, a round avatar, a title and a
    /// notice line in a centered stack. Its children are built on first use, and the avatar and
    /// margins follow the parent cell's size.
    /// </summary>
    public class NotifyRenderSource : Grid
    {
        private TextBlock mTitleTB = null;
        private TextBlock mNotifyTB = null;
        private ImageBrush mImgBrush = new ImageBrush();
        private System.Windows.Shapes.Ellipse mRoundImageEllipse = null;
        private OLayoutCell mParentCell = null;
        private StackPanel remoteInfoSP = null;
        public NotifyRenderSource(OLayoutCell cell)
        {
            mParentCell = cell;
            HorizontalAlignment = HorizontalAlignment.Stretch;
            VerticalAlignment = VerticalAlignment.Stretch;
        }

        /// <summary>
        /// On the first call Init builds the children. A null image falls back to the shared
        /// default avatar, and empty texts are collapsed.
        /// </summary>
        public void UpdateNotifyInfo(string title, string notify, BitmapImage RoundImge = null)
        {
            if (Children == null || Children.Count == 0)
            {
                Init();
            }

            mImgBrush.ImageSource = RoundImge == null ? CommonLayoutCell.DefaultRoundHeadImage : RoundImge;
            mTitleTB.Text = title;
            mTitleTB.Visibility = string.IsNullOrEmpty(title) ? Visibility.Collapsed : Visibility.Visible;

            mNotifyTB.Text = notify;
            mNotifyTB.Visibility = string.IsNullOrEmpty(notify) ? Visibility.Collapsed : Visibility.Visible;

            // Applies the size rules right away instead of waiting for the parent's next
            // SizeChanged.
            OnParentSizeChanged(Parent, null);
        }

        /// <summary>
        /// Moves the SizeChanged subscription from the old parent to the new one, so only the
        /// current parent cell drives the resizing.
        /// </summary>
        protected sealed override void OnVisualParentChanged(DependencyObject oldParent)
        {
            if (oldParent != null)
            {
                ((OLayoutCell)oldParent).SizeChanged -= this.OnParentSizeChanged;
            }
            if (Parent != null)
            {
                ((OLayoutCell)Parent).SizeChanged += this.OnParentSizeChanged;
            }

            base.OnVisualParentChanged(oldParent);
        }

        /// <summary>
        /// Picks the avatar size from the parent width: 420 or less gives 0, which hides it, up to
        /// 900 gives 72, and above that 104. For example, a 640-wide cell gets a 72 by 72 avatar.
        /// </summary>
        protected virtual void OnParentSizeChanged(object sender, SizeChangedEventArgs e)
        {
            FrameworkElement parent = Parent as FrameworkElement;
            if (parent != null)
            {
                double w = parent.ActualWidth;
                double h = parent.ActualHeight;
                if (w <= 420)
                {
                    mRoundImageEllipse.Width = 0;
                    mRoundImageEllipse.Height = 0;
                }
                else if (w <= 900)
                {
                    mRoundImageEllipse.Width = 72;
                    mRoundImageEllipse.Height = 72;
                }
                else
                {
                    mRoundImageEllipse.Width = 104;
                    mRoundImageEllipse.Height = 104;
                }

                // Above 24 cells, the stack and the text margins shrink; the font sizes stay the
                // same in both branches.
                if (CommonLayoutCell.LayoutNum <= 24)
                {
                    mTitleTB.FontSize = 14;
                    mNotifyTB.FontSize = 12;
                    remoteInfoSP.Margin = new System.Windows.Thickness(5, 5, 5, 5);
                    mTitleTB.Margin = new System.Windows.Thickness(10, 10, 10, 0);
                    mNotifyTB.Margin = new System.Windows.Thickness(10, 10, 10, 0);
                }
                else
                {
                    mTitleTB.FontSize = 14;
                    mNotifyTB.FontSize = 12;
                    remoteInfoSP.Margin = new System.Windows.Thickness(1, 1, 1, 1);
                    mTitleTB.Margin = new System.Windows.Thickness(2, 2, 2, 0);
                    mNotifyTB.Margin = new System.Windows.Thickness(2, 2, 2, 0);
                }
            }
        }

        private void Init()
        {
            mImgBrush.ImageSource = CommonLayoutCell.LayoutCellBgImage;

            // The background keeps this first brush with the layout background image.
            this.Background = mImgBrush;

            remoteInfoSP = new StackPanel();
            remoteInfoSP.Margin = new System.Windows.Thickness(5, 5, 5, 5);
            remoteInfoSP.Orientation = System.Windows.Controls.Orientation.Vertical;
            remoteInfoSP.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            remoteInfoSP.VerticalAlignment = System.Windows.VerticalAlignment.Center;

            //logo
            mImgBrush = new ImageBrush();
            mImgBrush.ImageSource = CommonLayoutCell.DefaultRoundHeadImage;

            mRoundImageEllipse = new System.Windows.Shapes.Ellipse();
            // Starts at 1 by 1 until OnParentSizeChanged sets the real size.
            mRoundImageEllipse.Height = 1;
            mRoundImageEllipse.Width = 1;
            mRoundImageEllipse.Fill = mImgBrush;
            remoteInfoSP.Children.Add(mRoundImageEllipse);

            mTitleTB = new TextBlock();
            mTitleTB.TextTrimming = TextTrimming.CharacterEllipsis;
            mTitleTB.Foreground = new SolidColorBrush(System.Windows.Media.Colors.White);
            mTitleTB.HorizontalAlignment = HorizontalAlignment.Center;
            mTitleTB.Opacity = 0.9;
            mTitleTB.Text = string.Empty;
            mTitleTB.Margin = new System.Windows.Thickness(10, 10, 10, 0);
            remoteInfoSP.Children.Add(mTitleTB);

            mNotifyTB = new TextBlock();
            mNotifyTB.Margin = new System.Windows.Thickness(10, 10, 10, 0);
            mNotifyTB.TextTrimming = TextTrimming.CharacterEllipsis;
            mNotifyTB.Opacity = 0.7;
            mNotifyTB.Foreground = new SolidColorBrush(System.Windows.Media.Colors.White);
            mNotifyTB.HorizontalAlignment = HorizontalAlignment.Center;
            mNotifyTB.Text = string.Empty;
            remoteInfoSP.Children.Add(mNotifyTB);

            Children.Add(remoteInfoSP);
        }

    }
}
