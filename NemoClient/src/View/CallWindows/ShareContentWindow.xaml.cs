/*
 * Lets the user pick an application window to share, for either a call session or a content-only
 * session, and shows each candidate as a live thumbnail or a fallback image on a paged canvas of
 * twelve cells. The constructor loads the saved annotation setting, binds one of two view models
 * and subscribes to system window create and destroy hooks, whose handlers ask the view model to
 * rebuild its application list and then repage. CheckPreNextPage copies the current page's visible
 * items into the static SelectedHandles collection. HandleRefreshAll then draws rectangles for
 * each item and registers a Desktop Window Manager thumbnail into it. Clicking an item records it
 * as the selected app and a double click starts sharing. Closing the window unregisters the
 * thumbnails and persists the settings.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using UICommons.Base;
using static UICommons.Base.Win32;
using WinXYSDK;
using NemoClient.View.Utils;
using NemoClient.ViewModel;
using NemoClient.Locator;
using VellaLix.Service;
using VellaLix.Utils.Common;
using VellaLix.Service.Types;
using System.Windows.Interop;
using log4net;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using Newtonsoft.Json;

namespace NemoClient.View.CallWindows
{
    /// <summary>
    /// ShareContentWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ShareContentWindow : Window
    {
        /// <summary>
        /// Chooses which view model the window binds to, and which one UpdataApplist and
        /// GiveWindowHandleToViewModel talk to; it is set once in the constructor.
        /// </summary>
        private bool IsContentOnly;
        /// <summary>
        /// Raises WindowCreated and WindowDistroyed for top-level windows on the system; it is
        /// disposed in Window_Closed.
        /// </summary>
        SystemProcessHook systemHook = new SystemProcessHook();
        /// <summary>
        /// Static, so it is shared by every instance of this window; LoadWindows empties it.
        /// </summary>
        public static Dictionary<IntPtr, string> AllHandles = new Dictionary<IntPtr, string>();
        public static readonly int GWL_STYLE = -16;
        /// <summary>
        /// Flag bits for the dwFlags member of DWM_THUMBNAIL_PROPERTIES; each bit tells
        /// DwmUpdateThumbnailProperties which of the matching fields to apply.
        /// </summary>
        public const int DWM_TNP_RECTDESTINATION = 0x00000001;
        public const int DWM_TNP_RECTSOURCE = 0x00000002;
        public const int DWM_TNP_OPACITY = 0x00000004;
        public const int DWM_TNP_VISIBLE = 0x00000008;
        public const int DWM_TNP_SOURCECLIENTAREAONLY = 0x00000010;
        /// <summary>
        /// Window style bits; TARGETWINDOW combines the visible and bordered styles into one mask.
        /// </summary>
        public const UInt64 WS_VISIBLE = 0x10000000L;
        public const UInt64 WS_BORDER = 0x00800000L;
        public const UInt64 TARGETWINDOW = WS_BORDER | WS_VISIBLE;
        /// <summary>
        /// Local copy of the page number, used by CurrentPage when the DataContext is not a view
        /// model.
        /// </summary>
        private int currentPage = 1;
        /// <summary>
        /// Static handle of the window that hosts the DWM thumbnails; it is refreshed on load, in
        /// canvas_Loaded and before each redraw, because thumbnails are registered against it.
        /// </summary>
        public static IntPtr Handle;
        public const uint WM_KEYDOWN = 0x100;
        public const int VK_F5 = 116;
        /// <summary>
        /// Outer rectangle of each cell on the current page, in item Id order, so
        /// lstParentRectangle[win.Id] finds an item's rectangle as long as Ids are 0-based and
        /// consecutive.
        /// </summary>
        List<Rectangle> lstParentRectangle = new List<Rectangle>();
        /// <summary>
        /// Inner hover rectangle of each cell, added in the same order as lstParentRectangle.
        /// </summary>
        List<Rectangle> lstHoverRectangle = new List<Rectangle>();

        private static ILog log = LogManager.GetLogger(typeof(ShareContentWindow).Name);
        /// <summary>
        /// Pass true to bind to the content-only view model instead of the call session view model.
        /// </summary>
        public ShareContentWindow(bool mIsContentOnly = false)
        {
            InitializeComponent();
            string annotateString = NemoServiceFactory.getNemoService()?.getDbAnnotateInfo();
            DbAnnotateInfo annotateInfo = (DbAnnotateInfo)JsonUtil.toObject(annotateString, typeof(DbAnnotateInfo));
            log.Info("ShareContentWindow:annotateInfo"+ annotateString);
            // When the service is missing, or returns nothing that parses, annotation by others
            // defaults to allowed.
            if (annotateInfo ==null)
            {
                annotateInfo = new DbAnnotateInfo()
                {
                    ForbidOthersAnnotate = false,
                };
            }               
          
            // The stored value is written into AppUIState before the checkboxes read it, so the
            // forbid-annotate box shows the persisted setting.
            AppUIState.getIntance().ForbidOthersAnnotateEnable = annotateInfo.ForbidOthersAnnotate;
            cbShareAudio.IsChecked = AppUIState.getIntance().EnableContentAudio;
            cbForbidOtherAnnotate.IsChecked = AppUIState.getIntance().ForbidOthersAnnotateEnable;
            cbHideMiniWindow.IsChecked = AppUIState.getIntance().mLocalSetting.hideMiniWindowInSharing;
            IsContentOnly = mIsContentOnly;
            // The two view models share the CommonViewModel base, which the paging and selection
            // code casts to.
            if (IsContentOnly)
            {
                this.DataContext = ViewModelLocator.Instance.ContentRecvVM;
            }
            else
            {
                this.DataContext = ViewModelLocator.Instance.CallSessionVM;
            }
            // Hook events may arrive at any time while the window is open; both handlers refresh
            // the list and repage.
            systemHook.WindowCreated += WindowRefeashed;
            systemHook.WindowDistroyed += WindowClosed;  
            // Subscribed after DataContext is assigned above, so that first assignment does not
            // raise it; Window_Loaded passes the handle on for the initial binding.
            this.DataContextChanged += ShareContentWindow_DataContextChanged;

            // At this point the window has no HWND yet, so Handle is IntPtr.Zero; it is assigned
            // again once the window is loaded.
            InitThumbnail();
        }     

        public string ParentWin { get; set; }
        private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            // DragMove is only valid while the left button is down, hence the check.
            if (e.LeftButton == MouseButtonState.Pressed) { DragMove(); }
        }
        private void BtnMainClose_Click(object sender, RoutedEventArgs e)
        {
            // Closing goes through AppUIState rather than calling Close directly.
            AppUIState.getIntance().CloseShareContentWindow();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
        }

        private void cbShareAudio_Click(object sender, RoutedEventArgs e)
        {
            // Stores the checkbox state where the sharing code reads it; the constructor restores
            // it from the same property.
            AppUIState.getIntance().EnableContentAudio = cbShareAudio.IsChecked.Value;
        }

        /// <summary>
        /// Either view model can be bound, so the matching one receives the share request.
        /// </summary>
        private void HandleListBoxItem_MouseDoubleClick(object sender, RoutedEventArgs e)
        {
            if (DataContext is CallSessionViewModel)
            {
                (DataContext as CallSessionViewModel).Action_SelectAppToShare();
            }
            if (DataContext is ContentOnlyViewModel)
            {
                (DataContext as ContentOnlyViewModel).Action_SelectAppToShare();
            }
        }
        /// <summary>
        /// Preselects the app that is already being shared while a dual stream is running;
        /// otherwise index 0 is selected.
        /// </summary>
        private void ListBox_Loaded(object sender, RoutedEventArgs e)
        {
            var listBox = sender as ListBox;
            if (listBox != null)
            {
                if (listBox.ItemsSource != null)
                {
                    var index = 0;
                    var selectedItem = AppUIState.getIntance().ShareAppSelectedItem;
                    // Items are matched on both AppName and ProcessId, since several windows may
                    // share a name. If none matches, the loop runs to the end and index equals the
                    // item count.
                    if (AppUIState.getIntance().mDualStreamState == DualStreamStateManaged.DualStreamStart && selectedItem != null)
                    {
                        foreach (AppInfoManagedWrapped item in listBox.ItemsSource)
                        {
                            if (item.AppName == selectedItem.AppName && item.ProcessId == selectedItem.ProcessId)
                            {
                                break;
                            }
                            index++;
                        }
                    }
                    listBox.SelectedIndex = index;

                    var lsit = listBox.ItemsSource as ObservableCollection<AppInfoManagedWrapped>;
                    // RefreashWindow is called with the list box's items as an
                    // ObservableCollection, or null when the source is another collection type.
                    RefreashWindow(lsit);
                }               
            }
            (ListofApp.ItemsSource as INotifyCollectionChanged).CollectionChanged += new NotifyCollectionChangedEventHandler(List1CollectionChanged);
        }
        public void List1CollectionChanged(Object sender, NotifyCollectionChangedEventArgs e)
        {
        }
       
        private void RefreashWindow(ObservableCollection<AppInfoManagedWrapped> box)
        {
        }

        
        private void StartUpdataApplistTimer()
        {
        }
        /// <summary>
        /// Its signature matches a Timer Elapsed handler, but the hook handlers here call it
        /// directly with null arguments. It asks the active view model to rebuild AppList, the list
        /// that paging reads from.
        /// </summary>
        private void UpdataApplist(object sender, ElapsedEventArgs e)
        {
            if (IsContentOnly)
            {
                ContentOnlyViewModel vm = ViewModelLocator.Instance.ContentRecvVM;
                if (vm != null)
                {
                    vm.DetermineApplist();
                }
            }
            else
            {
                CallSessionViewModel cbmodel = ViewModelLocator.Instance.CallSessionVM;
                if (cbmodel != null)
                {
                    cbmodel.DetermineApplist();
                }
            }
        }

        /// <summary>
        /// Teardown: stop the system hook, unhook UpdateConf, then persist settings.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            // Disposing the hook first stops WindowCreated and WindowDistroyed from reaching a
            // closed window.
            systemHook.Dispose();
            CommonViewModel viewmodel = this.DataContext as CommonViewModel;
            if (viewmodel != null)
            {
                // Matches the subscription made in canvas_Loaded.
                viewmodel.UpdateConf -= RefreashAppPermit;
            }
            // Saves the forbid-annotate flag as JSON through the service, the same store the
            // constructor reads from.
            DbAnnotateInfo annotateInfo = new DbAnnotateInfo();
            annotateInfo.ForbidOthersAnnotate = AppUIState.getIntance().ForbidOthersAnnotateEnable;
            string annotateString = JsonUtil.toJson(annotateInfo);
            NemoServiceFactory.getNemoService()?.dbUpdateAnnotateInfo(annotateString);
            //写入本地配置文件
            StringDbManager.GetInstance().UpdateLocalSetting();
        }
        /// <summary>
        /// Runs when the hook reports a new window. The list is rebuilt and the thumbnails repaged.
        /// </summary>
        private void WindowRefeashed(object sender, WindowEventArg e)
        {
            log.Info(string.Format("Handle:{0},WindowTitle:{1},ExeName:{2},Operating:Create", e.WindowHandle, e.WindowTitle,
                           e.ExeName));
            string title = e.WindowTitle;
            // The title is matched case-insensitively, for example "Document1 - Word".
            if (title.ToLower().Contains("word"))
            {
                // 新建 Word 文档到窗口被刷新 会有一段时间延迟，为了能获取到窗口，必须延迟获取 窗口列表
                DispatcherTimer timer = new DispatcherTimer();
                timer.Interval = TimeSpan.FromSeconds(2);
                timer.Start();
                // One-shot: the tick stops its own timer before refreshing, so the refresh runs
                // once, about two seconds later. CheckPreNextPage below still runs right away, on
                // the list as it is before that delayed refresh.
                timer.Tick += (object s, EventArgs args) =>
                {
                    timer.Stop();
                    UpdataApplist(null, null);
                };
            }
            else
            {
                UpdataApplist(null, null);
            }
            // Repages so that the thumbnails follow any change in AppList.
            CheckPreNextPage();
           
        }

        /// <summary>
        /// Runs when the hook reports a destroyed window; only windows from other executables than
        /// the one named below trigger a refresh.
        /// </summary>
        private void WindowClosed(object sender, WindowEventArg e)
        {
            bool isXYSoft = e.ExeName.Contains("TorreRaClient.exe");
            if (isXYSoft)
            {
            }
            else
            {
                //刷新列表
                log.Info(string.Format("window handle:{0}, WindowTitle:{1},ExeName:{2},Operating:Close", e.WindowHandle, e.WindowTitle, e.ExeName));
                UpdataApplist(null, null);
                // The list may have shrunk, for example from 3 pages to 2 while page 3 was
                // showing, so the page is clamped to the new last page before repaging.
                if (CurrentPage > PageCount)
                {
                    CurrentPage = PageCount;
                }
                CheckPreNextPage();
            }
        }

        /// <summary>
        /// 遍历窗口列表，去掉不需要的窗口
        /// </summary>
        private void FilteSomeApp()
        {
            // Walks the collection backwards so that removing an item does not shift the indexes
            // still to be visited.
            if (ListofApp.ItemsSource != null)
            {
                ObservableCollection<AppInfoManagedWrapped> hasWindowsBox = ListofApp.ItemsSource as ObservableCollection<AppInfoManagedWrapped>;
                // Removes entries whose window class or title contains the given substrings; the
                // title test ignores case.
                for (int i = hasWindowsBox.Count - 1; i >= 0; i--)
                {
                    AppInfoManagedWrapped win = hasWindowsBox[i];
                    StringBuilder className = new StringBuilder(256);
                    UICommons.Base.Win32.GetClassName(win.HAppMainWnd, className, className.Capacity);
                    int length = UICommons.Base.Win32.GetWindowTextLength(win.HAppMainWnd);
                    // Sized to the text length plus one for the terminating null that
                    // GetWindowText writes.
                    StringBuilder winText = new StringBuilder(length + 1);
                    UICommons.Base.Win32.GetWindowText(win.HAppMainWnd, winText, winText.Capacity);
                    if (className.ToString().Contains("ApplicationFrameWindow") || winText.ToString().ToLower().Contains("speedball"))
                    {
                        hasWindowsBox.Remove(hasWindowsBox[i]);
                    }
                }
            }
        }        

        /// <summary>
        /// Shows the list, hands the now-existing HWND to the view model and records it as the
        /// thumbnail host.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            SwitchEnableState(true);
            GiveWindowHandleToViewModel();
            // The handle now exists, so thumbnails registered after this point attach to this
            // window.
            Handle = new WindowInteropHelper(this).Handle;
        }

        private void ShareContentWindow_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            GiveWindowHandleToViewModel();
        }

        /// <summary>
        /// Passes the window's HWND to the bound view model. It does nothing until the window has a
        /// handle, or while the DataContext is not the view model type that IsContentOnly selects.
        /// </summary>
        private void GiveWindowHandleToViewModel()
        {
            IntPtr hwnd = GetWindowHandle();
            // Before the window is shown, WindowInteropHelper returns a zero handle, so the call
            // is deferred to Window_Loaded.
            if (hwnd == IntPtr.Zero)
                return;
            CommonViewModel mViewModel = null;
            if (IsContentOnly)
            {
                mViewModel = this.DataContext as ContentOnlyViewModel;
            }
            else
            {
                mViewModel = this.DataContext as CallSessionViewModel;
            }
            if (mViewModel == null)
                return;

            mViewModel.OnWindowHandleAvailable(hwnd);
        }

        /// <summary>
        /// Resolves the containing window, which here is this window itself, and returns its HWND,
        /// or IntPtr.Zero if there is no window.
        /// </summary>
        IntPtr GetWindowHandle()
        {
            Window window = Window.GetWindow(this);

            if (window == null)
                return IntPtr.Zero;

            return new WindowInteropHelper(window).Handle;
        }

        /// <summary>
        /// true enables the share controls and shows the app list; false disables them, greys the
        /// start button and shows the tip grid. Only one of the two grids is left visible.
        /// </summary>
        public void SwitchEnableState(bool isEnable)
        {
            // Nothing changes while the window is hidden.
            if (this.Visibility == System.Windows.Visibility.Visible)
            {
                gridList.Visibility = Visibility.Collapsed;
                gridTip.Visibility = Visibility.Collapsed;
                if (isEnable)
                {
                    //界面渲染
                    cbShareAudio.IsEnabled = true;
                    btnShareStart.IsEnabled = true;
                    cbForbidOtherAnnotate.IsEnabled = true;
                    Border border = btnShareStart.Template.FindName("border", btnShareStart) as Border;
                    if (border != null)
                    {
                        border.Background = this.FindResource("loginButtonBG") as SolidColorBrush;
                    }
                    tbUseVoiceTip.Opacity = 0.5;
                    gridList.Visibility = Visibility.Visible;
                }
                else
                {
                    //界面渲染
                    cbShareAudio.IsEnabled = false;
                    btnShareStart.IsEnabled = false;
                    cbForbidOtherAnnotate.IsEnabled = false;
                    Border border = btnShareStart.Template.FindName("border", btnShareStart) as Border;
                    if (border != null)
                    {
                        border.Background = this.FindResource("disableButtonBG") as SolidColorBrush;
                    }
                    tbUseVoiceTip.Opacity = 0.3;
                    gridTip.Visibility = Visibility.Visible;
                }
            }
        }

        #region "Thumbnail&PageButton UI Part implementation"

        /// <summary>
        /// Static list of the items on the current page, at most 12, each with its DWM thumbnail
        /// handle. It is cleared and refilled by CheckPreNextPage.
        /// </summary>
        public static ObservableCollection<ListItemTemplate> SelectedHandles { get; set; }
     
        #region "page Thumbnail&PageButton UI Part"

        /// <summary>
        /// First full build of the thumbnail page once the canvas exists: paging, drawing and
        /// restoring the selection highlight, in that order.
        /// </summary>
        private void canvas_Loaded(object sender, RoutedEventArgs e)
        {
            Handle = new WindowInteropHelper(this).Handle;
            gridList.Visibility = Visibility.Collapsed;
            CommonViewModel viewmodel = this.DataContext as CommonViewModel;
            if (viewmodel != null)
            {
                InitPageItems();
                HandleRefreshAll();
                SetSelectRect();
                // From here on, view model configuration updates trigger RefreashAppPermit;
                // Window_Closed removes this handler.
                viewmodel.UpdateConf += RefreashAppPermit;
            }
        }

        /// <summary>
        /// Handler for the view model's UpdateConf event. It rebuilds the thumbnail state in the
        /// same order canvas_Loaded uses.
        /// </summary>
        public void RefreashAppPermit()
        {
            if (this.DataContext is CommonViewModel)
            {
                ////更新桌面可选应用程序列表   
                InitThumbnail();

                InitPageItems();
                HandleRefreshAll();
                SetSelectRect();
            }
        }

        /// <summary>
        /// Refreshes Handle, empties AllHandles, creates SelectedHandles if needed and trims it to
        /// twelve items, then collapses the list grid.
        /// </summary>
        private void InitThumbnail()
        {    
            // Called from the constructor too, where no HWND exists yet and this yields
            // IntPtr.Zero.
            Handle = new WindowInteropHelper(this).Handle;
            LoadWindows();
            ReloadBoxes();
            gridList.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Builds the 12 cell rectangles from the border's current size: the area is split four
        /// ways, each part three ways, and the result is sorted, giving one cell per item Id from 0
        /// to 11.
        /// </summary>
        private List<RectThumbnail> CreatePreset(int i)
        {
            int x = 28;
            int y = 32;
            int width = (int)borderThumb.ActualWidth - 28;
            int height = (int)borderThumb.ActualHeight + 32;
            List<RectThumbnail> result = new List<RectThumbnail>();
            RectThumbnail source = new RectThumbnail(x, y, width, height);
            // ActualWidth and ActualHeight are 0 before layout, so the cells are only meaningful
            // after borderThumb has been measured.
            result = RectUtils.SortRects(RectUtils.SplitVertically(RectUtils.SplitHorizontaly(source.AsList(), 4), 3));
            return result;
        }
       /// <summary>
       /// Static, so clearing affects every instance of the window.
       /// </summary>
       public static void LoadWindows()
        {
            AllHandles.Clear();
        }

        /// <summary>
        /// Creates the shared collection on first use and drops items beyond 12, unregistering the
        /// DWM thumbnail of each item it removes.
        /// </summary>
        private void ReloadBoxes()
        {
            var amount = 12;
            if (SelectedHandles==null)
                SelectedHandles=new ObservableCollection<ListItemTemplate>();
            // Trims from the end, so the first 12 items keep their positions.
            while (amount < SelectedHandles.Count)
            {
                IntPtr lastHandle = SelectedHandles[SelectedHandles.Count - 1].ThumbnailHandle;
                IntPtr? szm = SelectedHandles?[SelectedHandles.Count - 1].ThumbnailHandle;
                if (szm != IntPtr.Zero)
                    DwmUnregisterThumbnail(lastHandle);
                SelectedHandles.RemoveAt(SelectedHandles.Count - 1);
            }
        }
        /// <summary>
        /// Counts the AppList entries whose IsVisible is not "hide" and rounds up to whole pages of
        /// 12; for example, 25 visible apps give 25/12 ≈ 2.08, so 3 pages, and 0 apps give 0 pages.
        /// </summary>
        public int PageCount
        {
            get
            {
                CommonViewModel viewmodel = (this.DataContext as CommonViewModel);
                int pagecount = 0;
                // Multiplying by 1.0 forces floating-point division, so Math.Ceiling can round up.
                double PageDouble = (viewmodel.AppList.Count(r => !(r.IsVisible == "hide")) * 1.0 / 12.0);
                pagecount = Convert.ToInt32(Math.Ceiling(PageDouble));              
                return pagecount;
            }          
        }
        /// <summary>
        /// The page number is stored in the view model so that it survives redraws. Values of zero
        /// or below become 1 when there are pages, or 0 when there are none.
        /// </summary>
        public int CurrentPage
        {
            get
            {
                CommonViewModel viewmodel = (CommonViewModel)this.DataContext;
              
                if (viewmodel != null)
                {
                    currentPage = viewmodel.CurrentPage;
                    // Corrects a non-positive stored page on read and writes the corrected value
                    // back to the view model.
                    if (currentPage <= 0)
                    {
                        if (PageCount > 0)
                            currentPage = 1;
                        else
                            currentPage = 0;
                        viewmodel.CurrentPage = currentPage;
                    }

                    return currentPage;
                }
                else
                {
                    log.Info("Thumbnail: The viewmodel is null get CurrentPage");
                    return currentPage;
                }
            }
            set
            {
                // For example, PreviousClick on page 1 sets 0, which is stored as 1 if any page
                // exists.
                if (value <= 0)
                {
                    if (PageCount != 0)
                        currentPage = 1;
                    else
                        currentPage = 0;
                }
                else
                {
                    currentPage = value;
                }
                CommonViewModel viewmodel = (CommonViewModel)this.DataContext;
                if (viewmodel != null)
                {
                    viewmodel.CurrentPage = currentPage;
                }
                else
                {
                    log.Info("Thumbnail: The viewmodel is null set currentPage");
                }
            }
        }
        /// <summary>
        /// Updates the page buttons and drops the current DWM registrations; CheckPreNextPage then
        /// rebuilds SelectedHandles and redraws.
        /// </summary>
        public void InitPageItems()
        {
            CheckBtnEnable();
            foreach(ListItemTemplate lit in SelectedHandles)
            {
                DwmUnregisterThumbnail(lit.ThumbnailHandle);
            }
            CheckPreNextPage();        
        }
        /// <summary>
        /// Restores the highlight after a redraw: it finds the first cell bound to the view model's
        /// selected app and gives it the ThumbSelect stroke.
        /// </summary>
        private void SetSelectRect()
        {
            CommonViewModel viewmodel = (CommonViewModel)this.DataContext;
            if (viewmodel != null)
            {
                if (viewmodel.ShareAppSelectedItem != null)
                {
                    foreach (object uiElement in canvas.Children)
                    {
                        if (uiElement is Rectangle)
                        {
                            Rectangle rt = uiElement as Rectangle;
                            AppInfoManagedWrapped curItem = rt.DataContext as AppInfoManagedWrapped;
                            if (curItem != null)
                            {
                                // A cell matches only if app name, main window handle and process
                                // id all agree, so two windows of the same program are told apart.
                                if (curItem.AppName == viewmodel.ShareAppSelectedItem.AppName &&
                                    curItem.HAppMainWnd == viewmodel.ShareAppSelectedItem.HAppMainWnd && curItem.ProcessId == viewmodel.ShareAppSelectedItem.ProcessId)
                                {
                                    rt.Stroke = this.FindResource("ThumbSelect") as SolidColorBrush;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Returns the horizontal DPI of the screen over 96; for example, 144 DPI gives 1.5. It is
        /// used to turn canvas units into the device pixels that DWM expects.
        /// </summary>
        public double GetSystemScale()
        {
            double scale = 1;
            using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
            {
                // Graphics.FromHwnd(IntPtr.Zero) gives a desktop-wide graphics context, so this is
                // the system DPI, not a per-monitor value.
                scale = graphics.DpiX / 96;
            }
            return scale;
        }
        /// <summary>
        /// Redraws the canvas for SelectedHandles. Each item gets an outer rectangle, an inner
        /// hover rectangle and a name label at its preset cell, and then either a live DWM
        /// thumbnail or a static image.
        /// </summary>
        private void HandleRefreshAll()
        {
            Handle = new WindowInteropHelper(this).Handle;
            #region "CreatePresetOriginal"
            // Cell positions are indexed by item Id, so every Id in SelectedHandles must be
            // between 0 and 11.
            List<RectThumbnail> list = CreatePreset(12);
            double scale= GetSystemScale();
            List<RectThumbnail> fpreset = list.Select(x => x.Scale(scale).MakeSmaller(0)).ToList();
            #endregion

            #region "Update canvas"
            // The canvas and both rectangle lists are rebuilt from scratch, so no rectangles or
            // handlers from the previous page remain.
            canvas.Children.Clear();
            lstParentRectangle.Clear();
            lstHoverRectangle.Clear();
            lstParentRectangle = new List<Rectangle>();
            log.Info(string.Format("HandleRefreshAll SelectedHandles count:{0}",SelectedHandles.Count));
            foreach (ListItemTemplate win in SelectedHandles)
            {
                // Outer 200x135 cell. Its Tag holds the item Id that the hover and fallback
                // handlers look up, and its DataContext is the app that a click selects.
                Rectangle rect = new Rectangle();             
                rect.Width = 200;
                rect.Height = 135;
                rect.Stroke = Brushes.White;
                rect.StrokeThickness = 3;
                // The Id is boxed here and compared through ToString in the mouse handlers, for
                // example 3 becomes "3".
                rect.Tag = win.Id;
                rect.IsHitTestVisible = true;
                rect.Fill = Brushes.White;
                rect.DataContext = win.selectedAppinfo;             
                rect.MouseDown += SelectToShareWindow;
                rect.AddHandler(MouseEnterEvent, new MouseEventHandler(handleMouseEnter), true);
                rect.AddHandler(MouseLeaveEvent, new MouseEventHandler(handleMouseLeave), true);

                canvas.Children.Add(rect);
                Canvas.SetTop(rect, list[win.Id].Top);
                Canvas.SetLeft(rect, list[win.Id].Left);
                lstParentRectangle.Add(rect);
                #region "leave state rectangle"
                // Inner 184x119 rectangle, inset 8 on each side. It has no DataContext, so clicks
                // on it are resolved through its name.
                Rectangle hoverRect = new Rectangle();
                hoverRect.Width = 184;
                hoverRect.Height = 119;
                hoverRect.IsHitTestVisible = true;
                hoverRect.Fill = Brushes.White;
                // For example, Id 3 gives "HoverRect3"; the handlers strip the prefix to recover
                // "3".
                hoverRect.Name = "HoverRect" + win.Id.ToString();
                hoverRect.MouseDown += SelectToShareWindow;
                hoverRect.DataContext = null;
                hoverRect.AddHandler(MouseEnterEvent, new MouseEventHandler(handleMouseEnterWhite), true);
                hoverRect.AddHandler(MouseLeaveEvent, new MouseEventHandler(handleMouseLeaveWhite), true);

                canvas.Children.Add(hoverRect);
                Canvas.SetTop(hoverRect, list[win.Id].Top + 8);
                Canvas.SetLeft(hoverRect, list[win.Id].Left + 8);
                lstHoverRectangle.Add(hoverRect);
              


                TextBlock tbname = new TextBlock();
                tbname.Text = win.WindowName;        
                tbname.TextWrapping = TextWrapping.Wrap;
                tbname.FontSize = 12;
                tbname.Opacity = 0.8; 
                tbname.Foreground = this.FindResource("AppnameBrush") as SolidColorBrush;            
                tbname.HorizontalAlignment = HorizontalAlignment.Center;
                tbname.VerticalAlignment = VerticalAlignment.Center;
                tbname.TextTrimming = TextTrimming.CharacterEllipsis;
                tbname.TextAlignment = TextAlignment.Center;
                tbname.MaxHeight = 18;
                tbname.Width = 160;
              

                double top = Canvas.GetTop(rect);
                double left = Canvas.GetLeft(rect);
                double width = tbname.Width;
                // Centres the label under the 200-wide cell: with a 160-wide label the offset is
                // 100 - 80 = 20, and it sits 139 below the cell's top.
                double margin = left +(100- width / 2);
                
                canvas.Children.Add(tbname);

                Canvas.SetLeft(tbname, margin);
                Canvas.SetTop(tbname, top + 125 + 14);

                #endregion " leave state rectangle"

                // Releases any earlier registration, so each item holds at most one DWM thumbnail.
                if (win.ThumbnailHandle != IntPtr.Zero)
                    DwmUnregisterThumbnail(win.ThumbnailHandle);
                // Without a window handle there is nothing to register, so the item's stored
                // Thumbnail image is shown with a border.
                if (win.Handle == IntPtr.Zero)
                {
                    SetThumbnailZeroHandle(rect, win, list, false);
                    continue;
                }
                IntPtr hThumb;
                // Returns 0 (S_OK) on success. The thumbnail draws into this window's client area
                // in device pixels, on top of the WPF content.
                var i1 = DwmRegisterThumbnail(Handle, win.Handle, out hThumb);
               
                win.ThumbnailHandle = hThumb;
                if (i1 == 0)
                {
                    PSIZE psize;
                    var j1 = DwmQueryThumbnailSourceSize(win.ThumbnailHandle, out psize);
                    if (j1 == 0)
                    {                    
                        RectThumbnail thumbSize = new RectThumbnail();
                        // A zero source dimension would make the aspect ratios below divide by
                        // zero, so the item is logged and skipped without setting any destination
                        // properties.
                        if (psize.x == 0 || psize.y == 0)
                        {
                            log.Error("After DwmQueryThumbnailSourceSize the value size.x or size.y is zero");
                            continue;
                        }

                        // Destination rectangle in device pixels: the cell's canvas position, with
                        // 32 added to vertical values, scaled by DPI and inset by 15. At scale 1
                        // with a cell at (28, 32) this gives left 43, top 79, right 213 and bottom
                        // 184, a 170x105 area.
                        thumbSize.Top = (int)((list[win.Id].Top + 32) * scale) + 15;
                        thumbSize.Left = (int)(Canvas.GetLeft(lstParentRectangle[win.Id]) * scale) + 15;
                        thumbSize.Bottom = (int)((Canvas.GetTop(lstParentRectangle[win.Id]) + 135 + 32) * scale) - 15;
                        thumbSize.Right = (int)((Canvas.GetLeft(lstParentRectangle[win.Id]) + 200) * scale) - 15;

                        int destinationWidth = thumbSize.Right - thumbSize.Left;
                        int destinationHeight = thumbSize.Bottom - thumbSize.Top;

                        double sorceRadio = psize.x / (double)psize.y;
                        double desRadio = destinationWidth / (double)destinationHeight;
                        double destinationWidthFinal = psize.x * (destinationHeight / (double)psize.y);
                        double destinationHeightFinal = psize.y * (destinationWidth / (double)psize.x);
                        // Fits the source into the destination while keeping its aspect ratio. A
                        // 1920x1080 source (1.78) in 170x105 (1.62) is wider, so its height
                        // becomes 170*1080/1920 = 95 by integer division and 5 is trimmed from the
                        // top and from the bottom.
                        if (sorceRadio > desRadio)
                        {
                            int NewVideoHeight = destinationWidth * psize.y / psize.x;
                            int VerticalOffset = (destinationHeight - NewVideoHeight) / 2;

                            thumbSize.Top = thumbSize.Top + VerticalOffset;
                            thumbSize.Bottom = thumbSize.Bottom - VerticalOffset;

                        }
                        else
                        {
                            // For a relatively taller source the width is reduced instead and
                            // centred. For example, 1080x1920 in 170x105 gives 1080*105/1920 = 59,
                            // so 55 is trimmed from the left and 55 from the right.
                            int NewVideoWidth = psize.x * destinationHeight / psize.y;
                            int HorizontalOffset = (destinationWidth - NewVideoWidth) / 2;
                            thumbSize.Left = thumbSize.Left + HorizontalOffset;
                            thumbSize.Right = thumbSize.Right - HorizontalOffset;
                        }

                        DWM_THUMBNAIL_PROPERTIES pro = new DWM_THUMBNAIL_PROPERTIES();
                        // Applies the destination, opacity, visibility and client-area-only
                        // fields. fSourceClientAreaOnly is false, so the whole source window,
                        // frame included, is shown.
                        pro.dwFlags = DWM_TNP_RECTDESTINATION | DWM_TNP_OPACITY | DWM_TNP_VISIBLE | DWM_TNP_SOURCECLIENTAREAONLY;
                        pro.fSourceClientAreaOnly = false;
                        pro.fVisible = true;
                        pro.opacity = 255;
                        pro.rcDestination = thumbSize;
                        DwmUpdateThumbnailProperties(win.ThumbnailHandle, ref pro);

                    }
                    else
                    {
                        log.Error(string.Format("DwmQueryThumbnailSourceSize return error code:{0}", j1));
                        SetThumbnailZeroHandle(rect, win, list, true);
                    }
                }
            }
            #endregion
        }
        /// <summary>
        /// Fallback visual for an item without a live thumbnail: a 180x105 rectangle filled with
        /// the item's stored Thumbnail image, whose Tag carries the Id plus "ThumbnailTag" for the
        /// mouse handlers.
        /// </summary>
        private void SetThumbnailZeroHandle(Rectangle rect, ListItemTemplate win, List<RectThumbnail> preset, bool zeroThickness = false)
        {
            Rectangle nothumb = new Rectangle();
            nothumb.Width = 180;
            nothumb.Height = 105;
            nothumb.Stroke = Brushes.White;
            nothumb.IsHitTestVisible = true;
            // zeroThickness is true when the DWM size query failed, which gives no border and an
            // unstretched image. It is false when the item has no window handle, which gives a
            // 3-wide border and a stretched image.
            nothumb.StrokeThickness = zeroThickness ? 0 : 3;
            ImageBrush brush = new ImageBrush();
            brush.ImageSource = win.Thumbnail;
            brush.Stretch = zeroThickness? Stretch.None: Stretch.Fill;
            nothumb.Fill = brush;
            rect.DataContext = win.selectedAppinfo;
            nothumb.MouseDown += SelectToShareWindow;
            nothumb.AddHandler(MouseEnterEvent, new MouseEventHandler(handleMouseEnter), true);
            nothumb.AddHandler(MouseLeaveEvent, new MouseEventHandler(handleMouseLeave), true);
            nothumb.Tag = win.Id.ToString()+ "ThumbnailTag";
            
            // The top offset is scaled by the system DPI but the left offset is not, so at 1.5
            // scale the image sits 15 below the cell top and 10 right of its left edge.
            Canvas.SetTop(nothumb, preset[win.Id].Top + 10 * GetSystemScale());
            Canvas.SetLeft(nothumb, preset[win.Id].Left + 10);
            canvas.Children.Add(nothumb);
        }

        #region " the mouse event of the leave state rubber edge"
        /// <summary>
        /// Restores the white fill of the outer cell whose Id is in this hover rectangle's name.
        /// </summary>
        private void handleMouseLeaveWhite(object sender, MouseEventArgs e)
        {
            Rectangle parentRectangle = sender as Rectangle;
            if (!string.IsNullOrEmpty(parentRectangle.Name))
            {
                string tagString = parentRectangle.Name.Replace("HoverRect", "");
                Rectangle targetRect = lstParentRectangle.Where(r => r.Tag.ToString() == tagString).FirstOrDefault();
                if (targetRect != null)
                {
                    targetRect.Fill = new SolidColorBrush(Colors.White);
                }
            }
        }

       

        /// <summary>
        /// Highlights the outer cell that owns this hover rectangle with the ThumbMouseon brush.
        /// </summary>
        private void handleMouseEnterWhite(object sender, MouseEventArgs e)
        {
            Rectangle childRectangle = sender as Rectangle;
            if (!string.IsNullOrEmpty(childRectangle.Name))
            {
                string nameNumber = childRectangle.Name.Replace("HoverRect", "");
                Rectangle parentRectangle = lstParentRectangle.Where(r => r.Tag.ToString() == nameNumber).FirstOrDefault();
                if (parentRectangle != null)
                {
                    parentRectangle.Fill = this.FindResource("ThumbMouseon") as SolidColorBrush;
                }
            }
        }
        #endregion

        #region "the mouse events of per thumbnail image except not get thumbnail image app"

        private void ThumbnailZero(Rectangle rect, ListItemTemplate win, List<RectThumbnail> preset, bool zeroThickness = false)
        {
            Rectangle nothumb = new Rectangle();
            nothumb.Width = 180;
            nothumb.Height = 105;
            nothumb.Stroke = Brushes.White;
            nothumb.IsHitTestVisible = true;
            nothumb.StrokeThickness = zeroThickness?0:3;
            ImageBrush brush = new ImageBrush();
            brush.ImageSource = win.Thumbnail;
            brush.Stretch = zeroThickness? Stretch.None : Stretch.Fill;
            nothumb.Fill = brush;
            rect.DataContext = win.selectedAppinfo;
            nothumb.MouseDown += SelectToShareWindow;
            nothumb.AddHandler(MouseEnterEvent, new MouseEventHandler(handleMouseEnter), true);
            nothumb.AddHandler(MouseLeaveEvent, new MouseEventHandler(handleMouseLeave), true);
            nothumb.Tag = win.Id.ToString() + "Notchange";
            canvas.Children.Add(nothumb);
            Canvas.SetTop(nothumb, preset[win.Id].Top + 10);
            Canvas.SetLeft(nothumb, preset[win.Id].Left + 10);          
        }




        /// <summary>
        /// Returns the matching outer cell to white. Senders are told apart by their Tag: fallback
        /// images carry "{Id}ThumbnailTag", hover rectangles a "HoverRect{Id}" name, and outer
        /// cells neither.
        /// </summary>
        private void handleMouseLeave(object sender, MouseEventArgs e)
        {        
            Rectangle childRectangle = sender as Rectangle;
            string tagString = childRectangle.Tag.ToString();
            if (tagString.Contains("ThumbnailTag"))
            {
                // index > 0 requires a non-empty Id before the suffix; for example,
                // "3ThumbnailTag" gives "3".
                int index = tagString.LastIndexOf("ThumbnailTag");
                if (index > 0)
                {
                    string winID = tagString.Substring(0, index);
                    Rectangle targetRect = lstParentRectangle.Where(r => r.Tag.ToString() == winID).FirstOrDefault();
                    if (targetRect != null)
                    {
                        targetRect.Fill = new SolidColorBrush(Colors.White);
                    }
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(childRectangle.Name))
                {
                    string nameNumber = childRectangle.Name.Replace("HoverRect", "");
                    Rectangle parentRectangle = lstParentRectangle.Where(r => r.Tag.ToString() == nameNumber).FirstOrDefault();
                    if (parentRectangle != null)
                    {
                        parentRectangle.Fill = new SolidColorBrush(Colors.White);
                    }
                }
                else
                {
                    childRectangle.Fill = new SolidColorBrush(Colors.White);
                }

            }
        }

        /// <summary>
        /// Mirror of handleMouseLeave: it resolves the owning outer cell the same way and fills it
        /// with ThumbMouseon.
        /// </summary>
        private void handleMouseEnter(object sender, MouseEventArgs e)
        {         
            Rectangle childRectangle = sender as Rectangle;
            string tagString = childRectangle.Tag.ToString();
            if (tagString.Contains("ThumbnailTag"))
            {
                int index = tagString.LastIndexOf("ThumbnailTag");
                if (index > 0)
                {
                    string winID = tagString.Substring(0, index);
                    Rectangle targetRect = lstParentRectangle.Where(r => r.Tag.ToString() == winID).FirstOrDefault();
                    if (targetRect != null)
                    {
                        targetRect.Fill = this.FindResource("ThumbMouseon") as SolidColorBrush;
                    }
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(childRectangle.Name))
                {
                    string nameNumber = childRectangle.Name.Replace("HoverRect", "");
                    Rectangle parentRectangle = lstParentRectangle.Where(r => r.Tag.ToString() == nameNumber).FirstOrDefault();
                    if (parentRectangle != null)
                    {
                        parentRectangle.Fill = this.FindResource("ThumbMouseon") as SolidColorBrush;
                    }
                }
                else
                {
                    childRectangle.Fill = this.FindResource("ThumbMouseon") as SolidColorBrush;
                }

            }
        }

        #endregion

        /// <summary>
        /// Click handler for every cell part. It clears all strokes to white, finds the outer cell
        /// and its app from the sender, highlights that cell and stores the app as the view model's
        /// selection.
        /// </summary>
        private void SelectToShareWindow(object sender, MouseButtonEventArgs e)
        {
            AppInfoManagedWrapped selecteditem = new AppInfoManagedWrapped();
            foreach (Object uiElement in canvas.Children)
            {
                if (uiElement is Rectangle)
                {
                    Rectangle rt = uiElement as Rectangle;
                    // Every rectangle on the canvas is reset, so only the cell highlighted below
                    // remains selected.
                    rt.Stroke = new SolidColorBrush(Colors.White);
                }
            }
            Rectangle rect = sender as Rectangle;
            // Three kinds of sender: a fallback image (Tag with suffix), an outer cell (its
            // DataContext is the app), or a hover rectangle (no DataContext, resolved by its
            // "HoverRect{Id}" name).
            string tagstring = rect.Tag == null ? "" : rect.Tag.ToString();
            if (tagstring.Contains("ThumbnailTag"))
            {
                int index = tagstring.LastIndexOf("ThumbnailTag");
                if (index > 0)
                {
                    string winID = tagstring.Substring(0, index);
                    Rectangle targetRect = lstParentRectangle.Where(r => r.Tag.ToString() == winID).FirstOrDefault();
                    if (targetRect != null)
                    {
                        if (targetRect.DataContext != null)
                        {
                            selecteditem = (AppInfoManagedWrapped)targetRect.DataContext;
                        }
                        targetRect.Stroke = new SolidColorBrush(Colors.White);
                        targetRect.Stroke = this.FindResource("ThumbSelect") as SolidColorBrush;
                    }
                }
            }
            else
            {
                if (rect.DataContext != null)
                {
                    selecteditem = (AppInfoManagedWrapped)rect.DataContext;
                    rect.Stroke = new SolidColorBrush(Colors.White);
                    rect.Stroke = this.FindResource("ThumbSelect") as SolidColorBrush;
                }
                else
                {
                    // Strips "HoverRect" from the name and looks for the outer cell whose Tag
                    // matches that Id.
                    Rectangle targetRect = lstParentRectangle.Where(r => r.Tag.ToString() == rect.Name.Replace("HoverRect", "")).FirstOrDefault();
                    if (targetRect != null)
                    {
                        selecteditem = (AppInfoManagedWrapped)targetRect.DataContext;
                        targetRect.Stroke = this.FindResource("ThumbSelect") as SolidColorBrush;
                    }
                }
            }
            (this.DataContext as CommonViewModel).ShareAppSelectedItem = selecteditem;


            // A double click both selects the app and starts sharing it through the view model.
            if (e.ClickCount == 2)
            {
                (this.DataContext as CommonViewModel).Action_SelectAppToShare(selecteditem);
            }
            // Marks the click handled, so it does not bubble on to the canvas or other parents.
            e.Handled = true;

        }
        /// <summary>
        /// Unregisters the live thumbnails while the host window still exists.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            foreach (ListItemTemplate id in SelectedHandles)
            {
                DwmUnregisterThumbnail(id.ThumbnailHandle);
            }
        }
        /// <summary>
        ///  判断上一页 下一页按钮是否开启
        /// </summary>
        private void CheckBtnEnable()
        {
            // Works out which page buttons to show from CurrentPage and PageCount, after first
            // pulling the page back into range.
            log.Info(string.Format("CheckBtnEnable: The current page is {0},and Pagecount is {1}.", CurrentPage, PageCount));
            bool hasUp = true;
            bool hasDown = true;
            // Clamps to the last page, for example 4 becomes 3 when only 3 pages remain. With 0
            // pages this sets 0, which the setter keeps because PageCount is 0.
            if (CurrentPage > PageCount)
                CurrentPage = PageCount;
            if (CurrentPage == PageCount)
            {
                hasDown = false;
                if (CurrentPage <= 1)
                {
                    hasUp = false;
                }
                else
                {
                    hasUp = true;
                }
            }
            else
            {
                if (CurrentPage < PageCount)
                {
                    if (CurrentPage == 1)
                    {
                        hasUp = false;
                        hasDown = true;
                    }
                    else
                    {
                        hasUp = true;
                        hasDown = true;
                    }

                }
            }
            // Page 1 of 1 (or 0 of 0) hides both buttons, the first of several pages shows only
            // Next, the last shows only Previous, and a middle page shows both plus nulllabel.
            if (hasUp == false && hasDown == false)
            {
                BtnPrevious.Visibility = Visibility.Collapsed;
                BtnNext.Visibility = Visibility.Collapsed;
            }
            else
            {
                if (hasUp && hasDown)
                {
                    BtnPrevious.Visibility = Visibility.Visible;
                    BtnNext.Visibility = Visibility.Visible;
                    nulllabel.Visibility = Visibility.Visible;
                }
                else
                {
                    if (hasUp && hasDown == false)
                    {
                        BtnPrevious.Visibility = Visibility.Visible;
                        BtnNext.Visibility = Visibility.Collapsed;
                        nulllabel.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        if (hasDown && hasUp == false)
                        {
                            BtnPrevious.Visibility = Visibility.Collapsed;
                            BtnNext.Visibility = Visibility.Visible;
                            nulllabel.Visibility = Visibility.Collapsed;
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Rebuilds SelectedHandles from AppList for the current page, then redraws the canvas and
        /// restores the selection highlight.
        /// </summary>
        private void CheckPreNextPage()
        {
            log.Info(string.Format("CheckPreNextPage CurrentPage: {0},PageCount: {1}",CurrentPage,PageCount));
            // With no visible apps CurrentPage is 0, so the method returns early and leaves
            // SelectedHandles and the canvas as they are.
            if(CurrentPage<=0)
            {
                return;
            }
            CheckBtnEnable();
            foreach (ListItemTemplate lit in SelectedHandles)
            {
                DwmUnregisterThumbnail(lit.ThumbnailHandle);
            }
            SelectedHandles.Clear();
            int begin = 1;
            // First visible position on the page, 1-based: page 1 starts at 1 and page 2 at 13.
            begin = ((CurrentPage-1) * 12)+1;
   
            int countnumber = 0;
            int setnumber = 0;
            foreach (AppInfoManagedWrapped awrap in (this.DataContext as CommonViewModel).AppList)
            {
                countnumber = countnumber + 1;
                // Hidden entries are not counted, so positions refer only to visible apps,
                // consistent with PageCount.
                if (awrap.IsVisible.Equals("hide"))
                {
                    countnumber = countnumber - 1;
                    continue;
                }
                if (countnumber < begin)
                {                  
                    continue;
                }
                if (SelectedHandles.Count < 12)
                {                
                    // setnumber gives Ids 0 to 11 in page order, matching the preset cell indexes
                    // and the positions in lstParentRectangle.
                    SelectedHandles.Add(new ListItemTemplate(setnumber, awrap.HAppMainWnd, awrap.AppName, awrap.Thumbnail, awrap));
                    setnumber++;
                }
                else
                {
                    break;
                }
            }
            log.Info(string.Format("CheckPreNextPage after calc, countnumber is {0},Applist count is{1}",countnumber,(this.DataContext as CommonViewModel).AppList?.Count));
            // Draws the new page and re-applies the selection stroke, which is lost when the
            // canvas is cleared.
            HandleRefreshAll();
            SetSelectRect();
        }
        #endregion

        #region "Event Implementation"
        /// <summary>
        /// Steps back one page; the CurrentPage setter turns 0 into 1 when any page exists.
        /// </summary>
        private void PreviousClick(object sender, RoutedEventArgs e)
        {
            CurrentPage--;
            if (CurrentPage < 0)
            {
                CurrentPage = 1;
            }
            CheckPreNextPage();
        }

        /// <summary>
        /// Steps forward one page, capped at PageCount, then repages.
        /// </summary>
        private void NextClick(object sender, RoutedEventArgs e)
        {
            CurrentPage++;
            if (CurrentPage > PageCount)
            {
                CurrentPage = PageCount;
            }
            CheckPreNextPage();
        }
        #endregion
        #endregion

        /// <summary>
        /// Stores the checkbox state in AppUIState; Window_Closed persists it through the service.
        /// </summary>
        private void cbForbidOtherAnnotate_Click(object sender, RoutedEventArgs e)
        {
            AppUIState.getIntance().ForbidOthersAnnotateEnable = cbForbidOtherAnnotate.IsChecked.Value;
        }

        private void cbHideMiniWindow_Click(object sender, RoutedEventArgs e)
        {
            // A missing checkbox or an indeterminate state is stored as false; UpdateLocalSetting
            // in Window_Closed writes it to the local settings.
            AppUIState.getIntance().mLocalSetting.hideMiniWindowInSharing = cbHideMiniWindow?.IsChecked ?? false;
        }
    }
}
