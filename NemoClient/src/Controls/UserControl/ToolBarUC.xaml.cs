/*
 * Code-behind for a toolbar used while content is being shared, running in one of two modes picked
 * by the control's Tag. Tag "1" drives ContentRecvVM with a content-only column layout, and any
 * other Tag drives CallSessionVM with the call layout. A private pause flag is set by
 * btnPause_Click and cleared by Resume or Reset. SwitchContentShareState mirrors that flag into
 * the pause/resume borders and the chosen view model's title, tip background and border brush.
 * Outer code hooks in through public delegate fields for pause changes and mouse enter/leave. The
 * control stays hidden until Loaded has applied its layout.
 */
using System;
using System.Windows.Shapes;

namespace NemoClient.Controls.UserControl
{
    /// <summary>
    /// ToolBarUC.xaml 的交互逻辑
    /// </summary>
    public partial class ToolBarUC : System.Windows.Controls.UserControl
    {


        /// <summary>
        /// One static logger shared by every toolbar instance.
        /// </summary>
        private static log4net.ILog log = log4net.LogManager.GetLogger(typeof(NemoClient.View.ContentSendWindow).Name);

        /// <summary>
        /// Receives the new pause flag after sending has been paused or restarted: true for paused,
        /// false for resumed.
        /// </summary>
        public delegate void Delegate_UpdatePauseState(bool isPaused);            // 更新暂停状态的回调定义

        public delegate void Delegate_MouseEnterCB(object sender, System.Windows.Input.MouseEventArgs e);

        public delegate void Delegate_MouseLeaveCB(object sender, System.Windows.Input.MouseEventArgs e);

        /// <summary>
        /// 鼠标是否在ToolBarWindow的左边区域（非录制区域）
        /// </summary>
        public bool MouseInLeft { get; set; }

        /// <summary>
        /// A single-subscriber field, invoked by btnPause_Click and Resume. While it is null,
        /// nobody is notified.
        /// </summary>
        public Delegate_UpdatePauseState UpdatePauseState = null;       // 该回调用于更新窗体后面的逻辑

        /// <summary>
        /// Invoked from UserControl_MouseEnter only when it is non-null.
        /// </summary>
        public Delegate_MouseEnterCB MouseEnterCB = null;

        /// <summary>
        /// Invoked from UserControl_MouseLeave only when it is non-null.
        /// </summary>
        public Delegate_MouseLeaveCB MouseLeaveCB = null;

        /// <summary>
        /// 是否暂停共享
        /// </summary>
        private bool isPauseShare = false;

        /// <summary>
        /// 会议室号码 用于显示
        /// </summary>
        private string currentNumber = "";

        /// <summary>
        /// 共享类型 0屏幕或应用 1文件
        /// </summary>
        public int shareCategory = -1;

        /// <summary>
        /// The control starts hidden, so the Tag-based layout from UserControl_Loaded is in place
        /// before it shows. For anonymous login, column c4 is collapsed to zero width. The pause
        /// button stays hidden until NeedPauseButton(true) is called.
        /// </summary>
        public ToolBarUC()
        {
            InitializeComponent();
            Visibility = System.Windows.Visibility.Hidden;
            if (AppUIState.getIntance().mAnonymousLogin)
            {
                c4.Width = new System.Windows.GridLength(0);
            }

            NeedPauseButton(false);
           
        }

        /// <summary>
        /// Stops sharing first. In a content-only call, it also ends the call through
        /// ContentRecvVM, unless the device type is EDTAPP or EDTCloudMeetingRoom.
        /// </summary>
        private void btn_Click(object sender, System.Windows.RoutedEventArgs e)
        {

            log.Info("StopShare btn_Click");
            AppUIState.getIntance().StopShare();
            if (AppUIState.getIntance().CallType == NemoClient.ViewModel.UIDialType.ContentOnly)
            {
                if (NemoClient.ViewModel.DataManager.GetInstance().DeviceType != NemoClient.ViewModel.EDeviceType.EDTAPP
                    && NemoClient.ViewModel.DataManager.GetInstance().DeviceType != NemoClient.ViewModel.EDeviceType.EDTCloudMeetingRoom)
                {
                    Locator.ViewModelLocator.Instance.ContentRecvVM.endCall();
                }
            }
        }

        /// <summary>
        /// Closes the More popup and disables the call-session window before the DTMF board window
        /// opens.
        /// </summary>
        private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            pop_more.IsOpen = false;
            Locator.ViewModelLocator.Instance.CallSessionVM.IsWindowEnabled = false;
            AppUIState.getIntance().OpenDTMFBoardWindow();
        }

