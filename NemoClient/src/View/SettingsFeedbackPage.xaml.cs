/*
 * Builds the settings page where users send feedback and see customer-service contacts, with some
 * contact panels hidden depending on the build's customization key. The constructor binds the page
 * to the shared DataManager instance and decides once which contact panels stay visible.
 * Feedback_Click trims the typed text, uploads it through the Nemo service and starts a one-second
 * DispatcherTimer that hides the confirmation hint a few ticks later. The remaining handlers open
 * the official site in an external process or, after a confirmation dialog, place a call to the
 * customer-service number.
 */
using log4net;
using VellaLix.Service;
using VellaLix.Service.Types;
using NemoClient.ViewModel;
using NemoClient.View.Utils;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using VellaLix.Utils.Common;

namespace NemoClient.View
{
    /// <summary>
    /// SettingsFeedbackPage.xaml 的交互逻辑
    /// </summary>
    public partial class SettingsFeedbackPage : Page
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(SettingsFeedbackPage).Name);
        /// <summary>
        /// Timer that hides the feedback hint; created by InitTimer and stopped and cleared by
        /// DateAndTimerEvent.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer mTimer = null;
        /// <summary>
        /// Tick count for the current hint display, reset to 0 by InitTimer.
        /// </summary>
        private int mTimerCounter = 0;

        public SettingsFeedbackPage()
        {
            InitializeComponent();
            //服务热线 的一些区分走这里
            this.DataContext= DataManager.GetInstance();
            // Each customization key hides its own set of contact panels; any other key in a build
            // where AppUtils.s_IsPub is false hides all four panels.
            if (VersionUtil.CustomerizedKey.Equals("chongqingmobile"))
            {
                spWechat.Visibility = Visibility.Collapsed;
                spWebsite.Visibility = Visibility.Collapsed;
            }
            else if (VersionUtil.CustomerizedKey.Equals("vmeeting"))
                WechatImage.Source = Application.Current.FindResource("imgVmeetingWechat") as System.Windows.Media.Imaging.BitmapImage;
            else if (VersionUtil.CustomerizedKey.Equals("rflink"))
            {
                WechatImage.Source = Application.Current.FindResource("imgRFLinkWechat") as System.Windows.Media.Imaging.BitmapImage;
                WechatNumber.SetResourceReference(TextBlock.TextProperty, "WechatNumber");
            }
            else if (VersionUtil.CustomerizedKey.Equals("caslink"))
            {
                spWechat.Visibility = Visibility.Collapsed;
                spCustomerServiceNemo.Visibility = Visibility.Collapsed;
            }
            else if (VersionUtil.CustomerizedKey.Equals("rongexpress"))
            {
                //只添加协作号 联系电话 官方网站即可
                //但是还是走下面的公共流程
            }
            else if(!AppUtils.s_IsPub)
            {
                spWechat.Visibility = Visibility.Collapsed;
                spCustomerServiceTel.Visibility = Visibility.Collapsed;
                spCustomerServiceNemo.Visibility = Visibility.Collapsed;
                spWebsite.Visibility=Visibility.Collapsed;            
            }


            // The customer-service panel visibility is set through DataManager, not on a control,
            // so it follows the address partition for every customization key.
            if (!AppUIState.getIntance().AddressInfo.isInDefaultPartition)
                DataManager.GetInstance().CustomServiceNemoSP = Visibility.Collapsed;
            else
                DataManager.GetInstance().CustomServiceNemoSP  = Visibility.Visible;

        }

        /// <summary>
        /// Clears the text and hides the hint so the page opens empty.
        /// </summary>
        public void Init()
        {
            tbFeedback.Text = "";
            FeedbackHintBd.Visibility = Visibility.Collapsed;
        }
       
        /// <summary>
        /// Empty text sends nothing. Longer text is cut to 1024 characters before every '#' is
        /// removed, so 1500 characters with ten '#' among the kept part upload as 1014.
        /// </summary>
        private void Feedback_Click(object sender, RoutedEventArgs e)
        {
            string tmpStr = tbFeedback.Text;

            if (tmpStr.Length > 0)
            {
                if (tmpStr.Length > 1024)
                {
                    tmpStr = tmpStr.Substring(0, 1024);
                }
                tmpStr = tmpStr.Replace("#", "");
                log.Info("to send feedback with  comment " + tmpStr);
                NemoServiceFactory.getNemoService()?.restUploadLog(tmpStr);

                // Shows the hint and clears the text box only after the upload call is made.
                InitTimer();
            }
        }

        /// <summary>
        /// The hint stays up for four ticks: ticks with counter values 0, 1 and 2 do nothing, and
        /// the tick that reads 3 hides it and stops the timer, so it shows for about four seconds.
        /// </summary>
        private void DateAndTimerEvent(object sender, EventArgs e)
        {
            this.Dispatcher.Invoke((Action)(() =>
            {
                if(mTimerCounter++ < 3)
                {
                    //do nothing
                }
                else
                {
                    FeedbackHintBd.Visibility = Visibility.Collapsed;
                    if (mTimer != null)
                    {
                        mTimer.Stop();
                        mTimer = null;
                    }
                }
            }));
        }

        /// <summary>
        /// Restarts the counter before starting the timer so each submission gets a full hint
        /// period.
        /// </summary>
        private void InitTimer()
        {
            FeedbackHintBd.Visibility = Visibility.Visible;
            tbFeedback.Text = "";

            mTimerCounter = 0;
            mTimer = new System.Windows.Threading.DispatcherTimer();
            mTimer.Tick += new EventHandler(DateAndTimerEvent);
            mTimer.Interval = new TimeSpan(0, 0, 0, 1);
            mTimer.Start();
        }

        /// <summary>
        /// Opens DataManager.OfficialSite with the shell; any exception from the launch is logged
        /// as a warning and swallowed.
        /// </summary>
        private void register_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start(DataManager.GetInstance().OfficialSite);
            }
            catch (Exception ex)
            {
                log.Warn("fail to open forgetPassword url " + ex.Message);
            }
        }

        //服务专线 allow users to call 协作服务热线
        private void TextBlock_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Dialog title and text come from application resources; one customization key uses a
            // different confirmation text.
            string te = (string)Application.Current.FindResource("VideoHotline");
            string te2 = (string)Application.Current.FindResource("confirmCallVideoHotline");
            if(VersionUtil.CustomerizedKey .Equals ("rflink"))
            {
                te2 = (string)Application.Current.FindResource("CallVideoHotline");
            }

            // The call is placed only if the user answers OK; the dialog is shown relative to
            // btnSubmit.
            var result = CustomMessageBox.Show(te, te2, this.btnSubmit);
            if (result == MessageBoxResult.OK)
            {
                string uri = DataManager.GetInstance().CustomServiceNemo;
                AppUIState.getIntance().PrepareToMakeCall(uri, false, true);
            }

        }
    }
}
