/*
 * Shows a borderless ink overlay for screen annotation and keeps it in step with a remote
 * whiteboard service. Local pen and eraser strokes are sampled on mouse moves, mapped to a 1000 by
 * 1000 reference grid and sent through the Nemo service as one start call followed by continue
 * calls. Point batches that arrive from the server are buffered per line until a point with zero
 * width ends the line. A finished line is then either drawn as a stroke tagged with its line id
 * or, when its colour is white, applied as an eraser. While content is being shared on its own, a
 * background loop keeps the window owned by the shared application's top window and sized to that
 * window's visible area. The toolbar's commands pick the canvas editing mode, pen width and
 * colour.
 */
using log4net;
using NemoClient.View.Utils;
using NemoClient.ViewModel;
using VellaLix.Module.WebSocket;
using VellaLix.Service;
using VellaLix.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using Brushes = System.Windows.Media.Brushes;
using Color = System.Windows.Media.Color;
using Point = System.Windows.Point;

namespace NemoClient.View
{
    /// <summary>
    /// Description: 画板界面
    /// </summary>
    public partial class AnnotationWindow : Window
    {
        /// <summary>
        /// Custom stroke property key. Strokes built from server data carry their line id under it,
        /// so later batches of the same line can find and extend that stroke, and the
        /// stroke-collected handler skips such strokes.
        /// </summary>
        private Guid mlinePropertyid = new Guid("10B8A7E4-AE32-40D6-82A2-6B8DFD3FEC27");
        private static ILog log = LogManager.GetLogger(typeof(WhiteboardWindow).Name);

        /// <summary>
        /// 画笔模型为图片入库mp4的时候，自身在drawline回调中绘制会导致绘制与图片展示的行不一致
        /// 所以WhiteboardWindow和AnnotationWindow添加了ignoreSelfLineFromServer
        /// SDK层对mp4组图片入库进行了修改，但是为了版本稳定老版本暂时保留此修改
        /// </summary>
        private bool mIgnoreSelfLineFromServer = false;

        /// <summary>
        /// 标记startshape是否已发送，锁定画线+擦除
        /// </summary>
        private bool mIsFirstAlreadySend = false;

        /// <summary>
        /// Base widths in device-independent units before scaling. SetDrawAttributes divides them
        /// by the current ratio and also stores the unscaled value as the width sent to the server.
        /// </summary>
        private const int ERASER_WIDTH = 30;
        private const int PENCIL_WIDTH = 3;
        //定义荧光笔画笔宽度
        private const int HIGHLIGHTER_WIDTH = 18;

        private AnnotationToolbar mToolbar;
        private StopShareToolbar mStopShareToolbar;
        private int mWidthFromServer;
        private int mHeightFromServer;
        /// <summary>
        /// Device scale factor read once at construction. The sharing loop divides the host
        /// window's pixel rectangle by it.
        /// </summary>
        private double mDpi;
        /// <summary>
        /// Last toolbar command. Each mouse-down passes it to CalcDrawWidth, so the pen width is
        /// recomputed before every stroke.
        /// </summary>
        private CommandType cmdType;

        /// <summary>
        /// 在绘制过程中状态（开始绘制 ---- 绘制过滤 ---- 绘制过滤）远程端flag处理，一条线中标定一个字符，当为w=0的时候置null
        /// 新线产生更换为新标记
        /// </summary>
        private string mOneLineId;

        /// <summary>
        /// Last host rectangle in device-independent units. The sharing loop compares against it so
        /// the window is resized only when the rectangle changes.
        /// </summary>
        private UICommons.Base.Win32.RECT mTempRc;
        /// <summary>
        /// Reference-grid points collected since the last send. Filled by mouse down and move,
        /// flushed in groups of four, and drained on mouse up when erasing.
        /// </summary>
        private List<Point> mDrawingPointList = new List<Point>();

        /// <summary>
        /// 画笔线属性配置字典
        /// </summary>
        private Dictionary<string, DrawingAttributes> mlineDrawingAttributeDict = new Dictionary<string, DrawingAttributes>();

        /// <summary>
        /// 开启多线路画笔数据判断(start ---- continue ---- continue)
        /// </summary>
        public bool IsClosed { get; private set; } = false;

        /// <summary>
        /// 默认颜色体系
        /// </summary>
        private Dictionary<WhiteboardColorType, WhiteboardColorData> mColorDictionary = new Dictionary<WhiteboardColorType, WhiteboardColorData>();

        /// <summary>
        /// 广播状态
        /// </summary>
        private bool mIsContentSending = false;

        /// <summary>
        /// cache of current receiving whiteboard points. And it will be cleared till the last point of one line
        /// </summary>
        private List<WhiteboardPoint> mReadyToRenderPointsList = new List<WhiteboardPoint>();

        /// <summary>
        /// 一笔结束的标志
        /// </summary>
        private bool mOneLineComplete = false;
        /// <summary>
        /// Native handle that currently owns this window while an application is being shared.
        /// Compared each poll to detect when the shared app's top window changes.
        /// </summary>
        private IntPtr mCurHostHnd;

        //不同端点同一个line线宽可能会不一致
        //为了确保撤销一笔不会影响其他问题，server端会为每一端的每一笔记录清零
        //为了和server端保持一致，其他端清空时要清空本地的DrawingAttributes
        string mCurLineUUID;
        /// <summary>
        /// Maps the id sent with each finished local stroke to that stroke, so a server
        /// confirmation carrying the id can remove the local copy.
        /// </summary>
        private Dictionary<string, Stroke> mUUID_StrokeDict = new Dictionary<string, Stroke>();

        /// <summary>
        /// Wires the load and closing handlers, fills the colour table and captures the DPI before
        /// any toolbar or sharing logic runs.
        /// </summary>
        public AnnotationWindow()
        {
            InitializeComponent();
            Loaded += WhiteboardWindow_Loaded;
            Closing += WhiteboardWindow_Closing;
            InitializeColorDictionary();
            mDpi = GetCurrentDPI();
            // Customization keys other than the excluded one can select a title from application
            // resources. Any key not listed keeps the title set in XAML.
            if (!VellaLix.Utils.Common.VersionUtil.CustomerizedKey.Equals("torrera"))
            {
                if (VellaLix.Utils.Common.VersionUtil.CustomerizedKey.Equals("lanvonor"))
                    Title = (string) Application.Current.FindResource("CUSTOM_YSX_TITLE");
                else if (VellaLix.Utils.Common.VersionUtil.CustomerizedKey.Equals("lorlelia"))
                    Title = (string) Application.Current.FindResource("CUSTOM_LORLELIA_TITLE");
                else if (VellaLix.Utils.Common.VersionUtil.CustomerizedKey.Equals("valsaza"))
                    Title = (string) Application.Current.FindResource("CUSTOM_VALSAZA_TITLE");
                else if (VellaLix.Utils.Common.VersionUtil.CustomerizedKey.Equals("mitaro"))
                    Title = (string) Application.Current.FindResource("CUSTOM_MITARO_TITLE");
            }

            log.Info("init AnnotationWindow");
        }

