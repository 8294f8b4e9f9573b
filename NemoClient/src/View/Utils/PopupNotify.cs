using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Threading;
using log4net;

namespace NemoClient.View.Utils
{
    /// <summary>
    /// A short notice shown over a window: a line of text, optionally with a button, that closes
    /// itself after a timeout. A timeout of -1 (or 0) keeps it open until it is closed.
    /// SetParameter with a timeout shows the notice at once; the other SetParameter... forms only
    /// prepare it, so the caller can hand it to PopupNotifyHelper before calling Open.
    /// </summary>
    public class PopupNotify : PopupNonTopmost
    {
        private static ILog log = LogManager.GetLogger(typeof(PopupNotify).Name);

        public delegate void OnTimeOutCallBack();

        private const double NotifyHeight = 36;
        private const double TopMargin = 60;

        private readonly DispatcherTimer mTimer = new DispatcherTimer();
        private OnTimeOutCallBack mTimeOutCallBack = null;
        private FrameworkElement mParentWin = null;
        private bool mDisableParentWin = false;
        private double mWidth = 250;
        protected TextBlock mText = null;

        public PopupNotify()
        {
            AllowsTransparency = true;
            StaysOpen = true;
            mTimer.Tick += OnTimeout;
            Closed += OnNotifyClosed;
        }

        /// <summary>
        /// Milliseconds the notice stays open; -1 for no limit.
        /// </summary>
        public int Timeout { get; private set; } = -1;

        /// <summary>
        /// Prepares and shows a plain notice.
        /// </summary>
        public void SetParameter(string content, FrameworkElement parentWin, int winWidth = 250, int timeout = 6000,
            OnTimeOutCallBack cb = null, int fontSize = 14, double opacity = 0.8, bool disableParentWin = false)
        {
            Build(content, parentWin, winWidth, timeout, cb, fontSize, opacity, null, null);
            mDisableParentWin = disableParentWin;
            Open();
        }

        /// <summary>
        /// Prepares a notice with a button (hidden when isButtonDisplayed is false) that runs
        /// action.
        /// </summary>
        public void SetParameter(string content, FrameworkElement parentWin, Action action, bool isButtonDisplayed, string buttonText, int timeout)
        {
            Build(content, parentWin, 300, timeout, null, 14, 0.8, isButtonDisplayed ? buttonText : null, action);
        }

        /// <summary>
        /// Prepares a conference notice, such as the host muting everyone.
        /// </summary>
        public void SetParameterConf(string content, FrameworkElement parentWin, int timeout, OnTimeOutCallBack cb, bool isTopmost,
            double opacity = 0.8, int fontSize = 14)
        {
            Build(content, parentWin, 300, timeout, cb, fontSize, opacity, null, null);
            IsTopmost = isTopmost;
        }

        /// <summary>
        /// Prepares the notice of pending requests to speak; clicking it opens the details.
        /// </summary>
        public void SetParameterRequestSpeak(string content, FrameworkElement parentWin, Action detailAction)
        {
            Build(content, parentWin, 300, -1, null, 14, 0.8, null, null);
            Child.MouseLeftButtonUp += (s, e) => detailAction?.Invoke();
        }

        /// <summary>
        /// Shows the notice and starts its timeout. It stays closed while the window it belongs to
        /// is hidden.
        /// </summary>
        public void Open()
        {
            if (mParentWin != null && !mParentWin.IsVisible)
            {
                log.Warn("Open: parent window is not visible");
                return;
            }
            if (mDisableParentWin && mParentWin != null)
            {
                mParentWin.IsEnabled = false;
            }
            IsOpen = true;
            StartTimer();
        }

        public void Close()
        {
            mTimer.Stop();
            IsOpen = false;
        }

        /// <summary>
        /// Restarts the countdown with a new timeout.
        /// </summary>
        public void UpdateTimeout(int timeout)
        {
            Timeout = timeout;
            if (IsOpen)
            {
                StartTimer();
            }
        }

        private void Build(string content, FrameworkElement parentWin, int winWidth, int timeout, OnTimeOutCallBack cb,
            int fontSize, double opacity, string buttonText, Action buttonAction)
        {
            mParentWin = parentWin;
            mWidth = winWidth;
            Timeout = timeout;
            mTimeOutCallBack = cb;

            mText = new TextBlock
            {
                Text = content,
                FontSize = fontSize,
                Foreground = Brushes.White,
                VerticalAlignment = VerticalAlignment.Center,
                TextTrimming = TextTrimming.CharacterEllipsis,
                ToolTip = content,
            };
            DockPanel panel = new DockPanel { LastChildFill = true };
            if (!string.IsNullOrEmpty(buttonText))
            {
                Button button = new Button { Content = buttonText, Margin = new Thickness(8, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center };
                button.Click += (s, e) => buttonAction?.Invoke();
                DockPanel.SetDock(button, Dock.Right);
                panel.Children.Add(button);
            }
            panel.Children.Add(mText);

            Child = new Border
            {
                Width = winWidth,
                Height = NotifyHeight,
                Padding = new Thickness(12, 0, 12, 0),
                CornerRadius = new CornerRadius(4),
                Background = new SolidColorBrush(Color.FromArgb((byte)(255 * opacity), 0x1F, 0x1F, 0x1F)),
                Child = panel,
            };

            if (parentWin != null)
            {
                PlacementTarget = parentWin;
                Placement = PlacementMode.Relative;
                HorizontalOffset = Math.Max(0, (parentWin.ActualWidth - winWidth) / 2);
                VerticalOffset = TopMargin;
            }
            else
            {
                Rect area = SystemParameters.WorkArea;
                Placement = PlacementMode.Absolute;
                HorizontalOffset = area.Left + (area.Width - winWidth) / 2;
                VerticalOffset = area.Top + TopMargin;
            }
        }

        private void StartTimer()
        {
            mTimer.Stop();
            if (Timeout > 0)
            {
                mTimer.Interval = TimeSpan.FromMilliseconds(Timeout);
                mTimer.Start();
            }
        }

        private void OnTimeout(object sender, EventArgs e)
        {
            mTimer.Stop();
            IsOpen = false;
            mTimeOutCallBack?.Invoke();
        }

        private void OnNotifyClosed(object sender, EventArgs e)
        {
            mTimer.Stop();
            if (mDisableParentWin && mParentWin != null)
            {
                mParentWin.IsEnabled = true;
            }
        }
    }
}