        /// <summary>
        /// Same steps as the DTMF button, but opens the settings window.
        /// </summary>
        private void Button_Click_1(object sender, System.Windows.RoutedEventArgs e)
        {
            pop_more.IsOpen = false;
            Locator.ViewModelLocator.Instance.CallSessionVM.IsWindowEnabled = false;
            AppUIState.getIntance().OpenSettingWindow();
        }

        private void CommonButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
        }


        /// <summary>
        /// 启动共享批注
        /// </summary>
        private void Anotation_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Flags annotation as opened by hand and asks the service to start annotation with
            // clearing; the call is skipped if no service is returned.
            NemoClient.ViewModel.DataManager.GetInstance().IsManualOpenAnnotation = true;
            log.Info("BtnAnnotationBoard_Click");
            VellaLix.Service.NemoServiceFactory.getNemoService()?.SetStartAnnotationWithClear(true);

            // Resume returns at once when sharing is not paused, so this only matters while
            // paused.
            Resume(); // 先恢复 共享

            // The screen that holds the selected share item's monitor rectangle decides where the
            // annotation layer belongs.
            var cutScreen = System.Windows.Forms.Screen.FromRectangle(AppUIState.getIntance().ShareAppSelectedItem.monitorRect);
            System.Drawing.Rectangle cutScreenBounds = cutScreen.Bounds;

            // 如果当前共享是切换的另一个屏幕。则重建批注层
            if (cutScreenBounds != NemoClient.ViewModel.DataManager.GetInstance().RectAnotation)
            {
                // The share moved to another screen. The stored rectangle is updated, then
                // annotation is stopped and restarted with a 200 ms wait between, on the calling
                // thread. The method then returns without touching the annotation window's
                // toolbar.
                NemoClient.ViewModel.DataManager.GetInstance().RectAnotation = cutScreen.Bounds;
                AppUIState.getIntance().StopAnnotation();
                System.Threading.Thread.Sleep(200);
                AppUIState.getIntance().StartAnnotation();
                return;
            }


            // Same screen: an annotation window that is already loaded only switches its toolbar,
            // and otherwise annotation is started fresh.
            if (AppUIState.getIntance().AnnotationWindow.IsLoaded)
            {
                AppUIState.getIntance().AnnotationWindow.SwitchToobar();
            }
            else
            {
                AppUIState.getIntance().StartAnnotation();
            }

        }

        /// <summary>
        /// Content-only layout. Width becomes 433 and c0 a fixed 10 px. Each button moves one
        /// column right compared with SwitchCallLayout: More and message count to 1, annotation to
        /// 2, meeting management and people count to 3, content to 4, record start/stop to 5,
        /// pause/resume record to 6. Then c5 and c6 are collapsed and both mute buttons hidden. For
        /// anonymous login, c4, which the constructor collapsed, gets one star again.
        /// </summary>
        public void SwitchContentOnlyLayout()
        {
            this.Width = 433;
            c0.Width = new System.Windows.GridLength(10, System.Windows.GridUnitType.Pixel);
            System.Windows.Controls.Grid.SetColumn(morebtn, 1);
            System.Windows.Controls.Grid.SetColumn(grid_MsgCount, 1);
            System.Windows.Controls.Grid.SetColumn(btn_anotation, 2);
            grid_MsgCount.Margin = new System.Windows.Thickness(0, 3, 16, 0);
            System.Windows.Controls.Grid.SetColumn(Gd_MeetingMgrBtn, 3);
            System.Windows.Controls.Grid.SetColumn(MeetingMgrForbiddenBtn, 3);
            System.Windows.Controls.Grid.SetColumn(gr_peopleNum, 3);
            gr_peopleNum.Width = 60;
            System.Windows.Controls.Grid.SetColumn(ContentNormalBtn, 4);
            System.Windows.Controls.Grid.SetColumn(ContentForbiddenBtn, 4);
            System.Windows.Controls.Grid.SetColumn(StartRecordBtn, 5);
            System.Windows.Controls.Grid.SetColumn(StartRecordForbiddenBtn, 5);
            System.Windows.Controls.Grid.SetColumn(StopRecordBtn, 5);
            System.Windows.Controls.Grid.SetColumn(StopRecordForbiddenBtn, 5);
            System.Windows.Controls.Grid.SetColumn(PauseRecordBtn, 6);
            System.Windows.Controls.Grid.SetColumn(ResumeRecordBtn, 6);
            c5.Width = new System.Windows.GridLength(0, System.Windows.GridUnitType.Pixel);
            c6.Width = new System.Windows.GridLength(0, System.Windows.GridUnitType.Pixel);
            if (AppUIState.getIntance().mAnonymousLogin)
                c4.Width = new System.Windows.GridLength(1, System.Windows.GridUnitType.Star);
            UnMute.Visibility = System.Windows.Visibility.Hidden;
            Mute.Visibility = System.Windows.Visibility.Hidden;

        }

        /// <summary>
        /// Call layout, the reverse of SwitchContentOnlyLayout. Width becomes 505, and c0, c5 and
        /// c6 each get one star. For anonymous login, c4 is collapsed again, and each button moves
        /// back one column left. The people-count box narrows from 60 to 40, and the message-count
        /// right margin returns to 0.
        /// </summary>
        public void SwitchCallLayout()
        {
            this.Width = 505;
            c0.Width = new System.Windows.GridLength(1, System.Windows.GridUnitType.Star);
            c5.Width = new System.Windows.GridLength(1, System.Windows.GridUnitType.Star);
            c6.Width = new System.Windows.GridLength(1, System.Windows.GridUnitType.Star);
            if (AppUIState.getIntance().mAnonymousLogin)
                c4.Width = new System.Windows.GridLength(0);
            System.Windows.Controls.Grid.SetColumn(morebtn, 0);
            System.Windows.Controls.Grid.SetColumn(grid_MsgCount, 0);
            System.Windows.Controls.Grid.SetColumn(btn_anotation, 1);
            grid_MsgCount.Margin = new System.Windows.Thickness(0, 3, 0, 0);
            System.Windows.Controls.Grid.SetColumn(Gd_MeetingMgrBtn, 2);
            System.Windows.Controls.Grid.SetColumn(MeetingMgrForbiddenBtn, 2);
            System.Windows.Controls.Grid.SetColumn(gr_peopleNum, 2);
            gr_peopleNum.Width = 40;
            System.Windows.Controls.Grid.SetColumn(ContentNormalBtn, 3);
            System.Windows.Controls.Grid.SetColumn(ContentForbiddenBtn, 3);
            System.Windows.Controls.Grid.SetColumn(StartRecordBtn, 4);
            System.Windows.Controls.Grid.SetColumn(StartRecordForbiddenBtn, 4);
            System.Windows.Controls.Grid.SetColumn(StopRecordBtn, 4);
            System.Windows.Controls.Grid.SetColumn(StopRecordForbiddenBtn, 4);
            System.Windows.Controls.Grid.SetColumn(PauseRecordBtn, 5);
            System.Windows.Controls.Grid.SetColumn(ResumeRecordBtn, 5);

        }

        /// <summary>
        /// Besides the button's visibility, it sets bdLeft's corners (top-left, top-right,
        /// bottom-right, bottom-left). With the button hidden, bdLeft gets a bottom-left radius of
        /// 5; with it shown, all corners are square.
        /// </summary>
        public void NeedPauseButton(bool isNeeded)
        {
            if(isNeeded)
            {
                btnPause.Visibility = System.Windows.Visibility.Visible;
                bdLeft.CornerRadius=new System.Windows.CornerRadius(0,0,0,0 );
            }
            else
            {
                btnPause.Visibility = System.Windows.Visibility.Hidden;
                bdLeft.CornerRadius=new System.Windows.CornerRadius(0,0,0,5 );
            }
        }

        /// <summary>
        /// 显示或隐藏批注按钮
        /// </summary>
        public void DisplayAnotation(bool b)
        {
            if (Tag.Equals("1"))
            {
                if (b)
                {
                    c2.Width = new System.Windows.GridLength(1, System.Windows.GridUnitType.Star);
                }
                else
                {
                    c2.Width = new System.Windows.GridLength(0, System.Windows.GridUnitType.Pixel);
                }
            }
            else
            {
                if (b)
                {
                    c1.Width = new System.Windows.GridLength(1, System.Windows.GridUnitType.Star);
                }
                else
                {
                    c1.Width = new System.Windows.GridLength(0, System.Windows.GridUnitType.Pixel);
                }
            }
        }

        /// <summary>
        /// Applies the layout for the Tag mode, saves that view model's current ToolBarTitle in
        /// currentNumber, and only then makes the control visible.
        /// </summary>
        private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            if (Tag.Equals("1"))
            {
                SwitchContentOnlyLayout();
                currentNumber = Locator.ViewModelLocator.Instance.ContentRecvVM.ToolBarTitle;
            }
            else
            {
                SwitchCallLayout();
                currentNumber = Locator.ViewModelLocator.Instance.CallSessionVM.ToolBarTitle;
            }
            Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// 隐藏“更多”按钮开启的弹窗
        /// </summary>
        public void HidePop()
        {
            // Safe to call whether or not the popup is open.
            if (pop_more.IsOpen)
            {
                pop_more.IsOpen = false;
            }
        }

        private void Border_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            checkMouseEnterinBorder();
        }

        private void Border_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            checkMouseEnterinBorder();
        }

        /// <summary>
        /// Enter and leave both run this check, which reads bdLeft.IsMouseOver. MouseInLeft
        /// therefore follows where the pointer really is, not which event fired.
        /// </summary>
        private void checkMouseEnterinBorder()
        {
            if (bdLeft.IsMouseOver)
            {
                MouseInLeft = true;
            }
            else if(!bdLeft.IsMouseOver)
            {
                MouseInLeft = false;
            }
        }

        /// <summary>
        /// Ignored while already paused, so repeated clicks do nothing. The order is: relabel the
        /// button with the resume text, set the flag and update the visuals, pause content sending,
        /// then notify UpdatePauseState. Last, shared audio is suspended (true), but only when
        /// sharing a screen or an app in the share-audio dual-stream mode.
        /// </summary>
        public void btnPause_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // 连续点击 无效
            if (isPauseShare) return;

            btnPause.Content = AppUIState.getIntance().GetStringFromResource("shareResume");
            isPauseShare = true;
            SwitchContentShareState(isPauseShare);

            AppUIState.getIntance().PauseContentShareSending();
            //暂停双流音频
            if (UpdatePauseState != null)
                UpdatePauseState(isPauseShare);

            // 暂停窗口音频共享 第10版本特性
            if ((AppUIState.getIntance().UIDualStreamSharingType == NemoClient.ViewModel.UIDualStreamSharingType.Screen
                || AppUIState.getIntance().UIDualStreamSharingType == NemoClient.ViewModel.UIDualStreamSharingType.App)
                && AppUIState.getIntance().DualStreamMode == WinXYSDK.DualStreamModeManaged.DualStreamModeManagedShareAudio)
            {
                // The ?. skips the call when no service instance is returned.
                VellaLix.Service.NemoServiceFactory.getNemoService()?.suspendAudioShareContent(isPauseShare);
            }
        }

        public void btnResume_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Goes through Resume, so clicking while not paused does nothing.
            Resume();
        }

        /// <summary>
        /// 恢复 内部实现 
        /// </summary>
        private void Resume()
        {
            // 连续点击 无效
            if (!isPauseShare) return;


            // The reverse of btnPause_Click. It restarts sending first, then relabels the button
            // to the pause text, clears the flag and updates the visuals. It then notifies with
            // false and passes false to suspendAudioShareContent, under the same screen/app and
            // share-audio conditions.
            AppUIState.getIntance().StartContentShareSending();
            btnPause.Content = AppUIState.getIntance().GetStringFromResource("sharePause");
            isPauseShare = false;
            SwitchContentShareState(isPauseShare);

            //开启双流音频
            if (UpdatePauseState != null)
                UpdatePauseState(isPauseShare);


            // 启动窗口音频共享 第10版本特性
            if ((AppUIState.getIntance().UIDualStreamSharingType == NemoClient.ViewModel.UIDualStreamSharingType.Screen
                || AppUIState.getIntance().UIDualStreamSharingType == NemoClient.ViewModel.UIDualStreamSharingType.App)
                && AppUIState.getIntance().DualStreamMode == WinXYSDK.DualStreamModeManaged.DualStreamModeManagedShareAudio)
            {
                VellaLix.Service.NemoServiceFactory.getNemoService()?.suspendAudioShareContent(isPauseShare);
            }

        }


        /// <summary>
        /// Runs on every state switch. It reapplies the Tag-based layout and replaces currentNumber
        /// with the view model's UserNumber, overwriting the title saved in UserControl_Loaded.
        /// </summary>
        private void SetDefaultCurrentNumber()
        {
            if (Tag.Equals("1"))
            {
                SwitchContentOnlyLayout();
                currentNumber = Locator.ViewModelLocator.Instance.ContentRecvVM.UserNumber;
            }
            else
            {
                SwitchCallLayout();
                currentNumber = Locator.ViewModelLocator.Instance.CallSessionVM.UserNumber;
            }
        }

        /// <summary>
        /// Sets the flag and refreshes layout and currentNumber first. Paused shows borderResume,
        /// sets the title to the pause tip and sets the tip background to the pause brush. Unpaused
        /// shows borderPause and restores currentNumber as the title only when it is non-empty;
        /// otherwise the pause tip text stays. It also sets the tip background to a fixed color. In
        /// both states, when shareCategory is 0 (screen or app) the content-send border brush
        /// copies the tip background.
        /// </summary>
        public void SwitchContentShareState(bool bPause)
        {
            isPauseShare = bPause;
            SetDefaultCurrentNumber();
            if (bPause)
            {
                borderPause.Visibility = System.Windows.Visibility.Hidden;
                borderResume.Visibility = System.Windows.Visibility.Visible;
                if (Tag.Equals("1"))
                {
                    Locator.ViewModelLocator.Instance.ContentRecvVM.ToolBarTitle = AppUIState.getIntance().GetStringFromResource("sharePauseTip");
                    Locator.ViewModelLocator.Instance.ContentRecvVM.ShareWindowTipBg = Locator.ViewModelLocator.Instance.ContentRecvVM.Brush_pause;
                    if (shareCategory == 0) Locator.ViewModelLocator.Instance.ContentRecvVM.ContentSendBorderBrush = Locator.ViewModelLocator.Instance.ContentRecvVM.ShareWindowTipBg;
                }
                else
                {
                    Locator.ViewModelLocator.Instance.CallSessionVM.ToolBarTitle = AppUIState.getIntance().GetStringFromResource("sharePauseTip");
                    Locator.ViewModelLocator.Instance.CallSessionVM.ShareWindowTipBg = Locator.ViewModelLocator.Instance.ContentRecvVM.Brush_pause;
                    if (shareCategory == 0) Locator.ViewModelLocator.Instance.CallSessionVM.ContentSendBorderBrush = Locator.ViewModelLocator.Instance.CallSessionVM.ShareWindowTipBg;
                }
            }
            else
            {
                borderPause.Visibility = System.Windows.Visibility.Visible;
                borderResume.Visibility = System.Windows.Visibility.Hidden;
                if (Tag.Equals("1"))
                {
                    if (!string.IsNullOrEmpty(currentNumber))
                        Locator.ViewModelLocator.Instance.ContentRecvVM.ToolBarTitle = currentNumber;
                    Locator.ViewModelLocator.Instance.ContentRecvVM.ShareWindowTipBg = new System.Windows.Media.SolidColorBrush(
                        (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#2394dc"));
                    if (shareCategory == 0) Locator.ViewModelLocator.Instance.ContentRecvVM.ContentSendBorderBrush = Locator.ViewModelLocator.Instance.ContentRecvVM.ShareWindowTipBg;
                }
                else
                {
                    if (!string.IsNullOrEmpty(currentNumber))
                        Locator.ViewModelLocator.Instance.CallSessionVM.ToolBarTitle = currentNumber;
                    Locator.ViewModelLocator.Instance.CallSessionVM.ShareWindowTipBg = new System.Windows.Media.SolidColorBrush(
                        (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#2394dc"));
                    if (shareCategory == 0) Locator.ViewModelLocator.Instance.CallSessionVM.ContentSendBorderBrush = Locator.ViewModelLocator.Instance.CallSessionVM.ShareWindowTipBg;
                }
            }
        }

        /// <summary>
        /// Returns the toolbar to its unpaused look and label. Unlike Resume, it does not restart
        /// sending, notify UpdatePauseState or touch shared audio, and it has no guard for the
        /// current flag.
        /// </summary>
        public void Reset()
        {
            btnPause.Content = AppUIState.getIntance().GetStringFromResource("sharePause");
            isPauseShare = false;
            SwitchContentShareState(isPauseShare);
        }

        /// <summary>
        /// Forwards the event to MouseEnterCB when one is set, and leaves it unhandled so routing
        /// continues.
        /// </summary>
        private void UserControl_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (null != MouseEnterCB)
            {
                MouseEnterCB(sender, e);
            }
            e.Handled = false;
        }

        /// <summary>
        /// Forwards the event to MouseLeaveCB when one is set, and leaves it unhandled so routing
        /// continues.
        /// </summary>
        private void UserControl_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (null != MouseLeaveCB)
            {
                MouseLeaveCB(sender, e);
            }
            e.Handled = false;
        }

        /// <summary>
        /// Only closes the More popup.
        /// </summary>
        private void btn_chat_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            pop_more.IsOpen = false;
        }
    }
}
