/*
 * Switches the call session between its normal window and a small always-on-top mini window, and
 * handles the call's on-screen extras. Saved positions for both windows sit in windowHistoryStatus
 * under the keys "N" and "S": InitWindowsHistory must fill it before any mode switch or
 * small-window move, or those calls log an error and return early. Action_MiniWindow drives each
 * switch, and MiniWindowElementChanged picks which video element the mini window shows. The same
 * part also shows and hides the toolbar on mouse activity, reacts to call-mode change
 * notifications, and keeps a capped list of request entries that feeds a popup and a detail
 * window.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using log4net;
using NemoClient.View;
using NemoClient.View.PopupWindows;
using NemoClient.View.Utils;
using NemoClient.Util;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using UICommons.Base;
using WinXYSDK;
using POINT = UICommons.Base.Win32.POINT;
using System.Security.Cryptography;
using System.Windows.Forms.Integration;
using System.Windows.Media.Imaging;
using VellaLix.Service;
using VellaLix.Utils.Common;
using VellaLix.Module.RestAPI;

namespace NemoClient.ViewModel
{
    public partial class CallSessionViewModel : CommonViewModel
    {
        private static ILog log = LogManager.GetLogger(typeof(CallSessionWindow).Name);

        private static ILog mConfMgrLog = LogManager.GetLogger("ConfMgrLog");


        /// <summary>
        /// Static and keyed by string, so every instance shares these layout cells;
        /// UpdateMic_Displayname walks all of them.
        /// </summary>
        private static Dictionary<string, LayoutCell> mLayoutCellList = new Dictionary<string, LayoutCell>();

        private static Dictionary<string, BitmapImage> mLatoutCellUserImagelist = new Dictionary<string, BitmapImage>();

        #region property

        /// <summary>
        /// Defaults to 9 and is static, so a change applies to every session view model.
        /// </summary>
        public static int MaxDisplayVideo {
            get;
            set;
        } = 9;

        private static readonly int FAILURE_CLEAN_INTERVAL = 5000;

        /// <summary>
        /// Besides notifying the binding, each write is copied into the "S" history entry, so the
        /// next switch to mini mode reopens the small window at the last dragged position.
        /// </summary>
        public double SmallwindowLeft
        {
            get { return smallwindowLeft; }
            set
            {
                smallwindowLeft = value;
                RaisePropertyChanged("SmallwindowLeft");

                // Writes that come before InitWindowsHistory has run only update the bound value.
                if (windowHistoryStatus == null)
                {
                    return;
                }
                WindowPositionStatus smallwindowPositionValue;
                if (!windowHistoryStatus.TryGetValue("S", out smallwindowPositionValue))
                {
                    log.Error("Action_SmallWindow get small key from historyStatus failed");
                    return;
                }
                smallwindowPositionValue.Left = smallwindowLeft;
                // WindowPositionStatus is a struct (it is built with default(...) and then filled
                // field by field), so TryGetValue yields a copy and the edited copy has to be
                // stored back.
                windowHistoryStatus["S"] = smallwindowPositionValue;

            }
        }

        /// <summary>
        /// Rebuilds the history from scratch with two entries, "N" for the normal window and "S"
        /// for the small window; calling it again discards any saved small-window position.
        /// </summary>
        public void InitWindowsHistory()
        {

            windowHistoryStatus = new Dictionary<string, WindowPositionStatus>();
            WindowPositionStatus normalWindowPosition = default(WindowPositionStatus);
            normalWindowPosition.window = "N";
            // If the call is not in normal mode at this point, the current size is not the normal
            // one, so a default of 854 x 566 is stored instead.
            normalWindowPosition.Width = WindowShowMode == WindowMode.NormalWindow ? Width : 854;
            normalWindowPosition.Height = WindowShowMode == WindowMode.NormalWindow ? Height : 566;
            normalWindowPosition.Left = Left;
            normalWindowPosition.Top = top;
            normalWindowPosition.Topmost = Topmost;
            normalWindowPosition.WindowState = WindowState.ToString();
            windowHistoryStatus.Add(normalWindowPosition.window, normalWindowPosition);

            System.Windows.Rect workArea = SystemParameters.WorkArea;
            WindowPositionStatus smallBgWindPosition = default(WindowPositionStatus);
            smallBgWindPosition.window = "S";
            smallBgWindPosition.Width = 240;
            smallBgWindPosition.Height = 135;
            // The 240-wide small window is placed 20 units in from the right edge of the work
            // area. With a work area ending at 1920 x 1040, Left = 1920 - 260 = 1660 and Top =
            // 1040 - 196 = 844.
            smallBgWindPosition.Left = workArea.Right - 240 - 20;
            smallBgWindPosition.Top = workArea.Bottom - 176 - 20;
            smallBgWindPosition.Topmost = true;
            smallBgWindPosition.WindowState = "";
            windowHistoryStatus.Add(smallBgWindPosition.window, smallBgWindPosition);
        }
        /// <summary>
        /// Created lazily and reused; the command parameter is the target WindowMode passed
        /// straight to Action_MiniWindow.
        /// </summary>
        public ICommand BtnSmallwindow_Click
        {
            get
            {
                if (btnSmallwindow_click == null)
                {
                    btnSmallwindow_click = new RelayCommand<WindowMode>(Action_MiniWindow);
                }
                return btnSmallwindow_click;
            }
        }

        public RelayCommand<MouseEventArgs> Smallwindow_MouseMove
        {
            get
            {
                // Lets the user drag the small window with the left button; srcSmallWin must
                // already be set by SmallwindowLoadedCommand, or DragMove has no window to act on.
                return smWindow_MouseMove ?? (smWindow_MouseMove = new RelayCommand<MouseEventArgs>((e) =>
                {
                    if (e.LeftButton == MouseButtonState.Pressed)
                    {
                        srcSmallWin.DragMove();
                        // Leaves the event unhandled so that other handlers further along the
                        // route still see the mouse move.
                        e.Handled = false;
                    }
                }));
            }
        }

        public FrameworkElement MiniWindowElement
        {
            get
            {
                return MiniElement;
            }
            set
            {
                MiniElement = value;
            }
        }
        /// <summary>
        /// Chooses the video for the mini window: a remote layout element when the stream has
        /// layout infos, otherwise the local main camera.
        /// </summary>
        public void MiniWindowElementChanged()
        {
            if (mCurrentStreamInfo?.layoutInfos?.Length > 0)
            {
                WinXYSDK.UILayoutResultElementManaged element = mCurrentStreamInfo.layoutInfos.Where(r => r.isActiveSpeaker).FirstOrDefault();
                // && binds tighter than ||, so the code falls back to the first normal session
                // when there is no active speaker, or when the active speaker is a capture-merge
                // session.
                if (element == null || element.isActiveSpeaker && element.sessionType == AVSessionTypeManaged.AVSESSION_TYPE_CAPTURE_MERGE)
                {
                    element = mCurrentStreamInfo.layoutInfos.Where(r => r.sessionType == AVSessionTypeManaged.AVSESSION_TYPE_NORMAL).FirstOrDefault();
                }
                if (element == null) { return; }

                // The element is looked up by dataSourceID; if the service is unavailable the
                // result is null and the mini window gets no element.
                FrameworkElement layoutElement = NemoServiceFactory.getNemoService()?.getVideoElement(element.dataSourceID);
                // The small window is refreshed only outside normal mode, and not when the call is
                // on hold and the element is unchanged, which avoids reloading the same video
                // while it is held.
                if (WindowShowMode != WindowMode.NormalWindow && (MiniWindowElement != layoutElement || !mIsOnholdState))
                {
                    updateSmallVideo?.Invoke(layoutElement, mIsOnholdState);
                }
                MiniWindowElement = layoutElement;
                // Remote names arrive Base64-encoded and are decoded before display.
                MiniWindowActiveSpeakername = UICommons.Base.Utils.DecodeBase64String(element?.remoteName);
            }
            else
            {
                // With no remote layout, the local main camera is shown, labelled with the user's
                // own display name.
                FrameworkElement miniElement = NemoServiceFactory.getNemoService()?.getVideoElement4Camera(VideoCaptureOrdinalManaged.VIDEO_CAPTURE_CAMERA_MAIN);
                MiniWindowElement = miniElement;
                //显示配置：图像处于小窗状态
                if (WindowShowMode != WindowMode.NormalWindow)
                {
                    updateSmallVideo?.Invoke(miniElement, mIsOnholdState);
                    MiniWindowActiveSpeakername = AppUIState.getIntance().DisplayName;
                }

            }
        }
        /// <summary>
        /// Shape of the callback used by updateSmallVideo; isholding tells the receiver whether the
        /// call is on hold.
        /// </summary>
        public delegate void UpdateSmallWindow<T>(T element, bool isholding = false);

        /// <summary>
        /// Passes the mini-mode flag to every shared layout cell so that each one updates its tip
        /// display to match the mode.
        /// </summary>
        private void UpdateMic_Displayname(bool isinSmall = false)
        {
            foreach (var value in mLayoutCellList)
            {
                LayoutCell lc = value.Value;
                lc.UpdateTipState(isinSmall);
            }
        }

        public ICommand SmallMiniChanged_click
        {
            get
            {
                if (btnsmallMiniChanged_click == null)
                {
                    btnsmallMiniChanged_click = new RelayCommand(Action_SmallMiniWindowChange);
                }
                return btnsmallMiniChanged_click;
            }
        }

        /// <summary>
        /// Only in mini mode does this minimize the main window and hide the small one; the "S"
        /// lookup acts purely as a guard that history exists.
        /// </summary>
        public void Action_SmallMiniWindowChange()
        {
            WindowPositionStatus smallPositionValue;
            if (!windowHistoryStatus.TryGetValue("S", out smallPositionValue))
            {
                log.Error("Action_SmallWindow get small key from historyStatus failed");
                return;
            }
            if (WindowShowMode == WindowMode.MiniWindow)
            {
                WindowState = WindowState.Minimized;
                srcSmallWin.Hide();
            }

        }

        public Visibility SmallwindowVisibility
        {
            get
            {
                return smallWindowVisibility;
            }
            set
            {
                smallWindowVisibility = value;
                RaisePropertyChanged("SmallwindowVisibility");
            }
        }


        /// <summary>
        /// Takes the call to the requested mode and, after either switch, asks the custom layout
        /// manager to recompute the streams it needs.
        /// </summary>
        public override void Action_MiniWindow(WindowMode mode)
        {
            WindowPositionStatus miniPositionValue = new WindowPositionStatus();

            //切换到小窗模式
            if (mode == WindowMode.MiniWindow)
            {
                UpdateMic_Displayname(true);
                // The annotation window is hidden only while content is being received but not in
                // the dual-stream receiving state.
                if (AppUIState.getIntance().isReceivingContent && !AppUIState.getIntance().mDualStreamState.Equals(DualStreamStateManaged.Dual_Stream_State_Receiving))
                {
                    AppUIState.getIntance().AnnotationWindow.Topmost = false;
                    AppUIState.getIntance().AnnotationWindow.Hide();
                }
                WindowShowMode = WindowMode.MiniWindow;

                SmallwindowVisibility = Visibility.Visible;
                //切换时的窗体配置信息
                if (!windowHistoryStatus.TryGetValue("S", out miniPositionValue))
                {
                    log.Error("Action_SmallWindow get small key from historyStatus failed");
                    return;
                }
                // The main window is locked against resizing while the small window stands in for
                // it.
                srcWin.ResizeMode = ResizeMode.NoResize;
                PopupNotifyHelper.GetInstance().IsShow = false;
                showSmallwindow(miniPositionValue, mIsOnholdState);

            }
            //小窗切换到主窗口
            else if (mode == WindowMode.NormalWindow)
            {
                // Detaches whatever the small window was hosting before the normal layout is
                // redrawn, so the video element can be placed back into the main layout.
                removeChild?.Invoke();

                //切换到正窗口模式时若正在显示批注窗口则将批注窗口的focus置上
                if (AppUIState.getIntance().isReceivingContent && AppUIState.getIntance().AnnotationWindow.IsLoaded)
                {
                    AppUIState.getIntance().AnnotationWindow.Topmost = true;
                    AppUIState.getIntance().AnnotationWindow.Show();
                }
                // Restores the Topmost state saved for the normal window; without an "N" entry the
                // switch stops here, still in mini mode.
                if (!windowHistoryStatus.TryGetValue("N", out miniPositionValue))
                {
                    log.Error("Action_SmallWindow get normal key from historyStatus failed");
                    return;
                }
                srcWin.Topmost = miniPositionValue.Topmost;
                WindowShowMode = WindowMode.NormalWindow;
                SmallwindowVisibility = Visibility.Collapsed;

                RedrawVideoLayoutInSmallWindow();

                PopupNotifyHelper.GetInstance().IsShow = true;
                srcWin?.Activate();

                // 拉响应通知窗口
                CloseCaptionNotifyPopWin();
                // Closes the caption notify popup, then reopens the previous notification 50 ms
                // later. The continuation runs on a pool thread, so ShowCaptionNotifyDelay
                // marshals back to the UI dispatcher.
                Task.Delay(50).ContinueWith(t => ShowCaptionNotifyDelay());
            }
            mCustomLayoutMgr.UpdateRequiredStream(false, null);
        }

        private void ShowCaptionNotifyDelay()
        {
            System.Windows.Application.Current.Dispatcher.BeginInvoke((Action)(() =>
            {
                OnCaptionNotify(PreviousCapNotify);
            }));
        }

        /// <summary>
        /// Redraws the full layout when there is more than one layout area; with one or none, it
        /// draws only the local camera.
        /// </summary>
        private void RedrawVideoLayoutInSmallWindow()
        {
            if (mlayoutAreaList.Count > 1)
            {
                onVideoLayoutChanged(AppUIState.getIntance().LayoutInfo);
                CheckLayoutChanged();
            }
            else
            {
                DrawCameraVideoLayout(false);
            }
        }

        public Visibility MiniBarVisibility
        {
            get
            {
                return isminiWindowsViaibility;
            }
            set
            {
                isminiWindowsViaibility = value;
                RaisePropertyChanged("MiniBarVisibility");
            }
        }

        public string MiniWindowActiveSpeakername
        {
            get { return activeSpeakername; }
            set
            {
                activeSpeakername = value;
                RaisePropertyChanged("MiniWindowActiveSpeakername");
            }
        }

        /// <summary>
        /// Runs when the small window loads: it brings the window to the front through its Win32
        /// handle and stores it as srcSmallWin for dragging and hiding.
        /// </summary>
        public ICommand SmallwindowLoadedCommand
        {
            get
            {
                if (msmallLoadedCommand == null)
                {
                    msmallLoadedCommand = new RelayCommand<System.Windows.Window>((e) =>
                    {
                        System.Windows.Window window = e;
                        IntPtr hWnd = (new WindowInteropHelper(window)).Handle;
                        Win32.BringWindowToTop(hWnd);
                        setSmallwindowSrcWin(e);
                    });

                }
                return msmallLoadedCommand;
            }
        }

        public void setSmallwindowSrcWin(System.Windows.Window win)
        {
            srcSmallWin = win;
        }

        /// <summary>
        /// 显示隐藏toolbar
        /// </summary>
        /// <param name="isActionShow"></param>
        public void ToolbarAction(bool isActionShow)
        {
            // Queued on the window's dispatcher at Render priority, so any thread can call it. The
            // visibility checks mean show and hide run only on a change of state.
            srcWin?.Dispatcher?.BeginInvoke(System.Windows.Threading.DispatcherPriority.Render, (Action)(() =>
            {
                // When showing the toolbar during calls is enabled in settings, the toolbar stays
                // up even for a hide request.
                if (isActionShow || DataManager.GetInstance().EnableShowToolbarIncall)
                {
                    if (Visibility.Visible != callSessionGToolBar?.Visibility)
                    {
                        ShowToolBar();
                    }
                }
                else
                {
                    if (Visibility.Hidden != callSessionGToolBar?.Visibility)
                    {
                        HidePopupWindow();
                        HideToolBar();
                    }
                }
            }));
        }

        public void ShowToolbarTrigger()
        {
            // Resets the hide countdown to 5000 before each show, so every bit of activity extends
            // how long the toolbar stays visible.
            interval_hide_toolbar_time = 5000;
            ToolbarAction(true);
        }
        public void WindowMouseMove()
        {
            POINT pNew;
            if (Win32.GetCursorPos(out pNew))
            {
                // Compares against the last cursor position, so repeated events at the same point
                // do not keep the toolbar alive; the toolbar is triggered only while the call is
                // connected.
                if (!pNew.Equals(prePoint))
                {
                    prePoint = pNew;
                    if (mState == CallSessionState.eCallConnected)
                    {
                        ShowToolbarTrigger();
                    }

                }
            }
        }
        /// <summary>
        /// Command form of ShowToolbarTrigger, so bound UI events can restart the toolbar countdown
        /// too.
        /// </summary>
        public ICommand ReInitCount
        {
            get
            {
                if (reInitTimerCount == null)
                {
                    reInitTimerCount = new RelayCommand(() =>
                    {
                        ShowToolbarTrigger();

                    });
                }
                return reInitTimerCount;
            }
        }
        /// <summary>
        /// 会议请求处理
        /// 1.当 reason 为 SIG:717 表示 视频转音频。
        /// 2.当 reason 为 SIG:718 表示音频转视频。
        /// </summary>
        /// <param name="info"></param>
        public void OpenNotifyWindow(WinXYSDK.CallModeInfoManaged info)
        {
            // Any non-empty reason is remembered in lastCallModeReason, even one that matches
            // neither branch. A reason equal to the last one is ignored, so repeated notifications
            // don't show the dialog or switch modes a second time.
            if (!String.IsNullOrEmpty(info?.reason))
            {
                if (lastCallModeReason.Equals(info?.reason))
                {
                    return;
                }

                //视频转音频 切换模式在弹框 
                if (info?.reason == "SIG:717")
                {
                    // The dialog appears only during a meeting whose call window is loaded; the
                    // mode change below runs either way.
                    if ((AppUIState.getIntance().IsMeeting && AppUIState.getIntance().mCallSessionWindow is FrameworkElement window && window.IsLoaded))
                    {
                        // 弹框提示
                        ChangeToAudioWindow ctaw = new ChangeToAudioWindow();
                        ctaw.Owner = AppUIState.getIntance().mCallSessionWindow;
                        ctaw.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        ctaw.ShowInTaskbar = false;
                        ctaw.Show();
                    }

                    // 切换模式
                    NemoServiceFactory.getNemoService()?.changeCallMode(info.callIndex, info.callMode, mAudioMuteState, true);

                    ToDisableCamera();
                }
                else if (info?.reason == "SIG:718")
                {
                    // 音频转视频 弹框
                    if ((AppUIState.getIntance().IsMeeting && AppUIState.getIntance().mCallSessionWindow is FrameworkElement window && window.IsLoaded))
                    {
                        ExitAudioTipWindow eatw = new ExitAudioTipWindow();
                        eatw.Owner = AppUIState.getIntance().mCallSessionWindow;
                        eatw.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        eatw.ShowInTaskbar = false;
                        eatw.Show();
                    }

                    // 切换模式
                    NemoServiceFactory.getNemoService()?.changeCallMode(info.callIndex, info.callMode, mAudioMuteState, false);
                    // Enables the camera button and then closes the camera, so the call returns to
                    // video with the camera off.
                    ToEnableCamera();
                }
                lastCallModeReason = info?.reason;
            }
        }
        /// <summary>
        /// 视频转音频:关闭摄像头，禁用摄像头
        /// </summary>
        private void ToDisableCamera()
        {
            Action_CloseCamera();
            DisableCameraBtn();
        }
        /// <summary>
        /// 音频转视频:启用摄像头，并将摄像头关闭
        /// </summary>
        private void ToEnableCamera()
        {
            EnableCameraBtn();
            Action_CloseCamera();
        }

        /// <summary>
        /// Created on first read, so callers never see null. Setting a new collection notifies the
        /// binding.
        /// </summary>
        public ObservableCollection<RequestInfo> Informations
        {
            get
            {
                if (mInformations == null)
                {
                    mInformations = new ObservableCollection<RequestInfo>();
                }
                return mInformations;
            }
            set
            {
                mInformations = value;
                RaisePropertyChanged("Informations");
            }
        }

        /// <summary>
        /// 刷新指挥权气泡提示
        /// </summary>
        public void UpdateRequestInfoHint()
        {
            // The popup is created when needed, and reused until the list becomes empty.
            if (requestSpeakPop == null)
            {
                requestSpeakPop = new PopupNotify();
            }
            if (Informations.Count > 0)
            {
                // The first entry's name and the total count fill either a one-item or a many-item
                // resource string; with three entries this uses the many-item string with
                // Informations[0].Name and 3.
                string messageValue = Informations.Count > 1 ? string.Format(Res.GetString("custom_Mee_RequestInfo_Multi"), Informations[0].Name, mInformations.Count)
                    : string.Format(Res.GetString("custom_Mee_RequestInfo_One"), Informations[0].Name, mInformations.Count);
                requestSpeakPop.SetParameterRequestSpeak(
                    messageValue,
                    AppUIState.getIntance().CallSessionWindow,
                    Action_RequestDetail_Click);
                PopupNotifyHelper.GetInstance().AddItem(requestSpeakPop);
                requestSpeakPop.Open();
            }
            else
            {
                // With no entries left, the popup is closed and released, so the next entry builds
                // a new one.
                if (requestSpeakPop == null) return;
                requestSpeakPop.IsOpen = false;
                requestSpeakPop = null;
            }
        }

        public void AddInformation(Information information)
        {
            if (information == null)
            {
                log.Error("AddInformation,information is null");
                return;
            }
            // long.Parse throws on a null or non-numeric startTime, and in that case nothing is
            // added. A null name becomes an empty string.
            RequestInfo request = new RequestInfo
            {
                Name = information.name ?? "",
                uri = information.uri,
                type = information.type,
                startTimeLong = long.Parse(information.startTime),
            };
            DateTime dt = DateTimeUtil.TimeStamp2LocalTime(long.Parse(information.startTime));
            // The start time is shown only as local hour and minute, for example 09:05.
            request.StartTime = dt.ToString("HH:mm");
            Informations.Add(request);
            Informations.OrderBy(item => item.startTimeLong);
            // Keeps at most 30 entries by removing the one at the end of the list.
            if (Informations.Count > 30)
            {
                Informations.RemoveAt(Informations.Count - 1);
            }
            UpdateRequestInfoHint();
        }


        /// <summary>
        /// Removes at most one entry, the first whose uri matches, then refreshes the popup.
        /// </summary>
        public void RemoveInformation(Information information)
        {
            if (information == null)
            {
                return;
            }
            foreach (RequestInfo requestInfo in Informations)
            {
                if (requestInfo.uri == information.uri)
                {
                    Informations.Remove(requestInfo);
                    // The break is needed: changing the collection while enumerating it would make
                    // the next loop step throw.
                    break;
                }
            }
            UpdateRequestInfoHint();
        }

        /// <summary>
        /// Opens the detail window owned by the call window and centred on it, keeping one instance
        /// at a time.
        /// </summary>
        private void Action_RequestDetail_Click()
        {
            if (mRequestSpeakWindow == null)
            {
                mRequestSpeakWindow = new RequestSpeakWindow();
                mRequestSpeakWindow.Owner = AppUIState.getIntance().CallSessionWindow;
                mRequestSpeakWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                // A closed WPF window cannot be shown again, so the field is cleared to make the
                // next click create a fresh window.
                mRequestSpeakWindow.Closed += (object sender, EventArgs e) =>
                {
                    mRequestSpeakWindow = null;
                };
            }
            // An inactive window is shown; an already active one only gets ShowActivated set.
            if (!mRequestSpeakWindow.IsActive)
            {
                mRequestSpeakWindow.Show();
            }
            else
            {
                mRequestSpeakWindow.ShowActivated = true;
            }

        }

        /// <summary>
        /// Clears every entry, which also closes the popup through UpdateRequestInfoHint, and hides
        /// the detail window if it is active.
        /// </summary>
        public void RestRequestSpeakInfo()
        {
            Informations.Clear();
            UpdateRequestInfoHint();

            if (mRequestSpeakWindow != null && mRequestSpeakWindow.IsActive)
            {
                mRequestSpeakWindow.Hide();
            }
        }

        /// <summary>
        /// Plain value holder for one grid placement: a row and column plus the number of rows
        /// (rSpan) and columns (cSpan) it covers.
        /// </summary>
        public class LayoutElemArea
        {
            public int row { get; set; }
            public int column { get; set; }
            public int rSpan { get; set; }
            public int cSpan { get; set; }

            public LayoutElemArea(int r, int c, int rs, int cs)
            {
                row = r;
                column = c;
                rSpan = rs;
                cSpan = cs;
            }

            /// <summary>
            /// Lists all four values in order, for example "LayoutElemArea
            /// items:row,0,column,1,rSpan,1,cSpan,2".
            /// </summary>
            public override string ToString()
            {
                return "LayoutElemArea items:" +
                    "row," + row +
                    ",column," + column +
                    ",rSpan," + rSpan +
                    ",cSpan," + cSpan;
            }
        }

        #endregion

    }
}
