/*
 * Runs a topmost, maximized window carrying a slide-in toolbar while this client shares content in
 * a call. The constructor binds the window to one of two view models depending on the content-only
 * flag, starts two 100 ms timers and installs a low-level keyboard hook. Window_Loaded then places
 * the window and wires the toolbar's mouse callbacks. The mouse timer and the toolbar's hover
 * callbacks set the shared managerBarMouseIn flag, and the manager-bar timer uses it to slide the
 * toolbar in, or out after about three seconds without it. Alt+Tab pauses sharing and releasing
 * Alt resumes it, while Window_Closed stops the stream, timers and hook and restores the main
 * toolbar.
 */
using log4net;
using NemoClient.Controls.UserControl;
using NemoClient.Locator;
using NemoClient.ViewModel;
using VellaLix.Service;
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using static UICommons.Base.Win32;

namespace NemoClient.View
{
    /// <summary>
    /// ContentSendWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ContentSendWindow : Window
    {
        /// <summary>
        /// Ticks every 100 ms on a thread-pool thread; each tick posts one step of the toolbar
        /// slide animation to the window's dispatcher.
        /// </summary>
        private System.Timers.Timer managerBarTimer = null;
        /// <summary>
        /// Counts manager-bar ticks since the toolbar was last fully shown or hovered; hiding
        /// starts once it reaches showBartoolTimesCnt.
        /// </summary>
        private uint managerBarTimerCnt = 0;
        /// <summary>
        /// Set by the toolbar's MouseEnter callback or by the top-edge check in onMouselocate, and
        /// cleared on MouseLeave or when a tick finds the cursor outside the toolbar rectangle.
        /// </summary>
        private bool managerBarMouseIn = false;
        private static ILog log = LogManager.GetLogger(typeof(ContentSendWindow).Name);
        private System.Timers.Timer checkMouseTimer = null;
        bool IsContentOnly = false;
        /// <summary>
        /// 30 ticks of 100 ms gives about 3 seconds of idle time before the toolbar starts sliding
        /// away.
        /// </summary>
        const int showBartoolTimesCnt = 30;//单位：0.1s
        /// <summary>
        /// Top margin of the toolbar when fully hidden; the slide-out animation clamps to this
        /// value and stops there.
        /// </summary>
        const double toolBarTopMargin = -82;

        /// <summary>
        /// Pins this window for the EnumWindows call in the constructor; it is freed in
        /// Window_Closed.
        /// </summary>
        private System.Runtime.InteropServices.GCHandle gch;

        public ContentSendWindow(bool mIsContentOnly = false)
        {
            // The handle converts this object to an IntPtr that native code can carry, and
            // CaptureEnumWindowsProc turns it back with FromIntPtr.
            gch = System.Runtime.InteropServices.GCHandle.Alloc(this);

            CallBack mycallback = new CallBack(CaptureEnumWindowsProc);
            // Enumerates the top-level windows, passing the pinned handle as the callback
            // parameter; the callback returns true, so enumeration runs over every window.
            UICommons.Base.Win32.EnumWindows(mycallback, System.Runtime.InteropServices.GCHandle.ToIntPtr(gch));
            this.InitializeComponent();
            this.IsContentOnly = mIsContentOnly;
            // Content-only mode binds to ContentRecvVM and tags the toolbar "1"; otherwise
            // CallSessionVM is used and the tag is "0". Each branch subscribes to its view model's
            // pause updates so the toolbar shows the right pause or resume state.
            if (mIsContentOnly)
            {
                uc_toolbar.Tag = "1";
                this.DataContext = ViewModelLocator.Instance.ContentRecvVM;
                if (DataManager.GetInstance().DeviceType == EDeviceType.EDTAPP || DataManager.GetInstance().DeviceType == EDeviceType.EDTCloudMeetingRoom)
                {
                    ViewModelLocator.Instance.ContentRecvVM.StopOrEndShare = (string)Application.Current.FindResource("shareStop");
                }
                else
                {
                    ViewModelLocator.Instance.ContentRecvVM.StopOrEndShare = (string)Application.Current.FindResource("stopSharingContent");
                }
                ViewModelLocator.Instance.ContentRecvVM.updatePause += new CommonViewModel.UpdatePauseStatus(UpdataPauseState);
            }
            else
            {
                uc_toolbar.Tag = "0";
                this.DataContext = ViewModelLocator.Instance.CallSessionVM;
                ViewModelLocator.Instance.CallSessionVM.StopOrEndShare = (string)Application.Current.FindResource("shareStop");
                ViewModelLocator.Instance.CallSessionVM.updatePause += new CommonViewModel.UpdatePauseStatus(UpdataPauseState);
            }
            // Starts both timers before the window is shown; their ticks return early while the
            // toolbar is not loaded or the window is hidden.
            Topmost = true;

            managerBarTimer = new System.Timers.Timer();
            startManagerBarTimer();

            StartMouseCheckTimer();
            // Only the listed customer keys replace the title with a resource string; any other
            // key keeps the title set in XAML.
            if (!VellaLix.Utils.Common.VersionUtil.CustomerizedKey.Equals("torrera")) {
                if (VellaLix.Utils.Common.VersionUtil.CustomerizedKey.Equals("lanvonor"))
                    this.Title = (string)Application.Current.FindResource("CUSTOM_YSX_TITLE");
                else if (VellaLix.Utils.Common.VersionUtil.CustomerizedKey.Equals("lorlelia"))
                    this.Title = (string)Application.Current.FindResource("CUSTOM_LORLELIA_TITLE");
                else if (VellaLix.Utils.Common.VersionUtil.CustomerizedKey.Equals("valsaza"))
                    this.Title = (string)Application.Current.FindResource("CUSTOM_VALSAZA_TITLE");
                else if (VellaLix.Utils.Common.VersionUtil.CustomerizedKey.Equals("mitaro"))
                    this.Title = (string)Application.Current.FindResource("CUSTOM_MITARO_TITLE");
            }
            // Installs the Alt+Tab hook for the window's whole lifetime; FreeHook in Window_Closed
            // removes it.
            KeyboardHook();
            ResetToolBar();
            
        }

        /// <summary>
        /// Hides the main call toolbar of the bound view model before showing this window, so only
        /// one toolbar is visible; Window_Closed shows it again.
        /// </summary>
        public void Show()
        {
            if (IsContentOnly)
            {
                ViewModelLocator.Instance.ContentRecvVM.HideToolBarWithAnimation();
            }
            else
            {
                ViewModelLocator.Instance.CallSessionVM.HideToolBarWithAnimation();
            }
            base.Show();
        }
        /// <summary>
        /// A CallIndex of -1 means there is no active call, so no stop request is sent and only a
        /// log line is written.
        /// </summary>
        public void StopSending()
        {
            var mCallIndex = AppUIState.getIntance().CallIndex;

            if (-1 != mCallIndex)
            {
                NemoServiceFactory.getNemoService()?.dualStreamStop(mCallIndex, WinXYSDK.DualStreamModeManaged.DualStream_none, WinXYSDK.DualStreamTypeManaged.DEFALUT);
            }
            else
            {
                log.Info("StopSendingContentExecute invalid call index");
            }
        }
        #region ManageBar
        /// <summary>
        /// AutoReset keeps the 100 ms tick repeating until Window_Closed stops it.
        /// </summary>
        private void startManagerBarTimer()
        {
            managerBarTimer.Elapsed += OnManagerBarEvent;
            managerBarTimer.Interval = 100;
            managerBarTimer.AutoReset = true;
            managerBarTimer.Enabled = true;
            managerBarTimer.Start();
        }

        /// <summary>
        /// Mouse.GetPosition is relative to the control, so the result is converted to screen
        /// coordinates before the Contains test against the toolbar's placement rectangle.
        /// </summary>
        private Point GetMousePos(Control ct)
        {
            Point position = Mouse.GetPosition(ct);
            return ct.PointToScreen(position);
        }

        /// <summary>
        /// Each tick moves the toolbar one step. Sliding in adds 28 per tick from -82 (-54, -26,
        /// then 2, which snaps to 10), so it takes 3 ticks. Sliding out subtracts 14 from 10 (-4,
        /// -18, ... -74, then -88, clamped to -82), so it takes 7 ticks.
        /// </summary>
        private void OnManagerBarEvent(Object source, System.Timers.ElapsedEventArgs e)
        {
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                {
                    // Covers ticks that reach the dispatcher before loading or after the window
                    // has closed, since stopping the timer does not cancel work already posted.
                    if (!uc_toolbar.IsLoaded)
                        return;
                    if (!this.IsVisible)
                        return;
                    // bActiveUCToolBar lets other code force the toolbar out; it is cleared here
                    // once the toolbar is fully shown.
                    if (managerBarMouseIn || AppUIState.getIntance().bActiveUCToolBar)
                    {
                        Rect menuBarPosition = Utils.AppUtils.GetAbsolutePlacement(uc_toolbar, true);
                        Point mousePos = GetMousePos(uc_toolbar);
                        // The flag is cleared as soon as the cursor leaves the toolbar, but this
                        // tick still runs its slide-in step; while the cursor stays at the
                        // screen's top edge, onMouselocate sets it again every 100 ms.
                        if (!menuBarPosition.Contains(mousePos))
                        {
                            managerBarMouseIn = false;
                        }

                        Thickness top = ManagerBar.Margin;
                        // A negative margin means the toolbar is still partly hidden, so it moves
                        // in by one step.
                        if (top.Top < 0)
                        {
                            //显示菜单
                            top.Top += 28;
                            if (top.Top > 0)
                            {
                                // Snapping to 10 gives a fixed resting position whatever the
                                // starting margin was, and resetting the counter restarts the
                                // 3-second idle wait.
                                top.Top = 10;
                                managerBarTimerCnt = 0;
                            }
                            ManagerBar.Margin = top;
                        }
                        else
                        {
                            // When the toolbar is already fully out and still wanted, the counter
                            // is reset on every tick, so hiding cannot start while the cursor
                            // stays on it.
                            AppUIState.getIntance().bActiveUCToolBar = false;
                            managerBarTimerCnt = 0;
                        }
                    }
                    // Reached only after 30 ticks without a reset, i.e. about 3 seconds after the
                    // cursor left.
                    if (managerBarTimerCnt >= showBartoolTimesCnt)
                    {
                        //隐藏managerBar
                        Thickness top = ManagerBar.Margin;
                        // Any open popup of the toolbar is hidden at each slide-out step before
                        // the margin moves.
                        if (top.Top > toolBarTopMargin)
                        {
                            uc_toolbar.HidePop();
                            top.Top -= 14;
                            if (top.Top < toolBarTopMargin)
                            {
                                top.Top = toolBarTopMargin;
                            }
                            ManagerBar.Margin = top;
                        }
                        else
                        {
                            // Once the toolbar is fully hidden, this return skips the increment,
                            // so the counter stays at or above the limit until the next show
                            // resets it.
                            return;
                        }
                    }
                    managerBarTimerCnt++;
                }
            }));
        }
        #endregion
        /// <summary>
        /// 共享停止
        /// </summary>
        private void BtnStopShare_Click(object sender, RoutedEventArgs e)
        {
            // StopSending asks the service to stop the dual stream, and Close then runs
            // Window_Closed, which stops screen capture and the stream again and resets sharing
            // state.
            log.Info("StopSendingContentExecute");
            StopSending();
            Close();
        }
        private void ManagerBar_MouseEnter(object sender, RoutedEventArgs e)
        {
            managerBarMouseIn = true;
        }

        private void ManagerBar_MouseLeave(object sender, RoutedEventArgs e)
        {
            managerBarMouseIn = false;
        }

        /// <summary>
        /// Undoes what the constructor and Window_Loaded set up: the GCHandle, both timers, the
        /// keyboard hook and the toolbar mouse callbacks. It also resets annotation, share category
        /// and sharing type, and restores the main toolbar.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            // The IsAllocated check makes this free run at most once for the handle.
            if (gch.IsAllocated)
                gch.Free();
            
            DataManager.GetInstance().IsManualOpenAnnotation = false;
            AppUIState.getIntance().StopAnnotation();
            // Both view models are reset to -1 whatever the mode, because either one may have been
            // the one sharing.
            ViewModelLocator.Instance.CallSessionVM.currentShareCategory = -1;
            ViewModelLocator.Instance.ContentRecvVM.currentShareCategory = -1;

            var mCallIndex = AppUIState.getIntance().CallIndex;
            // The whiteboard, camera and media share windows, screen capture and the dual stream
            // are stopped only when a call index exists.
            if (-1 != mCallIndex)
            {
                AppUIState.getIntance().CloseWhiteboardWindow();
                AppUIState.getIntance().CloseShareCameraWindow();
                AppUIState.getIntance().CloseShareMediaWindow();
                NemoServiceFactory.getNemoService()?.stopScreenCapture();
                NemoServiceFactory.getNemoService()?.dualStreamStop(mCallIndex, WinXYSDK.DualStreamModeManaged.DualStream_none, WinXYSDK.DualStreamTypeManaged.DEFALUT);
            }
            else
            {
                log.Info("StopSendingContentExecute invalid call index");
            }

            AppUIState.getIntance().UIDualStreamSharingType = UIDualStreamSharingType.NONE;
            
            // Stops further ticks; ticks already posted end at the IsVisible check in
            // OnManagerBarEvent.
            managerBarTimer.Stop();
            checkMouseTimer.Stop();
            AppUIState.getIntance().CloseContentSendWindow();

            AppUIState.getIntance().CloseAnnotationWindow();
            if (IsContentOnly)
            {
                ViewModelLocator.Instance.ContentRecvVM.ShowToolBarWithAnimation();
                ViewModelLocator.Instance.CallSessionVM.CloseMeetingChatWindow();
            }
            else
            {
                ViewModelLocator.Instance.CallSessionVM.ShowToolBarWithAnimation();
            }
            // Removes the handlers added in Window_Loaded so the toolbar does not keep calling
            // into this closed window.
            uc_toolbar.MouseEnterCB -= ManagerBar_MouseEnter;
            uc_toolbar.MouseLeaveCB -= ManagerBar_MouseLeave;
            FreeHook();
        }
        /// <summary>
        /// 添加文字标注的按钮事件
        /// </summary>
        private void BtnAnnotationBoard_Click(object sender, RoutedEventArgs e)
        {
            log.Info("BtnAnnotationBoard_Click");
            // While the annotation window is visible, this button only switches its toolbar;
            // otherwise annotation is started.
            if (AppUIState.getIntance().AnnotationWindow.Visibility == Visibility.Visible)
            {
                AppUIState.getIntance().AnnotationWindow.SwitchToobar();
            }
            else
            {
                AppUIState.getIntance().StartAnnotation();
            }

        }

        /// <summary>
        /// Runs after the native window exists, so the handle-based setup below can use a real
        /// HWND.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            //设置窗口位置
            System.Drawing.Rectangle rect = DataManager.GetInstance().Rect;
            // The window is first minimized, then moved to the stored rectangle's top-left, then
            // maximized, so it ends up maximized at that position.
            this.WindowState = System.Windows.WindowState.Minimized;
            this.Left = rect.Left;
            this.Top = rect.Top;
            if (WindowState != System.Windows.WindowState.Maximized)
            {
                WindowState = System.Windows.WindowState.Maximized;
            }
            
            // WindowInteropHelper.Handle is only valid after the window's source is created, which
            // is why this work happens on Loaded and not in the constructor.
            IntPtr hwnd = new System.Windows.Interop.WindowInteropHelper(this).Handle;
            NemoServiceFactory.getNemoService()?.AppSharingIgnoreCoveredWindow(hwnd, true);

            // Changes the window's native extended style, so it needs the handle that exists only
            // after loading.
            SetWindowStyle();

            uc_toolbar.MouseEnterCB += ManagerBar_MouseEnter;
            uc_toolbar.MouseLeaveCB += ManagerBar_MouseLeave;
            if (IsContentOnly) ViewModelLocator.Instance.CallSessionVM.OpenMeetingChatWindow(false);
        }

        /// <summary>
        /// Reads the current extended style and writes it back with one extra bit, which the
        /// existing comment describes as the tool-window style that keeps the window off the
        /// taskbar.
        /// </summary>
        private void SetWindowStyle()
        {

            var windowHandle = new System.Windows.Interop.WindowInteropHelper(this).Handle;
            int winstyle = (int)UICommons.Base.Win32.GetWindowLong(windowHandle, UICommons.Base.Win32.GWL_EXSTYLE);//工具窗口，不显示到任务栏
            // OR-ing keeps every other extended style bit as it was.
            winstyle |= 0x80;
            UICommons.Base.Win32.SetWindowLong(windowHandle, UICommons.Base.Win32.GWL_EXSTYLE, (IntPtr)winstyle);
        }


        /// <summary>
        /// Before the window is loaded the call does nothing, and Window_Loaded places the window
        /// from DataManager's rectangle instead.
        /// </summary>
        public void SetLocation(System.Drawing.Rectangle mRect)
        {
            if (this.IsLoaded)
            {
                this.WindowState = System.Windows.WindowState.Minimized;
                this.Left = mRect.Left;
                this.Top = mRect.Top;
                if (WindowState != System.Windows.WindowState.Maximized)
                {
                    WindowState = System.Windows.WindowState.Maximized;
                }
            }          
        }

        private static int DEFAULT_CLIENT_ID = 0;
        #region 监测鼠标位置
        /// <summary>
        /// Polls the cursor every 100 ms, so the toolbar can be brought out by moving the cursor to
        /// the top edge of any screen.
        /// </summary>
        private void StartMouseCheckTimer()
        {
  
            checkMouseTimer = new System.Timers.Timer();
            checkMouseTimer.Elapsed += onMouselocate;
            checkMouseTimer.Interval = 100;
            checkMouseTimer.AutoReset = true;
            checkMouseTimer.Enabled = true;
            checkMouseTimer.Start();
        }
        
        /// <summary>
        /// Uses the screen under the cursor, so on multiple monitors the top edge is that monitor's
        /// top and not the primary one's.
        /// </summary>
        private void onMouselocate(Object source, System.Timers.ElapsedEventArgs e)
        {

            Application.Current.Dispatcher.BeginInvoke((Action)(() =>
            {
                System.Drawing.Point cursorPosition = System.Windows.Forms.Cursor.Position;
                System.Windows.Forms.Screen screen = System.Windows.Forms.Screen.FromPoint(cursorPosition);
                int screenTop = screen.Bounds.Y;
                // The top 5 pixels of the screen count as a request to show the toolbar. For
                // example, with the screen's top at Y=0, the cursor at Y=3 sets the flag and Y=5
                // does not.
                if (cursorPosition.Y < screenTop + 5)
                {
                    managerBarMouseIn = true;
                }
            }));
        }

        #endregion
        /// <summary>
        /// Stores the category on the toolbar and shows the pause button only for categories 0 and
        /// 4; 1 to 3 and any other value hide it.
        /// </summary>
        public void SetShareCategory(int category)
        {
            uc_toolbar.shareCategory = category;
            switch (category)
            {
                case 0:
                case 4:
                    ShowPauseButton(true);
                    break;
                case 1:
                case 2:
                case 3:
                    ShowPauseButton(false);
                    break;
                default:
                    ShowPauseButton(false);
                    break;
            }
            // Resets the toolbar after every category change so its buttons match the new
            // category.
            ResetToolBar();
        }

        public void ResetToolBar()
        {
            uc_toolbar.Reset();
        }
        public void ShowPauseButton(bool isShow = true)
        {
            uc_toolbar.NeedPauseButton(isShow);
        }


        #region 键盘钩子(Alt+Tab暂停共享，松开Alt恢复共享)
        private IntPtr hookID = IntPtr.Zero;
        /// <summary>
        /// 13 is the Win32 low-level keyboard hook id, which sees keyboard input system-wide and
        /// not just for this window.
        /// </summary>
        private const int WH_KEYBOARD_LL = 13; //指定要安装的钩子类型. 
        /// <summary>
        /// EnumWindows callback for the constructor; it recovers the GCHandle from the parameter
        /// and returns true so enumeration continues.
        /// </summary>
        static bool CaptureEnumWindowsProc(int handle, System.IntPtr param)
        {
            GCHandle hOwner = GCHandle.FromIntPtr(param);
            return true;
        }

        private const int WM_KEYDOWN = 0x100;//KEYDOWN
        private const int WM_KEYUP = 0x101; //KeyUP
        private const int WM_SYSKEYDOWN = 0x104;//SYSKEYDOWN 
        private const int WM_SYSKEYUP = 0x0105;//SYSKEYUP
        private const int VK_MENU = 0x12;//Alt键KEY值
        private const int VK_ALT = 0xA4;//左Alt键KEY值
        private const int VK_ALT2 = 0xA5;//右Alt键KEY值
        private const int VK_TAB = 0x9;//Tab键KEY值
        /// <summary>
        /// Kept in a field so the delegate passed to SetWindowsHookEx stays referenced for as long
        /// as the native hook can call it.
        /// </summary>
        private HookHandlerDelegate proc;
        /// <summary>
        /// Installs the hook with the main module's handle. If reading MainModule throws, it
        /// retries with a null module handle, and the resulting hookID is logged either way.
        /// </summary>
        private void KeyboardHook()
        {
            proc = new HookHandlerDelegate(HookCallback);
            using (Process curProcess = Process.GetCurrentProcess())
            {
                try
                {
                    using (ProcessModule curModule = curProcess.MainModule)
                    {
                        hookID = NativeMethods.SetWindowsHookEx(WH_KEYBOARD_LL, proc, NativeMethods.GetModuleHandle(curModule.ModuleName), 0);

                        if (hookID == IntPtr.Zero)
                        {
                            uint errcode = NativeMethods.GetLastError();
                            log.Error(string.Format("SetWindowsHookEx return error code:{0} ", errcode));
                        }
                    }
                } catch (Exception ex) {
                    log.Error("exception in KeyboardHook is:" + ex.ToString());
                    // This fallback call is not followed by a GetLastError check; a zero result
                    // shows up only in the log line below.
                    hookID = NativeMethods.SetWindowsHookEx(WH_KEYBOARD_LL, proc, IntPtr.Zero, 0);
                }
                log.Info(string.Format("set hook SetWindowsHookEx,hookID: {0}", hookID));

            }
        }

        /// <summary>
        /// Runs on the thread that installed the hook for every key event in the system.
        /// </summary>
        private int HookCallback(int nCode, int wParam, IntPtr lParam)
        {
            //将Hook过程里的lParam转换为KBDLLHOOKSTRUCT结构，须在钩子过程返回前读取
            KBDLLHOOKSTRUCT tegKeyBoard = (KBDLLHOOKSTRUCT)Marshal.PtrToStructure(lParam, typeof(KBDLLHOOKSTRUCT));

            // Key handling is posted to the dispatcher so the hook returns quickly; only events
            // with nCode >= 0 are acted on.
            System.Windows.Application.Current.Dispatcher.BeginInvoke((Action)(() =>
            {
                if (nCode >= 0 && (wParam == WM_KEYUP || wParam == WM_SYSKEYUP))
                {
                    CheckModifiersUp(tegKeyBoard);
                }

                if (nCode >= 0 && (wParam == WM_KEYDOWN || wParam == WM_SYSKEYDOWN))
                {
                    CheckModifiersDown(tegKeyBoard);
                }
            }));
            // The event is always passed to the next hook, so other applications still receive
            // every key, including Alt+Tab.
            return NativeMethods.CallNextHookEx(hookID, nCode, wParam, lParam);//把钩住的消息传递下去 
        }
        /// <summary>
        /// Releasing either Alt key calls resume, whether or not a pause happened.
        /// </summary>
        private void CheckModifiersUp(KBDLLHOOKSTRUCT lParam)
        {
            if (lParam.vkCode == VK_ALT || lParam.vkCode == VK_ALT2)
            {
                this.uc_toolbar.btnResume_Click(null, null);
                log.Info(string.Format("call uc_toolbar.btnResume_Click"));
            }
        }

        /// <summary>
        /// Tab pressed while Alt is down pauses sharing.
        /// </summary>
        private void CheckModifiersDown(KBDLLHOOKSTRUCT lParam)
        {
            // The high bit (0x8000) of GetKeyState means the key is down; the generic Alt code is
            // checked first, then the left and right Alt codes.
            if ((NativeMethods.GetKeyState(VK_MENU) & 0x8000) != 0)
            {
                if (lParam.vkCode == VK_TAB)
                {
                    this.uc_toolbar.btnPause_Click(null, null);
                    log.Info(string.Format("call uc_toolbar.btnPause_Click()"));
                }
            }
            else if ((NativeMethods.GetKeyState(VK_ALT) & 0x8000) != 0 || (NativeMethods.GetKeyState(VK_ALT2) & 0x8000) != 0)
            {
                if (lParam.vkCode == VK_TAB)
                {
                    this.uc_toolbar.btnPause_Click(null, null);
                    log.Info(string.Format("call uc_toolbar.btnPause_Click()"));
                }
            }
        }

        /// <summary>
        /// Removes the hook whose id was stored by KeyboardHook and logs that id.
        /// </summary>
        private void FreeHook()
        {
            NativeMethods.UnhookWindowsHookEx(hookID);
            log.Info(string.Format("Free hook hookid: {0}", hookID));
        }
        /// <summary>
        /// Called through the view model's updatePause event subscribed in the constructor, and
        /// updates the toolbar's pause or resume display.
        /// </summary>
        public void UpdataPauseState(bool flag)
        {
            uc_toolbar.SwitchContentShareState(flag);
        }
        #endregion
        /// <summary>
        /// Forwards status only in content-only mode, the only mode in which Window_Loaded opened
        /// the meeting chat window.
        /// </summary>
        public void onIMStatusChanged(string status) {
            if (IsContentOnly) ViewModelLocator.Instance.CallSessionVM.onIMStatusChanged(status);
        }
    }
}