        /// <summary>
        /// Fills the colour table that maps toolbar colour types to their RGBA strings.
        /// ConvertToColor and ConvertToRGBAColorString search it in both directions. White uses the
        /// special string "#0" and marks eraser lines.
        /// </summary>
        private void InitializeColorDictionary()
        {
            mColorDictionary.Clear();
            mColorDictionary.Add(WhiteboardColorType.White, new WhiteboardColorData("#0", Colors.White));
            mColorDictionary.Add(WhiteboardColorType.Yellow, new WhiteboardColorData("#ffc766ff"));
            mColorDictionary.Add(WhiteboardColorType.LightYellow, new WhiteboardColorData("#ffc7667f"));
            mColorDictionary.Add(WhiteboardColorType.Black, new WhiteboardColorData("#181818ff"));
            mColorDictionary.Add(WhiteboardColorType.LightBlack, new WhiteboardColorData("#1818187f"));
            mColorDictionary.Add(WhiteboardColorType.Blue, new WhiteboardColorData("#2081bfff"));
            mColorDictionary.Add(WhiteboardColorType.LightBlue, new WhiteboardColorData("#2081bf7f"));
            mColorDictionary.Add(WhiteboardColorType.Red, new WhiteboardColorData("#ff6666ff"));
            mColorDictionary.Add(WhiteboardColorType.LightRed, new WhiteboardColorData("#ff66667f"));
        }

        /// <summary>
        /// 擦除了所有线
        /// </summary>
        public void onWhiteboardAllLinesCleared()
        {
            // Also drops every per-line attribute entry, so a line id reused after a clear gets
            // fresh colour and width instead of stale values.
            mInkCanvas.Strokes.Clear();
            mlineDrawingAttributeDict.Clear();
        }

        /// <summary>
        /// 画线收到确认
        /// </summary>
        /// <param name="info"></param>
        public void onAnnotationNotifyLineRecved(NotifyRecvedCommandMetaData info)
        {
            // Looks up the stroke recorded under the confirmed id. If that stroke is still on the
            // canvas, it is removed, and any strokes that remain after that are cleared as well,
            // leaving the canvas empty.
            if (!string.IsNullOrEmpty(info?.cid)&& mUUID_StrokeDict.ContainsKey(info.cid))
            {
                if (mInkCanvas.Strokes.Contains(mUUID_StrokeDict[info.cid]))
                {
                    mInkCanvas.Strokes.Remove(mUUID_StrokeDict[info.cid]);
                    if (mInkCanvas.Strokes.Count > 0)
                        mInkCanvas.Strokes.Clear();
                }
            }
        }

        /// <summary>
        /// 服务器返回画线回调
        /// </summary>
        /// <param name="data"></param>
        public void onWhiteboardLineDrawed(DrawLineResponseData data)
        {
            // Server lines are ignored while the window is hidden or screen capture is paused.
            // Points that arrive during that time are never buffered.
            if (!IsVisible || DataManager.GetInstance().PauseScreenCapture)
            {
                return;
            }

            //剩余缓存数据清空
            if (mOneLineComplete)
            {
                // The previous call finished a line, so its points are still in the buffer. They
                // are discarded here before the new batch is added.
                mOneLineComplete = false;
                mReadyToRenderPointsList.Clear(); //clear
            }

            // The line key is the sender id plus the sequence number. When a batch arrives with a
            // different key while a line is still open, the unfinished points belong to a line
            // that never ended and are thrown away.
            if (string.IsNullOrEmpty(mOneLineId))
            {
                mOneLineId = GetLineId(data.id, data.seq);
            }
            else
            {
                //如果发现这笔线上次没结束，说明上次画线数据清空异常，清除缓存
                if (mOneLineId != GetLineId(data.id, data.seq))
                {
                    mReadyToRenderPointsList.Clear(); //clear
                    mOneLineId = GetLineId(data.id, data.seq);
                }
            }

            // A line is complete only when the last buffered point has a width of exactly zero.
            // Until then the method returns and waits for more batches under the same line key.
            mReadyToRenderPointsList.AddRange(data.p);

            //本笔画结束判断，未结束时等待后续的点
            if (!(mReadyToRenderPointsList.Last().w is 0))
            {
                return;
            }

            // Clearing the key and setting the completion flag lets the next call start a new line
            // and empty the buffer first.
            mOneLineId = string.Empty;
            mOneLineComplete = true;
            // When sharing and the line carries a confirmation id, the acknowledgement is sent on
            // a thread-pool continuation after a delay based on network quality.
            if (mIsContentSending && !string.IsNullOrEmpty(data.cid))
            {
                //这里广播发送消息，要考虑网络延时对远程端局端确认线的时效性影响；对实时性要求比较高的场景，可能会发生无法清除远端线情况
                //目前依据和运营商网络信号强度来延时数据发送时间：依据是(5 - networkQuality),数值范围在0~4s; 
                int networkQuality = DataManager.GetInstance().NetWorkIndicateLevel;
                // The delay in seconds is 5 minus the quality level, and any result outside 1 to 4
                // becomes 0. For example, level 2 gives 3 seconds, while level 0 (result 5) or
                // level 5 (result 0) gives no delay.
                var delayTime = 5 - networkQuality;
                if (delayTime < 1 || delayTime > 4)
                    delayTime = 0;
                Task.Delay(TimeSpan.FromSeconds(delayTime)).ContinueWith(t =>
                {
                    NemoServiceFactory.getNemoService()?.notifyAnnotationRecved(data.cid);
                });
            }

            if (mIsContentSending)
            {
                // While this flag is set, lines whose sender id matches this user's id are not
                // redrawn here. The comparison ignores case.
                if (mIgnoreSelfLineFromServer && CurrentUid.Equals(data.id, StringComparison.InvariantCultureIgnoreCase))
                {
                    return;
                }

                string definedColorStr = string.Empty;
                int definedWidth = 0;
                var lineId = GetLineId(data.id, data.seq);

                // The filter lambda runs when ToList enumerates it, setting the colour and width
                // on each point that has a colour and a positive width. The last such point in the
                // buffer supplies the line's attributes.
                var pointsList = mReadyToRenderPointsList.Where(iterPoint =>
                    {
                        if (iterPoint != null && iterPoint.c != null && iterPoint.w > 0)
                        {
                            definedColorStr = iterPoint.c;
                            definedWidth = iterPoint.w.Value;
                            return true;
                        }

                        return false;
                    });
                //存在定义线属性的点
                if (pointsList != null && pointsList.ToList().Count > 0)
                {
                    UpdateLineDrawingAttributeDict(lineId, definedColorStr, definedWidth);
                }

                // A line with no defining point in any of its batches, and no earlier entry for
                // the same key, cannot be rendered and is only logged.
                if (mlineDrawingAttributeDict.ContainsKey(lineId))
                {
                    var color = mlineDrawingAttributeDict[lineId].Color;
                    // White is the eraser colour. The line's width is converted from reference
                    // units to canvas pixels and used as the eraser diameter, not drawn as ink.
                    if (color == Colors.White)
                    {
                        //处理一笔一线: 每个点的宽度不一样
                        var eraserWidth = ConvertToCanvasValue(mlineDrawingAttributeDict[lineId].Width);
                        EraseLineByPointsFromServer(mReadyToRenderPointsList.ToArray(), eraserWidth);
                    }
                    else
                    {
                        DrawLineByPointsFromServer(mReadyToRenderPointsList.ToArray(), lineId);
                    }
                }
                else
                {
                    log.Error(string.Format("[Whiteboard] DrawLineResponseData error, the line not defined the color or width info. id = {0}, seq = {1}", data.id, data.seq));
                }
            }
        }

