/*
 * Runs a sign-in vote window. SetVo shows the panel that matches the vote state it receives and,
 * while the vote is open with a positive duration, starts a one-second countdown. The Sign button
 * sends a SignVo through the Nemo service, and CallBackForVoteSuccess takes the server's status to
 * swap panels and update the shared AppUIState vote status. The countdown closes the window
 * through AppUIState when it reaches zero, and closing the window stops the timer.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using log4net;
using VellaLix.Module.RestAPI;
using VellaLix.Service;
using VellaLix.Service.Types;
using UICommons.Base;

namespace NemoClient.View.CallWindows {
    /// <summary>
    /// RegistrationWindow.xaml 的交互逻辑
    /// </summary>
    public partial class RegistrationWindow : Window, INotifyPropertyChanged {
        private static ILog log = LogManager.GetLogger(typeof(RegistrationWindow).Name);
        private ConfMgmtVoteSignature mConfMgmtVoteSignature;
        /// <summary>
        /// A DispatcherTimer raises Tick on the UI thread, so MTimer_Tick can write to controls
        /// directly.
        /// </summary>
        private DispatcherTimer mTimer = new DispatcherTimer();
        /// <summary>
        /// Seconds left in the countdown, loaded by SetVo and lowered by one on each tick.
        /// </summary>
        private long mDuration = 0;
        private string mVoteEndTime;
        /// <summary>
        /// Static, so one flag is shared by every RegistrationWindow instance: SetVo clears it, a
        /// SUCCESS reply sets it and VOTE_REPEAT clears it.
        /// </summary>
        private static bool mVoteSuccess = false;

        public event PropertyChangedEventHandler PropertyChanged;

        public RegistrationWindow() {
            InitializeComponent();
            mTimer.Interval = TimeSpan.FromSeconds(1); //每次Timer事件间隔为1秒
            mTimer.Tick += MTimer_Tick; //为DispatcherTimer加入Tick事件  
        }

        public void SetVo(ConfMgmtVoteSignature vo) {
            mVoteSuccess = false;
            mConfMgmtVoteSignature = vo;

            // All three main panels are hidden first, so only the panel picked below ends up
            // visible.
            grid_vote_normal.Visibility = Visibility.Hidden;
            grid_vote_success.Visibility = Visibility.Hidden;
            grid_vote_end.Visibility = Visibility.Hidden;

            //投票还未停止
            if (!vo.stop) {
                AppUIState.getIntance().voteQuizStatus = VoteQuizStatus.sign;
                grid_vote_normal.Visibility = Visibility.Visible;
                // A duration of zero or less starts no countdown, and the countdown texts are
                // blanked instead.
                if (vo.duration > 0) {
                    mDuration = vo.duration;
                    mTimer.Start();
                }
                else {
                    txt1.Text = "";
                    txt2.Text = "";
                    deadline.Text = "";
                }
            }
            else {
                grid_vote_normal.Visibility = Visibility.Hidden;
                grid_vote_end.Visibility = Visibility.Visible;
                // Stamps the moment the stopped state was seen as local time, for example
                // 14:05:09.
                DateTime nowc = new DateTime();
                nowc = DateTime.Now;
                String nowStr = nowc.ToString("HH:mm:ss");
                endtime.Text = nowStr;
                AppUIState.getIntance().voteQuizStatus = VoteQuizStatus.none;
            }
        }

        public void CallBackForVoteSuccess(SignResponse rlt) {
            //投票成功
            if (rlt != null) {
                // Only the exact strings SUCCESS and VOTE_REPEAT are handled; a null reply or any
                // other status leaves the window as it is.
                if (rlt.status.Equals("SUCCESS")) {
                    grid_vote_repeat.Visibility = Visibility.Hidden;
                    grid_vote_normal.Visibility = Visibility.Hidden;
                    grid_vote_end.Visibility = Visibility.Hidden;
                    grid_vote_success.Visibility = Visibility.Visible;
                    mVoteSuccess = true;
                    AppUIState.getIntance().voteQuizStatus = VoteQuizStatus.signed;
                    AppUIState.getIntance().popupNotify(
                        (string)App.Current.TryFindResource("VoteSucess"),
                        AppUIState.getIntance().CallSessionWindow, 250, 5000, null, 14, 0.8);
                    // Hide rather than Close keeps the window object alive before the signed
                    // pop-up is shown.
                    this.Hide();
                    ShowSignVote();
                }
                else if (rlt.status.Equals("VOTE_REPEAT")) {
                    grid_vote_repeat.Visibility = Visibility.Visible;
                    grid_vote_normal.Visibility = Visibility.Hidden;
                    grid_vote_end.Visibility = Visibility.Hidden;
                    grid_vote_success.Visibility = Visibility.Hidden;
                    AppUIState.getIntance().voteQuizStatus = VoteQuizStatus.sign;
                    mVoteSuccess = false;
                }

            }
        }

        private void ShowSignVote() {
            AppUIState.getIntance().ShowSignAnswerPop(VoteQuizStatus.signed);
        }

        /// <summary>
        /// Example: with mDuration 3, ticks show 2, then 1, and the third tick reaches 0 and asks
        /// AppUIState to close the window. Only an exact zero triggers the close.
        /// </summary>
        private void MTimer_Tick(object sender, EventArgs e) {
            mDuration = mDuration - 1;
            if (mDuration == 0) {
                //到时关闭窗口
                AppUIState.getIntance().CloseRegistrationWindow();
            }
            else {
                VoteEndTime = UICommons.Base.Utils.FormatPeroid(mDuration);
                deadline.Text = VoteEndTime;
            }
        }

        /// <summary>
        /// The setter raises no PropertyChanged, so MTimer_Tick also writes the text into deadline
        /// itself.
        /// </summary>
        public string VoteEndTime {
            get {
                return mVoteEndTime;
            }
            set {
                mVoteEndTime = value;
            }
        }

        private void TitleBar_MouseMove(object sender, MouseEventArgs args) {
            // Dragging by the title bar moves the window only while the left button is held.
            if (args.LeftButton == MouseButtonState.Pressed) {
                DragMove();
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e) {
            log.Info("Sign button Click");
            INemoService mNemoService = NemoServiceFactory.getNemoService();
            // With no service available the click does nothing.
            if (mNemoService == null) {
                return;
            }
            SignVo vo = new SignVo();
            vo.questionnaireId = mConfMgmtVoteSignature?.questionnaireId;
            // If there is no login response the ?. chain yields null, and adding "" turns it into
            // an empty string.
            vo.deviceId = AppUIState.getIntance().mLoginResponse?.userProfile.id + "";
            vo.deviceType = "5";
            vo.answerType = 0;
            // The reply is not handled here; it reaches the window through CallBackForVoteSuccess.
            mNemoService.restSoftSign(vo);
        }

        private void Button_Click_1(object sender, RoutedEventArgs e) {
            AppUIState.getIntance().CloseRegistrationWindow();
        }
        private void Window_Closing(object sender, CancelEventArgs e) {
            // Stopping the timer here keeps ticks from firing after the window is closed.
            mTimer.Stop();
        }

        private void HintCloseBtn_OnClick(object sender, RoutedEventArgs e) {
            // Sends the UNKNOW status to the pop-up and hides the window without closing it.
            AppUIState.getIntance().ShowSignAnswerPop(VoteQuizStatus.UNKNOW);
            this.Hide();
        }
    }
}
