/*
 * Topmost window with an annotation button on a manager bar that slides out of view after about
 * ten seconds without the mouse over it and slides back while hovered. A 100 ms timer drives this
 * movement on the UI thread; the mouse handlers only set a flag the timer reads. Closing the
 * window stops the timer and ends annotation through AppUIState.
 */
using log4net;
using System;
using System.Timers;
using System.Windows;

namespace NemoClient.View
{
    public partial class ContentRecvAnnotationMenu : Window
    {
        private System.Timers.Timer managerBarTimer = null;
        /// <summary>
        /// Ticks since the bar was last reset by hovering or by snapping into view.
        /// </summary>
        private uint managerBarTimerCnt = 0;
        private bool managerBarMouseIn = false;
        private static readonly ILog log = LogManager.GetLogger(typeof(ContentRecvAnnotationMenu).Name);
        public ContentRecvAnnotationMenu()
        {
            InitializeComponent();
            this.Topmost = true;
            managerBarTimer = new System.Timers.Timer();
            startManagerBarTimer();
        }

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a worker thread every 100 ms, repeating, until
        /// Window_Closed stops it.
        /// </summary>
        private void startManagerBarTimer()
        {
            managerBarTimer.Elapsed += new ElapsedEventHandler(OnManagerBarEvent);
            managerBarTimer.Interval = 100;
            managerBarTimer.AutoReset = true;
            managerBarTimer.Enabled = true;
            managerBarTimer.Start();
        }

        private void OnManagerBarEvent(object source, ElapsedEventArgs e)
        {
            try
            {
                // Invoke moves the work to the UI thread, where ManagerBar can be changed;
                // exceptions are logged and the timer keeps running.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    if (managerBarMouseIn)
                    {
                        // While hovered the bar moves down 28 per tick, and overshooting past 0
                        // snaps it to 10 and resets the count; e.g. from -56 it goes to -28, then
                        // 0 (not above 0, so no snap). A bar already at 0 or lower margin above
                        // just resets the count.
                        Thickness thick = ManagerBar.Margin;
                        if (thick.Top < 0)
                        {
                            thick.Top += 28;
                            if (thick.Top > 0)
                            {
                                thick.Top = 10;
                                managerBarTimerCnt = 0;

                            }
                            ManagerBar.Margin = thick;
                        }
                        else
                        {
                            managerBarTimerCnt = 0;
                        }
                    }

                    // After 100 ticks, about 10 s, the bar moves up 14 per tick to a floor of -56,
                    // e.g. 10, -4, -18, -32, -46, then -60 clamped to -56; at the floor the tick
                    // returns before counting. If hovered meanwhile, both steps run in one tick
                    // for a net 14 downward.
                    if (managerBarTimerCnt >= 100)
                    {
                        Thickness thick = ManagerBar.Margin;
                        if (thick.Top > -56)
                        {
                            thick.Top -= 14;
                            if (thick.Top < -56)
                            {
                                thick.Top = -56;
                            }
                            ManagerBar.Margin = thick;
                        }
                        else
                        {
                            return;
                        }
                    }
                    managerBarTimerCnt++;
                }));
            }
            catch (System.Exception ex)
            {
                log.Error(ex.Message);
                log.Error(ex.StackTrace);
            }
        }

        private void ManagerBar_MouseEnter(object sender, RoutedEventArgs e)
        {
            this.managerBarMouseIn = true;
        }

        private void ManagerBar_MouseLeave(object sender, RoutedEventArgs e)
        {
            this.managerBarMouseIn = false;
        }
        private void BtnAnnotationBoard_Click(object sender, RoutedEventArgs e)
        {
            log.Info("BtnAnnotationBoard_Click");
            // A visible annotation window only has its toolbar switched; otherwise annotation is
            // started.
            if (AppUIState.getIntance().AnnotationWindow.Visibility == Visibility.Visible)
            {
                AppUIState.getIntance().AnnotationWindow.SwitchToobar();
            }
            else
            {
                AppUIState.getIntance().StartAnnotation();
            }
        }
        private void Window_Closed(object sender, EventArgs e)
        {
            // The timer is stopped first so no more ticks reach the closing window; then the
            // parent window is resumed and annotation closed and stopped, in that order.
            managerBarTimer.Stop();
            AppUIState.getIntance().ParentWindowResume();
            AppUIState.getIntance().CloseAnnotationWindow();
            AppUIState.getIntance().StopAnnotation();
        }
    }
}