        /// <summary>
        /// example.rect: [[0, 0, 1280, 720]]
        /// </summary>
        /// <param name="rect"></param>
        public void SetWindowSize(Rect rect)
        {
            // A zero width or height is ignored, so an empty visible area from the host never
            // collapses the window. The canvas is sized to match the window.
            if (rect.Width == 0 || rect.Height == 0)
                return;

            Left = rect.X;
            Top = rect.Y;
            Width = rect.Width;
            Height = rect.Height;
            mInkCanvas.Width = this.Width;
            mInkCanvas.Height = this.Height;

            log.Info($"left:{Left}, top:{Top}, width:{Width}, height:{Height}");
        }

        /// <summary>
        /// 取消开启画板的事件
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        public void Reset(int width, int height, bool isContentSending)
        {
            // ClearAnnotation also asks the service to clear, so a reset wipes both the local
            // strokes and the remote ones. The self-line filter is switched off until local
            // drawing sets it again.
            ClearAnnotation();
            mIsContentSending = isContentSending;
            mIgnoreSelfLineFromServer = false;
            mInkCanvas.Strokes.Clear();
            SetResolution(width, height);
        }

        /// <summary>
        /// 设置工具栏是否显示
        /// </summary>
        public void SwitchToobar()
        {
            // Toggles the toolbar. On first use it is positioned and shown. When visible it is
            // hidden. Otherwise it is repositioned and shown again. Before initialization the call
            // does nothing.
            if (mToolbar == null)
            {
                return;
            }

            // The toolbar is placed 100 units below the top of the screen under the mouse and
            // centred on this window, or at 100 when the window's left edge is negative. The
            // result is divided by the DPI.
            if (!mToolbar.IsLoaded)
            {
                //计算pencil的左边距离白板框的LEFT值
                mToolbar.Top = mToolbar.Top = System.Windows.Forms.Screen.GetBounds(System.Windows.Forms.Control.MousePosition).Top + 100;
                mToolbar.Left = ((Left < 0) ? 100 : Left + Width / 2 - mToolbar.Width / 2) / GetCurrentDPI();
                mToolbar.Show();
                return;
            }

            // Hiding uses Visibility instead of Hide, so the next toggle falls through to the
            // re-show branch below. When an annotation window is open, the capture window's pause
            // button is shown again.
            if (mToolbar.Visibility == Visibility.Visible)
            {
                mToolbar.Visibility = Visibility.Hidden;
                //如果抓拍窗口显示，显示继续预览
                if (NemoClient.View.Utils.AppUtils.IsWindowOpen<AnnotationWindow>())
                {
                    AppUIState.getIntance().CaptureContentWindow.ShowPauseButton(true);
                }

                return;
            }

            // Hide before repositioning, then set Visible and Show. Showing the toolbar hides the
            // capture window's pause button, so the two never appear together.
            mToolbar.Hide();

            //计算pencil的左边距离白板框的LEFT值
            mToolbar.Top = mToolbar.Top = System.Windows.Forms.Screen.GetBounds(System.Windows.Forms.Control.MousePosition).Top + 100;
            mToolbar.Left = ((Left < 0) ? 100 : Left + Width / 2 - mToolbar.Width / 2) / GetCurrentDPI();
            mToolbar.Visibility = Visibility.Visible;
            mToolbar.Show();

            //如果抓拍窗口显示，显示另一工具栏，在显示工具栏时隐藏继续预览
            if (NemoClient.View.Utils.AppUtils.IsWindowOpen<AnnotationWindow>())
            {
                AppUIState.getIntance().CaptureContentWindow.ShowPauseButton(false);
            }
        }

        public void CloseToolbar()
        {
            // Only closes the toolbar when it is currently visible. A toolbar that is hidden or
            // missing is left alone.
            if (mToolbar?.Visibility == Visibility.Visible)
                mToolbar.CloseBar();
        }

        #region prepare annotation window and toolbar

