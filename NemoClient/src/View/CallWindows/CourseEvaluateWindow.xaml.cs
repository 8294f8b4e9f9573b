/*
 * Shows a course-evaluation prompt in one of three grids chosen by SetVo; the evaluate button
 * opens the web questionnaire with a URL built by makeUrl. SetVo also writes the shared
 * AppUIState.voteQuizStatus, which OpenCourseEvaluatePop later reads to decide whether the
 * sign/answer pop is shown again. While the vote runs, a one-second DispatcherTimer counts the
 * duration down and asks AppUIState to close the tip window at zero. isNormalClosed separates
 * closes made by the hint-close and evaluate buttons from all others, and the Closed handler opens
 * the pop only for the others.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using VellaLix.Module.RestAPI;
using VellaLix.Service.Types;
using System.ComponentModel;
using log4net;
using System.Windows.Threading;

namespace NemoClient.View.CallWindows
{
    /// <summary>
    /// CourseEvaluateWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CourseEvaluateWindow : Window, INotifyPropertyChanged
    {
        private static ILog log = LogManager.GetLogger(typeof(CourseEvaluateWindow).Name);
        public event PropertyChangedEventHandler PropertyChanged;
        private ConfMgmtVoteSignature mConfMgmtVoteSignature;
        private static bool mVoteSuccess = false;
        private string mVoteEndTime;
        /// <summary>
        /// Set true by the hint-close and evaluate buttons before Close, so
        /// CourseEvaluateWindow_Closed skips the pop for them.
        /// </summary>
        public bool isNormalClosed = false;
        public CourseEvaluateWindow()
        {
            InitializeComponent();
            this.Closed += CourseEvaluateWindow_Closed;
            mTimer.Interval = TimeSpan.FromSeconds(1);
            mTimer.Tick += MTimer_Tick;
        }

        private void CourseEvaluateWindow_Closed(object sender, EventArgs e)
        {
            // Any other close lands here, for example iknow_btn_Click; that handler sets the
            // status to none first, so OpenCourseEvaluatePop then shows nothing.
            if (!isNormalClosed)
            {
                OpenCourseEvaluatePop();
            } 
        }

        private void OpenCourseEvaluatePop()
        {
            // Re-shows the pop when the status is rateCommitted, rateEnd
            // or rateStart; any other status
            // shows nothing.
            if (!(AppUIState.getIntance().voteQuizStatus != VoteQuizStatus.rateCommitted
                && AppUIState.getIntance().voteQuizStatus != VoteQuizStatus.rateEnd)
                || AppUIState.getIntance().voteQuizStatus == VoteQuizStatus.rateStart)
            {
                AppUIState.getIntance().ShowSignAnswerPop(AppUIState.getIntance().voteQuizStatus);
            }
        }

        private void TitleBar_MouseMove(object sender, MouseEventArgs args)
        {
            if (args.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        private void HintCloseBtn_OnClick(object sender, RoutedEventArgs e)
        {
            // The flag is set first so the Closed handler does not open the pop a second time
            // after the explicit call below.
            isNormalClosed = true;
            OpenCourseEvaluatePop();
            this.Close();
        }

        private void evaluate_btn_Click(object sender, RoutedEventArgs e)
        {
            isNormalClosed = true;
            // The null-conditionals let a missing signature through as two nulls, and makeUrl then
            // returns an empty string.
            AppUIState.getIntance().OpenWebCourseEvaluateWin(makeUrl(mConfMgmtVoteSignature?.newWebViewUrl, mConfMgmtVoteSignature?.questionnaireId));
            this.Close();
        }

        public static string makeUrl(string webViewUrl, string questionnaireId)
        {
            log.Info("makeUrl==>webViewUrl:" + webViewUrl + ";questionnaireId:" + questionnaireId);
            // new Uri below needs a non-blank absolute URL, so blank input returns an empty string
            // before any parsing.
            if (string.IsNullOrWhiteSpace(webViewUrl) || string.IsNullOrWhiteSpace(questionnaireId))
                return string.Empty;

            string clientType = "5";
            DBAddressInfo addressInfo = AppUIState.getIntance().AddressInfo;
            Uri uri = new Uri(webViewUrl);
            string serverUrl = addressInfo.mServerAddress;
            // The port follows the scheme of webViewUrl, not the server address: an https URL with
            // mServerAddress "srv" and mHttpsPort 443 gives h=srv:443, and any other scheme uses
            // mHttpPort.
            if (uri.Scheme.Equals(Uri.UriSchemeHttps))
            {
                serverUrl = String.Format("{0}:{1}", addressInfo.mServerAddress, addressInfo.mHttpsPort);
            }
            else
            {
                serverUrl = String.Format("{0}:{1}", addressInfo.mServerAddress, addressInfo.mHttpPort);
            }
            // uid and deviceId both take a user profile id, from UserProfile and from
            // mLoginResponse respectively; sk carries the security key as is.
            string url = string.Format("{0}?questionnaireId={1}&h={2}&uid={3}&sk={4}&deviceId={5}&deviceType={6}&locale={7}", webViewUrl, questionnaireId, serverUrl, AppUIState.getIntance()?.UserProfile?.id.ToString(), AppUIState.getIntance().SecurityKey, AppUIState.getIntance()?.mLoginResponse?.userProfile.id, clientType, NemoClient.View.Utils.AppUtils.sH5Locale);
            // "sk=<key>" is replaced by "sk=***" before the URL goes to Base64Log; the returned
            // url still holds the key.
            log.Info("WebCourseEvaluateWin url is " + VellaLix.Utils.LogUtil.Base64Log(url.Replace("sk=" + AppUIState.getIntance().SecurityKey, "sk=***")));
            return url;
        }

        public void SetVo(ConfMgmtVoteSignature vo)
        {
            mVoteSuccess = false;
            mConfMgmtVoteSignature = vo;
            // All three grids are hidden first so only the one chosen below stays visible.
            this.grid_evaluate_normal.Visibility = Visibility.Hidden;
            this.grid_vote_success.Visibility = Visibility.Hidden;
            this.grid_vote_end.Visibility = Visibility.Hidden;
            if (!vo.stop)
            {
                AppUIState.getIntance().voteQuizStatus = VoteQuizStatus.rateStart;
                this.grid_evaluate_normal.Visibility = Visibility.Visible;
                // The countdown runs only for a positive duration; with zero or less the deadline
                // texts are blanked and no timer starts.
                if (vo.duration > 0)
                {
                    // deadline is first written by the first tick one second later, already
                    // showing duration minus one.
                    mDuration = vo.duration;
                    mTimer.Start();
                }
                else
                {
                    this.txt1.Text = "";
                    this.txt2.Text = "";
                    this.deadline.Text = "";
                }
                
            }
            else
            {
                this.grid_evaluate_normal.Visibility = Visibility.Hidden;
                this.grid_vote_end.Visibility = Visibility.Visible;

                // The end time shown is the local clock when the stop arrives, not a time taken
                // from vo; status noAnswer makes a later close open no pop.
                DateTime dt = new DateTime();
                dt = DateTime.Now;
                var endTime = dt.ToString("HH:mm:ss");
                this.endtime.Text = endTime;
                AppUIState.getIntance().CloseWebCourseEvaluateWin();
                AppUIState.getIntance().voteQuizStatus = VoteQuizStatus.noAnswer;
            }
        }

        private long mDuration = 0;
        private DispatcherTimer mTimer = new DispatcherTimer();

        private void MTimer_Tick(object sender, EventArgs e)
        {
            // Only positive durations start the timer, so the count reaches exactly 0: duration 3
            // shows 2, then 1, and the third tick asks AppUIState to close the window.
            mDuration--;
            if (mDuration == 0)
            {
                AppUIState.getIntance().CloseCourseEvaluateTipWin();
            }
            else
            {
                VoteEndTime = UICommons.Base.Utils.FormatPeroid(mDuration);
                this.deadline.Text = VoteEndTime;
            }
        }

        public string VoteEndTime { get => mVoteEndTime; set => mVoteEndTime = value; }

        /// <summary>
        /// Because isNormalClosed stays false, the Closed handler still runs OpenCourseEvaluatePop,
        /// and status none makes it show nothing.
        /// </summary>
        private void iknow_btn_Click(object sender, RoutedEventArgs e)
        {
            AppUIState.getIntance().voteQuizStatus = VoteQuizStatus.none;
            this.Close();
        }

    }
}
