/*
 * Keeps face-detection overlay windows in step with the call's video layout, and handles the call
 * window's maximize and full-screen sizing, timers and one-time UI setup. UpdateAiUserInfo picks a
 * mode from the current stream layout: "local" when no remote is connected, "gallary" for one to
 * three gallery cells, and "lecture" otherwise. It then hands the previous overlay list to
 * UpdateFacePopWin, which reuses windows whose callUri matches, parks surplus windows in
 * mCurHideAiDisplayPop and builds mCurShowAiDisplayPopList again. FindIdleAiDisplayPopWinF draws
 * windows back out of that parked pool before any new window is created. WindowProc routes one
 * native message to WmGetMinMaxInfo, which rewrites the maximized size from the primary monitor
 * according to mFullScreenState, and SwitchWindowState sets that flag before changing WindowState
 * so the hook sees the new mode.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Runtime.InteropServices;
using System.Windows.Threading;
using GalaSoft.MvvmLight.Command;
using WinXYSDK;
using UICommons;
using UICommons.Base;
using Microsoft.Win32;
using System.IO;
using System.Linq;

using VellaLix.Service;
using VellaLix.Module.RestAPI;

using NemoClient.View;
using NemoClient.View.Utils;

namespace NemoClient.ViewModel
{
    public partial class CallSessionViewModel : CommonViewModel
    {
        /// <summary>
        /// regsiter aiDisplayPopWin when facedetection all user sucess
        /// </summary>
        /// <param name="info"></param>
        public void UpdateAiUserInfo(AIParamManaged info = null)
        {
            // With more than three layout entries in gallery mode, every overlay window is closed
            // and nothing else runs, not even the minimized check below.
            if (mCallLayoutAiOn && mCurrentStreamInfo != null && mCurrentStreamInfo.layoutInfos.Length > 3)
            {
                if (DataManager.GetInstance().IsLayoutIsGalleryMode)
                {
                    ClearAllAiPopWin();
                    
                    return;
                }
            }
            // While minimized, both overlay lists are left exactly as they are, so the next update
            // after restoring starts from the same windows.
            if (WindowState == WindowState.Minimized)
            {
                return;
            }

            // Iterating backwards lets RemoveAt drop windows that have lost their owner without
            // skipping the entry that slides into the freed index.
            for (int i = mCurShowAiDisplayPopList.Count - 1; i >= 0; i--)
            {
                if (mCurShowAiDisplayPopList[i].Owner == null)
                {
                    mCurShowAiDisplayPopList.RemoveAt(i);
                }
            }
            // The old list is moved aside and a fresh one started. UpdateFacePopWin copies back
            // every window it keeps and clears oldList, so any window it does not keep ends up
            // only in the hide pool or in neither list.
            List<AiDisplayPopWin> oldList = mCurShowAiDisplayPopList;
            mCurShowAiDisplayPopList = new List<AiDisplayPopWin>();
            // 本端窗口登记
            if (mCallLayoutAiOn)
            {
                bool need_open_localFD = false;
                AIParamManaged aiParam;
                // No remote layout means only the local camera is shown, so the "LocalPreview"
                // result is used whatever info was passed.
                if (mCurrentStreamInfo == null || mCurrentStreamInfo.layoutInfos.Length == 0) // no remote connected
                {
                    mAiMode = "local";
                    aiParam = DataManager.GetInstance().FindAiParam("LocalPreview");
                    UpdateFacePopWin(aiParam, ref oldList);
                    need_open_localFD = true;
                }
                else if (DataManager.GetInstance().IsLayoutIsGalleryMode && !(mCurrentStreamInfo.layoutInfos.Length > 3))
                {
                    // This branch runs only for one to three gallery entries, and it uses the info
                    // argument itself rather than a stored lookup.
                    mAiMode = "gallary";
                    //if video more than 3 stop face detect draw prst
                    aiParam = info;
                    if (mCurrentStreamInfo.layoutInfos.Length > 3) {
                        return;
                    }
                    if (aiParam != null)
                    {
                        // A participantId of 0 marks the local participant, so the stored
                        // "LocalPreview" result replaces the passed one.
                        if (aiParam.participantId == 0)
                        {
                            aiParam = DataManager.GetInstance().FindAiParam("LocalPreview");
                            UpdateFacePopWin(aiParam, ref oldList);
                            need_open_localFD = true;
                        }
                        else
                        {
                            //if video more than 3 stop face detect draw prst
                            if (!(mCurrentStreamInfo.layoutInfos.Length > 3))
                            {
                                // Local detection stays requested for remote faces in gallery
                                // mode. Windows are updated only when info.callUri matches a shown
                                // layout entry, and once for each matching entry.
                                need_open_localFD = true;
                                for (int check_i = 0; check_i < mCurrentStreamInfo.layoutInfos.Length; check_i++)
                                {
                                    if (aiParam.callUri == mCurrentStreamInfo.layoutInfos[check_i].callUri)
                                    {
                                        UpdateFacePopWin(aiParam, ref oldList);
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    need_open_localFD = false;
                    // Lecture mode shows overlays only for layout entry 0, the main view, and
                    // turns local detection off.
                    mAiMode = "lecture";
                    // When the main view is a screen share there are no faces to mark, so all
                    // windows close and mLecturePid is reset, letting the next speaker count as a
                    // change.
                    if (mCurrentStreamInfo.layoutInfos.ElementAt(0).sessionType == AVSessionTypeManaged.AVSESSION_CCM_SCREEN_SHARING)
                    {
                        mLecturePid = string.Empty;
                        ClearAllAiPopWin();
                        return;
                    }
                    // A different main speaker makes every old overlay stale, so all windows close
                    // before the new speaker's faces are drawn.
                    if (mLecturePid != mCurrentStreamInfo.layoutInfos.ElementAt(0).callUri)
                    {
                        mLecturePid = mCurrentStreamInfo.layoutInfos.ElementAt(0).callUri;
                        ClearAllAiPopWin();
                    }
                    // Info only triggers a refresh here; the faces come from the stored result for
                    // entry 0's callUri. A null info or an empty callUri puts the old list back
                    // unchanged and returns.
                    if (info != null)
                    {
                        if (!string.IsNullOrEmpty(info.callUri))
                        {
                            aiParam = DataManager.GetInstance().FindAiParam(mCurrentStreamInfo.layoutInfos[0].callUri);
                        }
                        else
                        {
                            mCurShowAiDisplayPopList = oldList;
                            return;
                        }
                    }
                    else
                    {
                        mCurShowAiDisplayPopList = oldList;
                        return;
                    }
                    UpdateFacePopWin(aiParam, ref oldList);
                }

                // The service is called only when the wanted state differs from the cached
                // mTmpEnableLocalFD. The early returns above skip this step, so the cache and the
                // service keep their previous state.
                if (mTmpEnableLocalFD !=  need_open_localFD)
                {
                    var service = NemoServiceFactory.getNemoService();
                    if (service != null)
                    {
                        service.enableLocalFD(need_open_localFD);
                    }
                    mTmpEnableLocalFD = need_open_localFD;
                }
            }
        }
        /// <summary>
        /// Closes every AiDisplayPopWin the application has open, including ones in neither list,
        /// and then empties both the shown list and the hide pool.
        /// </summary>
        private void ClearAllAiPopWin()
        {
            var wins = Application.Current.Windows.OfType<AiDisplayPopWin>().ToList();
            foreach (AiDisplayPopWin winItem in wins)
            {
                winItem.Close();
            }
            mCurHideAiDisplayPop.Clear();
            mCurShowAiDisplayPopList.Clear();
        }
        /// <summary>
        /// Splits oldList by aiParam.callUri. Windows for other sources go straight back to the
        /// shown list, and windows for this source are matched one to one with the detected faces.
        /// </summary>
        private void UpdateFacePopWin(AIParamManaged aiParam, ref List<AiDisplayPopWin> oldList)
        {
            
            // A missing result returns before oldList is cleared, so the caller's list is left
            // as it was.
            if (aiParam == null)
            {
                return;
            }
            List<AiDisplayPopWin> reusedWins = new List<AiDisplayPopWin>();
            // The scan stops at the first null entry, so entries after it are neither reused nor
            // kept, and they are dropped when oldList is cleared.
            for (int i = 0; i < oldList.Count; ++i)
            {
                if (oldList[i] == null)
                {
                    break;
                }
                if (oldList[i].callUri == aiParam.callUri)
                {
                    reusedWins.Add(oldList[i]);
                }
                else
                {
                    mCurShowAiDisplayPopList.Add(oldList[i]);
                }
            }

            // Example: with 2 faces and 3 reused windows, this branch runs. Each face takes the
            // first non-null reused window, and the 1 window left over is hidden into the pool.
            int leftFaceCnt = aiParam.positionVec.Length;
            if (leftFaceCnt <= reusedWins.Count)
            {
                foreach (var item in aiParam.positionVec)
                {
                    // The inner loop stops at the first non-null window. It removes that window
                    // from reusedWins so the next face gets a different one, and it steps past
                    // null slots.
                    for (int i = 0; i < reusedWins.Count; ++i)
                    {
                        AiUserInfoResponse userInfo = null;
                        // A faceId of -1, a failed lookup or a null name all give a placeholder
                        // with an empty name and userId -1, so UpdateAiDisplayWinInfo never gets
                        // null.
                        if (item.faceId == -1)
                        {
                            userInfo = new AiUserInfoResponse() { userName = string.Empty, userId = -1 };
                        }
                        else
                        {
                            userInfo = DataManager.GetInstance().FindAiUserInfo(item.faceId);
                            if (userInfo == null || userInfo.userName == null)
                            {
                                userInfo = new AiUserInfoResponse() { userName = string.Empty, userId = -1 };
                            }
                        }
                        if (reusedWins[i] != null)
                        {
                            UpdateAiDisplayWinInfo(reusedWins[i], item, userInfo);
                            mCurShowAiDisplayPopList.Add(reusedWins[i]);
                            reusedWins.RemoveAt(i);
                            break;
                        }
                    }
                }
                // Parked windows lose their face position and callUri, so the idle lookup can hand
                // them to any source later.
                if (reusedWins != null && reusedWins.Count > 0)
                {
                    foreach (var ska in reusedWins)
                    {
                        ska.FaceAreaPostion = null;
                        ska.callUri = "";
                        ska.Hide();
                        mCurHideAiDisplayPop.Add(ska);
                    }
                    reusedWins.Clear();
                }
            }
            else // left more face(win) than before
            {
                // Example: 3 faces with 1 reused window. The first face takes that window, and the
                // others take windows from the hide pool and then new ones.
                foreach (var item in aiParam.positionVec)
                {
                    AiDisplayPopWin win = null;

                    if (reusedWins != null && reusedWins.Count > 0)
                    {
                        win = reusedWins.First();
                        if (win != null)
                        {
                            reusedWins.RemoveAt(0);
                            win.callUri = aiParam.callUri;
                            // Reused and pooled windows are attached again to the cell whose
                            // session id is 0 and whose callUri matches. If no such cell exists
                            // the method returns at once, skipping the final oldList.Clear().
                            var cell = FindLayoutCellByCallUri(0, aiParam.callUri);
                            if (cell != null)
                            {
                                win.ResetParentCellLayout(cell);
                            }
                            else
                            {
                                return;
                            }
                        }
                    }

                    if (win == null)
                    {
                        // Parked windows are used before any new window is created, so the number
                        // of overlay windows grows only to the peak number of faces.
                        win = FindIdleAiDisplayPopWinF();
                        if (win != null)
                        {
                            win.callUri = aiParam.callUri;
                            var cell = FindLayoutCellByCallUri(0, aiParam.callUri);
                            if (cell != null)
                            {
                                win.ResetParentCellLayout(cell);
                            }
                            else {
                                return;
                            }
                        }
                    }
                    // The parent of a new window depends on the mode: the "cameraCellName" border
                    // for local, the matching layout cell for gallery, and the "videoCell0" border
                    // for lecture. A missing parent ends the method.
                    if (win == null)
                    {
                        {
                            // 随着人数增加，是否可以增加一个窗口
                            if (mAiMode.Equals("local"))
                            {
                                var border = GetBorderFromList("cameraCellName");
                                if (border == null)
                                {
                                    return;
                                }
                                // aiWinCnt is post-incremented so each created window gets a
                                // distinct name.
                                win = new AiDisplayPopWin("AiDisplayPopWin_" + aiWinCnt++, border, true);
                                win.callUri = "LocalPreview";
                                log.Info("new local win");
                            }
                            else if (mAiMode.Equals("gallary"))
                            {
                                var cellIn = FindLayoutCellByCallUri(0, aiParam.callUri);
                                if (cellIn == null)
                                {
                                    return;
                                }
                                win = new AiDisplayPopWin("AiDisplayPopWin_" + aiWinCnt++, cellIn, true);
                                win.callUri = aiParam.callUri;
                                log.Info("new gallary win");
                            }
                            else
                            {
                                var border = GetBorderFromList("videoCell0");
                                if (border == null)
                                {
                                    return;
                                }
                                win = new AiDisplayPopWin("AiDisplayPopWin_" + aiWinCnt++, border, true);
                                win.callUri = mCurrentStreamInfo.layoutInfos[0].callUri;
                                log.Info("new lecture win");
                            }
                        }
                    }

                    AiUserInfoResponse userInfo = null;
                    if (item.faceId == -1)
                    {
                        userInfo = new AiUserInfoResponse() { userName = string.Empty, userId = -1 };
                    }
                    else
                    {
                        userInfo = DataManager.GetInstance().FindAiUserInfo(item.faceId);
                        if (userInfo == null || userInfo.userName == null)
                        {
                            userInfo = new AiUserInfoResponse() { userName = string.Empty, userId = -1 };
                        }
                    }
                    
                    // The window joins the shown list before its content is set. If the update
                    // throws, the window is still tracked.
                    mCurShowAiDisplayPopList.Add(win);
                    UpdateAiDisplayWinInfo(win, item, userInfo);
                }
            }
            // Clearing through the ref empties the caller's variable as well. A later call in the
            // same update, such as a second gallery match, finds nothing left to reuse.
            oldList.Clear();
        }

        public void UpdateNetworkIndicatorLevel(int level)
        {
            // Levels 1–2 map to the poor text and 3–4 to the good text. Any other level leaves
            // netWorkStatusString as it was.
            switch (level)
            {
                case 1:
                case 2:
                    netWorkStatusString = (string)Application.Current.TryFindResource("NetworkQualityPoor");
                    break;
                case 3:
                case 4:
                    netWorkStatusString = (string)Application.Current.TryFindResource("NetworkQualityWell");
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Takes windows from the front of the hide pool and throws away those whose Owner is null.
        /// Returns null when the pool is empty on entry.
        /// </summary>
        private AiDisplayPopWin FindIdleAiDisplayPopWinF()
        {
            AiDisplayPopWin win = null;
            while (mCurHideAiDisplayPop.Count > 0)
            {
                win = mCurHideAiDisplayPop[0];
                mCurHideAiDisplayPop.RemoveAt(0);
                if (win.Owner == null)
                {
                    continue;
                }
                break;
            }
            return win;
        }

        /// <summary>
        /// Returns the first cell that matches both the session id and the callUri, or null. The
        /// face overlay code always passes session 0.
        /// </summary>
        private LayoutCell FindLayoutCellByCallUri(int sessionId, string calluri)
        {
            foreach (KeyValuePair<string, LayoutCell> layoutCell in mLayoutCellList)
            {
                if (layoutCell.Value.sessionId == sessionId && layoutCell.Value.callUri == calluri)
                {
                    return layoutCell.Value;
                }
            }
            return null;
        }

        /// <summary>
        /// Only looks for a cell while content is being received. It uses the first screen-sharing
        /// layout entry and looks up its cell by that entry's own session id.
        /// </summary>
        private LayoutCell FindContentRecvCell()
        {
            if (DataManager.GetInstance().IsContentRecv && mCurrentStreamInfo != null)
            {
                if (mCurrentStreamInfo.layoutInfos == null)
                    return null;

                foreach (var layoutInfo in mCurrentStreamInfo.layoutInfos)
                {
                    if (layoutInfo.sessionType == AVSessionTypeManaged.AVSESSION_CCM_SCREEN_SHARING)
                        return FindLayoutCellByCallUri((int)layoutInfo.sessionId, layoutInfo.callUri);
                }
            }

            return null;
        }

        /// <summary>
        /// Walks the list from the end and drops closed windows on the way. It removes and returns
        /// the last open window, or null if there is none; the list is changed in place.
        /// </summary>
        private AiDisplayPopWin FindIdleAiDisplayPopWin(ref List<AiDisplayPopWin> list)
        {
            AiDisplayPopWin win = null;

            if (list.Count > 0)
            {
                for (int i = list.Count - 1; i >= 0; --i)
                {
                    if (list[i].IsClosed)
                    {
                        list.RemoveAt(i);
                        continue;
                    }
                    win = list[i];
                    list.RemoveAt(i);
                    break;
                }
            }
            return win;
        }

        /// <summary>
        /// The window gets the user name and, below it, the nickname, id card, title and phone that
        /// are set. A null userInfo is not handled here, so callers always pass a placeholder instead.
        /// </summary>
        private void UpdateAiDisplayWinInfo(AiDisplayPopWin win, FacePositionInfo info, AiUserInfoResponse userInfo)
        {
            // The face rectangle is applied first, so the window is placed correctly before its
            // text changes size.
            win.UpdateFaceAreaPosition(info);

            var str = string.Empty;
            if (!string.IsNullOrEmpty(userInfo.userNickName))
            {
                str = userInfo.userNickName;
            }

            if (!string.IsNullOrEmpty(userInfo.userIdentifyCard))
            {
                // A separator is added only when text is already there, so empty fields leave no
                // blank lines. Example: no nickname with card "A" and title "B" gives "A\r\nB".
                str = str + (str.Length > 0 ? "\r\n" : "") + userInfo.userIdentifyCard;
            }

            if (!string.IsNullOrEmpty(userInfo.userTitle))
            {
                str = str + (str.Length > 0 ? "\r\n" : "") + userInfo.userTitle;
            }

            if (!string.IsNullOrEmpty(userInfo.userPhone))
            {
                str = str + (str.Length > 0 ? "\r\n" : "") + userInfo.userPhone;
            }
            win.UpdateUserInfo(userInfo.userName, str);
            // Forcing a layout pass makes the window's new size available at once instead of on
            // the next render.
            win.UpdateLayout();
        }

        /// <summary>
        /// Hooked window procedure. It always returns IntPtr.Zero and never sets handled, so WPF's
        /// default handling still runs after the size is adjusted.
        /// </summary>
        IntPtr WindowProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                case 0x24:
                    WmGetMinMaxInfo(hwnd, lParam);
                    break;
                default:
                    break;
            }
            return IntPtr.Zero;
        }

        private void WmGetMinMaxInfo(IntPtr hwnd, IntPtr lParam)
        {
            Win32.POINT lPoint;
            Win32.GetCursorPos(out lPoint);
            // The point (0,0) with the primary default picks the primary monitor. The maximized
            // rectangle is always taken from it, not from the monitor under the cursor.
            var lPrimaryScreen = Win32.MonitorFromPoint(new Win32.POINT(0, 0), Win32.MonitorOptions.MONITOR_DEFAULTTOPRIMARY);
            Win32.MONITORINFO lPrimaryScreenInfo = new Win32.MONITORINFO();
            if (!Win32.GetMonitorInfo(lPrimaryScreen, lPrimaryScreenInfo))
                return;

            var hMonitor = Win32.MonitorFromPoint(lPoint, Win32.MonitorOptions.MONITOR_DEFAULTTONEAREST);

            // mmi is a managed copy of the native struct, so changes reach the window only through
            // StructureToPtr below.
            Win32.MINMAXINFO mmi = (Win32.MINMAXINFO)Marshal.PtrToStructure(lParam, typeof(Win32.MINMAXINFO));

            // Adjust the maximized size and position to fit the work area of the correct monitor
            mmi.ptMaxPosition.X = lPrimaryScreenInfo.rcWork.Left;
            mmi.ptMaxPosition.Y = lPrimaryScreenInfo.rcWork.Top;

            //normal state
            if (WindowState == WindowState.Normal)
            {
                // In Normal state the method returns before writing back, so the struct at lParam
                // keeps the system's values.
                return;
            }

            //max and fullscreen state
            if (mFullScreenState)
            {
                // Full screen uses the whole monitor rectangle, covering the taskbar. Example: a
                // 1920×1080 monitor with a 40-pixel taskbar gives 1920×1080 here and 1920×1040
                // below.
                mmi.ptMaxSize.X = lPrimaryScreenInfo.rcMonitor.Right - lPrimaryScreenInfo.rcMonitor.Left;
                mmi.ptMaxSize.Y = lPrimaryScreenInfo.rcMonitor.Bottom - lPrimaryScreenInfo.rcMonitor.Top;
            }
            else
            {
                mmi.ptMaxSize.X = lPrimaryScreenInfo.rcWork.Right - lPrimaryScreenInfo.rcWork.Left;
                mmi.ptMaxSize.Y = lPrimaryScreenInfo.rcWork.Bottom - lPrimaryScreenInfo.rcWork.Top;
            }

            // Copies the adjusted struct back into the native buffer, freeing the old contents
            // first.
            Marshal.StructureToPtr(mmi, lParam, true);

            // The max button shows restore images whenever the window is sized as maximized,
            // including changes the system starts itself.
            AppUtils.changeButtonImageSource(BtnMainMax, "imageMaxNormal", "imgRestoreNormal");
            AppUtils.changeButtonImageSource(BtnMainMax, "imageMaxOver", "imgRestoreOver");
            AppUtils.changeButtonImageSource(BtnMainMax, "imageMaxClick", "imgRestoreClick");
        }


        /// <summary>
        /// 处理鼠标拖动
        /// </summary>
        public RelayCommand<MouseEventArgs> TitleBar_MouseMove
        {
            get
            {
                // The command is created on first access and cached in titleBar_MouseMove, so
                // bindings always get the same instance.
                return titleBar_MouseMove ?? (titleBar_MouseMove = new RelayCommand<MouseEventArgs>(
                    (e) =>
                    {
                        if (e.LeftButton == MouseButtonState.Pressed)
                        {
                            try
                            {
                                // DragMove throws if the left button is no longer down when it
                                // runs, so the exception is only logged.
                                srcWin.DragMove();
                            }
                            catch (Exception ex)
                            {
                                log.Warn("TitleBar_MouseMove, ex: ", ex);
                            }

                        }
                    }
                ));
            }
        }

        /// <summary>
        /// 通话视频布局网格大小发生变化事件
        /// </summary>
        public ICommand LayoutGrid_SizeChanged
        {
            get
            {
                // Created once and cached. Every grid size change recomputes the video cell
                // ratios.
                return layoutGrid_SizeChanged ?? (layoutGrid_SizeChanged = new RelayCommand(
                    () =>
                    {
                        ReCalcVideoGridRatio();
                    }
                ));
            }
        }

        private void stopAllTimer()
        {
            // The null-conditional calls allow this before the matching init methods have created
            // the timers.
            mIncallTimer?.Stop();
            mRecordTimer?.Stop();
            mRecordIconTimer?.Stop();
            mAudioInputTimer?.Stop();
        }

        private string CheckSchemeTopic(string mTargetname)
        {
            // A non-empty topic takes precedence over the target name. The chosen text is both
            // stored in UserDisplayName and returned.
            if (!string.IsNullOrEmpty(AppUIState.getIntance().Topic))
            {
                UserDisplayName = AppUIState.getIntance().Topic;
            }
            else
            {
                UserDisplayName = mTargetname;
            }
            return UserDisplayName;
        }

        /// <summary>
        /// 重绘视频界面布局
        /// </summary>
        private void RedrawVideoLayout()
        {
            // Needs at least two areas. Swapping areas 0 and 1 and flipping mBCameraMax exchanges
            // the camera and the remote video, and then both are redrawn.
            if (mlayoutAreaList.Count > 1)
            {
                mBCameraMax = !mBCameraMax;
                LayoutElemArea tempArea = mlayoutAreaList[0];
                mlayoutAreaList[0] = mlayoutAreaList[1];
                mlayoutAreaList[1] = tempArea;

                DrawRemoteVideoLayout();
                DrawCameraVideoLayout(false);
            }
        }

        private void initRecordIconTimer()
        {
            mRecordIconTimer = new DispatcherTimer();
            mRecordIconTimer.Tick += RecordIconTimerEvent;
            // The tick fires every 700 ms, but the timer is only set up here; it starts elsewhere.
            mRecordIconTimer.Interval = new TimeSpan(0, 0, 0, 0, 700);
        }

        /// <summary>
        /// 录制图标闪烁
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RecordIconTimerEvent(object sender, EventArgs e)
        {
            log.Debug("RecordIconTimerEvent");
            // Each tick flips mShowNow, so the record icon shows and hides in turn, giving a full
            // blink every 1.4 seconds.
            srcWin.Dispatcher.Invoke(new Action(
                () =>
                {
                    log.Debug("RecordIconTimerEvent0");
                    if (mShowNow)
                        RecordIconVisible = Visibility.Visible;
                    else
                        RecordIconVisible = Visibility.Hidden;
                    mShowNow = !mShowNow;
                }
                )
            );
        }

        private void initVideoGrid()
        {
            videoGrid.RowDefinitions.Clear();
            videoGrid.ColumnDefinitions.Clear();
            videoGrid.HorizontalAlignment = HorizontalAlignment.Stretch;
            videoGrid.VerticalAlignment = VerticalAlignment.Stretch;

            // Adds CommonMultiple rows and columns with default star sizes, so the grid is split
            // evenly in both directions.
            for (int i = 0; i < CommonMultiple; i++)
            {
                ColumnDefinition column = new ColumnDefinition();
                videoGrid.ColumnDefinitions.Add(column);

                RowDefinition rowDefinition = new RowDefinition();
                videoGrid.RowDefinitions.Add(rowDefinition);
            }

            //提示界面初始化
            LayoutCell.InitTipPopWin(videoGrid, CommonMultiple);
        }

        public bool IsAudioMute => mAudioMuteState;

        public bool IsVideoMute => mVideoMuteState;

        public Window TipPopWin => LayoutCell.TipPopWin;

        private void initAEDumper()
        {
            log.Info("InitAEDumper, enter, mEnabledAEDumper: " + DataManager.GetInstance().EnabledAEDumper);
            // When dumping is on, the dump folder is deleted and created again empty. A failure is
            // only logged, and dumping is still enabled with that path.
            if (DataManager.GetInstance().EnabledAEDumper)
            {
                try
                {
                    if (Directory.Exists(DataManager.GetInstance().AEDumperPath))
                    {
                        Directory.Delete(DataManager.GetInstance().AEDumperPath, true);
                    }
                    Directory.CreateDirectory(DataManager.GetInstance().AEDumperPath);
                }
                catch (Exception ex)
                {
                    log.Warn("AEDumperPath e: " + ex);
                }

                NemoServiceFactory.getNemoService()?.enableAEDumper(DataManager.GetInstance().AEDumperPath, 500);
            }
            else
            {
                NemoServiceFactory.getNemoService()?.disableAEDumper();
            }
            log.Info("InitAEDumper, exit.");
        }

        /// <summary>
        /// 初始化会议计时器
        /// </summary>
        private void initTimer()
        {
            mIncallTimer = new DispatcherTimer();
            mIncallTimer.Tick += DateAndTimerEvent;
            // The in-call timer ticks every second but does not start here. The label timer runs
            // every 100 ms from this point on.
            mIncallTimer.Interval = new TimeSpan(0, 0, 0, 1);

            mVideoLableUpdateTimer = new DispatcherTimer();
            mVideoLableUpdateTimer.Tick += videoLabelUpdateEvent;
            mVideoLableUpdateTimer.Interval = new TimeSpan(0, 0, 0, 0, 100);
            mVideoLableUpdateTimer.Start();
        }

        /// <summary>
        /// 扬声器动画显示，设置对应列宽度值
        /// </summary>
        public GridLength SpeakerValue
        {
            // Backs the width of the speaker level column, and sending the change notification
            // redraws the level bar.
            get
            {
                return this.mSpeakerValue;
            }
            set
            {
                this.mSpeakerValue = value;
                this.RaisePropertyChanged("SpeakerValue");
            }
        }

        /// <summary>
        /// 初始化音量大小显示动画定时器
        /// </summary>
        private void initAudioInputTimer()
        {
            mAudioInputTimer = new DispatcherTimer();
            mAudioInputTimer.Tick += (s, e) =>
            {
                int ret = NativeMedia.GetInstance().GetMicOutEnergy();
                // -1 means no mic energy value is available, so the capture peak meter is used
                // instead. Example: a peak of 0.5 gives 0.5×100×18/100 = 9.
                if (ret == -1)
                {
                    //If Audio Processing is Off
                    float media_inputPeakMeter = NativeMedia.GetInstance().GetCapturePeakMeter(AudioEndpointOrdinalManaged.eConnectedAudioDevice_Default) * 100;
                    float ratio = media_inputPeakMeter * 18 / 100;
                    SpeakerValue = new GridLength(ratio);
                }
                else
                {
                    // Integer maths truncates at each step. Example: 45 → 4500/90 = 50 → 1000/100
                    // = 10, and 10 → 11 → 220/100 = 2. So 90 reaches the full width of 20.
                    int ratio = ret * 100 / 90;
                    SpeakerValue = new GridLength(ratio * 20 / 100);
                }
            };
            mAudioInputTimer.Interval = new TimeSpan(0, 0, 0, 0, 200);
            // Setting IsEnabled already starts a DispatcherTimer, so the Start call after it
            // changes nothing.
            mAudioInputTimer.IsEnabled = true;
            mAudioInputTimer.Start();
        }

        private void initRecrod()
        {
            // When recording is hidden by configuration, all six record controls are collapsed.
            // Otherwise their visibility is left as it was.
            if (!DataManager.GetInstance().ShowRecordInCall)
            {

                StartRecordBtnVisible = Visibility.Collapsed;
                StartRecordForbiddenBtn.Visibility = Visibility.Collapsed;
                StopRecordBtnVisible = Visibility.Collapsed;
                StopRecordForbiddenBtnVisible = Visibility.Collapsed;
                PauseRecordBtnVisibility = Visibility.Collapsed;
                ResumeRecordBtnVisibility = Visibility.Collapsed;
            }
        }

        private void initSpeakerVolume()
        {
            log.Info("GetSpeakerVolume value: " + DataManager.GetInstance().VolumeValue);
            // The zero test runs before VolumnValue is loaded from DataManager, so it sees the
            // property's earlier value.
            if (VolumnValue == 0)
            {
                CloseVolumeBtn_Visibility = Visibility.Collapsed;
                OpenVolumeBtn_Visibility = Visibility.Visible;
            }

            // The stored volume is copied into the bound property and then sent to the service as
            // an int, so any fraction is dropped.
            VolumnValue = DataManager.GetInstance().VolumeValue;

            NemoServiceFactory.getNemoService()?.SetSpeakerVolume((int)VolumnValue);
        }

        //设置是否隐藏扩展列宽度
        private void updateColumnNemoLiveWidth(double width)
        {
            ColumnNemoLive.Width = new GridLength(width);
        }

        private void initCallSessionInfo()
        {
            //live call
            if (AppUIState.getIntance().CallSessionMode == UICallSessionMode.NemoLive)
            {
                // Live sessions use the default window width and show the live column and its
                // controls. Whether the end button or the quit button appears depends on
                // LiveAction being "start".
                srcWin.Width = (double)Application.Current.FindResource("defaultCallSessionWindowWidth");
                srcWin.MinWidth = (double)Application.Current.FindResource("defaultCallSessionWindowWidth");
                toolBarDropCallColumn.Width = new GridLength(90);
                updateColumnNemoLiveWidth(columnNemoLiveWidth);
                //Live Action
                if (AppUIState.getIntance().LiveAction.Equals("start"))
                {
                    EndLiveBtn.Visibility = Visibility.Visible;
                    QuitLiveBtn.Visibility = Visibility.Collapsed;
                }
                else
                {
                    EndLiveBtn.Visibility = Visibility.Collapsed;
                    QuitLiveBtn.Visibility = Visibility.Visible;
                }
                DropCallBtn.Visibility = Visibility.Collapsed;
                CallOnlyTitle.Visibility = Visibility.Collapsed;
                deviceNo.Visibility = Visibility.Collapsed;
                NemoLiveTitle.Visibility = Visibility.Visible;
                StartRecordForbiddenBtn.Visibility = Visibility.Collapsed;
            }
            else
            {
                srcWin.Width = (double)Application.Current.FindResource("minCallSessionWindowWidth");
                srcWin.MinWidth = (double)Application.Current.FindResource("minCallSessionWindowWidth");
                // Removes column index 1 outright, so this must run only once per window; a second
                // call would remove another column.
                CallSessionContent.ColumnDefinitions.RemoveAt(1);
                HideToolBar();
            }
        }

        private void SwitchWindowState(bool fullScreen)
        {
            // From Normal, the request picks full screen or maximized. From Maximized, a
            // full-screen request moves to full screen only if not already there, and everything
            // else restores Normal. Minimized changes nothing.
            switch (WindowState)
            {
                case WindowState.Normal: //current state

                    // The flag is set before the state changes, so the native size hook already
                    // sees the new mode. Going back to Normal leaves the flag unchanged until
                    // Normal is left again.
                    mFullScreenState = fullScreen;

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

                    if (fullScreen && !mFullScreenState)
                    {
                        mFullScreenState = fullScreen;
                        switch2FullScreenState();
                    }
                    else
                    {
                        switch2NormalState();
                    }
                    break;
            }
            // Shows the previous caption notification again after the window changes size.
            OnCaptionNotify(PreviousCapNotify);
        }

        private void switch2MaxState()
        {
            // Called only from Normal state, so the first assignment changes nothing and the
            // window is then maximized through the size hook.
            WindowState = WindowState.Normal;
            WindowState = WindowState.Maximized;

            AppUtils.changeButtonImageSource(BtnMainMax, "imageMaxNormal", "imgRestoreNormal");
            AppUtils.changeButtonImageSource(BtnMainMax, "imageMaxOver", "imgRestoreOver");
            AppUtils.changeButtonImageSource(BtnMainMax, "imageMaxClick", "imgRestoreClick");
            if (CallingPopWin != null)
            {
                // Centers the calling popup using half of the work area's right and bottom edges.
                CallingPopWin.Left = SystemParameters.WorkArea.Right / 2 - CallingPopWin.ActualWidth / 2;
                CallingPopWin.Top = SystemParameters.WorkArea.Bottom / 2 - CallingPopWin.ActualHeight / 2;
            }
            UpdateLabelPosition(false);
        }

        private void switch2FullScreenState()
        {
            // An already maximized window is resized directly to the primary monitor's full
            // rectangle. Otherwise it is maximized, and the hook gives the monitor size because
            // mFullScreenState is already true.
            if (WindowState == WindowState.Maximized)
            {
                Win32.POINT lPoint;
                Win32.GetCursorPos(out lPoint);
                var lPrimaryScreen = Win32.MonitorFromPoint(new Win32.POINT(0, 0), Win32.MonitorOptions.MONITOR_DEFAULTTOPRIMARY);
                Win32.MONITORINFO lPrimaryScreenInfo = new Win32.MONITORINFO();
                if (!Win32.GetMonitorInfo(lPrimaryScreen, lPrimaryScreenInfo))
                    return;

                var winHandle = new WindowInteropHelper(srcWin).Handle;
                Win32.SetWindowPos(winHandle, (IntPtr)0, lPrimaryScreenInfo.rcMonitor.Left, lPrimaryScreenInfo.rcMonitor.Top, lPrimaryScreenInfo.rcMonitor.Right - lPrimaryScreenInfo.rcMonitor.Left, lPrimaryScreenInfo.rcMonitor.Bottom - lPrimaryScreenInfo.rcMonitor.Top, 0x40);
            }
            else
            {
                //FullScreen , if not maximized
                WindowState = WindowState.Maximized;
            }
            UpdateLabelPosition(true);
        }

        private void switch2NormalState()
        {
            // Restores the normal window and puts the max images back on the button, undoing the
            // swap done for maximized states.
            WindowState = WindowState.Normal;
            AppUtils.changeButtonImageSource(BtnMainMax, "imageMaxNormal", "imgMaxNormal");
            AppUtils.changeButtonImageSource(BtnMainMax, "imageMaxOver", "imgMaxOver");
            AppUtils.changeButtonImageSource(BtnMainMax, "imageMaxClick", "imgMaxClick");
            UpdateLabelPosition(false);
        }

        public void HideCallSessionToolbar()
        {
            // A row height of 0 hides the bottom toolbar, and ShowCallSessionToolbar sets it back
            // to 72.
            layoutBootomGrid.Height = new GridLength(0);
        }

        public void ShowCallSessionToolbar()
        {
            layoutBootomGrid.Height = new GridLength(72);
        }
    }
}