        /// <summary>
        /// Category 4 is the shared-application case. A background task is started that keeps this
        /// overlay on top of the shared app's window for as long as the window is open.
        /// </summary>
        private void WhiteboardWindow_Loaded(object sender, RoutedEventArgs e)
        {
            //自适应对端画面比例设置
            if (mIsContentSending && AppUIState.getIntance().ShareAppSelectedItem?.category == 4)
            {
                // The loop runs on a thread-pool thread and ends after Window_Closed sets
                // IsClosed. The first check comes after 200 ms, and later checks come every 2 s.
                Task.Run(() =>
                {
                    var firstTimeRun = false;
                    while (!IsClosed)
                    {
                        if (!firstTimeRun)
                        {
                            firstTimeRun = true;
                            Thread.Sleep(200);
                        }
                        else
                        {
                            Thread.Sleep(2000);
                        }

                        // Visibility is read through Dispatcher.Invoke because WPF properties can
                        // only be touched on the UI thread. The check is skipped while the window
                        // is hidden.
                        if (Dispatcher.Invoke(() => Visibility) == Visibility.Visible)
                        {
                            var curHnd = AppUIState.getIntance().ShareAppSelectedItem.HAppMainWnd;
                            Rectangle rc = new Rectangle();
                            UICommons.Base.Win32.RECT rect = new UICommons.Base.Win32.RECT(0, 0, 0, 0);
                            // The service resolves the topmost window of the shared app. If it
                            // returns null, this poll is skipped and the loop tries again on the
                            // next cycle.
                            var appTopmostWindowHandle = NemoServiceFactory.getNemoService()?.GetAppTopmostWindow(curHnd);
                            if (appTopmostWindowHandle == null)
                            {
                                log.Error("appTopmostWindowHandle is null.");
                                continue;
                            }

                            // When the topmost window is no longer the app's main window, or the
                            // main window is topmost again, and the owner has changed, the overlay
                            // is hidden, re-owned through WindowInteropHelper and shown again on
                            // the UI thread.
                            if (curHnd != appTopmostWindowHandle && mCurHostHnd != appTopmostWindowHandle)
                            {
                                mCurHostHnd = appTopmostWindowHandle.Value;
                                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    Hide();
                                    WindowInteropHelper wHelper = new WindowInteropHelper(this);
                                    wHelper.Owner = appTopmostWindowHandle.Value;
                                    if (IsLoaded)
                                    {
                                        Show();
                                    }
                                }));
                            }
                            else if (curHnd == appTopmostWindowHandle && mCurHostHnd != curHnd)
                            {
                                // Recording the new owner before the UI-thread work runs stops the
                                // next poll from queuing the same re-owning again.
                                mCurHostHnd = curHnd;
                                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    Hide();
                                    WindowInteropHelper wHelper = new WindowInteropHelper(this);
                                    wHelper.Owner = appTopmostWindowHandle.Value;
                                    if (IsLoaded)
                                    {
                                        Show();
                                    }
                                }));
                            }

                            // Fetches the visible area of the current owner in device pixels. The
                            // rect starts at zero, so a failed lookup passes an empty size, which
                            // SetWindowSize ignores.
                            NemoServiceFactory.getNemoService()?.GetAppWindowVisibleArea(mCurHostHnd, ref rc);
                            rect.Left = rc.Left;
                            rect.Top = rc.Top;
                            rect.Right = rc.Right;
                            rect.Bottom = rc.Bottom;

                            // Pixels are divided by the DPI factor and truncated. For example, a
                            // left edge of 300 px at factor 1.5 becomes 200.
                            double dpi = mDpi;
                            rect.Left = (int) (rect.Left / dpi);
                            rect.Top = (int) (rect.Top / dpi);
                            rect.Right = (int) (rect.Right / dpi);
                            rect.Bottom = (int) (rect.Bottom / dpi);

                            // A resize is queued at ApplicationIdle priority only when some edge
                            // differs from the last poll. The width and height come from right
                            // minus left and bottom minus top.
                            if (rect.Left != mTempRc.Left || rect.Top != mTempRc.Top || rect.Right != mTempRc.Right ||
                                rect.Bottom != mTempRc.Bottom)
                            {
                                Rect testRc = new Rect(rect.Left, rect.Top, rect.Right - rect.Left, rect.Bottom - rect.Top);
                                Application.Current.Dispatcher?.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle,
                                    new Action(() => { SetWindowSize(testRc); }));
                            }

