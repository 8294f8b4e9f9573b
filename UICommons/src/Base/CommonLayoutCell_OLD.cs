/*
 * Lays out a participant cell with a floating window for the name and mute icon, plus a
 * placeholder view for notices. CommonLayoutCell_OLD recomputes its own screen rectangle on every
 * rendered frame and publishes it through the four sub-window properties. DisplayVedioTipWin_OLD
 * binds its window bounds two-way to the same-named properties of mParentFe. Each Update call on
 * the cell sets the border, then pushes the name, font size and mute state into the tip window and
 * shows it. NotifyRenderSource_OLD replaces the cell's child to show an avatar, a title and a
 * message, scaled to the cell width.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using log4net;
using System.ComponentModel;
using System.Windows.Data;

namespace UICommons.Base
{
    public abstract class CommonLayoutCell_OLD : OLayoutCell, INotifyPropertyChanged
    {
        /// <summary>
        /// The logger is named after the base type OLayoutCell, so entries from this class appear
        /// under that name.
        /// </summary>
        private ILog log = LogManager.GetLogger(typeof(OLayoutCell).Name);

        #region property
        /// <summary>
        /// Static, so the switch applies to every cell at once; when false, no cell draws the
        /// active-speaker border whatever isAS is.
        /// </summary>
        public static bool DrawActiveSpeakerBorder { get; set; } = true;

        public bool ShowMutePic { get; set; } = false;

        /// <summary>
        /// Static and shared by all cells. UpdateNotify and UpdateFrameworkElement overwrite it, so
        /// the last cell updated decides the value.
        /// </summary>
        public static bool ShowDisplayNamePopWin { get; set; } = true;
        /// <summary>
        /// When true, RefreshMic_Displayname, UpdateDisplayNamePopWin and UpdateFrameworkElement's
        /// mute call clear CanShow on the tip window.
        /// </summary>
        public bool HideDisplaynamewin { get; set; } = false;

        public static double DisplayNameFontSize { get; set; } = 12.0;

        /// <summary>
        /// Used by DisplayVedioTipWin_OLD as the name border background. Tip windows already built
        /// keep the brush they read at creation.
        /// </summary>
        public static Brush DisplayNameBackground { get; set; } = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2a2e33"));

        public static BitmapImage MicMuteImage { get; set; } = null;

        public static BitmapImage MicBaseImage { get; set; } = null;

        public static BitmapImage MicVolumeImage { get; set; } = null;

        public static Brush MicVolumeBrush { get; set; } = null;

        public static BitmapImage LayoutCellBgImage { get; set; } = null;

        public static BitmapImage DefaultRoundHeadImage { get; set; } = null;

        /// <summary>
        /// Screen X of the cell in device-independent units. The tip window's Left is bound to this
        /// name, so PropertyChanged moves the window.
        /// </summary>
        public double LeftSubWnd
        {
            get { return _leftSubWnd; }
            set
            {
                // Raising only on a real change matters because WindowPositionChange writes all
                // four values on every frame.
                if (_leftSubWnd != value)
                {
                    _leftSubWnd = value;
                    OnPropertyChanged("LeftSubWnd");
                }
            }
        }

        public double TopSubWnd
        {
            get { return _topSubWnd; }
            set
            {
                if (_topSubWnd != value)
                {
                    _topSubWnd = value;
                    OnPropertyChanged("TopSubWnd");
                }
            }
        }

        public double WidthSubWnd
        {
            get { return _widthSubWnd; }
            set
            {
                if (_widthSubWnd != value)
                {
                    _widthSubWnd = value;
                    OnPropertyChanged("WidthSubWnd");
                }
            }
        }

        public double HeightSubWnd
        {
            get { return _heightSubWnd; }
            set
            {
                if (_heightSubWnd != value)
                {
                    _heightSubWnd = value;
                    OnPropertyChanged("HeightSubWnd");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region
        private double _leftSubWnd = 0.0;
        private double _topSubWnd = 0.0;
        private double _widthSubWnd = 0.0;
        private double _heightSubWnd = 0.0;
        #endregion

        /// <summary>
        /// Passes the property name to the PropertyChanged subscribers, such as the tip window's
        /// bindings; with no subscribers nothing happens.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Runs once per rendered frame. It converts the cell's top-left screen point from physical
        /// pixels to WPF units by dividing by the DPI scale. At 150% scaling M11 is 1.5, so a
        /// screen X of 300 gives LeftSubWnd 200.
        /// </summary>
        private void WindowPositionChange(object sender, EventArgs e)
        {
            // Locks on the instance itself; any other code locking this cell contends with the
            // per-frame update.
            lock (this)
            {
                try
                {
                    Window window = Window.GetWindow(this);
                    // A cell not yet in a window, or without a presentation source, keeps its last
                    // published bounds.
                    if (window != null)
                    {
                        PresentationSource source = PresentationSource.FromVisual(window);
                        if (source != null)
                        {
                            double coefX = source.CompositionTarget.TransformToDevice.M11;
                            double coefY = source.CompositionTarget.TransformToDevice.M22;
                            // PointToScreen returns physical pixels. That is why the result is
                            // divided by the device transform before it is assigned to window
                            // coordinates.
                            Point localpoint = this.PointToScreen(new Point(0, 0));
                            LeftSubWnd = localpoint.X / coefX;
                            TopSubWnd = localpoint.Y / coefY;
                            // An explicit Width wins; when Width is unset (NaN), the laid-out
                            // ActualWidth is used instead.
                            WidthSubWnd = double.IsNaN(this.Width) ? this.ActualWidth : this.Width;
                            HeightSubWnd = double.IsNaN(this.Height) ? this.ActualHeight : this.Height;
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.Error("WindowPositionChange, ex", ex);
                }
            }
        }

        public CommonLayoutCell_OLD() : base()
        {
            // The popup's lookup name is built from a fixed prefix plus this instance's hash code.
            // The getter and Dispose use this name to find and close this cell's popup.
            mDisplayVedioTipWin = "mDisplayVedioTipWin_" + this.GetHashCode();
            this.HorizontalAlignment = HorizontalAlignment.Stretch;
            this.VerticalAlignment = VerticalAlignment.Stretch;

            // Colour of the active-speaker border; its thickness is switched between 0 and 2 by
            // UpdateActiveSpeakerBorder.
            this.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#53bbff"));

            // Removing before adding keeps at most one subscription of this handler per instance.
            CompositionTarget.Rendering -= WindowPositionChange;
            CompositionTarget.Rendering += WindowPositionChange;
        }

        /// <summary>
        /// Runs the same position update immediately instead of waiting for the next frame.
        /// </summary>
        private void CommonLayoutCell_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            WindowPositionChange(null, null);
        }

        /// <summary>
        /// CompositionTarget.Rendering is a static event, so the cell stays referenced and keeps
        /// updating until it unsubscribes here.
        /// </summary>
        public override void Dispose()
        {
            CompositionTarget.Rendering -= WindowPositionChange;
                        
            OChildWindow.CloseChildWindowByName(mDisplayVedioTipWin);
        }

        private string mDisplayVedioTipWin = string.Empty;

        /// <summary>
        /// Every access looks the tip window up by name. Only when the lookup returns nothing does
        /// it build a new one, with this cell as both parent and DataContext.
        /// </summary>
        private DisplayVedioTipWin_OLD CellDisplayVedioTipWin
        {
            get
            {
                var tip = OChildWindow.FindChildWindowByName(mDisplayVedioTipWin) as DisplayVedioTipWin_OLD;

                if (tip == null)
                {
                    tip = new DisplayVedioTipWin_OLD(mDisplayVedioTipWin, this);
                    tip.DataContext = this;
                }

                return tip;
            }
        }

        /// <summary>
        /// Repositions the tip window only while it is showing, by reusing its parent-size handler.
        /// </summary>
        public override void ValidatePopWinPostion()
        {
            if (CellDisplayVedioTipWin.IsShowing)
            {
                CellDisplayVedioTipWin.OnParentFeSizeChanged(null, null);
            }
        }

        public virtual void UpdateLocalPreview(FrameworkElement tartget, string displayname, bool isAudioMute, bool isVideoMute, bool showDisplayname = true,
            bool hidePopWin = false, bool delayPopWin = false, bool isPIP = false)
        {
        }

        /// <summary>
        /// Switches the cell to notice mode and hides the name, while keeping the mute icon and
        /// border logic.
        /// </summary>
        public void UpdateNotify(string title, string notify, bool isAudioMute = false, bool isAS = false, 
            BitmapImage roundHead = null, bool localView = false)
        {
            mIsLocalView = localView;

            //if render source is current, update the notifyinfo only
            if (!(this.Child is NotifyRenderSource_OLD))
            {
                //else cerate a new notifyitem
                this.Child = new NotifyRenderSource_OLD(this);
            }
            ((NotifyRenderSource_OLD)this.Child).UpdateNotifyInfo(title, notify, roundHead);
            
            ShowDisplayNamePopWin = false;
            ShowMutePic = isAudioMute;

            UpdateActiveSpeakerBorder(isAS);
            // Passing an empty name hides the name border in the tip window.
            UpdateDisplayNamePopWin(string.Empty, false);
            UpdateMuteIconPopWin(HideDisplaynamewin);
        }

        public override void UpdateLayoutCell(object layoutInfo,
            bool hidePopWin = false, bool delayPopWin = false,
            bool isPIP = false, bool displayNameLeftTop = false)
        {
        }

        bool mIsLocalView = false;
        /// <summary>
        /// Shows a media element through the base implementation, then runs the same border and
        /// tip-window steps as UpdateNotify, but with the real display name.
        /// </summary>
        protected virtual void UpdateFrameworkElement(
            FrameworkElement element,
            string displayname, string nullLog,
            bool isAudioMute, 
            bool isAS = false, bool localView = false,
            bool showDisplayname = true, bool displayNameLeftTop = false)
        {
            mIsLocalView = localView;
            // The last four arguments are fixed to false, false, false and the empty string,
            // whatever the caller passes for displayNameLeftTop.
            base.UpdateFrameworkElement(element, displayname, nullLog, isAudioMute, isAS, localView, 
                showDisplayname, false, false, false, string.Empty);

            ShowDisplayNamePopWin = showDisplayname;
            ShowMutePic = isAudioMute;

            UpdateActiveSpeakerBorder(isAS);

            UpdateDisplayNamePopWin(displayname, HideDisplaynamewin);
 
            UpdateMuteIconPopWin(HideDisplaynamewin);
        }

        /// <summary>
        /// Applies a new hide flag right away: it sets CanShow from the flag, re-sends the current
        /// mute state and calls Show.
        /// </summary>
        public void RefreshMic_Displayname(bool hide = false)
        {
           HideDisplaynamewin = hide;
           CellDisplayVedioTipWin.CanShow = !HideDisplaynamewin;
           CellDisplayVedioTipWin.UpdateMuteState(ShowMutePic);
           CellDisplayVedioTipWin.Show();
        }

        void UpdateActiveSpeakerBorder(bool isAS)
        {
            // Example: with DrawActiveSpeakerBorder true and isAS true the border is 2 px; if
            // either is false it is 0 and the cell shows no border.
            this.BorderThickness = (DrawActiveSpeakerBorder && isAS) ? new Thickness(2) : new Thickness(0);
        }

        /// <summary>
        /// Font size comes from the static DisplayNameFontSize, so every cell's popup uses the same
        /// size.
        /// </summary>
        void UpdateDisplayNamePopWin(string displayname, bool ininSmall = true)
        {
            CellDisplayVedioTipWin.CanShow = !HideDisplaynamewin;

            CellDisplayVedioTipWin.UpdateDisplayName(displayname);
            CellDisplayVedioTipWin.UpdateFontSize(DisplayNameFontSize);
            CellDisplayVedioTipWin.Show();
        }

        /// <summary>
        /// CanShow is set before Show, so the Show call runs with the hide flag just applied.
        /// </summary>
        void UpdateMuteIconPopWin(bool hide = false)
        {
            CellDisplayVedioTipWin.CanShow = !hide;
            CellDisplayVedioTipWin.UpdateMuteState(ShowMutePic);
            CellDisplayVedioTipWin.Show();
        }

        /// <summary>
        /// In local view the mute icon is hidden whenever a volume arrives. dVolumePersent is not
        /// read here.
        /// </summary>
        public void UpdateVolume(double dVolumePersent)
        {
            if (mIsLocalView)
            {
                CellDisplayVedioTipWin.UpdateMuteState(false);
            }
        }

        /// <summary>
        /// When the cell leaves a parent that is visible and loaded, the tip window is shown again
        /// so it follows the cell.
        /// </summary>
        protected override void OnVisualParentChanged(DependencyObject oldParent)
        {
            if (oldParent != null && (oldParent as FrameworkElement).IsVisible && (oldParent as FrameworkElement).IsLoaded)
            {
                CellDisplayVedioTipWin.Show();
            }

            base.OnVisualParentChanged(oldParent);
        }
    }

    #region DISPLAYNAME POP WIN

    /// <summary>
    /// Floating window over a cell that shows a mute icon in the top-left and the display name in
    /// the bottom-left. Its window bounds follow the parent's sub-window properties through two-way
    /// bindings.
    /// </summary>
    public class DisplayVedioTipWin_OLD : OLayoutCellPopWindow
    {
        double dIconSize = 28.0;
        Image imgMute = null;
        Border bdDisplayName = null;
        TextBlock mDisplayNameTb = null;

        public DisplayVedioTipWin_OLD(string name, OLayoutCell cell) 
            : base(name, cell, true)
        {
            mMargin2ParentFe = new Thickness(0, 0, 0, 0);
            this.HorizontalAlignment = HorizontalAlignment.Stretch;
            this.VerticalAlignment = VerticalAlignment.Stretch;
            this.Focusable = false;
            // A disabled, non-focusable window does not take keyboard or mouse input, so input
            // reaches the cell beneath.
            this.IsEnabled = false;
            // Starts hidden-capable only; the cell's update methods set CanShow from its hide flag
            // before calling Show.
            CanShow = false;

            Binding left = new Binding("LeftSubWnd");
            left.Source = mParentFe;
            // TwoWay, so if the window itself changes position or size, the new value is written
            // back to the source property.
            left.Mode = BindingMode.TwoWay;
            this.SetBinding(Window.LeftProperty, left);

            Binding top = new Binding("TopSubWnd");
            top.Source = mParentFe;
            top.Mode = BindingMode.TwoWay;
            this.SetBinding(Window.TopProperty, top);

            Binding width = new Binding("WidthSubWnd");
            width.Source = mParentFe;
            width.Mode = BindingMode.TwoWay;
            this.SetBinding(Window.WidthProperty, width);

            Binding height = new Binding("HeightSubWnd");
            height.Source = mParentFe;
            height.Mode = BindingMode.TwoWay;
            this.SetBinding(Window.HeightProperty, height);

            this.SizeChanged += new SizeChangedEventHandler(DisplayVedioTipWin_SizeChanged);
        }

        private void DisplayVedioTipWin_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Caps the name border at three quarters of the window width. Example: a 400 px window
            // allows at most 300 px, and CharacterEllipsis trims the longer text.
            double maxWidth = this.Width * 3 / 4;
            if (bdDisplayName.Width > maxWidth)
            {
                bdDisplayName.Width = maxWidth;
            }
        }

        protected sealed override FrameworkElement CreatePopWinContent()
        {
            // Builds a 3x3 grid with 6 px top and bottom rows, a 6 px left column and a zero-width
            // right column. Content sits in the centre cell, inset 6 px except on the right.
            var grid = new Grid { };
            RowDefinition rowDef1 = new RowDefinition();
            rowDef1.Height = new GridLength(6);
            grid.RowDefinitions.Add(rowDef1);
            RowDefinition rowDef2 = new RowDefinition();
            rowDef2.Height = new GridLength(1, GridUnitType.Star);
            grid.RowDefinitions.Add(rowDef2);
            RowDefinition rowDef3 = new RowDefinition();
            rowDef3.Height = new GridLength(6);
            grid.RowDefinitions.Add(rowDef3);

            ColumnDefinition colDef1 = new ColumnDefinition();
            colDef1.Width = new GridLength(6);
            grid.ColumnDefinitions.Add(colDef1);
            ColumnDefinition colDef2 = new ColumnDefinition();
            colDef2.Width = new GridLength(1, GridUnitType.Star);
            grid.ColumnDefinitions.Add(colDef2);
            ColumnDefinition colDef3 = new ColumnDefinition();
            colDef3.Width = new GridLength(0);
            grid.ColumnDefinitions.Add(colDef3);

            imgMute = new Image();
            // The image is read once here from the static MicMuteImage; changing the static later
            // does not affect this window.
            imgMute.Source = CommonLayoutCell_OLD.MicMuteImage;
            imgMute.Width = imgMute.Height = dIconSize;
            imgMute.VerticalAlignment = VerticalAlignment.Top;
            imgMute.HorizontalAlignment = HorizontalAlignment.Left;
            imgMute.SetValue(Grid.RowProperty, 1);
            imgMute.SetValue(Grid.ColumnProperty, 1);
            // Hidden rather than Collapsed, so the icon keeps its place in the layout while
            // invisible.
            imgMute.Visibility = Visibility.Hidden;
            grid.Children.Add(imgMute);
            
            bdDisplayName = new Border();
            mDisplayNameTb = new TextBlock();
            bdDisplayName.Child = mDisplayNameTb;
            bdDisplayName.Background = CommonLayoutCell_OLD.DisplayNameBackground;
            bdDisplayName.Padding = new Thickness(6, 8, 6, 8);
            bdDisplayName.CornerRadius = new CornerRadius(3);
            bdDisplayName.VerticalAlignment = VerticalAlignment.Bottom;
            bdDisplayName.HorizontalAlignment = HorizontalAlignment.Left;
            // The border opacity multiplies with the text's 0.9 opacity, so the text renders at
            // about 0.675.
            bdDisplayName.Opacity = 0.75;

            mDisplayNameTb.Text = "";
            mDisplayNameTb.TextTrimming = TextTrimming.CharacterEllipsis;
            mDisplayNameTb.TextAlignment = TextAlignment.Left;
            mDisplayNameTb.VerticalAlignment = VerticalAlignment.Center;
            mDisplayNameTb.HorizontalAlignment = HorizontalAlignment.Left;
            mDisplayNameTb.Foreground = Brushes.White;
            mDisplayNameTb.Opacity = 0.9;
            mDisplayNameTb.TextWrapping = TextWrapping.NoWrap;

            bdDisplayName.SetValue(Grid.RowProperty, 1);
            bdDisplayName.SetValue(Grid.ColumnProperty, 1);
            bdDisplayName.Visibility = Visibility.Hidden;
            grid.Children.Add(bdDisplayName);
            return grid;
        }

        public void UpdateDisplayName(string displayName)
        {
            // Null or empty hides the whole border; the text itself is not cleared.
            if (string.IsNullOrEmpty(displayName))
                bdDisplayName.Visibility = Visibility.Hidden;
            else
                bdDisplayName.Visibility = Visibility.Visible;

            if (mDisplayNameTb.Text != displayName)
            {
                mDisplayNameTb.Text = displayName;
            }
        }

        public void UpdateFontSize(double fontSize)
        {
            // Zero, negative or unchanged sizes are ignored, so the text keeps its last valid
            // size.
            if (mDisplayNameTb.FontSize != fontSize && fontSize > 0.0)
            {
                mDisplayNameTb.FontSize = fontSize;
            }
        }

        public void UpdateMuteState(bool isAudioMute)
        {
            if (isAudioMute)
            {
                imgMute.Visibility = Visibility.Visible;
            }
            else
            {
                imgMute.Visibility = Visibility.Hidden;
            }
        }
    }

    #endregion DISPLAYNAME POP WIN

    /// <summary>
    /// Stands in for video inside a cell: an avatar circle, a title and a message stacked over a
    /// background image, sized by the parent width.
    /// </summary>
    public class NotifyRenderSource_OLD : Grid
    {
        private TextBlock mTitleTB = null;
        private TextBlock mNotifyTB = null;
        /// <summary>
        /// Init gives this brush to the background and then points the field at a new brush for the
        /// avatar. Later updates therefore change the avatar, not the background.
        /// </summary>
        private ImageBrush mImgBrush = new ImageBrush();
        private Ellipse mRoundImageEllipse = null;
        private OLayoutCell mParentCell = null;

        public NotifyRenderSource_OLD(OLayoutCell cell)
        {
            mParentCell = cell;
            this.HorizontalAlignment = HorizontalAlignment.Stretch;
            this.VerticalAlignment = VerticalAlignment.Stretch;
        }

        /// <summary>
        /// Builds the children on first use. It then sets the avatar, using DefaultRoundHeadImage
        /// when none is given, and sizes the content right away for the current parent.
        /// </summary>
        public void UpdateNotifyInfo(string title, string notify, BitmapImage RoundImge = null)
        {
            if (this.Children == null || this.Children.Count == 0)
            {
                Init();
            }
            mImgBrush.ImageSource = RoundImge == null ? 
                CommonLayoutCell_OLD.DefaultRoundHeadImage : RoundImge;

            mTitleTB.Text = title;
            // Empty title or message text collapses its TextBlock, so the visible items close up
            // around it.
            mTitleTB.Visibility = string.IsNullOrEmpty(title) ? Visibility.Collapsed : Visibility.Visible;
            mNotifyTB.Text = notify;
            mNotifyTB.Visibility = string.IsNullOrEmpty(notify) ? Visibility.Collapsed : Visibility.Visible;
            OnParentSizeChanged(this.Parent, null);
            return;
        }

        /// <summary>
        /// Moves the SizeChanged subscription from the old parent to the new one, so only the
        /// current parent drives resizing.
        /// </summary>
        protected override sealed void OnVisualParentChanged(DependencyObject oldParent)
        {
            if (oldParent != null)
            {
                (oldParent as OLayoutCell).SizeChanged -= OnParentSizeChanged;
            }
            if (this.Parent != null)
            {
                (this.Parent as OLayoutCell).SizeChanged += OnParentSizeChanged;
            }
            base.OnVisualParentChanged(oldParent);
        }

        /// <summary>
        /// Three width bands: up to 420 px the avatar is 0 (hidden) with fonts 16/12; up to 900 px
        /// it is 72 with 16/12; above that it is 104 with 22/18. Example: a 640 px cell gives a 72
        /// px avatar.
        /// </summary>
        protected virtual void OnParentSizeChanged(object sender, SizeChangedEventArgs e)
        {
            var fe = this.Parent as FrameworkElement;
            if (fe != null)
            {
                double parentW = fe.ActualWidth;
                double parentH = fe.ActualHeight;

                if (parentW <= 420)
                {
                    mRoundImageEllipse.Width = 0;
                    mRoundImageEllipse.Height = 0;

                    mTitleTB.FontSize = 16;
                    mNotifyTB.FontSize = 12;

                }else if (parentW <= 900)
                {
                    mRoundImageEllipse.Width = 72;
                    mRoundImageEllipse.Height = 72;

                    mTitleTB.FontSize = 16;
                    mNotifyTB.FontSize = 12;
                }
                else
                {
                    mRoundImageEllipse.Width = 104;
                    mRoundImageEllipse.Height = 104;

                    mTitleTB.FontSize = 22;
                    mNotifyTB.FontSize = 18;
                }
            }
        }

        //holder init only
        private void Init()
        {
            mImgBrush.ImageSource = CommonLayoutCell_OLD.LayoutCellBgImage;
            this.Background = mImgBrush;

            var panel = new StackPanel();
            panel.Margin = new Thickness(5, 5, 5, 5);
            panel.Orientation = System.Windows.Controls.Orientation.Vertical;
            panel.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            panel.VerticalAlignment = System.Windows.VerticalAlignment.Center;

            mImgBrush = new ImageBrush();
            mImgBrush.ImageSource = CommonLayoutCell_OLD.DefaultRoundHeadImage;

            mRoundImageEllipse = new Ellipse();
            // A 1 px placeholder; the first OnParentSizeChanged call sets the real size.
            mRoundImageEllipse.Height = 1;
            mRoundImageEllipse.Width = 1;
            mRoundImageEllipse.Fill = mImgBrush;

            panel.Children.Add(mRoundImageEllipse);

            mTitleTB = new TextBlock();
            mTitleTB.TextTrimming = TextTrimming.CharacterEllipsis;
            mTitleTB.Foreground = new SolidColorBrush(Colors.White);
            mTitleTB.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            mTitleTB.Opacity = 0.9;
            mTitleTB.Text = string.Empty;
            mTitleTB.Margin = new Thickness(10, 10, 10, 0);
            panel.Children.Add(mTitleTB);

            mNotifyTB = new TextBlock();
            mNotifyTB.Margin = new Thickness(10, 10, 10, 0);
            mNotifyTB.TextTrimming = TextTrimming.CharacterEllipsis;
            mNotifyTB.Opacity = 0.7;
            mNotifyTB.Foreground = new SolidColorBrush(Colors.White);
            mNotifyTB.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            mNotifyTB.Text = string.Empty;
            panel.Children.Add(mNotifyTB);
            Children.Add(panel);
        }
    }
}
