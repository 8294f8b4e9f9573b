/*
 * Page for starting a host meeting. The number comes from the editable call-history combo box or
 * from the cloud meeting room. On load it requests the call history, clears the selection and
 * gives the combo's popup a custom placement callback. Several handlers close the popup through
 * DataManager's PopisOpend flag. Both start paths go through HostMeeting, which GB2312 URL-encodes
 * the number and sets up the shared UI state for a meeting-manager call. OnLocationChanged nudges
 * the popup so that it follows the window when it moves.
 */
using NemoClient.View.Utils;
using NemoClient.ViewModel;
using VellaLix.Service;
using System;
using System.Linq;
using System.Text;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using log4net;

namespace NemoClient.View.MainWindows
{
    /// <summary>
    /// Interaction logic for WebBrowserHostMeeting.xaml
    /// </summary>
    public partial class WebBrowserHostMeeting : System.Windows.Controls.Page
    {
        private Popup myPopup;
        /// <summary>
        /// Set while the 2-second guard timer started by HostMeeting_Click is running.
        /// </summary>
        private bool haveClick = false;
        public WebBrowserHostMeeting()
        {
            InitializeComponent();
            this.DataContext = DataManager.GetInstance();
            this.Loaded += WebBrowserHostMeeting_Loaded;
           
        }


        private void WebBrowserHostMeeting_Loaded(object sender, RoutedEventArgs e)
        {
            //获取历史记录
            NemoServiceFactory.getNemoService()?.restGetCallHistory();
            // Index -1 leaves the history combo with no selected entry.
            comboCallHistory.SelectedIndex = -1;

            //获取popup控件
            myPopup = AppUtils.FindChild<Popup>(this, "PopupCom").FirstOrDefault();
            // WPF calls placePopup whenever it positions this popup.
            myPopup.CustomPopupPlacementCallback = placePopup;
            //获取当前页面
            var w = Window.GetWindow(this);
        }

        private void HostMeeting_Click(object sender, RoutedEventArgs e)
        {
            // Ignores a second click within 2 seconds: the flag is set at once and cleared by the
            // timer's first Tick, which also stops the timer. The flag is set even when the number
            // later turns out to be empty.
            if (!haveClick)
            {
                DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(2) };
                timer.Start();
                haveClick = true;

                timer.Tick += (s, args) =>
                {
                    haveClick = false;
                    timer.Stop();
                };

                //发起主持人会议前处理记录
                string number = comboCallHistory.Text;
                // Spaces inside a typed or pasted number are removed before the empty check.
                number = number.RemoveWhitespace();
                if (string.IsNullOrEmpty(number))
                {
                    return;
                }
                log.Info("HostMeeting_Click--Share Number:" + number);
                // HostMeeting does the GB2312 encoding itself, so the raw number is passed to it
                // and reaches prepareMeetingMgrCall encoded once.
                HostMeeting(number);
            }
        }

        private void HostBtn_Click(object sender, RoutedEventArgs e)
        {
            // Uses the cloud room's number directly, without the whitespace removal, empty check
            // or click guard of HostMeeting_Click.
            HostMeeting(AppUIState.getIntance().CloudMeetingRoom?.meetingNumber);
        }

        /// <summary>
        /// 混合云会议设置弹出下拉框
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ToggleButton_Click(object sender, RoutedEventArgs e)
        {
            // Each click flips the popup between open and closed.
            DataManager.GetInstance().PopisOpend = !DataManager.GetInstance().PopisOpend;
        }

        private void ToggleButton_LostFocus(object sender, RoutedEventArgs e)
        {
            DataManager.GetInstance().PopisOpend = false;
        }

        private void cbobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            DataManager.GetInstance().PopisOpend = false;
        }

        private void comboCallHistory_DropDownClosed(object sender, EventArgs e)
        {
            DataManager.GetInstance().PopisOpend = false;
        }

        private void PART_EditableTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            DataManager.GetInstance().PopisOpend = false;
        }

        #region popup位置调整的函数
        static readonly ILog log = LogManager.GetLogger(typeof(WebBrowserHostMeeting).Name);
        /// <summary>
        /// Example: with a scale of 1.5 and a target width of 1200, X = (1200 / 1.5 - 472) / 2 =
        /// 164 and Y = 32 × 1.5 = 48. The offset then moves X to 164 - 7.5 = 156.5.
        /// </summary>
        public CustomPopupPlacement[] placePopup(Size popupSize, Size targetSize, Point offset)
        {
            double popupWidth = 472;
            double systemScale = AppUtils.GetSystemScale();
            //自定义放置的基准点 (宽度：弹窗对窗口水平居中，高度：相对地址栏垂直紧密)
            var placement1 = new Point((targetSize.Width / systemScale - popupWidth) / 2, 32 * systemScale);
            //基于给定坐标点偏移  拉到可见视口范围显示
            placement1.Offset(-5 * systemScale, 0);

            placement1.X = placement1.X;

            //使用基准 坐标（相对发起弹窗控件的位置）
            var locationMode1 = new CustomPopupPlacement(placement1, PopupPrimaryAxis.Vertical);
            //相对屏幕  （参考 https://stackoverflow.com/questions/29437103/how-to-position-the-popup-on-a-wpf-window-at-runtime）
            var locationMode2 = new CustomPopupPlacement(placement1, PopupPrimaryAxis.Horizontal);
            // WPF tries these placements in order and uses the first one that fits on the screen.
            // The primary axis sets the direction in which the popup shifts when it would go
            // off-screen.
            return new CustomPopupPlacement[] { locationMode1, locationMode2 };
        }
        //窗体位置变化时刷新popup的位置
        public void OnLocationChanged()
        {
            var comboObject = this.comboCallHistory as DependencyObject;
            // The popup is looked up again, so the latest instance in the visual tree is used.
            myPopup = AppUtils.FindChild<Popup>(this, "PopupCom").FirstOrDefault();
            // Called on each move of the main window; nothing is done while the page is not yet
            // in a window.
            Window w = Window.GetWindow(comboObject);
            if (w != null)
            {
                // Changing HorizontalOffset and setting it back makes WPF recompute the popup's
                // position, so it follows the moved window.
                var offset = myPopup.HorizontalOffset;
                myPopup.HorizontalOffset = offset + 1;
                myPopup.HorizontalOffset = offset;
            }
        }
        #endregion

        private void HostMeeting(string shareNumber)
        {
            log.Info("prepare HostMeeting Number:" + shareNumber);
            // GB2312 URL encoding leaves digits as they are, turns a space into "+" and turns each
            // non-ASCII character into its %XX byte pairs.
            string Number = HttpUtility.UrlEncode(shareNumber, Encoding.GetEncoding("GB2312"));
            // 再次显示的时候清空下
            AppUIState.getIntance().IsScheduledMeeetingControl = false;
            AppUIState.getIntance().ScheduledMeeetingId = string.Empty;
            AppUIState.getIntance().CallType = UIDialType.MeetingMgr;
            AppUIState.getIntance().mAnonymousCall = false; // 非匿名呼叫
            // Called last, after the call type and the anonymous flag are set.
            AppUIState.getIntance().prepareMeetingMgrCall(Number);
        }

    }
}
