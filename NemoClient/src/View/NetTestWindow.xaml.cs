using NemoClient.ViewModel;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using WinXYSDK;

namespace NemoClient.View
{
    /// <summary>
    /// Runs the network test through AppUIState and shows its outcome; the per-stream results go
    /// to NetTestData for the detail window.
    /// </summary>
    public partial class NetTestWindow : Window
    {
        private DispatcherTimer mPollTimer = new DispatcherTimer();

        public NetTestWindow()
        {
            InitializeComponent();
            // Polled every 500 ms until NetTestData reports the test as completed.
            mPollTimer.Interval = TimeSpan.FromMilliseconds(500);
            mPollTimer.Tick += PollTimer_Tick;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            StartTest();
        }

        private void StartTest()
        {
            // Both buttons stay off while a test runs; retry returns when it ends, detail only
            // when there is a result.
            btnRetry.IsEnabled = false;
            btnDetail.IsEnabled = false;
            tbRoute.Text = NetTestData.GetInstance().CurrentServerRoute;
            tbStatus.Text = "正在检测网络，请稍候…";
            AppUIState.getIntance().NetTestStart();
            mPollTimer.Start();
        }

        /// <summary>
        /// The test reports through AppUIState into NetTestData; completion is polled from there.
        /// </summary>
        private void PollTimer_Tick(object sender, EventArgs e)
        {
            NetTestData data = NetTestData.GetInstance();
            if (!data.NetTestCompleted)
            {
                return;
            }
            // Stopped first, so each completed test is handled once.
            mPollTimer.Stop();
            btnRetry.IsEnabled = true;
            BwTestResultManaged result = data.NetTestResult;
            // A completed test with no result counts as failed; detail stays disabled.
            if (result == null)
            {
                tbStatus.Text = "网络检测失败，请检查网络后重试。";
                return;
            }
            // Missing detail arrays become empty lists. For example, 3 received and 2 sent entries
            // give NetTestResultCount 5; none gives 0.
            data.NetTestRecvList = new ObservableCollection<NetTestResult>((result.recvDetail ?? new DetectResultDetailManaged[0]).Select(d => new NetTestResult(d)));
            data.NetTestSendList = new ObservableCollection<NetTestResult>((result.sendDetail ?? new DetectResultDetailManaged[0]).Select(d => new NetTestResult(d)));
            data.NetTestResultCount = data.NetTestRecvList.Count + data.NetTestSendList.Count;
            tbStatus.Text = "网络检测完成。";
            btnDetail.IsEnabled = true;
        }

        private void Retry_Click(object sender, RoutedEventArgs e)
        {
            StartTest();
        }

        private void Detail_Click(object sender, RoutedEventArgs e)
        {
            NetTestDetailWindow detail = new NetTestDetailWindow();
            detail.Owner = this;
            detail.ShowDialog();
        }

        private void BtnMainClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            mPollTimer.Stop();
            // Closing before completion stops the test still running.
            if (!NetTestData.GetInstance().NetTestCompleted)
            {
                AppUIState.getIntance().NetTestStop();
            }
            // The opener dimmed the main window before showing this one.
            AppUIState.getIntance().SetMainWindowShadow(1d);
        }

        private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }
    }
}
