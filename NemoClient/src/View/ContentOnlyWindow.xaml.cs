/*
 * Runs a window that shows shared content from a call: either a received dual-stream video, drawn
 * in a single layout cell, or a content image, plus password entry, sharing buttons, a call timer
 * and its own maximize and full-screen handling. Loading hands the window to its view model and
 * builds the video grid; later calls from outside switch between the video and image views and
 * toggle the sharing buttons. The bFullScreen flag, set in SwitchWindowState, is read by the
 * window-message hook to decide how far a maximized window stretches. The constructor keeps the
 * system and display awake, and closing the window releases that request.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using NemoClient.ViewModel;
using VellaLix.Service;
using Microsoft.Win32;
using System.Windows.Interop;
using System.Runtime.InteropServices;
using UICommons.Base;
using System.Collections.ObjectModel;
using static NemoClient.ViewModel.DataManager;
using NemoClient.View.Utils;
using System.Windows.Media;
using UICommons.CustomControl;
using log4net;
using NemoClient.Locator;
using log4net.Repository.Hierarchy;

namespace NemoClient.View
{
    /// <summary>
    /// ContentOnlyWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ContentOnlyWindow : OWindow
    {
        /// <summary>
        /// Number of grid rows and columns built in initVideoGrid; the video cell spans all of them
        /// so it fills the grid.
        /// </summary>
        private const int CommonMultiple = 840;
        private WindowResizer resizer;
        /// <summary>
        /// One-second tick that advances the call timer text in the title bar; created in InitTimer
        /// and only started by StartTimer.
        /// </summary>
        private DispatcherTimer titleShowTimer;
        private LayoutCell videoLayoutCell;
        /// <summary>
        /// Seconds shown so far by the title timer; each tick formats it and then adds one.
        /// </summary>
        private long titleCounter = 0;
        /// <summary>
        /// Read by WmGetMinMaxInfo when the window maximizes: true stretches to the whole monitor,
        /// false to the work area only.
        /// </summary>
        private bool bFullScreen = false;
        /// <summary>
        /// True while a share is active; blocks re-enabling the taskbar toolbar in
        /// root_StateChanged when the window returns to Normal.
        /// </summary>
        private bool bIsSharing = false;
        private bool bLimitSharing = false;
        /// <summary>
        /// Conference state checked by dealWithScreenList; while it is null that method changes
        /// nothing.
        /// </summary>
        private WinXYSDK.ConfMgmtInfoManaged mConfInfo = null;
        // 自定义布局管理
        private CustomLayoutMgr mCustomLayoutMgr = new CustomLayoutMgr();
        /// <summary>
        /// Target width-to-height ratio for the video grid (16:9, about 1.778), used by
        /// ReCalcVideoGridRatio to letterbox the video.
        /// </summary>
        private float mRatioTemplate = 16f / 9f;
        static ILog log = LogManager.GetLogger(typeof(CallSessionWindow).Name);
        /// <summary>
        /// 构造函数
        /// </summary>
        public ContentOnlyWindow()
        {
            // InitializeComponent must run first so DataContext, passwordBox and the named bars
            // exist for the steps below.
            this.InitializeComponent();
            this.resizer = new WindowResizer(this);
            // The timer is only created here; StartTimer starts it later.
            this.InitTimer();

            ((ContentOnlyViewModel)this.DataContext).Window = this;
            // input focus on passwordbox
            this.Dispatcher.BeginInvoke(
                System.Windows.Threading.DispatcherPriority.Render,
                new System.Action(
                    delegate ()
                    {
                        // Deferred to Render priority so the password box is laid out and can take
                        // focus once the window is shown.
                        passwordBox.Focus();
                    }
                )
            );

            // Picks a localized window title from the build's customization key; for any key not
            // matched below the title from XAML stays as it is.
            if (!VellaLix.Utils.Common.VersionUtil.CustomerizedKey.Equals("torrera"))
            {
                if (VellaLix.Utils.Common.VersionUtil.CustomerizedKey.Equals("lanvonor"))
                {
                    this.Title = (String)Application.Current.FindResource(@"CUSTOM_YSX_TITLE");
                }
                if (VellaLix.Utils.Common.VersionUtil.CustomerizedKey.Equals("lorlelia"))
                {
                    this.Title = (String)Application.Current.FindResource(@"CUSTOM_LORLELIA_TITLE");
                }
                if (VellaLix.Utils.Common.VersionUtil.CustomerizedKey.Equals("valsaza"))
                {
                    this.Title = (String)Application.Current.FindResource(@"CUSTOM_VALSAZA_TITLE");
                }
                if (VellaLix.Utils.Common.VersionUtil.CustomerizedKey.Equals("mitaro"))
                {
                    this.Title = (String)Application.Current.FindResource(@"CUSTOM_MITARO_TITLE");
                }
                if (VellaLix.Utils.Common.VersionUtil.CustomerizedKey.Equals("synoto"))
                {
                    this.Title = (String)Application.Current.FindResource(@"CUSTOM_RONGYUNTONG_TITILE");
                }
            }

            // Asks Windows to keep the system and display awake for as long as the window lives;
            // Window_Closed clears this by passing ES_CONTINUOUS alone.
            Win32.SetThreadExecutionState(Win32.ExecutionFlag.ES_SYSTEM_REQUIRED | Win32.ExecutionFlag.ES_DISPLAY_REQUIRED | Win32.ExecutionFlag.ES_CONTINUOUS);
        }

        /// <summary>
        /// 初始化VideoGrid
        /// </summary> 
        /// <returns>NONE</returns>
        private void initVideoGrid()
        {
            // Releases any tip popup from an earlier build so a repeated call starts from a fresh
            // grid.
            LayoutCell.ReleaseTipPopWin();
            VideoCellGrid.RowDefinitions.Clear();
            VideoCellGrid.ColumnDefinitions.Clear();
            VideoCellGrid.HorizontalAlignment = HorizontalAlignment.Stretch;
            VideoCellGrid.VerticalAlignment = VerticalAlignment.Stretch;
            // Adds equal-sized star rows and columns, so positions are expressed in units of 1/840
            // of the grid.
            for (int i = 0; i < CommonMultiple; i++)
            {
                ColumnDefinition gridCol1 = new ColumnDefinition();
                VideoCellGrid.ColumnDefinitions.Add(gridCol1);
                RowDefinition row = new RowDefinition();
                VideoCellGrid.RowDefinitions.Add(row);
            }

            // The tip popup is tied to the same grid and division count used by the cell.
            LayoutCell.InitTipPopWin(VideoCellGrid, CommonMultiple);
            videoLayoutCell = new LayoutCell() { Name = "ContentOnlyCell" };
            VideoCellGrid.Children.Add(videoLayoutCell);
            videoLayoutCell.Loaded += this.VideoLayoutCell_Loaded;
            // Places the cell at row 0, column 0 spanning all 840 rows and columns, so the one
            // cell covers the whole grid.
            videoLayoutCell.UpdateCellPosition(0, 0, CommonMultiple, CommonMultiple);

        }

        private void VideoLayoutCell_Loaded(object sender, RoutedEventArgs e)
        {
            log.Info("VideoLayoutCell_Loaded");
        }

        /// <summary>
        /// 处理会议应用共享和白板共享
        /// </summary>
        /// <param name="mScreenList">当前可用共享列表</param>
        /// <returns>NONE</returns>
        public void dealWithScreenList(ObservableCollection<ScreenInfo> mScreenList)
        {
            // Screen options are adjusted only in chairman mode; otherwise the list and buttons
            // are left untouched.
            if (mConfInfo == null || !mConfInfo.isChairmanMode)
            {
                return;
            }
            // 控制共享与白板颜色 
            bool isContentEnable = false;
            bool isWhiteBoradEnable = false;

            // Entries whose IsOriginal is "1" follow the content switch: unusable when content is
            // disabled, usable otherwise.
            if (mConfInfo.contentIsDisabled)
            {
                foreach (ScreenInfo Info in mScreenList)
                {
                    if (Info.IsOriginal.Equals("1"))
                    {
                        Info.IsCanUse = false;
                    }
                }
            }
            else
            {
                isContentEnable = true;
                foreach (ScreenInfo Info in mScreenList)
                {
                    if (Info.IsOriginal.Equals("1"))
                    {
                        Info.IsCanUse = true;
                    }
                }
            }

            // The whiteboard entry is found by its display name and follows the whiteboard switch
            // the same way.
            if (mConfInfo.whiteboardIsDisabled)
            {
                foreach (ScreenInfo Info in mScreenList)
                {
                    if (Info.name.Equals("白板"))
                    {
                        Info.IsCanUse = false;
                    }
                }
            }
            else
            {
                isWhiteBoradEnable = true;
                foreach (ScreenInfo Info in mScreenList)
                {
                    if (Info.name.Equals("白板"))
                    {
                        Info.IsCanUse = true;
                    }
                }
            }
            ContentNormalBtn.Visibility = Visibility.Collapsed;
            ContentForbiddenBtn.Visibility = Visibility.Collapsed;
            // The forbidden button shows only when both content and whiteboard are disabled; e.g.
            // content disabled but whiteboard allowed still shows the normal button.
            if (!(isContentEnable | isWhiteBoradEnable))
            {
                ContentForbiddenBtn.Visibility = Visibility.Visible;
            }
            else
            {
                ContentNormalBtn.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Forwards conference-management changes to the receiving view model held by the locator;
        /// Window_Unloaded clears that reference.
        /// </summary>
        public void onConfMgmtStateChanged(WinXYSDK.ConfMgmtInfoManaged info)
        {
            NemoClient.Locator.ViewModelLocator.Instance.ContentRecvVM.onConfMgmtStateChanged(info);
        }

        /// <summary>
        /// 启动Timer
        /// </summary>
        public void StartTimer()
        {
            titleShowTimer.Start();
        }

        /// <summary>
        /// 窗口最小化
        /// </summary>
        public void MinimizeWindow()
        {
            this.WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// 窗口还原
        /// </summary>
        public void NormalWindow()
        {
            // Restores the title bar to 30 after full screen had collapsed it to 0.
            windowTopBar.Height = new GridLength(30);
            this.WindowState = WindowState.Normal;
        }

        /// <summary>
        /// Passes conference info on to the custom layout manager, which keeps its own layout
        /// state.
        /// </summary>
        public void OnConfInfoChanged(WinXYSDK.ConfInfoManaged info)
        {
            mCustomLayoutMgr.OnConfInfoChanged(info);
        }

        /// <summary>
        /// 隐藏窗口工具栏
        /// </summary>
        public void HideForCallWindow()
        {
            // Moves the window to 100,100 and strips the toolbar, close button, timer and hint so
            // it can sit beside the call window.
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            this.Left = 100;
            this.Top = 100;

            ContentToolBar.Height = new GridLength(0);
            BtnMainClose.Visibility = Visibility.Collapsed;
            tbTimer.Visibility = Visibility.Collapsed;
            contentBGHint.Visibility = Visibility.Collapsed;
            // Height is the shared call-window minimum from resources less 56, and the minimum
            // height is held at that same value.
            this.Height = (double)Application.Current.FindResource("minCallSessionWindowHeight") - 56;
            this.MinHeight = (double)Application.Current.FindResource("minCallSessionWindowHeight") - 56;
        }

        /// <summary>
        /// 显示窗口
        /// </summary>
        public void Show(bool isHideToolBar)
        {
            // Always restores to Normal first; setting Topmost true then false lifts the window to
            // the front without leaving it always on top.
            NormalWindow();
            this.Topmost = true;
            this.Focus();
            this.Show();
            this.Topmost = false;
        }

        /// <summary>
        /// Exposes the tip popup kept by LayoutCell, which initVideoGrid creates and
        /// Window_Unloaded releases.
        /// </summary>
        public Window TipPopWin
        {
            get
            {
                return LayoutCell.TipPopWin;
            }
        }

        /// <summary>
        /// 显示工具栏
        /// </summary>
        /// <returns></returns>
        public void ShowToolBar()
        {
            // Makes the background hint and the bottom sharing bar visible again, for example
            // after HideForCallWindow had collapsed the hint.
            contentBGHint.Visibility = Visibility.Visible;
            bdContentBottomBar.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// 设置共享视频资源
        /// </summary>
        /// <returns></returns>
        public void SetContentVideoResource(WinXYSDK.UILayoutResultElementManaged contentInfo)
        {
            // The video cell is hidden first, so any result that is not a received dual stream
            // with a data source leaves it hidden.
            videoCell.Visibility = Visibility.Collapsed;

            // Only a received dual stream with a non-empty data source ID switches the view from
            // the content image to the video cell.
            if ((contentInfo.sessionType == WinXYSDK.AVSessionTypeManaged.AVSessionTypeDualstreamRecv) &&
                !string.IsNullOrEmpty(contentInfo.dataSourceID))
            {
                log.Debug("content info layout state: " + contentInfo.layoutState);
                contentCell.Visibility = Visibility.Collapsed;
                videoCell.Visibility = Visibility.Visible;
                // A started layout is drawn in the cell; any other state shows the "requesting"
                // hint instead of video.
                if (contentInfo.layoutState == WinXYSDK.LayoutVideoStateManaged.LayoutVideoStateStart)
                {
                    videoLayoutCell.UpdateLayoutCell(contentInfo, false, false, false, false);
                }
                else
                {
                    (this.DataContext as ContentOnlyViewModel).HintMessageShow(
                        "layoutStateRequesting", 
                        NemoClient.ViewModel.MsgIncallShowState.MsgIncallShow, 
                        "", 
                        false
                        );
                }
                // Topmost true then false brings the window in front of others when the video
                // arrives, without keeping it pinned.
                this.Topmost = true;
                this.Topmost = false;
            }
        }


        /// <summary>
        /// 设置共享图像资源
        /// </summary>
        public void SetContentImageResource()
        {
            // Switches back to the image view, the counterpart of SetContentVideoResource.
            contentCell.Visibility = Visibility.Visible;
            videoCell.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// 共享功能生效
        /// </summary>
        /// <returns></returns>
        public void EnableSharingStatus()
        {
            // Re-enables the whole window and clears the sharing flag; the buttons come back only
            // when bLimitSharing is false.
            this.IsEnabled = true;
            bIsSharing = false;

            if (!bLimitSharing)
            {
                EnableSharingBtn();
            }
        }

        /// <summary>
        /// 共享功能禁用
        /// </summary>
        /// <returns></returns>
        public void DisableSharingStatus()
        {
            // Marks sharing active so returning to Normal state does not reactivate the toolbar,
            // then locks the buttons.
            bIsSharing = true;

            DisableSharingBtn();
        }

        /// <summary>
        ///禁用共享按钮
        /// </summary>
        /// <returns></returns>
        private void DisableSharingBtn()
        {
            // Disables start-sharing and shows the forbidden button in place of the normal one;
            // EnableSharingBtn is the exact reverse.
            shareStartBtn.IsEnabled = false;
            ContentNormalBtn.Visibility = Visibility.Collapsed;
            ContentForbiddenBtn.Visibility = Visibility.Visible;
        }

        /// <summary>
        ///使能共享按钮
        /// </summary>
        /// <returns></returns>
        private void EnableSharingBtn()
        {
            shareStartBtn.IsEnabled = true;
            ContentNormalBtn.Visibility = Visibility.Visible;
            ContentForbiddenBtn.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Shows the localized no-bandwidth text as a popup notification over this window.
        /// </summary>
        public void DualStreamNobandwidthHint()
        {
            String noBandwithDesp = (String)Application.Current.FindResource("DUAL_STREAM_STATE_NOBANDWIDTH");
            AppUIState.getIntance().popupNotify(
                noBandwithDesp, this,
                224, 3000, null);
        }

        /// <summary>
        /// Fits the video grid to 16:9 inside the space available; e.g. 1920x900 gives ratio 2.13
        /// above 1.778, so the width becomes 900*16/9 = 1600 and height stays 900, while 1280x900
        /// gives 1.42, so the height becomes 1280/1.778 = 720.
        /// </summary>
        private void ReCalcVideoGridRatio()
        {
            // Height comes from the image grid but width from the whole window, so both limits are
            // taken from different elements.
            double height = ContentImageGrid.ActualHeight;
            double width = this.ActualWidth;
            float actualRatio = (float)width / (float)height;
            // 超宽情况
            float fAdjustWidth = (float)width;
            float fAdjustHeight = (float)height;
            if (actualRatio > mRatioTemplate)
            {
                fAdjustWidth = (float)height * (float)mRatioTemplate;
            }
            else
            {
                fAdjustHeight = (float)width / (float)mRatioTemplate;
            }
            VideoCellGrid.Width = fAdjustWidth;
            VideoCellGrid.Height = fAdjustHeight;
        }

        /// <summary>
        /// Runs on every size change so the 16:9 box follows resizing and maximizing.
        /// </summary>
        private void layoutGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            ReCalcVideoGridRatio();
        }

        #region 与标题相关的Timer定义
        /// <summary>
        /// 初始化Timer
        /// </summary>
        /// <returns></returns>
        private void InitTimer()
        {
            // The counter starts at zero, so the first tick shows 00:00:00.
            titleCounter = 0;
            titleShowTimer = new DispatcherTimer();
            titleShowTimer.Tick += new EventHandler(DateAndTimerEvent);
            // Ticks once per second; each tick adds one to titleCounter.
            titleShowTimer.Interval = new TimeSpan(0, 0, 0, 1);
        }

        /// <summary>
        /// 终止时钟
        /// </summary>
        private void StopTimer()
        {
            titleShowTimer.Stop();
            // Stopping resets the visible text to 00:00:00.
            tbTimer.Text = "00:00:00";
        }

        /// <summary>
        /// 标题栏计时
        /// </summary>
        private void DateAndTimerEvent(object sender, EventArgs e)
        {
            this.Dispatcher.Invoke(
                new Action(
                    delegate
                    {
                        string strTimerPart = string.Empty;
                        // Treats the counter as seconds from DateTime's zero point and prints the
                        // time of day; e.g. 3725 gives 01:02:05, and the display rolls over to
                        // 00:00:00 after 24 hours.
                        strTimerPart = new DateTime(this.titleCounter * TimeSpan.TicksPerSecond).ToString("HH:mm:ss");

                        tbTimer.Text = strTimerPart;
                        titleCounter = titleCounter + 1;
                    }
                )
            );
        }
        #endregion

        #region 窗口相关事件
        //窗口关闭事件
        private void Window_Closed(object sender, EventArgs e)
        {
            // Ends the call through the view model only when this window was opened for a
            // content-only call.
            if (AppUIState.getIntance().CallType == UIDialType.ContentOnly)
            {
                ((ContentOnlyViewModel)this.DataContext).endCall();
            }

            // Passing ES_CONTINUOUS alone drops the keep-awake request made in the constructor.
            Win32.SetThreadExecutionState(Win32.ExecutionFlag.ES_CONTINUOUS);
        }
        //窗口可拖拽
        private void TitleBar_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Dragging starts only while the left button is held; DragMove throws if called
            // without it.
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                base.DragMove();
            }
        }

        /// <summary>
        /// 关闭按钮
        /// </summary>
        /// <returns></returns>
        private void BtnMainClose_Click(object sender, RoutedEventArgs e)
        {
            //退出界面确认框
            NemoClient.View.CallWindows.TipWindow Exittip = new NemoClient.View.CallWindows.TipWindow(
                (String)Application.Current.FindResource(@"Exitthemeeting"),
                (String)Application.Current.FindResource(@"ExitthemeetingTip"));
            // Owner and CenterOwner keep the confirm dialog over this window; ShowDialog blocks
            // until the user answers.
            Exittip.Owner = this;
            Exittip.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Exittip.ShowDialog();
            // Only an explicit confirm closes the window, which in turn runs Window_Closed.
            if (Exittip.tipWindowResult == NemoClient.View.CallWindows.TipWindowResult.RET_CONFIRM)
            {
                this.Close();
            }
        }

        private void BtnMainMinimize_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        private void BtnMainMaximize_Click(object sender, RoutedEventArgs e)
        {
            // false requests a normal maximize to the work area, or a restore if already
            // maximized; see SwitchWindowState.
            this.SwitchWindowState(false);
        }

        private void BtnContentFullScreen_Click(object sender, RoutedEventArgs e)
        {
            // Collapses the title bar and shows the quit button; IsCancel lets the Escape key
            // press it.
            windowTopBar.Height = new GridLength(0);
            quitContentFullBtn.IsCancel = true;
            quitContentFullBtn.Visibility = Visibility.Visible;
            fullContentBtn.Visibility = Visibility.Collapsed;
            // true sets bFullScreen, so the maximize covers the whole monitor including the
            // taskbar area.
            this.SwitchWindowState(true);
        }

        private void BtnQuitContentFullScreen_Click(object sender, RoutedEventArgs e)
        {
            // Undoes the full-screen UI; SwitchWindowState(true) while maximized and already full
            // screen falls through to restore Normal.
            windowTopBar.Height = new GridLength(30);
            quitContentFullBtn.IsCancel = false;
            quitContentFullBtn.Visibility = Visibility.Collapsed;
            fullContentBtn.Visibility = Visibility.Visible;
            this.SwitchWindowState(true);
        }


        /// <summary>
        /// 设置混画模式
        /// </summary>
        /// <returns></returns>
        private bool SetDualStreamMode(string fileName)
        {
            // Asks the service for the file's type and size before choosing how the media is
            // shared.
            WinXYSDK.MediaFileInfoManaged fileInfo = NemoServiceFactory.getNemoService()?.getMediaFileType(fileName);
            // Rejects the file only when both width exceeds 1920 and height exceeds 1080; a file
            // over the limit in one dimension only is accepted.
            if ((fileInfo.width > 1920) && (fileInfo.height > 1080))
            {
                log.Error("sharing media file resulution large than 1080, height: " + fileInfo.height + " width: " + fileInfo.width);
                return false;
            }

            // Audio-video files and any type not listed in the switch keep the unsupported mode,
            // yet the method still returns true.
            WinXYSDK.DualStreamModeManaged mode = WinXYSDK.DualStreamModeManaged.DualStreamModeUnsupported;
            switch (fileInfo.type)
            {
                case WinXYSDK.MediaFileTypeManaged.MEDIA_FILE_TYPE_AUDIO:
                    mode = WinXYSDK.DualStreamModeManaged.DualStreamModeAudioOnly;
                    break;
                case WinXYSDK.MediaFileTypeManaged.MEDIA_FILE_TYPE_AUDIO_VIDEO:
                    mode = WinXYSDK.DualStreamModeManaged.DualStreamModeUnsupported;
                    break;
                case WinXYSDK.MediaFileTypeManaged.MEDIA_FILE_TYPE_IMAGE:
                    mode = WinXYSDK.DualStreamModeManaged.DualStreamModePresentationPreferred;
                    break;
                case WinXYSDK.MediaFileTypeManaged.MEDIA_FILE_TYPE_VIDEO:
                    mode = WinXYSDK.DualStreamModeManaged.DualStreamModePPTOrVideo;
                    break;
            }
            // The chosen mode is stored globally and read back when OpenMediaFile starts the dual
            // stream.
            AppUIState.getIntance().DualStreamMode = mode;
            return true;
        }

        private void OpenMediaFile()
        {
            OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            // Several files may be picked; they all go into the play list, but only the first is
            // shared right away.
            dlg.Multiselect = true;
            dlg.Filter = "Media Files(*.wmv,*.mp4,*.mpeg,*.avi,*.mov,*.rmvb,*.mkv,*.3gp,*.mp3,*.wav,*.wma)|*.wmv;*.mp4;*.mpeg;*.avi;*.mov;*.rmvb;*.mkv;*.3gp;*.mp3;*.wav;*.wma|All Files(*.*)|*.*";
            // FilterIndex is 1-based, so the media filter is preselected.
            dlg.FilterIndex = 1;
            if (dlg.ShowDialog() == true)
            {
                ObservableCollection<MediaFileInfo> vms = new ObservableCollection<MediaFileInfo>();
                for (int i = 0; i < dlg.SafeFileNames.Length; i++)
                {
                    MediaFileInfo vm = new MediaFileInfo();
                    // SafeFileNames and FileNames list the same files in the same order, so index
                    // i pairs each name with its path.
                    vm.mSafeFileName = dlg.SafeFileNames[i];
                    vm.mFilePath = dlg.FileNames[i];
                    vm.CurPlaying = "";
                    // The first file is marked as playing, matching the file that sharing starts
                    // with.
                    if (i == 0)
                    {
                        vm.CurPlaying = "playing";
                    }
                    vms.Add(vm);
                }
                DataManager.GetInstance().MediaFilePlayList = vms;

                //update Sharing media information
                AppUIState.getIntance().MediaSharingFileName = vms[0].mSafeFileName;
                AppUIState.getIntance().MediaSharingFilePath = vms[0].mFilePath;
                AppUIState.getIntance().UIDualStreamSharingType = UIDualStreamSharingType.MediaLocal;

                // dlg.FileName is the first selected file, the same one written to the sharing
                // name and path above.
                if (this.SetDualStreamMode(dlg.FileName))
                {
                    //开启个人工具栏媒体共享
                    NemoServiceFactory.getNemoService()?.dualStreamStart(
                        AppUIState.getIntance().CallIndex,
                        AppUIState.getIntance().DualStreamMode,
                        WinXYSDK.DualStreamTypeManaged.DualStreamStart,
                        AppUIState.getIntance().bEnableAnnotation);
                    // Buttons are locked only when sharing is actually requested; the size-check
                    // failure shows a hint instead.
                    DisableSharingBtn();
                }
                else
                {
                    ViewModelLocator.Instance.CallSessionVM.HintMessageShow(
                        "MEDIA_SHARING_VIDEO_OUTOFRANGE",
                        NemoClient.ViewModel.MsgIncallShowState.MsgIncallShow,
                        "",
                        false);
                }
            }
        }

        #region 窗口系统命令处理
        /// <summary>
        /// The hook is added once the window handle exists, which SourceInitialized guarantees.
        /// </summary>
        private void Window_SourceInitialized(object sender, EventArgs e)
        {
            IntPtr handle = (new WindowInteropHelper(this)).Handle;
            // Assets window process.
            HwndSource.FromHwnd(handle).AddHook(new HwndSourceHook(WindowProc));
        }

        private IntPtr WindowProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                // This message is handed to WmGetMinMaxInfo to set where and how large the window
                // becomes when maximized.
                case 0x0024:
                    {
                        //窗口最大化事件处理
                        WmGetMinMaxInfo(hwnd, lParam);
                    }
                    break;
            }

            // Returns zero and leaves handled false, so normal processing of the message still
            // continues.
            return IntPtr.Zero;
        }

        private void WmGetMinMaxInfo(IntPtr hwnd, IntPtr lParam)
        {
            // The cursor position decides whether the window is being maximized on the primary
            // monitor.
            Win32.POINT mousePoint;
            Win32.GetCursorPos(out mousePoint);

            // The point (0,0) with DEFAULTTOPRIMARY always resolves to the primary monitor; if its
            // info cannot be read the system's own values are kept.
            IntPtr currentScreenP = Win32.MonitorFromPoint(new Win32.POINT(0, 0), Win32.MonitorOptions.MONITOR_DEFAULTTOPRIMARY);
            Win32.MONITORINFO currentScreenInfo = new Win32.MONITORINFO();
            if (!Win32.GetMonitorInfo(currentScreenP, currentScreenInfo))
                return;

            IntPtr curMouseScreenP = Win32.MonitorFromPoint(mousePoint, Win32.MonitorOptions.MONITOR_DEFAULTTONEAREST);
            // The structure is copied out of lParam, changed, and written back at the end so
            // Windows sees the new limits.
            Win32.MINMAXINFO mmi = (Win32.MINMAXINFO)Marshal.PtrToStructure(lParam, typeof(Win32.MINMAXINFO));
            // On the primary monitor the position is the work-area corner; the size is the full
            // monitor in full screen and the work area otherwise.
            if (currentScreenP.Equals(curMouseScreenP))
            {
                mmi.ptMaxPosition.X = currentScreenInfo.rcWork.Left;// 系统坐标系下的
                mmi.ptMaxPosition.Y = currentScreenInfo.rcWork.Top;// 系统坐标系下的
                if (bFullScreen)
                {
                    mmi.ptMaxSize.X = currentScreenInfo.rcMonitor.Right - currentScreenInfo.rcMonitor.Left;
                    mmi.ptMaxSize.Y = currentScreenInfo.rcMonitor.Bottom - currentScreenInfo.rcMonitor.Top;
                }
                else
                {
                    mmi.ptMaxSize.X = currentScreenInfo.rcWork.Right - currentScreenInfo.rcWork.Left;
                    mmi.ptMaxSize.Y = currentScreenInfo.rcWork.Bottom - currentScreenInfo.rcWork.Top;
                }
            }
            else
            {
                // With the cursor on another monitor the primary monitor's bounds are still used,
                // covering it fully whatever bFullScreen says.
                mmi.ptMaxPosition.X = currentScreenInfo.rcMonitor.Left;
                mmi.ptMaxPosition.Y = currentScreenInfo.rcMonitor.Top;
                mmi.ptMaxSize.X = currentScreenInfo.rcMonitor.Right - currentScreenInfo.rcMonitor.Left;
                mmi.ptMaxSize.Y = currentScreenInfo.rcMonitor.Bottom - currentScreenInfo.rcMonitor.Top;
            }
            Marshal.StructureToPtr(mmi, lParam, true);
        }

        /// <summary>
        /// Decides the next state from the current one: Normal maximizes (full screen or not),
        /// Maximized either upgrades to full screen or restores, and Minimized does nothing.
        /// </summary>
        private void SwitchWindowState(bool fullScreen)
        {
            switch (this.WindowState)
            {
                case WindowState.Normal:
                    // Set before maximizing because WmGetMinMaxInfo reads it during the maximize.
                    bFullScreen = fullScreen;
                    if (fullScreen)
                    {
                        switch2FullScreenState();
                    }
                    else
                    {
                        switch2MaxState();
                    }
                    break;
                case WindowState.Maximized:
                    // Only a full-screen request on a window maximized without full screen
                    // upgrades it; every other call from Maximized restores Normal.
                    if (fullScreen == true && bFullScreen == false)
                    {
                        bFullScreen = fullScreen;
                        switch2FullScreenState();
                    }
                    else
                    {
                        switch2NormalState();
                    }
                    break;
                default:
                    break;
            }
        }

        private void switch2MaxState()
        {
            // Passing through Normal forces a fresh maximize, so Windows asks for new bounds even
            // if the window was already maximized.
            this.WindowState = System.Windows.WindowState.Normal;
            this.WindowState = System.Windows.WindowState.Maximized;

            // Swaps the maximize button's three state images to the restore icons;
            // switch2NormalState swaps them back.
            changeButtonImageSource(BtnMainMax, "imageMaxNormal", "imgRestoreNormal");
            changeButtonImageSource(BtnMainMax, "imageMaxOver", "imgRestoreOver");
            changeButtonImageSource(BtnMainMax, "imageMaxClick", "imgRestoreClick");
        }

        private void switch2FullScreenState()
        {
            // Same Normal-then-Maximized step as switch2MaxState, so the bounds are recomputed
            // with bFullScreen true; the button icons are left alone.
            this.WindowState = System.Windows.WindowState.Normal;
            this.WindowState = System.Windows.WindowState.Maximized;
        }

        private void switch2NormalState()
        {
            this.WindowState = System.Windows.WindowState.Normal;

            changeButtonImageSource(BtnMainMax, "imageMaxNormal", "imgMaxNormal");
            changeButtonImageSource(BtnMainMax, "imageMaxOver", "imgMaxOver");
            changeButtonImageSource(BtnMainMax, "imageMaxClick", "imgMaxClick");
        }

        private void changeButtonImageSource(Button button, string imageName, string sourceName)
        {
            // The image lives in the button's template, so it is looked up by name there; if it is
            // missing nothing changes.
            Image image = button.Template.FindName(imageName, button) as Image;
            if (image != null)
            {
                image.Source = ((Application.Current.FindResource(sourceName)) as System.Windows.Media.Imaging.BitmapImage);
            }
        }
        #endregion

        #region 窗口事件
        /// <summary>
        /// 窗口大小拖拽
        /// </summary>
        private void Resize(object sender, MouseButtonEventArgs e)
        {
            // Border-drag resizing, cursor feedback and window dragging are all delegated to the
            // WindowResizer created in the constructor.
            resizer.resizeWindow(sender);
        }

        /// <summary>
        /// 拖拽按钮
        /// </summary>
        private void DisplayResizeCursor(object sender, MouseEventArgs e)
        {
            resizer.displayResizeCursor(sender);
        }

        /// <summary>
        /// 重置按钮
        /// </summary>
        private void ResetCursor(object sender, MouseEventArgs e)
        {
            resizer.resetCursor();
        }

        /// <summary>
        /// 窗口拖动
        /// </summary>
        private void Drag(object sender, MouseButtonEventArgs e)
        {
            resizer.dragWindow();
        }
        #endregion
        #endregion

        #region 窗口命令处理
        /// <summary>
        /// Runs the view model's unload command, then clears the locator's receiving view model and
        /// the shared tip popup.
        /// </summary>
        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            ((ContentOnlyViewModel)this.DataContext).UnLoadedCommand.Execute(null);
            ViewModelLocator.Instance.ContentRecvVM = null;
            LayoutCell.ReleaseTipPopWin();
        }

        /// <summary>
        /// Whenever the window returns to Normal the title bar and full-screen buttons are reset,
        /// whichever path left full screen.
        /// </summary>
        private void root_StateChanged(object sender, EventArgs e)
        {
            if (this.WindowState == WindowState.Normal)
            {
                windowTopBar.Height = new GridLength(30);
                quitContentFullBtn.IsCancel = false;
                quitContentFullBtn.Visibility = Visibility.Collapsed;
                fullContentBtn.Visibility = Visibility.Visible;
                // The taskbar toolbar is reactivated only when no share is in progress.
                if (!bIsSharing)
                {
                    AppUIState.getIntance().bActiveUCToolBar = true;
                }
            }
        }
        #endregion

        private void root_Loaded(object sender, RoutedEventArgs e)
        {
            // The view model takes the window for its captions and notices.
            ((ContentOnlyViewModel)this.DataContext).LoadedCommand.Execute(this);
            // The grid is built after the view model has the window, so LayoutCell work happens on
            // a loaded window.
            initVideoGrid();
        }

        /// <summary>
        /// 更新共享按钮状态
        /// </summary>
        public void UpdateShareButtonState(bool isShareStarted)
        {
            // Hides the content-only share button while a share is running and shows it otherwise,
            // through the locator's receiving view model.
            if(isShareStarted)
            {
                ViewModelLocator.Instance.ContentRecvVM.ContentOnlyShareBtnVisible = Visibility.Collapsed;
            }
            else
            {
                ViewModelLocator.Instance.ContentRecvVM.ContentOnlyShareBtnVisible = Visibility.Visible;
            }
        }

        private void passwordBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Only the Enter key submits the password.
            if (e.Key == Key.Return)
            {
                var viewModel = (ContentOnlyViewModel)this.DataContext;
                // A PasswordBox's password cannot be bound, so it is handed over here.
                viewModel.Password = passwordBox.Password;
                // Validation runs only when the command exists and its CanExecute returns true.
                if (viewModel?.ValidatePassword?.CanExecute(null) == true)
                {
                    viewModel.ValidatePassword.Execute(null);
                }
            }
        }

        private void IncallTitle_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // A double-click on the title opens the call statistics window; marking it handled
            // keeps the click from going further.
            if (e.ClickCount == 2)
            {
                AppUIState.getIntance().OpenCallStatisticWindow();
                e.Handled = true;
            }
        }
    }
}
