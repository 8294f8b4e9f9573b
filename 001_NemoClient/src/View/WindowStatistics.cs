using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using NemoClient.ViewModel;
using VellaLix.Utils.Common;

namespace NemoClient.View
{
    /// <summary>
    /// The debug statistics window: the program version and the state of the active call, read
    /// again every second while the window shows. Closing only hides it, so it can be shown again.
    /// </summary>
    public class WindowStatistics : Window
    {
        private readonly TextBox mText;
        private readonly DispatcherTimer mTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };

        public WindowStatistics()
        {
            Title = "Statistics";
            Width = 520;
            Height = 420;
            mText = new TextBox
            {
                IsReadOnly = true,
                TextWrapping = TextWrapping.Wrap,
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
            };
            Content = mText;
            mTimer.Tick += (s, e) => Refresh();
            IsVisibleChanged += (s, e) =>
            {
                if (IsVisible)
                {
                    Refresh();
                    mTimer.Start();
                }
                else
                {
                    mTimer.Stop();
                }
            };
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            e.Cancel = true;
            Hide();
        }

        private void Refresh()
        {
            CallSession session = DataManager.GetInstance().ActiveCallSession;
            mText.Text = "version: " + VersionUtil.getSoftwareVersion() + Environment.NewLine
                + "call index: " + (session?.mCallIndex.ToString() ?? "-") + Environment.NewLine
                + "call: " + (session?.mCallInfoManaged == null ? "-" : JsonUtil.toJson(session.mCallInfoManaged));
        }
    }
}
