/*
 * Code-behind of a WPF call window that passes SDK, REST and window events on to the call session
 * view model. The public callbacks go to the view model held by ViewModelLocator, while window
 * events go through RunWindowCommand to the window's own DataContext view model, and only once the
 * window has loaded. root_Loaded hands the window to the view model, runs its set-up commands and
 * subscribes the mini-window handlers. Window_Unloaded clears the locator's view model, so the
 * forwarding methods depend on it still being set. Minimizing switches to a companion mini window
 * and restoring leaves it. A Win32 message hook keeps pending popup notifications placed as the
 * window moves.
 */
using log4net;
using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Controls;
using System.Windows.Input;
using UICommons.Base;
using NemoClient.View.Utils;
using NemoClient.ViewModel;
using System.Diagnostics;
using NemoClient.Locator;
using WinXYSDK;
using NemoClient.View.CallWindows;
using VellaLix.Service;
using VellaLix.Module.RestAPI;
using MessageBox = System.Windows.MessageBox;


using NemoClient.View.MiniWindow;

namespace NemoClient.View
{
    /// <summary>
    /// CallSessionWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CallSessionWindow : OWindow
    {
        /// <summary>
        /// The logger is named by the class's short name, not its full namespace-qualified name.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(CallSessionWindow).Name);
        private Border mContentRecvViewBorder = null;

        #region MicClip Notifiy
        /// <summary>
        /// Created on demand by HandleMicClip and reused until it reports IsClosed.
        /// </summary>
        MicClipWindow mMicClipNotifyWin = null;
        #endregion

        public CallSessionWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Like most public methods below, this forwards straight to
        /// ViewModelLocator.Instance.CallSessionVM with no null check, so it needs the locator to
        /// still hold a view model; Window_Unloaded sets it to null.
        /// </summary>
        public void InitClearLayout()
        {
            ViewModelLocator.Instance.CallSessionVM.InitClearLayout();
        }

        public void ShowToolBar()
        {
            ViewModelLocator.Instance.CallSessionVM.ShowToolBar();
        }

        public void StartTimer()
        {
            ViewModelLocator.Instance.CallSessionVM.StartTimer();
        }

        /// <summary>
        /// Acts only when minimized: the top bar row is reset to 30 before the state change, and
        /// setting Normal raises StateChanged, whose WindowStateUpdated then leaves the mini window
        /// if it is active.
        /// </summary>
        public void NormalWindow()
        {
            if (base.WindowState == WindowState.Minimized)
            {
                this.windowTopBar.Height = new GridLength(30);
                this.WindowState = WindowState.Normal;
            }

        }

        public void EnableSharingStatus()
        {
            ViewModelLocator.Instance.CallSessionVM.EnableSharingStatus();
        }

        public void SetWindowEnableStatus(bool isEnable)
        {
            ViewModelLocator.Instance.CallSessionVM.SetWindowEnableStatus(isEnable);
        }
        public void LayoutModeChanged()
        {
            ViewModelLocator.Instance.CallSessionVM.LayoutModeChanged();
        }

        /// <summary>
        /// Derived from the view model's CloseCameraVisible rather than a device query: true only
        /// for Visible, while Hidden and Collapsed both give false.
        /// </summary>
        public bool GetCameraStatus()
        {
            return ViewModelLocator.Instance.CallSessionVM.CloseCameraVisible == Visibility.Visible;
        }
        public void RecordControl(bool isStart)
        {
            ViewModelLocator.Instance.CallSessionVM.RecordControl(isStart);
        }

        public void SetContentSendLayout(bool isContentSend)
        {
            ViewModelLocator.Instance.CallSessionVM.SetContentSendLayout(isContentSend);
        }

        public void MinimizeWindow()
        {
            ViewModelLocator.Instance.CallSessionVM.MinimizeWindow();
        }

        public void DisableSharingStatus()
        {
            ViewModelLocator.Instance.CallSessionVM.DisableSharingStatus();
        }

        public void onHoldMedia(int callIndex, bool onHold)
        {
            ViewModelLocator.Instance.CallSessionVM.onHoldMedia(callIndex, onHold);
        }

        public void OnConfInfoChanged(ConfInfoManaged info)
        {
            ViewModelLocator.Instance.CallSessionVM.OnConfInfoChanged(info);
        }

        public void onIMNotification(IMNotificationManaged info)
        {
            ViewModelLocator.Instance.CallSessionVM.onIMNotification(info);
        }

        public void OnCaptionNotify(CaptionNotify caption)
        {
            ViewModelLocator.Instance.CallSessionVM.OnCaptionNotify(caption);
        }

        public void onRestRecordAuthResult(RecordAuthor recordAuthor, RestAPIResults result)
        {
            ViewModelLocator.Instance.CallSessionVM.onRestRecordAuthResult(recordAuthor, result);
        }

        public void onRestChargeStorageResult(ChargeStorage chargeStorage, RestAPIResults result)
        {
            ViewModelLocator.Instance.CallSessionVM.onRestChargeStorageResult(chargeStorage, result);
        }

        public void onRecordingStateChanged(RecordStateChangedManaged info)
        {
            ViewModelLocator.Instance.CallSessionVM.onRecordingStateChanged(info);
        }

        public void onOperateRecordAck(OperateRecordAck ack)
        {
            ViewModelLocator.Instance.CallSessionVM.onOperateRecordAck(ack);
        }

        public void onRecordingStateNotification(RecordStateNotifyManaged info)
        {
            ViewModelLocator.Instance.CallSessionVM.onRecordingStateNotification(info);
        }
        /// <summary>
        /// 收到invite以后回调
        /// </summary>
        /// <param name="urlInfo"></param>
        /// <param name="result"></param>
        public void onIncomingCallUrlInfo(CallUrlInfoResponse urlInfo, RestAPIResults result)
        {
            ViewModelLocator.Instance.CallSessionVM.onIncomingCallUrlInfo(urlInfo, result);

        }

        /// <summary>
        /// 呼入SDK收消息
        /// </summary>
        /// <param name="callIndex"></param>
        /// <param name="target"></param>
        public void onCalling(int callIndex, DeviceInfo target)
        {
            ViewModelLocator.Instance.CallSessionVM.onCalling(callIndex, target);
        }

        /// <summary>
        /// 接收SDK消息，进入Info呼叫状态，隐藏会议号码
        /// </summary>
        /// <param name="callIndex"></param>
        /// <param name="target"></param>
        public void onCallConnected(int callIndex, string vcNumber, DeviceInfo target)
        {
            ViewModelLocator.Instance.CallSessionVM.onCallConnected(callIndex, vcNumber, target);
        }

        /// <summary>
        /// 获取会议URL
        /// </summary>
        /// <param name="info"></param>
        /// <param name="err"></param>
        public void onCallUrlInfo(CallUrlInfoResponse info, RestAPIResults err)
        {
            ViewModelLocator.Instance.CallSessionVM.onCallUrlInfo(info, err);
        }

        /// <summary>
        /// 获取呼叫信息
        /// </summary>
        /// <param name="info"></param>
        public void onCallEventReport(CallEventReportInfoManaged info)
        {
            ViewModelLocator.Instance.CallSessionVM.onCallEventReport(info);
        }

        /// <summary>
        /// 会议控制信息变化
        /// </summary>
        /// <param name="info"></param>
        public void onConfMgmtStateChanged(ConfMgmtInfoManaged info)
        {
            ViewModelLocator.Instance.CallSessionVM.onConfMgmtStateChanged(info);
        }

        /// <summary>
        /// 会场在线状态变化
        /// 旧版呼入直接呼入会议，会议响应后的会场列表通过这两个函数提交到界面
        /// </summary>
        /// <param name="info"></param>
        public void onVideoLayoutChanged(UILayoutResultManaged info)
        {
            ViewModelLocator.Instance.CallSessionVM.onVideoLayoutChanged(info);
        }

        public void UpdateLayoutAudioValume()
        {
            ViewModelLocator.Instance.CallSessionVM.UpdateLayoutAudioVolume();
        }


        /// <summary>
        /// IMStatus
        /// </summary>
        /// <param name="status"></param>
        public void onIMStatusChanged(string status)
        {
            ViewModelLocator.Instance.CallSessionVM.onIMStatusChanged(status);
        }

        /// <summary>
        /// Only a double right-click on the in-call time opens the statistics window; single clicks
        /// do nothing.
        /// </summary>
        private void IncallTime_MouseRightDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                AppUIState.getIntance().ShowStatisticsWindow();
            }
        }
        /// <summary>
        /// The double-click is marked handled, so the mouse-down stops routing and enclosing
        /// elements do not act on it as well.
        /// </summary>
        private void IncallTitle_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                AppUIState.getIntance().OpenCallStatisticWindow();
                e.Handled = true;
            }
        }
        private void openBoard(object sender, RoutedEventArgs e)
        {
            // The "more" popup is closed before the DTMF board opens, so the two are not shown
            // together.
            pop_more.IsOpen = false;
            AppUIState.getIntance().OpenDTMFBoardWindow();
        }

        /// <summary>
        /// A double left-click turns on the AE dump flag before the service call; with no service
        /// the flag is still set and the notice still shows. The notice uses a 250-wide window,
        /// 14-point text and a 6000 ms timeout.
        /// </summary>
        private void IncallTime_MouseLeftDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                DataManager.GetInstance().IsAEDump = true;
                NemoServiceFactory.getNemoService()?.markAEDumper();

                string s = (string)System.Windows.Application.Current.FindResource("AEDumperMark");
                AppUIState.getIntance().popupNotify(s, this, winWidth: 250, fontSize: 14, timeout: 6000);
                e.Handled = true;
            }
        }

        private void openFeccOp(object sender, RoutedEventArgs e)
        {
            pop_more.IsOpen = false;
            AppUIState.getIntance().OpenFECCWindow();
        }

        private void screenListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The whole SelectionChangedEventArgs is the command parameter; with no view model the
            // null-conditional skips the call.
            ViewModelLocator.Instance.CallSessionVM?.ScreenListBox_selete.Execute(e);
        }


        /// <summary>
        /// The unload command runs on the window's own view model; clearing the locator afterwards
        /// leaves the forwarding methods and WindowStateUpdated without a view model.
        /// </summary>
        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            (DataContext as CallSessionViewModel)?.UnLoadedCommand.Execute(null);
            ViewModelLocator.Instance.CallSessionVM = null;
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            // A WindowResizer is created only if the view model does not already have one.
            if (ViewModelLocator.Instance.CallSessionVM.mResizer == null)
            {
                ViewModelLocator.Instance.CallSessionVM.mResizer = new WindowResizer(this);
            }

            base.OnSourceInitialized(e);
            // The hook can be added only once the window has a Win32 handle; if the presentation
            // source is not an HwndSource, no hook is installed.
            HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
            if (source != null)
                source.AddHook(WndProc);
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                // Both the changing and the changed message reset the popup notifications' top
                // state, so popups follow the window during and after a move.
                case WinGuiDef.WM_WINDOWPOSCHANGING:
                case WinGuiDef.WM_WINDOWPOSCHANGED:
                    // update pending popup notify window's position
                    PopupNotifyHelper.GetInstance().ResetTopState();
                    break;
                default:
                    break;
            }

            // The hook only observes: handled stays false and zero is returned, so WPF still
            // processes every message normally.
            handled = false;
            return IntPtr.Zero;
        }

        private void VolumeSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
        }
        /// <summary>
        /// Closing the window ends its call. The window's own view model is used, since Unloaded
        /// may already have dropped the locator's.
        /// </summary>
        private void root_Closed(object sender, EventArgs e)
        {
            (DataContext as CallSessionViewModel)?.Window_Closed.Execute(e);
        }

        private void root_StateChanged(object sender, EventArgs e)
        {
            // WindowStateUpdated runs on every state change, even before load, while the view
            // model's command runs only after load.
            WindowStateUpdated();
            RunWindowCommand(vm => vm.window_StateChangeed, null);
        }

        private void root_Deactivated(object sender, EventArgs e)
        {
            RunWindowCommand(vm => vm.Window_Deactivated, e);
        }

        private void root_LocationChanged(object sender, EventArgs e)
        {
            RunWindowCommand(vm => vm.Window_LocationChanged, e);
        }

        private void root_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            RunWindowCommand(vm => vm.Window_SizeChanged, e);
        }

        private void layoutGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The size arguments are not passed on; the command gets null.
            RunWindowCommand(vm => vm.LayoutGrid_SizeChanged, null);
        }

        private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            RunWindowCommand(vm => vm.TitleBar_MouseMove, e);
        }

        private void Resize(object sender, MouseButtonEventArgs e)
        {
            RunWindowCommand(vm => vm.Resize, e);
        }

        /// <summary>
        /// The view model's window commands use the controls its LoadedCommand looks up, so they
        /// run only once the window has loaded; the first size, place and activation come before.
        /// </summary>
        private void RunWindowCommand(Func<CallSessionViewModel, ICommand> command, object parameter)
        {
            CallSessionViewModel vm = DataContext as CallSessionViewModel;
            // Events raised before load are dropped, not queued, and so are events while the
            // DataContext is not a CallSessionViewModel.
            if (IsLoaded && vm != null)
            {
                command(vm).Execute(parameter);
            }
        }

        private void WindowStateUpdated()
        {
            // Normal and Maximized turn the toolbar back on and leave the mini window if it is
            // showing. Minimized enters mini mode except when hideMiniWindowInSharing is on and
            // local content is being shared. For example, with the setting on and no sharing a
            // mini window appears, but with the setting on while sharing the window just
            // minimizes.
            if (this.WindowState == WindowState.Normal || this.WindowState == WindowState.Maximized)
            {
                AppUIState.getIntance().bActiveUCToolBar = true;
                if (ViewModelLocator.Instance.CallSessionVM.WindowShowMode == WindowMode.MiniWindow)
                {
                    miniWindow.ExitSmallWindow();
                }
            }
            else if (this.WindowState == WindowState.Minimized)
            {
                //P1 Issue No.195436 NM - Minimize is not getting applied correctly in Mini Window when we share the local content 
                if (!AppUIState.getIntance().mLocalSetting.hideMiniWindowInSharing || !DataManager.GetInstance().SharingLocalContent)
                {
                    ViewModelLocator.Instance.CallSessionVM.Action_MiniWindow(WindowMode.MiniWindow);
                }
            }
        }

        private void root_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // The setup is skipped entirely when no view model is registered, including the event
            // subscriptions.
            if (ViewModelLocator.Instance.CallSessionVM == null)
            {
                return;
            }
            // The view model takes over the window's controls first; every control of the call
            // window works through them. The caption label it makes at source initialisation
            // needs the window too, so it is made here.
            ViewModelLocator.Instance.CallSessionVM.LoadedCommand.Execute(this);
            // Runs after LoadedCommand, so the source-initialization command can use the controls
            // LoadedCommand took over.
            ViewModelLocator.Instance.CallSessionVM.Window_SourceInitialized.Execute(null);
            ViewModelLocator.Instance.CallSessionVM.InitWindowsHistory();

            // These subscriptions let the view model show and hide the mini window without holding
            // a reference to it.
            ViewModelLocator.Instance.CallSessionVM.showSmallwindow += CreateSmallwindow;
            ViewModelLocator.Instance.CallSessionVM.checkEvent += HideMiniWindow;

        }

        public void HandleMicClip()
        {
            // A fresh window, owned by this one, replaces a closed one, since a closed WPF window
            // cannot be shown again.
            if (mMicClipNotifyWin == null || mMicClipNotifyWin.IsClosed)
            {
                mMicClipNotifyWin = new MicClipWindow(this);
            }
            mMicClipNotifyWin.Show();
        }

        /// <summary>
        /// One mini window exists for each call window, created with it. It is shown and hidden
        /// rather than recreated, and it is closed in root_Closing.
        /// </summary>
        public MiniWindow.MiniCallSessionWindow miniWindow = new MiniWindow.MiniCallSessionWindow();
        /// <summary>
        /// Position and topmost state come from the given WindowPositionStatus; the mini window is
        /// kept out of the taskbar so only the call window appears there.
        /// </summary>
        private void CreateSmallwindow(WindowPositionStatus wps, bool defaultHolding = false)
        {
            miniWindow.Top = wps.Top;
            miniWindow.Left = wps.Left;
            miniWindow.Topmost = wps.Topmost;
            miniWindow.ShowInTaskbar = false;
            miniWindow.Holding = defaultHolding;//true if conf start holding when join, false resume

            miniWindow.Show();
        }

        private void root_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // restore content first for smooth close animation
            // and window would block for seconds cased by create/destroy D3d!
            IVideoElement videoElement = NemoServiceFactory.getNemoService()?.getVideoElement4Camera(VideoCaptureOrdinalManaged.VIDEO_CAMERA_NORMAL);
            // The parent is reset only when the camera's video element is a VideoHWND; other
            // element types are left as they are.
            if (videoElement != null)
            {
                VideoHWND videoHWND = videoElement as VideoHWND;
                if (videoHWND != null)
                {
                    videoHWND.ResetParent();
                }
            }

            // Closing the mini window here keeps it from outliving the call window.
            miniWindow.Close();
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                // The direct cast expects the DataContext to be a CallSessionViewModel; CanExecute
                // is checked first, so a disabled maximize command is not run.
                CallSessionViewModel vm = (CallSessionViewModel)this.DataContext;
                if (vm.BtnMainMaximize_Click.CanExecute(null))
                {
                    vm.BtnMainMaximize_Click.Execute(null);
                }
            }
        }

        private void Window_MouseMove(object sender, MouseEventArgs e)
        {
            ViewModelLocator.Instance.CallSessionVM.WindowMouseMove();
        }

        public void HideMiniWindow()
        {
            miniWindow.Hide();
        }

        private void Button_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Marking double-clicks handled in the tunnelling preview phase stops the mouse-down
            // before it reaches the button and the bubbling handlers, such as the double-click
            // handlers on the title and border.
            if (e.ClickCount == 2)
            {
                e.Handled = true;
            }
        }

        private void openAnnoOp(object sender, RoutedEventArgs e)
        {
            pop_more.IsOpen = false;
            log.Info("BtnAnnotationBoard_Click");
            // The annotation service is told not to clear, and the manual-open flag is set before
            // either path. An already loaded annotation window just switches its toolbar;
            // otherwise annotation is started.
            NemoServiceFactory.getNemoService()?.SetStartAnnotationWithClear(false);
            DataManager.GetInstance().IsManualOpenAnnotation = true;
            if (AppUIState.getIntance().AnnotationWindow.IsLoaded)
            {
                AppUIState.getIntance().AnnotationWindow.SwitchToobar();
            }
            else
            {
                AppUIState.getIntance().StartAnnotation();
            }
        }

        private void passwordBox_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Only Return submits; other keys just edit the box.
            if (e.Key == System.Windows.Input.Key.Return)
            {
                CallSessionViewModel vm = (CallSessionViewModel)this.DataContext;
                if (vm != null)
                {
                    // A PasswordBox's password cannot be bound, so it is handed over here.
                    vm.Password = passwordBox.Password;
                }
                // Validation runs only when the command exists and CanExecute returns true; a null
                // view model makes the comparison false.
                if (vm?.ValidatePassword?.CanExecute(null) == true)
                {
                    vm?.ValidatePassword?.Execute(null);
                }
            }
        }
  

        private void pop_MsgCount_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Clicks after the view model is cleared are ignored, so the chat command is not
            // called on null.
            if (ViewModelLocator.Instance.CallSessionVM == null) return;

            ViewModelLocator.Instance.CallSessionVM.BtnChat_Click.Execute(null);
        }

        private void Root_Closed_1(object sender, EventArgs e)
        {

        }

        public void SetPasswordBoxFocus()
        {
            passwordBox.Focus();
        }

        private void passwordBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // The current call stack is logged at debug level, showing which code path led to the
            // focus loss.
            StackTrace st = new StackTrace();
            log.Debug(string.Format("passwordBox_LostFocus:{0}", st));
        }

        public void onInOutReminder(InOutReminderManaged inOutObj)
        {
            ViewModelLocator.Instance.CallSessionVM.onInOutReminder(inOutObj);
        }

        public void ReminderMe()
        {
            ViewModelLocator.Instance.CallSessionVM.ReminderMe();
        }
        public void OpenNotifyWindow(CallModeInfoManaged info)
        {
            ViewModelLocator.Instance.CallSessionVM.OpenNotifyWindow(info);
        }

        private void root_Activated(object sender, EventArgs e)
        {
            // Reminder windows are repositioned on every activation, even before load, while the
            // view model's activation command runs only after load.
            ViewModelLocator.Instance.CallSessionVM.ReminderUpdatePosition();
            RunWindowCommand(vm => vm.Window_Activated, e);
        }
    }



}