                            // Stored even when nothing changed, so the next poll compares against
                            // this cycle's values.
                            mTempRc = rect;
                        }
                    }
                });
            }

            // The toolbar must exist before the mode-specific setup below, which may position
            // windows relative to it.
            InitializeToolbar();

            if (mIsContentSending)
            {
                //自适应对端比例和3大常见分辨率2/3选中情况下，AnnotationWindow的缩放要变化
                if (!(AppUIState.getIntance().ShareAppSelectedItem.category == 4))
                {
                    // When sharing anything other than a single app window, the overlay covers the
                    // whole screen and stays on top.
                    WindowState = WindowState.Maximized;
                    //本地分享时make sure annotation windows top most
                    Topmost = true;
                }
                else
                {
                    // When sharing a single app, the overlay stays normal size and is owned by the
                    // app's main window instead of being topmost. The sharing loop later moves it
                    // and resizes it.
                    WindowState = WindowState.Normal;
                    WindowInteropHelper helper =
                        new WindowInteropHelper(this) {Owner = AppUIState.getIntance().ShareAppSelectedItem.HAppMainWnd};
                    Topmost = false;
                }
            }
            else
            {
                // Without content sharing, the overlay is owned by the call session window if that
                // window is loaded.
                WindowState = WindowState.Normal;
                if (AppUIState.getIntance().CallSessionWindow.IsLoaded)
                {
                    Owner = AppUIState.getIntance().CallSessionWindow;
                }

                Topmost = false;
            }

            // The window becomes a frameless, fixed-size overlay that does not show in the
            // taskbar, whatever the mode.
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;

            //画笔模式的初始化
            mInkCanvas.Cursor = Cursors.Pen;
            mInkCanvas.UseCustomCursor = true;

            // Handlers for mouse down, move and up and for stroke collection are attached here,
            // after loading. They drive local sampling and sending.
            mInkCanvas.PreviewMouseLeftButtonDown += inkCanvas_PreviewMouseLeftButtonDown;
            mInkCanvas.PreviewMouseMove += inkCanvas_PreviewMouseMove;
            mInkCanvas.StrokeCollected += inkCanvas_StrokeCollected;
            mInkCanvas.PreviewMouseLeftButtonUp += inkCanvas_PreviewMouseLeftButtonUp;
        }

        /// <summary>
        /// Creates the toolbar owned by this window, so it stays above the overlay. Its button and
        /// colour events are routed to the handlers below. It uses the same placement rule as
        /// SwitchToobar.
        /// </summary>
        private void InitializeToolbar()
        {
            mToolbar = new AnnotationToolbar();
            mToolbar.ButtonClicked += mToolbar_ButtonClicked;
            mToolbar.ColorChanged += mToolbar_ColorChanged;
            mToolbar.Owner = this;
            mToolbar.ShowInTaskbar = false;
            mToolbar.WindowStartupLocation = WindowStartupLocation.Manual;
            //计算pencil的 上下 左右 边距离白板框的值
            mToolbar.Top = System.Windows.Forms.Screen.GetBounds(System.Windows.Forms.Control.MousePosition).Top + 100;
            mToolbar.Left = ((Left < 0) ? 100 : Left + Width / 2 - mToolbar.Width / 2) / GetCurrentDPI();
            // The toolbar is shown at once only when annotation was opened by hand. Otherwise it
            // waits for SwitchToobar.
            if (DataManager.GetInstance().IsManualOpenAnnotation)
            {
                mToolbar.Show();
            }
        }

        private void mStopShareToolbar_ShareStoped(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// 更改画笔颜色
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mToolbar_ColorChanged(object sender, ColorEventArgs e)
        {
            SetColorForInkCanvas();
        }

        /// <summary>
        /// 响应画笔函数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mToolbar_ButtonClicked(object sender, ButtonClickEventArgs e)
        {
            // Stored for the next mouse-down, which recomputes the width from it. That is how the
            // eraser width gets applied.
            cmdType = e.CommandType;

            //清除画面
            if (e.CommandType is CommandType.Clear)
            {
                // Without content sharing, a short stroke in the eraser colour with width 2 is
                // also sent as a start with four points and a final continue. The remote side then
                // receives a complete white line before the clear request.
                if (!mIsContentSending)
                {
                    //本地
                    List<Point> startPoints = new List<Point>();
                    startPoints.Add(new Point(0.0, 0.0));
                    startPoints.Add(new Point(0.0, 5.0));
                    startPoints.Add(new Point(0.0, 10.0));
                    startPoints.Add(new Point(0.0, 15.0));
                    NemoServiceFactory.getNemoService()?.startAnnotationDrawing("#0", 2, startPoints, "");
                    List<Point> continuePoints = new List<Point>();
                    continuePoints.Add(new Point(5.0, 15.0));
                    NemoServiceFactory.getNemoService()?.continueAnnotationDrawing(continuePoints, true, "");
                }
                // Every mode except Mouse uses the faint white background so the canvas keeps
                // receiving input.
                SetInkCanvasBackground(false);
                clearButton_Click(this, null);
            }
            else if (e.CommandType is CommandType.Eraser)
            {
                // Erasing is done point by point with a 30-unit ellipse, and the pen cursor is
                // switched off.
                SetInkCanvasBackground(false);
                mInkCanvas.EditingMode = InkCanvasEditingMode.EraseByPoint;
                mInkCanvas.UseCustomCursor = false;
                EllipseStylusShape ink = new EllipseStylusShape(ERASER_WIDTH, ERASER_WIDTH);
                mInkCanvas.EraserShape = ink;
                mInkCanvas.DefaultDrawingAttributes.Width = ERASER_WIDTH;
                mInkCanvas.DefaultDrawingAttributes.Height = ERASER_WIDTH;
            }
            else if (e.CommandType is CommandType.Mouse)
            {
                // Mouse mode makes the background fully transparent and turns editing off.
                SetInkCanvasBackground(true);
                mInkCanvas.EditingMode = InkCanvasEditingMode.None;
            }
            else
            {
                // Ink modes (pencil, highlighter and others) recompute the width for the command,
                // take the toolbar colour, disable curve fitting and restore the pen cursor.
                SetInkCanvasBackground(false);
                mInkCanvas.DefaultDrawingAttributes.FitToCurve = false;
                CalcDrawWidth(e.CommandType);
                SetColorForInkCanvas();
                mInkCanvas.EditingMode = InkCanvasEditingMode.Ink;
                mInkCanvas.Cursor = Cursors.Pen;
                mInkCanvas.UseCustomCursor = true;
            }
        }

        /// <summary>
        /// 计算画笔宽度
        /// </summary>
        private void CalcDrawWidth(CommandType type)
        {
            //标注窗口为自适应，默认宽度计算
            double ratio = 1;
            // The ratio starts at 1. It is replaced only when annotation info exists and the
            // layout cell named borderIndex1 is loaded. It is then derived from the original
            // content size and that cell's actual size.
            if (AppUIState.getIntance().mAnnotationInfo != null)
            {
                var cellVCs = AppUtils.FindChild<LayoutCell>(AppUIState.getIntance().mCallSessionWindow, "borderIndex1");
                var cellVC = cellVCs?.FirstOrDefault();
                if (cellVC != null && cellVC.IsLoaded)
                {
                    double mClientWidth = AppUIState.getIntance().mAnnotationInfo.originalWidth;
                    double mClientHeight = AppUIState.getIntance().mAnnotationInfo.originalHeight;
                    double mWBCliectWidth = cellVC.ActualWidth;
                    double mWBClientHeight = cellVC.ActualHeight;
                    ratio = AppUtils.ScalingRatio(mClientWidth, mClientHeight, mWBCliectWidth, mWBClientHeight);
                }
            }

            log.Info($"CalcDrawWidth ratio:{ratio},mIsContentSending:{mIsContentSending}");
            // Without content sharing, the layout-cell ratio scales the base width.
            if (!mIsContentSending)
            {
                //本地绘制
                if (type is CommandType.Pencil)
                    SetDrawAttributes(ratio, PENCIL_WIDTH);
                else if (type is CommandType.Highlighter)
                    SetDrawAttributes(ratio, HIGHLIGHTER_WIDTH);
                else if (type is CommandType.Eraser)
                    SetDrawAttributes(ratio, ERASER_WIDTH);
            }
            else
            {
                //发送端绘制
                ratio = AppUtils.GetSystemScale();
                // While sharing, the layout-cell ratio is overwritten by the system display scale.
                // Commands other than pencil, highlighter or eraser leave the width unchanged.
                log.Info($"CalcDrawWidth ratio:{ratio}");
                if (type is CommandType.Pencil)
                    SetDrawAttributes(ratio, PENCIL_WIDTH);
                else if (type is CommandType.Highlighter)
                    SetDrawAttributes(ratio, HIGHLIGHTER_WIDTH);
                else if (type is CommandType.Eraser)
                    SetDrawAttributes(ratio, ERASER_WIDTH);
            }
        }

        /// <summary>
        /// The unscaled width is always recorded as CurrentAnnoWidth, and that value goes in the
        /// start call to the server. Only the local ink width is scaled.
        /// </summary>
        private void SetDrawAttributes(double ratio, int width)
        {
            AppUIState.getIntance().CurrentAnnoWidth = width;
            //解决服务端对线宽的像素缩放带来的问题
            if (ratio <= 0)
                ratio = 1;
            // A ratio of zero or below is treated as 1. For example, a pencil width of 3 at ratio
            // 1.5 gives 2.
            double targetValue = width / ratio;
            log.Info($"SetDrawAttributes width:{width},ratio:{ratio}, targetValue:{targetValue}");
            // The result is clamped between the ink minimum width and the ink maximum height
            // before being applied to both dimensions.
            if (targetValue < DrawingAttributes.MinWidth)
            {
                targetValue = DrawingAttributes.MinWidth;
            }
            else if (targetValue > DrawingAttributes.MaxHeight)
            {
                targetValue = DrawingAttributes.MaxHeight;
            }

            mInkCanvas.DefaultDrawingAttributes.Width = targetValue;
            mInkCanvas.DefaultDrawingAttributes.Height = targetValue;
        }

        /// <summary>
        /// 设置画笔背景，防止鼠标屏蔽数据
        /// </summary>
        /// <param name="isTransparent"></param>
        private void SetInkCanvasBackground(bool isTransparent)
        {
            // Mouse mode uses a fully transparent brush. Drawing modes use white at 0.01 opacity,
            // which stays visually invisible while giving the canvas a painted background.
            if (isTransparent)
            {
                mInkCanvas.Background = Brushes.Transparent;
            }
            else
            {
                var brush = new SolidColorBrush(Colors.White);
                //因为在WPF中透明有限制性，只会忽略绘制，所以该折中办法
                brush.Opacity = 0.01;
                mInkCanvas.Background = brush;
            }
        }

        /// <summary>
        /// Runs only without content sharing. It records the finished stroke under a new id, so a
        /// later confirmation with that id can remove it.
        /// </summary>
        private void inkCanvas_StrokeCollected(object sender, InkCanvasStrokeCollectedEventArgs e)
        {
            if (!mIsContentSending)
            {
                // A new id is generated for every collected stroke, even strokes that are not
                // sent. mCurLineUUID always holds the latest one.
                mUUID_StrokeDict.Add(generateCurLineUUID(), e.Stroke);
                //本地广播时进入,只画自己的线
                if (!e.Stroke.ContainsPropertyData(mlinePropertyid) && mInkCanvas.EditingMode == InkCanvasEditingMode.Ink)
                {
                    List<Point> result = new List<Point>();
                    StylusPointCollection stylusPoints = e.Stroke.StylusPoints;
                    // Walks backward from the last stylus point and skips index 0. Points closer
                    // than the distance filter to the last accepted one are dropped, and at most
                    // four points are kept, newest first.
                    for (int index = stylusPoints.Count - 1; index > 0; index--)
                    {
                        Point convertedPoint = ConvertToRatioPoint(new Point(stylusPoints[index].X, stylusPoints[index].Y));
                        if (result.Count == 0)
                        {
                            result.Add(convertedPoint);
                        }
                        else
                        {
                            if (IsDistanceMatched(convertedPoint,result[result.Count - 1]))
                            {
                                result.Add(convertedPoint);
                            }
                        }

                        if (result.Count >= 4)
                        {
                            break;
                        }
                    }

                    
                    // Sends the tail points as the closing continue, tagged with the stroke id. It
                    // then resets the start flag so the next stroke opens with a start call. The
                    // self-line flag stays on so the server's echo is not drawn twice.
                    NemoServiceFactory.getNemoService()?.continueAnnotationDrawing(result, true, mCurLineUUID);
                    mIsFirstAlreadySend = false;
                    mIgnoreSelfLineFromServer = true;
                }
            }
        }

        /// <summary>
        /// Starts a fresh point buffer, recomputes the width for the current command and records
        /// the press position in reference coordinates.
        /// </summary>
        private void inkCanvas_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                mDrawingPointList.Clear();
                CalcDrawWidth(cmdType);
                log.Info($"inkCanvas_PreviewMouseLeftButtonDown{mInkCanvas.DefaultDrawingAttributes.Width}");
                var currentPoint = e.GetPosition(mInkCanvas);
                Point convertedPoint = ConvertToRatioPoint(currentPoint);
                mDrawingPointList.Add(convertedPoint);
            }
        }

        /// <summary>
        /// Samples only while the left button is held in ink or point-erase mode, and only without
        /// content sharing.
        /// </summary>
        private void inkCanvas_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (!mIsContentSending)
            {
                if (e.LeftButton == MouseButtonState.Pressed &&
                    (mInkCanvas.EditingMode == InkCanvasEditingMode.Ink ||
                     mInkCanvas.EditingMode == InkCanvasEditingMode.EraseByPoint))
                {
                    var currentPoint = e.GetPosition(mInkCanvas);
                    Point convertedPoint = ConvertToRatioPoint(currentPoint);
                    // A new point is kept only if it moves more than 3 reference units on some
                    // axis from the last kept point. That cuts the number of points sent.
                    if (mDrawingPointList.Count == 0)
                    {
                        mDrawingPointList.Add(convertedPoint);
                    }
                    else
                    {
                        if (IsDistanceMatched(convertedPoint,mDrawingPointList[mDrawingPointList.Count - 1]))
                        {
                            mDrawingPointList.Add(convertedPoint);
                        }
                    }

                    //数据发送变化处理
                    if (mDrawingPointList.Count >= 4)
                    {
                        // Every fourth kept point triggers a send. The batch is copied before the
                        // buffer is cleared, so the service receives its own list.
                        List<Point> inputPoints = new List<Point>();
                        inputPoints.AddRange(mDrawingPointList);
                        mDrawingPointList.Clear();
                        // The first batch of a stroke opens the line with colour and width. Ink
                        // sends the toolbar colour's RGBA string, and erasing sends the white
                        // entry's string.
                        if (!mIsFirstAlreadySend)
                        {
                            //开始画线
                            string rgbaColor = string.Empty;
                            if (mInkCanvas.EditingMode == InkCanvasEditingMode.Ink)
                            {
                                rgbaColor = ConvertToRGBAColorString(mInkCanvas.DefaultDrawingAttributes.Color);
                            }
                            else if (mInkCanvas.EditingMode == InkCanvasEditingMode.EraseByPoint)
                            {
                                //擦除是由白色背景擦除
                                rgbaColor = mColorDictionary[WhiteboardColorType.White].RgbaStr;
                            }

                            NemoServiceFactory.getNemoService()?.startAnnotationDrawing(rgbaColor, AppUIState.getIntance().CurrentAnnoWidth, inputPoints, "");
                            mIsFirstAlreadySend = true;
                        }
                        else
                        {
                            // Later batches continue the open line without ending it. The end is
                            // sent from mouse up when erasing, or from stroke collection when
                            // inking.
                            NemoServiceFactory.getNemoService()?.continueAnnotationDrawing(inputPoints, false, "");
                        }

                        // Set after any send, so the server's copy of this user's lines is not
                        // rendered on top of the local ink.
                        mIgnoreSelfLineFromServer = true;
                    }
                }
            }
        }

        /// <summary>
        /// Point-erase creates no collected stroke, so the leftover buffered points plus the
        /// release point are sent here as the ending continue. The start flag is then reset.
        /// </summary>
        private void inkCanvas_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!mIsContentSending)
            {
                if (mInkCanvas.EditingMode == InkCanvasEditingMode.EraseByPoint)
                {
                    List<Point> arrPoints = new List<Point>();
                    arrPoints.AddRange(mDrawingPointList);
                    var currentPoint = e.GetPosition(mInkCanvas);
                    Point convertedPoint = ConvertToRatioPoint(currentPoint);
                    arrPoints.Add(convertedPoint);
                    NemoServiceFactory.getNemoService()?.continueAnnotationDrawing(arrPoints, true, "");
                    mDrawingPointList.Clear();
                    mIsFirstAlreadySend = false;
                }
            }
        }

        /// <summary>
        /// Produces a 32-character hex GUID without dashes and stores it as the current line id.
        /// </summary>
        private string generateCurLineUUID()
        {
            mCurLineUUID = Guid.NewGuid().ToString("N");
            return mCurLineUUID;
        }

        /// <summary>
        /// 使用远程端的一笔多个点与本地的画笔，擦除一条线
        /// </summary>
        /// <param name="points"></param>
        /// <param name="eraserWidth"></param>
        private void EraseLineByPointsFromServer(WhiteboardPoint[] points, double eraserWidth)
        {
            // Maps each reference point to canvas pixels and erases along that path with an
            // ellipse of the given diameter.
            List<Point> arrPoints = new List<Point>();
            foreach (var currentPoint in points)
            {
                Point convertedPoint = ConvertToCanvasPoint(new Point(currentPoint.x, currentPoint.y));
                arrPoints.Add(convertedPoint);
            }

            StrokeCollection strokeCollection = new StrokeCollection();
            EllipseStylusShape ellipseStylusShape = new EllipseStylusShape(eraserWidth, eraserWidth);

            // GetEraseResult returns the parts of each stroke left outside the eraser path. A
            // stroke erased completely yields no parts and is dropped.
            foreach (Stroke stroke in mInkCanvas.Strokes)
            {
                StrokeCollection pieces = stroke.GetEraseResult(arrPoints, ellipseStylusShape);
                if (pieces.Count > 0)
                {
                    strokeCollection.Add(pieces);
                }
            }

            // Replaces the whole stroke collection instead of editing it inside the foreach, which
            // enumerates the old collection.
            mInkCanvas.Strokes = strokeCollection;
        }

        /// <summary>
        /// 使用线的所有点，设置画和线条检测重画的方法
        /// </summary>
        /// <param name="points"></param>
        /// <param name="lineId"></param>
        private void DrawLineByPointsFromServer(WhiteboardPoint[] points, string lineId)
        {
            // Converts the finished line's reference points to canvas pixel stylus points.
            StylusPointCollection pointCollection = new StylusPointCollection();
            foreach (var point in points)
            {
                Point convertedPoint = ConvertToCanvasPoint(new Point(point.x, point.y));
                pointCollection.Add(new StylusPoint(convertedPoint.X, convertedPoint.Y));
            }

            bool isLineCreated = false;
            // edit existing strokes
            foreach (var stroke in mInkCanvas.Strokes)
            {
                // If a stroke is already tagged with this line id (compared ignoring case), the
                // points are appended to it and no new stroke is created.
                if (stroke.ContainsPropertyData(mlinePropertyid))
                {
                    object lineIdData = stroke.GetPropertyData(mlinePropertyid);
                    if (lineIdData != null)
                    {
                        if (lineIdData.ToString().Equals(lineId, StringComparison.InvariantCultureIgnoreCase))
                        {
                            stroke.StylusPoints.Add(pointCollection);
                            isLineCreated = true;
                            break;
                        }
                    }
                }
            }

            // create new stroke
            if (!isLineCreated)
            {
                // Uses the line's stored attributes. The entry is guaranteed to exist because the
                // caller checks the dictionary before calling.
                DrawingAttributes attributes = mlineDrawingAttributeDict[lineId];
                //根据端比例进行处理 远程端的封装比较灵活 当2/3选中时需要做缩放
                double ratio = 1;
                if (AppUIState.getIntance().mAnnotationInfo != null && AppUIState.getIntance().mCallSessionWindow != null)
                {
                    var cellVCs = AppUtils.FindChild<LayoutCell>(AppUIState.getIntance().mCallSessionWindow, "borderIndex1");
                    var cellVC = cellVCs?.FirstOrDefault();

                    if (cellVC != null)
                    {
                        double mClientWidth = AppUIState.getIntance().mAnnotationInfo.originalWidth;
                        double mClientHeight = AppUIState.getIntance().mAnnotationInfo.originalHeight;
                        double mWBCliectWidth = cellVC.ActualWidth;
                        double mWBClientHeight = cellVC.ActualHeight;
                        ratio = AppUtils.ScalingRatio(mClientWidth, mClientHeight, mWBCliectWidth, mWBClientHeight);
                    }
                }

                // The width is divided by the layout-cell ratio when not sharing, or by the system
                // scale when sharing. This mirrors CalcDrawWidth. The divided values are written
                // into the stored attributes object itself.
                if (!mIsContentSending)
                {
                    attributes.Width = attributes.Width / ratio;
                    attributes.Height = attributes.Height / ratio;
                }
                else
                {
                    ratio = AppUtils.GetSystemScale();
                    attributes.Width = attributes.Width / ratio;
                    attributes.Height = attributes.Height / ratio;
                }

                Stroke stroke = new Stroke(pointCollection, attributes);
                stroke.AddPropertyData(mlinePropertyid, lineId);
                mInkCanvas.Strokes.Add(stroke);
            }
        }

        /// <summary>
        /// 设置画笔颜色为工具栏当前选中的颜色
        /// </summary>
        private void SetColorForInkCanvas()
        {
            // Looks up the toolbar's current colour type in the colour table. A type missing from
            // the table throws KeyNotFoundException.
            mInkCanvas.DefaultDrawingAttributes.Color = mColorDictionary[mToolbar.CurrentColor].Color;
        }
        
        private void WhiteboardWindow_Closing(object sender, CancelEventArgs e)
        {
            // Closes the owned toolbar along with this window. The null check covers a window
            // closed before Loaded created the toolbar.
            mToolbar?.Close();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Setting IsClosed ends the background sharing loop at its next check.
            AppUIState.getIntance().CloseAnnotationWindow();
            IsClosed = true;
            log.Info("AnnotationWindow closed");
        }

        /// <summary>
        /// 结束发送
        /// </summary>
        private void StopSending()
        {
            // A call index of -1 means there is no active call, so nothing is sent and the case is
            // only logged.
            if (AppUIState.getIntance().CallIndex != -1)
            {
                NemoServiceFactory.getNemoService()?.stopAnnotation(AppUIState.getIntance().CallIndex);
            }
            else
            {
                log.Info("StopSendingContentExecute invalid call index");
            }
        }

        private string GetLineId(string uid, int lineSeq)
        {
            // Builds the per-line key from the sender id and sequence. For example, "u1" and 7
            // give "u1&seq=7".
            return $"{uid}&seq={lineSeq}";
        }

        private void UpdateLineDrawingAttributeDict(string lineId, string definedColorStr, int definedWidth)
        {
            // Builds new attributes from the line's colour string and width without curve fitting,
            // then adds or replaces the entry for the key.
            DrawingAttributes attributes = new DrawingAttributes();
            attributes.Color = ConvertToColor(definedColorStr);
            attributes.Width = definedWidth;
            attributes.Height = definedWidth;
            attributes.FitToCurve = false;
            if (mlineDrawingAttributeDict.ContainsKey(lineId))
            {
                mlineDrawingAttributeDict[lineId] = attributes;
            }
            else
            {
                mlineDrawingAttributeDict.Add(lineId, attributes);
            }
        }

        private void SetResolution(int width, int height)
        {
            // Stores the server-side resolution passed to Reset.
            mWidthFromServer = width;
            mHeightFromServer = height;
        }

        private string CurrentUid => AppUIState.getIntance().UserProfile.id + "@DESK";

        #endregion

        #region Help functions

        /// <summary>
        /// 清除
        /// </summary>
        public void ClearAnnotation()
        {
            // Clears the local strokes and asks the service to clear the shared annotation.
            // Per-line attributes are kept until the all-cleared callback.
            mInkCanvas.Strokes.Clear();
            NemoServiceFactory.getNemoService()?.clearAnnotation();
        }

        private void clearButton_Click(object sender, RoutedEventArgs e)
        {
            ClearAnnotation();
        }

        private string GetStringFromResource(string stringId)
        {
            return Application.Current.FindResource(stringId).ToString();
        }

        private double GetCurrentDPI()
        {
            // Reads the horizontal device scale from the main window's composition target. It
            // falls back to 1 when the main window or its presentation source is missing. At 150%
            // scaling it returns 1.5.
            double dpiX = 1;

            Window window = Application.Current.MainWindow;
            if (window != null)
            {
                PresentationSource source = PresentationSource.FromVisual(window);

                if (source?.CompositionTarget != null)
                {
                    dpiX = source.CompositionTarget.TransformToDevice.M11;
                }
            }

            return dpiX;
        }

        //线上的点与点之间有一个距离，绘制过程中过滤距离太小的点
        private bool IsDistanceMatched(Point srcPoint, Point targetPoint)
        {
            // Returns true when either axis differs by more than 3 units. For example, (10,10)
            // against (12,14) matches because dY is 4, while (10,10) against (12,13) does not.
            bool isMatched = false;
            double disX = srcPoint.X - targetPoint.X;
            double disY = srcPoint.Y - targetPoint.Y;

            if ((disX < -3 || disX > 3) || (disY < -3 || disY > 3))
            {
                isMatched = true;
            }

            return isMatched;
        }

        #region Convert to RGBA string, color, ratio point(server), canvas point(screen)

        private string ConvertToRGBAColorString(System.Windows.Media.Color color)
        {
            // Reverse lookup in the colour table by exact colour. A colour not in the table yields
            // an empty string.
            string outcome = "";
            //查找用户选择的颜色
            bool isFound = false;
            foreach (var item in mColorDictionary)
            {
                if (item.Value.Color == color)
                {
                    outcome = item.Value.RgbaStr;
                    isFound = true;
                    break;
                }
            }

            return outcome;
        }

        //实际上应该只能是#ff f0 ff 等格式
        private Color ConvertToColor(string rgbaStr)
        {
            // Resolves a server colour string to a WPF colour. It first checks the table's
            // strings, then falls back to parsing.
            Color color = new Color();
            bool isFound = false;
            // Removing every '0' reduces strings such as "#0" or "#0000" to "#". Those are treated
            // as the white eraser key. Any other string is matched exactly as received.
            string temp = rgbaStr.Replace("0", "");
            if (temp.Equals("#"))
            {
                temp = "#0";
            }
            else
            {
                temp = rgbaStr;
            }

            // Matching is ordinal and case-sensitive against the table's RGBA strings.
            foreach (var item in mColorDictionary)
            {
                if (item.Value.RgbaStr == temp)
                {
                    color = item.Value.Color;
                    isFound = true;
                    break;
                }
            }

            if (!isFound)
            {
                //RGBA字符串按ARGB解析后重新排列通道
                System.Drawing.Color htmlColor = ColorTranslator.FromHtml(rgbaStr);
                // FromHtml reads eight digits as AARRGGBB, so the channels are rotated. For
                // example, "#11223344" parses as A=11, R=22, G=33, B=44 and becomes alpha 44, red
                // 11, green 22, blue 33.
                color = Color.FromArgb(htmlColor.B, htmlColor.A, htmlColor.R, htmlColor.G);
            }

            return color;
        }

        /// <summary>
        /// Convert current window point to the reference 1000*1000's coordinate
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        private Point ConvertToRatioPoint(Point point)
        {
            // Uses the canvas's set Width and Height. For example, x=960 on a canvas 1920 wide
            // becomes 500.
            return new Point(point.X * 1000 / mInkCanvas.Width, point.Y * 1000 / mInkCanvas.Height);
        }

        private Point ConvertToCanvasPoint(Point point)
        {
            // Maps reference points back using the canvas's rendered ActualWidth and ActualHeight.
            // For example, 500 on a canvas 1280 wide becomes 640.
            return new Point(point.X * mInkCanvas.ActualWidth / 1000, point.Y * mInkCanvas.ActualHeight / 1000);
        }

        private double ConvertToCanvasValue(double width)
        {
            // Scales a reference-unit width by ActualWidth over 1000. For example, 30 on a canvas
            // 1280 wide becomes 38.4 pixels.
            return width * mInkCanvas.ActualWidth / 1000;
        }

        #endregion

        #endregion

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The native handle exists once the window is loaded. It is passed with true to the
            // service's AppSharingIgnoreCoveredWindow.
            var wHelper = new WindowInteropHelper(this);
            NemoServiceFactory.getNemoService()?.AppSharingIgnoreCoveredWindow(wHelper.Handle, true);
        }

        private void AnnotationWindow_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // A maximized window gets a 7-unit border, and any other state gets none.
            if (WindowState == WindowState.Maximized)
            {
                BorderThickness = new Thickness(7);
            }
            else
            {
                BorderThickness = new Thickness(0);
            }
        }

        public void ReStartAnnotation()
        {
            // Clears the start flag, so the next batch sent from mouse move opens a new line with
            // a start call.
            mIsFirstAlreadySend = false;
        }
    }
}
