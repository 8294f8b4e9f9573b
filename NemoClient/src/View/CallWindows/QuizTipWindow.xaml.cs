/*
 * Shows a quiz tip in one of four grids: start prompt with an optional countdown, answer success,
 * results available, or quiz ended. Each entry point (the two SetVo overloads and AnswerPublish)
 * hides every grid, shows one and writes AppUIState.voteQuizStatus, which btn_Close_Click reads to
 * decide whether the sign/answer pop is shown again. The start and check buttons build a URL with
 * makeUrl from the signature or published answer those methods stored, and hand it to AppUIState's
 * QuizWindow. A one-second DispatcherTimer counts the quiz duration down and asks AppUIState to
 * close this window at zero.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using VellaLix.Module.RestAPI;
using log4net;
using UICommons;
using System.Windows.Threading;

namespace NemoClient.View.CallWindows
{
    /// <summary>
    /// QuizTipWindow.xaml 的交互逻辑
    /// </summary>
    public partial class QuizTipWindow : Window
    {
        private static ILog log = LogManager.GetLogger(typeof(QuizTipWindow).Name);
        /// <summary>
        /// btn_Start_Click reads this; it stays null until SetVo(ConfMgmtVoteSignature) runs.
        /// </summary>
        private ConfMgmtVoteSignature mConfMgmtVoteSignature;
        private ConfMgmtVoteSignatureUser mConfMgmtVoteSignatureUser;
        /// <summary>
        /// btn_Check_Click builds the results URL from this.
        /// </summary>
        private ConfMgmtAnswerPublish mConfMgmtAnswerPublish;
        private string mVoteEndTime;
        public QuizTipWindow()
        {
            InitializeComponent();
            mTimer.Interval = TimeSpan.FromSeconds(1);
            mTimer.Tick += MTimer_Tick;
        }

        public void SetVo(ConfMgmtVoteSignature vo)
        {
            mConfMgmtVoteSignature = vo;
            this.grid_quiz_start_tip.Visibility = Visibility.Hidden;
            this.grid_answer_success.Visibility = Visibility.Hidden;
            this.grid_quiz_result_available.Visibility = Visibility.Hidden;
            this.grid_quiz_end_tip.Visibility = Visibility.Hidden;
            if (!vo.stop)
            {
                AppUIState.getIntance().voteQuizStatus = VoteQuizStatus.startQuiz;
                // With a positive duration the full time is shown at once, and each tick then
                // shows one second less; zero or negative blanks the deadline and label texts and
                // starts no timer.
                if (vo.duration > 0)
                {
                    mDuration = vo.duration;
                    this.deadline.Text = UICommons.Base.Utils.FormatPeroid(mDuration);
                    mTimer.Start();
                    this.grid_quiz_start_tip.Visibility = Visibility.Visible;
                }
                else
                {
                    this.deadline.Text = "";
                    this.txt1.Text = "";
                    this.dh.Text = "";
                    this.grid_quiz_start_tip.Visibility = Visibility.Visible;
                }
            }
            else
            {
                AppUIState.getIntance().voteQuizStatus = VoteQuizStatus.noAnswer;
                this.grid_quiz_end_tip.Visibility = Visibility.Visible;
                // endUtcTime is read as milliseconds since the Unix epoch in UTC and shown in
                // local time; for example, 3,600,000 is 01:00:00 UTC before the local offset is
                // applied.
                DateTime dt = new System.DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                DateTime date = dt.AddMilliseconds(vo.endUtcTime).ToLocalTime();
                var endTime = date.ToString("HH:mm:ss");
                this.endtime.Text = endTime;
            }
        }

        /// <summary>
        /// Shows the answer-success view; the status is set back to startQuiz, which makes the
        /// close button re-show the pop.
        /// </summary>
        public void SetVo(ConfMgmtVoteSignatureUser user)
        {
            mConfMgmtVoteSignatureUser = user;
            this.grid_quiz_start_tip.Visibility = Visibility.Hidden;
            this.grid_answer_success.Visibility = Visibility.Hidden;
            this.grid_quiz_result_available.Visibility = Visibility.Hidden;
            this.grid_quiz_end_tip.Visibility = Visibility.Hidden;

            this.grid_answer_success.Visibility = Visibility.Visible;
            AppUIState.getIntance().voteQuizStatus = VoteQuizStatus.startQuiz;
        }

        public void AnswerPublish(ConfMgmtAnswerPublish result)
        {
            mConfMgmtAnswerPublish = result;
            this.grid_quiz_start_tip.Visibility = Visibility.Hidden;
            this.grid_answer_success.Visibility = Visibility.Hidden;
            this.grid_quiz_result_available.Visibility = Visibility.Hidden;
            this.grid_quiz_end_tip.Visibility = Visibility.Hidden;

            this.grid_quiz_result_available.Visibility = Visibility.Visible;
            AppUIState.getIntance().voteQuizStatus = VoteQuizStatus.quizPublish;
            // The published answer is also shared through AppUIState, besides the local copy kept
            // for btn_Check_Click.
            AppUIState.getIntance().answerPublish = result;

        }

        private long mDuration = 0;
        private DispatcherTimer mTimer = new DispatcherTimer();

        private void MTimer_Tick(object sender, EventArgs e)
        {
            mDuration--;
            // Only positive durations start the timer, so the count reaches exactly 0: duration 2
            // shows 1 after the first tick and closes on the second.
            if (mDuration == 0)
            {
                log.Info("CloseQuizTipWindow");
                AppUIState.getIntance().CloseQuizTipWindow();
            }
            else
            {
                VoteEndTime = UICommons.Base.Utils.FormatPeroid(mDuration);
                this.deadline.Text = VoteEndTime;
            }
        }

        public string VoteEndTime { get => mVoteEndTime; set => mVoteEndTime = value; }

        /// <summary>
        /// Uses the same query layout as CourseEvaluateWindow.makeUrl, without its blank check or
        /// logging, so webViewUrl must be a non-null absolute URI or new Uri throws.
        /// </summary>
        public static string makeUrl(string webViewUrl, string questionnaireId)
        {
            string clientType = "5";
            VellaLix.Service.Types.DBAddressInfo addressInfo = AppUIState.getIntance().AddressInfo;
            Uri uri = new Uri(webViewUrl);
            string serverUrl = addressInfo.mServerAddress;
            if (uri.Scheme.Equals(Uri.UriSchemeHttps))
            {
                serverUrl = String.Format("{0}:{1}", addressInfo.mServerAddress, addressInfo.mHttpsPort);
            }
            else
            {
                serverUrl = String.Format("{0}:{1}", addressInfo.mServerAddress, addressInfo.mHttpPort);
            }
            return string.Format("{0}?questionnaireId={1}&h={2}&uid={3}&sk={4}&deviceId={5}&deviceType={6}&locale={7}", webViewUrl, questionnaireId, serverUrl, AppUIState.getIntance()?.UserProfile?.id.ToString(), AppUIState.getIntance().SecurityKey, AppUIState.getIntance()?.mLoginResponse?.userProfile.id, clientType, NemoClient.View.Utils.AppUtils.sH5Locale);

        }
        private void TitleBar_MouseMove(object sender, MouseEventArgs args)
        {
            if (args.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        private void btn_Start_Click(object sender, RoutedEventArgs e)
        {
            AppUIState.getIntance().voteQuizStatus = VoteQuizStatus.startQuiz;
            // The tip closes and the quiz window opens before the URL is set through
            // AppUIState.QuizWindow; SetContentUrl itself navigates and shows that window.
            AppUIState.getIntance().CloseQuizTipWindow();
            AppUIState.getIntance().OpenQuizWindow();
            AppUIState.getIntance().QuizWindow.SetContentUrl(makeUrl(mConfMgmtVoteSignature.newWebViewUrl, mConfMgmtVoteSignature.questionnaireId));
        }

        private void btn_Close_Click(object sender, RoutedEventArgs e)
        {
            AppUIState.getIntance().CloseQuizTipWindow();
            // The status is read after the close call; the pop appears only for quizPublish or
            // startQuiz, the latter set by the non-stop SetVo path, SetVo(user) and
            // btn_Start_Click.
            if(AppUIState.getIntance().voteQuizStatus == VoteQuizStatus.quizPublish ||
                AppUIState.getIntance().voteQuizStatus == VoteQuizStatus.startQuiz)
            {
                AppUIState.getIntance().ShowSignAnswerPop(VoteQuizStatus.UNKNOW);
            }
        }

        private void btn_Check_Click(object sender, RoutedEventArgs e)
        {
            AppUIState.getIntance().CloseQuizTipWindow();
            AppUIState.getIntance().OpenQuizWindow();
            AppUIState.getIntance().QuizWindow.SetContentUrl(makeUrl(mConfMgmtAnswerPublish.newWebViewUrl, mConfMgmtAnswerPublish.questionnaireId));
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded hides every grid, so SetVo and AnswerPublish must run after the window has
            // loaded, or the grid they chose is hidden again.
            this.grid_quiz_start_tip.Visibility = Visibility.Hidden;
            this.grid_answer_success.Visibility = Visibility.Hidden;
            this.grid_quiz_result_available.Visibility = Visibility.Hidden;
            this.grid_quiz_end_tip.Visibility = Visibility.Hidden;
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Stopping the timer keeps further ticks from calling CloseQuizTipWindow for a closed
            // window; the reference is then dropped.
            mTimer.Stop();
            mTimer = null;
        }
    }
}
