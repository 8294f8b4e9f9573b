using System;
using System.Windows;
using System.Windows.Threading;
using UICommons.Base;

namespace NemoClient.View
{
    /// <summary>
    /// Short notice over the call window that the microphone is clipping. It closes itself after
    /// a few seconds; the call window makes a new one when it is needed again.
    /// </summary>
    public partial class MicClipWindow : OWindow
    {
        private const int ShowSeconds = 3;
        private DispatcherTimer mTimer = new DispatcherTimer();

        public MicClipWindow(Window owner)
        {
            InitializeComponent();
            Owner = owner;
            mTimer.Interval = TimeSpan.FromSeconds(ShowSeconds);
            mTimer.Tick += (s, e) =>
            {
                mTimer.Stop();
                Close();
            };
        }

        public override void Show()
        {
            // Each new clip restarts the countdown of a notice that is already showing.
            mTimer.Stop();
            base.Show();
            mTimer.Start();
        }
    }
}
