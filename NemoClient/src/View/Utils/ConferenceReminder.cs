/*
 * Keeps a short stack of call notices in a popup placed relative to the owner window. SetPosition
 * stores an offset, size and anchor corner, and UpdatePosition turns them into popup offsets
 * whenever the window moves or resizes. Each AddNotice appends a line, trims the stack and starts
 * a timer that removes that line. The popup opens only while the bar is visible and the window is
 * shown, and it closes when the stack is empty.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Threading;

namespace NemoClient.View.Utils
{
    /// <summary>
    /// The "joined" and "left" notices of a call, shown in an area of the call window. Each
    /// notice disappears after a few seconds; the area is shown and hidden with the toolbar.
    /// </summary>
    public class ConferenceReminder
    {
        /// <summary>
        /// Milliseconds each notice stays; every notice has its own timer, so notices expire in the
        /// order they were added.
        /// </summary>
        private const int NoticeLifetime = 5000;
        private const int MaxNotices = 4;

        private readonly Window mOwner;
        private readonly PopupNonTopmost mPopup;
        private readonly StackPanel mPanel;
        /// <summary>
        /// Offsets in pixels from the corner picked by mHorizontal and mVertical; alignments other
        /// than Right/Center and Bottom/Center count as Left and Top.
        /// </summary>
        private double mX = 0;
        private double mY = 0;
        private HorizontalAlignment mHorizontal = HorizontalAlignment.Left;
        private VerticalAlignment mVertical = VerticalAlignment.Top;
        /// <summary>
        /// Tracks ShowReminderBar/HideReminderBar, so notices added while the toolbar is hidden
        /// don't open the popup.
        /// </summary>
        private bool mBarVisible = true;

        public ConferenceReminder(Window owner)
        {
            mOwner = owner;
            mPanel = new StackPanel();
            mPopup = new PopupNonTopmost
            {
                AllowsTransparency = true,
                PlacementTarget = owner,
                Placement = PlacementMode.Relative,
                Child = mPanel,
            };
            // Without these handlers the popup would stay where it was when the window moves or
            // resizes, and would stay open after the window closes.
            owner.LocationChanged += (s, e) => UpdatePosition();
            owner.SizeChanged += (s, e) => UpdatePosition();
            owner.Closed += (s, e) => mPopup.IsOpen = false;
        }

        /// <summary>
        /// Places the area at (x, y) from the given corner of the window.
        /// </summary>
        public void SetPosition(double x, double y, double width, double height, HorizontalAlignment horizontal, VerticalAlignment vertical)
        {
            mX = x;
            mY = y;
            mPanel.Width = width;
            mPanel.Height = height;
            mHorizontal = horizontal;
            mVertical = vertical;
            UpdatePosition();
        }

        /// <summary>
        /// Moves the area after the window moved or changed size.
        /// </summary>
        public void UpdatePosition()
        {
            // An unset size is NaN and counts as 0. Example: Right anchor, window 800 wide, width
            // 300, mX 20 gives left = 800 - 300 - 20 = 480.
            double width = double.IsNaN(mPanel.Width) ? 0 : mPanel.Width;
            double height = double.IsNaN(mPanel.Height) ? 0 : mPanel.Height;
            double left = mHorizontal == HorizontalAlignment.Right ? mOwner.ActualWidth - width - mX
                : mHorizontal == HorizontalAlignment.Center ? (mOwner.ActualWidth - width) / 2 + mX : mX;
            double top = mVertical == VerticalAlignment.Bottom ? mOwner.ActualHeight - height - mY
                : mVertical == VerticalAlignment.Center ? (mOwner.ActualHeight - height) / 2 + mY : mY;
            // A popup only moves when an offset actually changes, so it is nudged first.
            mPopup.HorizontalOffset = left + 1;
            mPopup.HorizontalOffset = left;
            mPopup.VerticalOffset = top;
        }

        public void Hide()
        {
            mPopup.IsOpen = false;
        }

        public void ShowReminderBar()
        {
            mBarVisible = true;
            // Reopens only when there is something to show and the window is visible.
            mPopup.IsOpen = mPanel.Children.Count > 0 && mOwner.IsVisible;
        }

        public void HideReminderBar()
        {
            mBarVisible = false;
            mPopup.IsOpen = false;
        }

        public void AddConference(string name)
        {
            AddNotice(string.Format(Res.GetString("reminderJoined"), name));
        }

        public void LeaveConference(string name)
        {
            AddNotice(string.Format(Res.GetString("reminderLeft"), name));
        }

        private void AddNotice(string text)
        {
            Border notice = new Border
            {
                Background = new SolidColorBrush(Color.FromArgb(0xCC, 0x1F, 0x1F, 0x1F)),
                CornerRadius = new CornerRadius(4),
                Padding = new Thickness(8, 4, 8, 4),
                Margin = new Thickness(0, 0, 0, 4),
                HorizontalAlignment = HorizontalAlignment.Left,
                Child = new TextBlock { Text = text, Foreground = Brushes.White, TextTrimming = TextTrimming.CharacterEllipsis },
            };
            mPanel.Children.Add(notice);
            // A notice beyond MaxNotices pushes out the oldest one, at index 0, so at most four
            // are shown.
            if (mPanel.Children.Count > MaxNotices)
            {
                mPanel.Children.RemoveAt(0);
            }

            DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(NoticeLifetime) };
            timer.Tick += (s, e) =>
            {
                timer.Stop();
                mPanel.Children.Remove(notice);
                // Closes the popup once the last notice expires; ShowReminderBar will not reopen
                // an empty one.
                if (mPanel.Children.Count == 0)
                {
                    mPopup.IsOpen = false;
                }
            };
            timer.Start();

            // A notice added while the bar or window is hidden still counts down, so it may expire
            // without being seen.
            if (mBarVisible && mOwner.IsVisible)
            {
                mPopup.IsOpen = true;
            }
        }
    }
}
