using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace UICommons.CustomControl
{
    /// <summary>
    /// Text drawn as a filled shape with an outline, so it stays readable over video: the
    /// watermark of the layout cells and the caption pushed by the meeting server.
    /// </summary>
    public class OutlineTextView : FrameworkElement
    {
        public static readonly DependencyProperty TextProperty = Register("Text", typeof(string), string.Empty, true);
        public static readonly DependencyProperty FontProperty = Register("Font", typeof(FontFamily), new FontFamily("Microsoft YaHei"), true);
        public static readonly DependencyProperty FontSizeProperty = Register("FontSize", typeof(double), 12.0, true);
        public static readonly DependencyProperty BoldProperty = Register("Bold", typeof(bool), false, true);
        public static readonly DependencyProperty ItalicProperty = Register("Italic", typeof(bool), false, true);
        public static readonly DependencyProperty FillProperty = Register("Fill", typeof(Brush), Brushes.White, false);
        public static readonly DependencyProperty StrokeProperty = Register("Stroke", typeof(Brush), Brushes.Black, false);
        public static readonly DependencyProperty StrokeThicknessProperty = Register("StrokeThickness", typeof(double), 1.0, false);
        /// <summary>
        /// Wrap width; 0 keeps the text on one line.
        /// </summary>
        public static readonly DependencyProperty MaxTextWidthProperty = Register("MaxTextWidth", typeof(double), 0.0, true);
        /// <summary>
        /// Height the text may take; 0 leaves it unbounded. Lines that do not fit end in an
        /// ellipsis.
        /// </summary>
        public static readonly DependencyProperty MaxTextHeightProperty = Register("MaxTextHeight", typeof(double), 0.0, true);

        private static DependencyProperty Register(string name, Type type, object defaultValue, bool affectsMeasure)
        {
            FrameworkPropertyMetadataOptions options = affectsMeasure
                ? FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsRender
                : FrameworkPropertyMetadataOptions.AffectsRender;
            return DependencyProperty.Register(name, type, typeof(OutlineTextView),
                new FrameworkPropertyMetadata(defaultValue, options, OnTextLookChanged));
        }

        public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value); } }
        public FontFamily Font { get { return (FontFamily)GetValue(FontProperty); } set { SetValue(FontProperty, value); } }
        public double FontSize { get { return (double)GetValue(FontSizeProperty); } set { SetValue(FontSizeProperty, value); } }
        public bool Bold { get { return (bool)GetValue(BoldProperty); } set { SetValue(BoldProperty, value); } }
        public bool Italic { get { return (bool)GetValue(ItalicProperty); } set { SetValue(ItalicProperty, value); } }
        public Brush Fill { get { return (Brush)GetValue(FillProperty); } set { SetValue(FillProperty, value); } }
        public Brush Stroke { get { return (Brush)GetValue(StrokeProperty); } set { SetValue(StrokeProperty, value); } }
        public double StrokeThickness { get { return (double)GetValue(StrokeThicknessProperty); } set { SetValue(StrokeThicknessProperty, value); } }
        public double MaxTextWidth { get { return (double)GetValue(MaxTextWidthProperty); } set { SetValue(MaxTextWidthProperty, value); } }
        public double MaxTextHeight { get { return (double)GetValue(MaxTextHeightProperty); } set { SetValue(MaxTextHeightProperty, value); } }

        /// <summary>
        /// The caption this view shows: "push" and so on, "top", "bottom" or "middle", and a
        /// scroll speed above 0 for a caption that runs across the screen.
        /// </summary>
        public string action = null;
        public string location = null;
        public int scroll = 0;

        private FormattedText mFormattedText = null;
        private Geometry mTextGeometry = null;

        public void SetOutlinedText(string action, string content, string location, int scroll)
        {
            this.action = action;
            this.location = location;
            this.scroll = scroll;
            Text = content;
            UpdateText();
        }

        private static void OnTextLookChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((OutlineTextView)d).UpdateText();
        }

        /// <summary>
        /// Builds the text shape. A scrolling caption stays on one line and sets MinWidth to its
        /// length, which is how far the scroll animation moves it past the left edge.
        /// </summary>
        private void UpdateText()
        {
            mFormattedText = new FormattedText(Text ?? string.Empty, CultureInfo.CurrentUICulture, FlowDirection.LeftToRight,
                new Typeface(Font, Italic ? FontStyles.Italic : FontStyles.Normal,
                    Bold ? FontWeights.Bold : FontWeights.Normal, FontStretches.Normal),
                FontSize > 0 ? FontSize : 12, Brushes.Black);
            mFormattedText.Trimming = TextTrimming.CharacterEllipsis;
            if (scroll <= 0 && MaxTextWidth > 0)
            {
                mFormattedText.MaxTextWidth = MaxTextWidth;
            }
            if (MaxTextHeight > 0)
            {
                mFormattedText.MaxTextHeight = MaxTextHeight;
            }
            mTextGeometry = null;
            if (scroll > 0)
            {
                MinWidth = mFormattedText.WidthIncludingTrailingWhitespace;
            }
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            if (mFormattedText == null)
            {
                UpdateText();
            }
            return new Size(mFormattedText.WidthIncludingTrailingWhitespace, mFormattedText.Height);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            if (mFormattedText == null)
            {
                UpdateText();
            }
            if (mTextGeometry == null)
            {
                mTextGeometry = mFormattedText.BuildGeometry(new Point(0, 0));
            }
            Pen pen = StrokeThickness > 0 && Stroke != null ? new Pen(Stroke, StrokeThickness) : null;
            drawingContext.DrawGeometry(Fill, pen, mTextGeometry);
        }
    }
}
