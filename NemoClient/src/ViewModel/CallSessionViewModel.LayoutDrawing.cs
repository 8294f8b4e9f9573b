/*
 * Drives the video area of a call window. Layout updates from the SDK are parked in a pending
 * field, then applied in two stages: the pre stage updates shared layout state and FECC
 * capability, and the post stage draws either the grid or one maximized cell. Double-clicking a
 * cell switches between the grid and a maximized view, using the forced-layout target kept in
 * AppUIState. Call lifecycle callbacks fill the title, number, device type, toolbar buttons and
 * FECC availability. Helpers keep the annotation window aligned with the received content image.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using log4net;
using NemoClient.View;
using NemoClient.View.Utils;
using VellaLix.Service;
using VellaLix.Service.Types;
using VellaLix.Utils.Common;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Shell;
using System.Windows.Threading;
using WinXYSDK;
using System.Windows.Controls;
using UICommons.Base;
using NemoClient;
using VellaLix.Module.RestAPI;
using NemoClient.ViewModel;
using WindowInteropHelper = System.Windows.Interop.WindowInteropHelper;
using Newtonsoft.Json;
using LayoutCell = NemoClient.View.Utils.LayoutCell;
using System.ComponentModel.Design;

namespace NemoClient.ViewModel
{
    public partial class CallSessionViewModel : CommonViewModel
    {
        /// <summary>
        /// Draws the local camera into the cell named "cameraCellName", using the first entry of
        /// mlayoutAreaList as its area when one exists. When video is muted, the preview gets no
        /// video element and the method stops there. The camera video element is only fetched and
        /// attached in NormalWindow mode. In that branch the final argument is therefore always
        /// false.
        /// </summary>
        private void DrawCameraVideoLayout(bool UpdateVideoIconNow = false)
        {
            // 当开启演示模式，且布局模式为演示模式（只有演示有视频）或者是内容模式且不为2*2分平分
            if (DataManager.GetInstance().IsContentRecv && (DataManager.GetInstance().ContentRecvLayoutMode == UILayoutContentRecvMode.CONTENT_ONLY ||
                    (DataManager.GetInstance().ContentRecvLayoutMode == UILayoutContentRecvMode.TWO_PIC_SYMMETRIC && mLayoutNumber > 2)))
            {
                return;
            }
            String cameraLayoutElemName = "cameraCellName";
            log.Info(string.Format("---video elemt--- DrawCameraVideoLayout,mlayoutAreaList.count:{0}", mlayoutAreaList?.Count));
            LayoutCell cameraElement = GetBorderFromList(cameraLayoutElemName);
            if (mlayoutAreaList?.Count > 0)
            {
                UpdateLayoutImageItem(cameraElement, cameraLayoutElemName, mlayoutAreaList[0]);
            }
            if (mVideoMuteState)
            {
                cameraElement.UpdateLocalPreview(null, AppUIState.getIntance().DisplayName, mAudioMuteState, true, false, false, false);
                return;
            }
            if (WindowShowMode == WindowMode.NormalWindow)
            {
                FrameworkElement cameraVidElem = NemoServiceFactory.getNemoService()?.getVideoElement4Camera(VideoCaptureOrdinalManaged.MAIN);
                cameraElement.UpdateLocalPreview(cameraVidElem, AppUIState.getIntance().DisplayName, mAudioMuteState, false, WindowShowMode != WindowMode.NormalWindow);
            }
        }
        /// <summary>
        /// Handles mouse-up on a layout cell border and reacts only to a double click (ClickCount
        /// 2).
        /// </summary>
        private void LayoutBorderMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                Border border = sender as Border;

                // The cell index comes from parsing the border's Name from character 11 onward, so
                // every cell border must be named with an 11-character prefix followed by a
                // number. A name of any other shape throws here.
                int indexElem = int.Parse(border.Name.Substring(11));
                handleDoubleClickLayoutElem(indexElem);
                log.Info("LayoutBorderMouseUp,the Border name is:" + border.Name);
            }
        }

        /// <summary>
        /// Toggles a cell between the grid and a maximized view. When a cell is already maximized
        /// (mMaxELemNum &gt;= 0), the forced layout is cleared, FECC availability is recomputed and
        /// the grid is rebuilt. Otherwise index 0 maximizes the local camera and index n &gt; 0
        /// maximizes remote layoutInfos[n-1]. Either way, forced-layout state and AI popups are
        /// reset first, so they start clean for the new view.
        /// </summary>
        private void handleDoubleClickLayoutElem(int index)
        {
            IsFeccEnable = false;
            AppUIState.getIntance().ForceID.Clear();
            AppUIState.getIntance().ForcedCap = 0;
            AppUIState.getIntance().ForceLayoutIsVideoMute = false;
            ClearAllAiPopWin();
            // mMaxELemNum of -1 means the grid is shown. Any value of 0 or more is the index of
            // the maximized cell.
            if (mMaxELemNum >= 0)
            {
                if (AppUIState.getIntance().FECCWindow != null)
                {
                    AppUIState.getIntance().FECCWindow.updatePidDevCapability();
                }
                // Restoring the grid: FECC stays disabled unless the relevant remote reports a
                // nonzero feccOri.
                mMaxELemNum = -1;
                // In chairman mode FECC follows the chairman's entry, matched by ChairmanCallUri.
                // Otherwise it follows the only layout entry when there is exactly one, or else
                // the active layout info.
                if (AppUIState.getIntance().IsChairmanMode && AppUIState.getIntance().LayoutInfo?.layoutInfos?.Length > 0)
                {
                    string hostUrl = AppUIState.getIntance().ChairmanCallUri;
                    var m = AppUIState.getIntance().LayoutInfo.layoutInfos.ToList().Find(item => item.callUri == hostUrl);
                    if (m != null && m.feccOri != 0)
                    {
                        IsFeccEnable = mConfMgFeccEnable;
                    }
                }
                else
                {
                    if (AppUIState.getIntance().LayoutInfo?.layoutInfos.Length == 1)
                    {
                        foreach (WinXYSDK.UILayoutResultElementManaged info in AppUIState.getIntance().LayoutInfo.layoutInfos)
                        {
                            if (info.feccOri != 0)
                            {
                                IsFeccEnable = mConfMgFeccEnable;
                            }
                        }
                    }
                    else
                    {
                        if (DataManager.GetInstance().ActiveLayoutInfo != null && DataManager.GetInstance().ActiveLayoutInfo.feccOri != 0)
                        {
                            IsFeccEnable = mConfMgFeccEnable;
                        }
                    }
                }
                UpdateLabelPosition(mFullScreenState);
                // ConstructLayout is passed here as the callback, so the grid is rebuilt through
                // the stream update and not drawn directly.
                mCustomLayoutMgr.UpdateRequiredStream(false, ConstructLayout);
            }
            else
            {
                if (index == 0)
                {
                    mMaxELemNum = 0;
                    // Forcing the local view: session id 0 with AV_NONE and the SELF_URL target.
                    // PreHandleLayoutChanged checks for this target and keeps the forced view when
                    // an empty layout arrives.
                    AppUIState.getIntance().ForceID.Set(0, AVSessionTypeManaged.AV_NONE, ForceTarget.SELF_URL);
                    mCustomLayoutMgr.UpdateRequiredStream(false);
                }
                else if (index > 0)
                {
                    // Cell indexes are 1-based for remote cells. An index larger than the array
                    // length is rejected before any array access.
                    if (mCurrentStreamInfo is null || index > mCurrentStreamInfo.layoutInfos.Length)
                    {
                        log.Error(string.Format("Error in handleDoubleClickLayoutElem,the index is{0},and the length of layoutInfos is{1}", index, mCurrentStreamInfo?.layoutInfos?.Length));
                        return;
                    }
                    mMaxELemNum = index;
                    if (index > mCurrentStreamInfo?.layoutInfos?.Length)
                    {
                        log.Info(string.Format("handleDoubleClickLayoutElem out of range:{0},{1}", index, mCurrentStreamInfo?.layoutInfos?.Length));
                        return;
                    }
                    // The forced target is the selected remote's session id, session type and call
                    // URI. ForcedCap and ForceLayoutIsVideoMute record its FECC capability and
                    // mute flag.
                    AppUIState.getIntance().ForceID.Set(mCurrentStreamInfo.layoutInfos[index - 1].sessionId,
                         mCurrentStreamInfo.layoutInfos[index - 1].sessionType,
                          mCurrentStreamInfo.layoutInfos[index - 1].callUri);

                    mCustomLayoutMgr.UpdateRequiredStream(false);
                    AppUIState.getIntance().ForcedCap = mCurrentStreamInfo.layoutInfos[index - 1].feccOri;
                    AppUIState.getIntance().ForceLayoutIsVideoMute = mCurrentStreamInfo.layoutInfos[index - 1].isVideoMute;

                    // A call URI containing "DESK", "APP" or "SOFT" never gets FECC. Every other
                    // URI gets the conference setting, except a "TVBOX" URI whose entry in the
                    // shared layout has feccOri 0.
                    if (mCurrentStreamInfo.layoutInfos[index - 1].callUri.Contains("DESK") || mCurrentStreamInfo.layoutInfos[index - 1].callUri.Contains("APP") || mCurrentStreamInfo.layoutInfos[index - 1].callUri.Contains("SOFT"))
                    {
                        IsFeccEnable = false;
                    }
                    else
                    {
                        IsFeccEnable = mConfMgFeccEnable;
                        if (mCurrentStreamInfo.layoutInfos[index - 1].callUri.Contains("TVBOX") && AppUIState.getIntance().LayoutInfo != null)
                        {
                            var m = AppUIState.getIntance().LayoutInfo.layoutInfos.ToList().Find(item => item.callUri == mCurrentStreamInfo.layoutInfos[index - 1].callUri);
                            if (m != null && m.feccOri == 0)
                            {
                                IsFeccEnable = false;
                            }
                        }
                    }

                    // move it to the position[0]
                    if (index > 1)
                    {
                        WinXYSDK.UILayoutResultElementManaged temp = mCurrentStreamInfo.layoutInfos[index - 1];
                        mCurrentStreamInfo.layoutInfos[index - 1] = mCurrentStreamInfo.layoutInfos[0];
                        mCurrentStreamInfo.layoutInfos[0] = temp;
                    }
                }
                // The FECC window is refreshed, the maximized cell is drawn, and labels are
                // repositioned for the current full-screen state.
                AppUIState.getIntance().FECCWindow.updatePidDevCapability();
                DrawMaxLayoutElem();
                UpdateLabelPosition(mFullScreenState);
            }
        }
        /// <summary>
        /// Draws the single maximized cell. The grid is set to a 16:9 ratio (1.7777778 = 1920/1080)
        /// and every other cell is cleared. The chosen area is then stretched over the full
        /// 0..CommonMultiple range. Slot 0 of mlayoutAreaList is the camera and slot 1 the first
        /// remote.
        /// </summary>
        private void DrawMaxLayoutElem()
        {
            if (mlayoutAreaList == null || mlayoutAreaList.Count < 1)
            {
                log.Error("DrawMaxLayoutElem - mlayoutAreaList is null or count=0");
                return;
            }

            UpdateVideoGridLayout(1.7777778f);
            // When the local camera is maximized, clearing starts at 0. Otherwise it starts at 1,
            // so remote element 0, which is about to be drawn maximized, is kept.
            int start = mMaxELemNum == 0 ? 0 : 1;
            for (int i = start; i < mLayoutNumber; ++i)
            {
                ClearRemoteElem(i);
            }
            mLayoutMode = "MaxPreview";
            // 选中本端画面
            if (mMaxELemNum == 0)
            {
                // The local preview's area covers the whole grid.
                mlayoutAreaList[0] = new LayoutElemArea(
                    0,
                    0,
                    CommonMultiple,
                    CommonMultiple);
                DrawCameraVideoLayout();
            }
            else
            {
                String cameraLayoutElemName = "cameraCellName";
                // When a remote is maximized, the local camera cell is removed entirely. The first
                // remote's area takes the whole grid, but only if that slot exists.
                DeleteLayoutImageItem(cameraLayoutElemName);
                if (mlayoutAreaList.Count >= 2)
                {
                    mlayoutAreaList[1] = new LayoutElemArea(
                        0,
                        0,
                        CommonMultiple,
                        CommonMultiple);
                }
                DrawRemoteVideoLayoutElem(0);
            }
        }

        #region "附加信息区"
        /// <summary>
        /// Moving the call window shifts where the content appears on screen, so the annotation
        /// overlay must follow.
        /// </summary>
        private void CallSessionWindow_LocationChanged(object sender, EventArgs e)
        {
            OnContentRecvViewChanged();
        }

        /// <summary>
        /// Resizing the content cell changes the fitted image rectangle that the annotation overlay
        /// must cover.
        /// </summary>
        private void ContentBdVideoCell_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            OnContentRecvViewChanged();
        }

        /// <summary>
        /// Re-fits the annotation window to the received content, but only while it is visible and
        /// the local side is not the one sharing. When sharing locally, there is no received
        /// content image to align to.
        /// </summary>
        private void OnContentRecvViewChanged()
        {
            if (AppUIState.getIntance().AnnotationWindow.Visibility == Visibility.Visible && !DataManager.GetInstance().SharingLocalContent)
            {
                Rect rect = GetContentWindowRect();
                AppUIState.getIntance().AnnotationWindow.SetWindowSize(rect);
            }
        }

        /// <summary>
        /// Keeps the raise-hand list for the active call. Events for any other callIndex are
        /// ignored. A "requestSpeak" whose uri is already listed is dropped, so each uri appears at
        /// most once. A "cancelSpeak" removes the matching entry.
        /// </summary>
        public void OnInformation(int callIndex, Information information)
        {
            if (information is null)
            {
                log.Error("OnInformation,information is null");
                return;
            }
            if (AppUIState.getIntance().CallIndex == callIndex)
            {
                if (information?.type == "requestSpeak")
                {
                    for (int i = 0; i < Informations?.Count; i++)
                    {
                        if (Informations[i]?.uri?.Equals(information?.uri) == true)
                        {
                            return;
                        }
                    }
                    AddInformation(information);
                }

                if (information?.type == "cancelSpeak")
                {
                    RemoveInformation(information);
                }
            }
        }
        #endregion

        #region "共享内容"
        /// <summary>
        /// 更新 annotation 的坐标
        /// </summary>
        public void UpdateAnnotationRect()
        {
            // GetContentWindowRect returns a zero rectangle when it has nothing to measure or
            // fails. Such a result is skipped so the overlay is not collapsed.
            Rect rect = GetContentWindowRect();
            if (rect.Width != 0 && rect.Height != 0)
            {
                AppUIState.getIntance().AnnotationWindow.SetWindowSize(rect);
            }
        }

        /// <summary>
        /// 根据图片大小和mContentRecvViewBorder大小计算其矩阵rectangles
        /// </summary>
        /// <returns></returns>
        public Rect GetContentWindowRect()
        {

            // The rectangle stays at zero size if the content border or the annotation stream info
            // is missing, or if any step throws.
            Rect rectangle = new Rect(0, 0, 0, 0);
            try
            {
                VideoStreamInfoManagedAnnotation videoStreamInfo = AppUIState.getIntance().mAnnotationInfo;

                if (mContentRecvViewBorder != null && videoStreamInfo != null)
                {
                    // PointToScreen yields device pixels. TransformFromDevice converts them to WPF
                    // device-independent units, the same units as ActualWidth and ActualHeight.
                    Point point = mContentRecvViewBorder.PointToScreen(new Point(0, 0));
                    PresentationSource source = PresentationSource.FromVisual(srcWin);
                    Point monitorPoint = source.CompositionTarget.TransformFromDevice.Transform(point);
                    // The image is fitted inside the border while keeping its aspect ratio. Images
                    // wider than 16:9 keep the border's width and shrink in height; narrower ones
                    // keep the border's height and shrink in width. An image of exactly 16:9 keeps
                    // the full border size.
                    double imgAspectRatio = (videoStreamInfo.originalWidth * 1.0) / videoStreamInfo.originalHeight;
                    double borderWidth = mContentRecvViewBorder.ActualWidth;
                    double borderHeight = mContentRecvViewBorder.ActualHeight;
                    rectangle.Width = mContentRecvViewBorder.ActualWidth;
                    rectangle.Height = mContentRecvViewBorder.ActualHeight;
                    if (imgAspectRatio > 1920.0 / 1080)
                    {
                        if (videoStreamInfo.originalWidth > borderWidth)
                        {
                            // Worked example: a 1920x800 image in a 960x540 border gives height
                            // 800 / (1920 / 960) = 400. The rectangle is 960x400.
                            borderHeight = videoStreamInfo.originalHeight / (videoStreamInfo.originalWidth / borderWidth);
                            rectangle.Height = borderHeight;
                        }
                        else
                        {
                            borderHeight = mContentRecvViewBorder.ActualWidth / imgAspectRatio;
                            rectangle.Height = borderHeight;
                        }
                    }
                    else if (imgAspectRatio < 1920.0 / 1080)
                    {
                        if (videoStreamInfo.originalHeight > borderHeight)
                        {
                            borderWidth = videoStreamInfo.originalWidth / (videoStreamInfo.originalHeight / borderHeight);
                            rectangle.Width = borderWidth;
                        }
                        else
                        {
                            borderWidth = mContentRecvViewBorder.ActualHeight * imgAspectRatio;
                            rectangle.Width = borderWidth;
                        }
                    }
                    // The fitted rectangle is centered in the border. Continuing the example: Y =
                    // top + (540 - 400) / 2 = top + 70, and X = left, since the width is
                    // unchanged.
                    rectangle.X = monitorPoint.X + (mContentRecvViewBorder.ActualWidth - borderWidth) / 2;
                    rectangle.Y = monitorPoint.Y + (mContentRecvViewBorder.ActualHeight - borderHeight) / 2;
                }
            }
            catch (Exception e)
            {
                log.Error(e.Message);
                log.Error(e.StackTrace);
            }
            return rectangle;
        }
        #endregion

        #region 帮助类或者辅助方法
        /// <summary>
        /// 获取本地的音视频静默状态
        /// 音频静默、视频静默 = 17
        /// 音频静默、视频开启 = 16
        /// 音频开启、视频静默 = 1
        /// 音频开启、视频开启 = 0
        /// </summary>
        /// <returns></returns>
        public byte GetAV_state()
        {
            // The combined case is tested first because either single-flag test would otherwise
            // match it. Audio mute contributes 16 and video mute 1, so the values add up.
            if (mVideoMuteState && mAudioMuteState)
            {
                return 17;
            }
            else if (mVideoMuteState)
            {
                return 1;
            }
            else if (mAudioMuteState)
            {
                return 16;
            }
            else
            {
                return 0;
            }
        }

        public void UpdateRequiredStreams()
        {
            // Asks the custom layout manager to re-request streams. This does nothing if the
            // manager has not been created yet.
            mCustomLayoutMgr?.UpdateRequiredStream(false);
        }

        /// <summary>
        /// Passes the layout list straight to the custom layout manager.
        /// </summary>
        public void OnLayoutList(LayoutList layoutList)
        {
            mCustomLayoutMgr.UpdateLayoutList(layoutList);
        }
        #endregion

        /// <summary>
        /// 视频布局更新
        /// </summary>
        /// <param name="info"></param>
        public void onVideoLayoutChanged(WinXYSDK.UILayoutResultManaged info)
        {
            // update CommonLayoutCell LayoutNum
            UICommons.Base.CommonLayoutCell.LayoutNum = info?.layoutInfos?.Length ?? 0;

            // Only stores the new layout. Drawing is deferred to HandleLayoutChanged, so a burst
            // of updates is applied once, using the latest value.
            log.Debug("onVideoLayoutChanged." + JsonUtil.toJson(info));
            log.Info(string.Format("onVideoLayoutChanged,LayoutNum:{0}", UICommons.Base.CommonLayoutCell.LayoutNum));

            // mRefreshLayoutT is reset only when no layout is pending. Later updates in the same
            // burst overwrite mNewLayoutInfo but keep the count that began with the first update.
            if (mNewLayoutInfo is null)
            {
                mRefreshLayoutT = 0;
            }
            mNewLayoutInfo = info;
        }

        /// <summary>
        /// Moves the pending layout into the current state. The order matters: shared LayoutInfo is
        /// published first, then content annotation sizing, FECC capability, sorting and change
        /// analysis run on the new data. Only after that does mCurrentStreamInfo switch over.
        /// Clearing mNewLayoutInfo at the end lets the next onVideoLayoutChanged start a fresh
        /// refresh count.
        /// </summary>
        private void PreHandleLayoutChanged()
        {
            // notifyTimer is stopped whenever the new layout is not known to be empty.
            if (mNewLayoutInfo?.layoutInfos.Length != 0)
            {
                notifyTimer.Stop();
            }
            // 请求布局数组为0, 清空强制布局
            if (AppUIState.getIntance().ForceID.CallUri != ForceTarget.SELF_URL && mNewLayoutInfo.layoutInfos.Length == 0)
            {
                mlayoutAreaList.Clear();
                mMaxELemNum = -1;
                AppUIState.getIntance().ForceID.Clear();
                AppUIState.getIntance().ForcedCap = 0;
                mCustomLayoutMgr.UpdateRequiredStream(false);
            }

            AppUIState.getIntance().LayoutInfo = mNewLayoutInfo;
            AnalyzeContentAnnotationSize(mNewLayoutInfo);
            FeccCapProc(mNewLayoutInfo);
            PreSortLayoutInfos(mNewLayoutInfo);
            AnalyzeLayoutChangedInfo(mNewLayoutInfo);
            mCurrentStreamInfo = mNewLayoutInfo;
            mNewLayoutInfo = null;
        }

        /// <summary>
        /// Draws the state prepared by PreHandleLayoutChanged, so it must run after it. With no
        /// valid forced target, positions are computed and the remote grid and camera are drawn.
        /// With a valid forced target, only the maximized cell is drawn.
        /// </summary>
        private void PostHandleLayoutChanged()
        {
            #region "绘制布局"
            if (!AppUIState.getIntance().ForceID.IsValid())
            {
                CacuLayoutElemsPos();
                ContentLayoutInfoAdjust();
                DrawRemoteVideoLayout();
                UpdateCameraVideoLayout();
            }
            else
            {
                DrawMaxLayoutElem();
            }
            #endregion

            #region "画中画布局"
            if (mCurrentStreamInfo != null)
            {
                MiniWindowElementChanged();
            }
            #endregion

            // The codec-shortage popup is shown at most once every ten minutes. The flag blocks
            // repeats until a one-shot DispatcherTimer clears it and stops itself.
            if (!hasNotifiedCodecAbilityShortage)
            {
                // Only the first layout entry in the codec-ability-shortage state is needed to
                // trigger the notice.
                var element = mCurrentStreamInfo?.layoutInfos?.Where(a => a.layoutState == LayoutVideoStateManaged.LAYOUT_VIDEO_STATE_CODEC_ABILITY_SHORTAGE).FirstOrDefault();
                if (element != null)
                {
                    log.Info("CodecAbilityShortage start notify");
                    hasNotifiedCodecAbilityShortage = true;
                    var r = Application.Current.TryFindResource("codecResourceShortage");
                    AppUIState.getIntance().popupNotify(r.ToString(), srcWin, fontSize: 14, opacity:0.8);

                    DispatcherTimer timer = new DispatcherTimer()
                    {
                        Interval = TimeSpan.FromMinutes(10)
                    };
                    timer.Start();
                    timer.Tick += (s, args) =>
                    {
                        hasNotifiedCodecAbilityShortage = false;
                        timer.Stop();
                        log.Info("CodecAbilityShortage can restart notify");
                    };
                }
            }

            //会中开启水印
            if (DataManager.GetInstance().IsContentRecv)
            {
                // Reapplies the current watermark while content is being received.
                OnWatermarkChangedEvent(AppUIState.getIntance().Watermark);
            }
        }

        /// <summary>
        /// Applies a pending layout only when the call is connected and not on hold. Otherwise
        /// mNewLayoutInfo is left in place, so the same layout is applied on a later call once the
        /// call is connected and off hold. mPreLayoutHandled is set true on every path.
        /// </summary>
        private void HandleLayoutChanged()
        {
            if (mNewLayoutInfo is null || !mIsConnected || mIsOnholdState)
            {
                mPreLayoutHandled = true;
                return;
            }

            log.Info("HandleLayoutChanged.");
            PreHandleLayoutChanged();
            PostHandleLayoutChanged();
            mPreLayoutHandled = true;
        }

        /// <summary>
        /// Runs when a call connects. It sets mIsConnected, which allows pending layouts to be
        /// drawn, and records the connect time. It then fills the title and numbers from the remote
        /// device and derives button texts, meeting flags and FECC from the device type. Finally it
        /// applies the in-call mute settings and opens the chat window.
        /// </summary>
        public void onCallConnected(int callIndex, String vcNumber, DeviceInfo target)
        {
            log.Info("-: " + callIndex + " vcNumber: " + vcNumber + " target.type:" + (target != null ? target.Type.ToString() : "null") + " mVideoMuteState:" + mVideoMuteState + " mAudioMuteState:" + mAudioMuteState);
            mIsConnected = true;
            CloseCallingPopWin();
            mCallConnectedTime = System.DateTime.Now;
            drawDefaultCameraVideoLayout();
            if (target != null)
            {
                UserNumber = target.Number;
                Title = CheckSchemeTopic(target.DisplayName);
                DeveiceNumber = string.Format("({0})", target.Number);
                ToolBarTitle = target.Number;
                // Cloud meeting rooms skip AdjustRecordBtnVisibility here. The record button is
                // adjusted for every other device type.
                if (target.Type != EDeviceType.EDTCloudMeetingRoom)
                {
                    AdjustRecordBtnVisibility();
                }
                if (target.Type == EDeviceType.EDTCloudMeetingRoom)
                {
                    InviteCallUrlVisible = AppUIManager.GetManager().MeetingInviteUrlVisible;
             
                    object ObjButnParticipateText = Application.Current.FindResource("CtlParticipatefBtnTxt");
                    object ObjButnConfText = Application.Current.FindResource("CtlConfBtnTxt");
                    object ObjButnLiveText = Application.Current.FindResource("CtlLiveBtnTxt");
                    // The host button reads as the conference label when the room is the user's
                    // own cloud meeting number, and as the participant label otherwise. In
                    // NemoLive mode the live label replaces both.
                    if (target.Number.Equals(DataManager.GetInstance().MyCloudMeetingNumber))
                    {
                        HostBtnTxt = ObjButnConfText != null ? ObjButnConfText.ToString() : "";
                        AppUIState.getIntance().IsMeetingOwner = true;
                    }
                    else
                    {
                        HostBtnTxt = ObjButnParticipateText != null ? ObjButnParticipateText.ToString() : "";
                        AppUIState.getIntance().IsMeetingOwner = false;
                    }
                    if (AppUIState.getIntance().CallSessionMode == UICallSessionMode.NemoLive)
                    {
                        HostBtnTxt = ObjButnLiveText != null ? ObjButnLiveText.ToString() : "";
                    }
                    // The entering tone plays only for cloud meeting rooms, and only when enabled.
                    // ringEnteringTone records that it was started.
                    if (DataManager.GetInstance().EnableEnteringTone)
                    {
                        StartEnteringPlay();
                        ringEnteringTone = true;
                    }
                }
                else
                {
                    AppUIState.getIntance().IsMeetingOwner = false;
                }
                // Any device type except EDTUnknown counts as a meeting.
                AppUIState.getIntance().IsMeeting = (target.Type != EDeviceType.EDTUnknown); 
                // The meeting-management button is replaced by its disabled variant for app,
                // unknown and group targets.
                if (target.Type == EDeviceType.EDTAPP
                    || target.Type == EDeviceType.EDTUnknown
                    || target.Type == EDeviceType.EDTGroup)
                {
                    MeetingMgrBtnVisible = Visibility.Collapsed;
                    MeetingMgrForbiddenBtn = Visibility.Visible;
                }
                else
                {
                    MeetingMgrBtnVisible = Visibility.Visible;
                    MeetingMgrForbiddenBtn = Visibility.Collapsed;
                }

                if (target.Type == EDeviceType.EDTAPP)
                {
                    IsFeccEnable = false;
                }
                else
                {
                    IsFeccEnable = mConfMgFeccEnable;
                }
            }
            // With a nonempty vcNumber, recording permission is checked. When vcNumber differs
            // from the number shown, it becomes UserNumber and its call URL info is requested
            // again.
            if (vcNumber != null && vcNumber != string.Empty)
            {
                NemoServiceFactory.getNemoService()?.restCheckRecordAuth(vcNumber);

                if (UserNumber != vcNumber)
                {
                    UserNumber = vcNumber;
                    NemoServiceFactory.getNemoService()?.restGetCallUrlInfo(vcNumber, null);
                }
            }

            AppUIState.getIntance().CallIndex = callIndex;
            State = CallSessionState.eCallConnected;
            DataManager.GetInstance().IsLayoutIsGalleryMode = false;
            // Mute settings chosen for in-call use are applied as soon as the call connects.
            if (DataManager.GetInstance().InCallVideoMute)
            {
                DrawMuteCamera();
            }
            if (DataManager.GetInstance().InCallMicMute)
            {
                Action_MuteMic();
            }
            if (AppUIState.getIntance().mAnonymousLogin)
            {
                // Anonymous users get no recording controls: both grid columns collapse to zero
                // width.
                GridRecordBtn.Width = new GridLength(0);
                GridRecordTxt.Width = new GridLength(0);
            }
            initAEDumper();
            OpenMeetingChatWindow(false);
            if (srcWin != null)
            { 
                srcWin.Activate();
            }
        }

        /// <summary>
        /// The mute flag is set before Action_Camera and the redraw, so the camera cell is drawn in
        /// its muted form.
        /// </summary>
        private void DrawMuteCamera()
        {
            mVideoMuteState = true;
            Action_Camera();
            DrawCameraVideoLayout(false);
        }


        /// <summary>
        /// Fills the call header from the call URL lookup. A response without a displayName is
        /// ignored. The shown number is info.number, or info.callNumber when that is empty. The
        /// call timers and the record icon timer are restarted here. The device type comes from
        /// AppUtils.analysisDeviceType, which may rewrite both number and type through ref.
        /// </summary>
        public void onCallUrlInfo(CallUrlInfoResponse info, RestAPIResults err)
        {
            if (info is null || info.displayName is null)
            {
                log.Error("onCallUrlInfo info is null, err: " + err);
                return;
            }

            mCurrentCallInfo = info;
            // 优先根据lable2判断,lable2不存在再根据callnumber
            string number = info.number;
            if (number == null || number == string.Empty || number.Length <= 0) number = info.callNumber;

            String vcNumber = "";
            // Recording permission is checked only when the active call session has a nonempty
            // vcNumber.
            if (DataManager.GetInstance().ActiveCallSession != null
                && DataManager.GetInstance().ActiveCallSession.mCallInfoManaged != null
                && DataManager.GetInstance().ActiveCallSession.mCallInfoManaged.vcNumber != null
                && DataManager.GetInstance().ActiveCallSession.mCallInfoManaged.vcNumber.Length > 0)
            {
                vcNumber = DataManager.GetInstance().ActiveCallSession.mCallInfoManaged.vcNumber;
                NemoServiceFactory.getNemoService()?.restCheckRecordAuth(vcNumber);
            }

            StopTimer();
            initTimer();
            StartTimer();
            initRecordIconTimer();
            UserNumber = number;
            Title = CheckSchemeTopic(info.displayName);
            DeveiceNumber = string.Format("({0})", number);
            ToolBarTitle = info.callNumber;
            EDeviceType type = EDeviceType.EDTUnknown;
            AppUtils.analysisDeviceType(info, ref number, ref type);
            DeviceType = type;
            if (type == EDeviceType.EDTCloudMeetingRoom)
            {
                object ObjButnParticipateText = Application.Current.FindResource("CtlParticipatefBtnTxt");
                object ObjButnConfText = Application.Current.FindResource("CtlConfBtnTxt");
                if (info.callNumber.Equals(DataManager.GetInstance().MyCloudMeetingNumber))
                {
                    HostBtnTxt = ObjButnConfText != null ? ObjButnConfText.ToString() : "";
                    AppUIState.getIntance().IsMeetingOwner = true;
                }
                else
                {
                    HostBtnTxt = ObjButnParticipateText != null ? ObjButnParticipateText.ToString() : "";
                    AppUIState.getIntance().IsMeetingOwner = false;
                }
            }
            AppUIState.getIntance().IsMeeting = (type != EDeviceType.EDTUnknown); 
            if (DeviceType != EDeviceType.EDTCloudMeetingRoom)
            {
                AdjustRecordBtnVisibility();
            }
            if (DeviceType == EDeviceType.EDTAPP
                || DeviceType == EDeviceType.EDTUnknown
                 || DeviceType == EDeviceType.EDTGroup)
            {
                MeetingMgrBtnVisible = Visibility.Collapsed;
                MeetingMgrForbiddenBtn = Visibility.Visible;
            }
            else
            {
                MeetingMgrBtnVisible = Visibility.Visible;
                MeetingMgrForbiddenBtn = Visibility.Collapsed;
            }
            // In NemoLive mode, an open web overlay is disposed and closed here. The normal call
            // controls are then shown again and the live-only buttons hidden.
            if (AppUIState.getIntance().CallSessionMode == UICallSessionMode.NemoLive && mWebBrowserOverlay != null)
            {
                HostBtnTxt = (string)App.Current.FindResource("CtlConfBtnTxt");
                mWebBrowserOverlay._wb.Dispose();
                mWebBrowserOverlay.Close();
                mWebBrowserOverlay = null;
                DropCallBtn.Visibility = Visibility.Visible;
                CallOnlyTitle.Visibility = Visibility.Visible;
                deviceNo.Visibility = Visibility.Visible;
                StartRecordForbiddenBtn.Visibility = Visibility.Visible;
                NemoLiveTitle.Visibility = Visibility.Collapsed;
                EndLiveBtn.Visibility = Visibility.Collapsed;
                QuitLiveBtn.Visibility = Visibility.Collapsed;
                updateColumnNemoLiveWidth(0);
            }
        }

        /// <summary>
        /// Updates the header and state for an outgoing call. It does nothing while an incoming
        /// call is shown. A null target marks the call as failed. A video-muted local side gets the
        /// audio-calling state instead of the calling state. Any exception is logged and swallowed.
        /// </summary>
        public void onCalling(int callIndex, DeviceInfo target)
        {
            try
            {
                if (State == CallSessionState.eIncomingCall)
                {
                    log.Info("onCalling is incoming calling ");
                    return;
                }
                if (target is null)
                {
                    log.Info("onCalling target is null ");
                    State = CallSessionState.eCallFailure;
                    return;
                }
                if (target.Type == EDeviceType.EDTAPP
                    || target.Type == EDeviceType.EDTUnknown
                    || target.Type == EDeviceType.EDTGroup)
                {
                    MeetingMgrBtnVisible = Visibility.Collapsed;
                    MeetingMgrForbiddenBtn = Visibility.Visible;
                }
                else
                {
                    MeetingMgrBtnVisible = Visibility.Visible;
                    MeetingMgrForbiddenBtn = Visibility.Collapsed;
                }
                if (AppUIState.getIntance().CallSessionMode == UICallSessionMode.NemoLive)
                {
                    InitNemoLiveWeb();
                    // In NemoLive mode the call window is centered horizontally in the work area
                    // after the live web view is set up.
                    AppUIState.getIntance().mCallSessionWindow.Left = (SystemParameters.WorkArea.Width - AppUIState.getIntance().mCallSessionWindow.ActualWidth) / 2;
                }
                log.Info("onCalling " + callIndex + " " + target.Number);
                SetDefaultRemoteHeaderImage(target.Type);
                
                AppUIState.getIntance().SetRemoteHeaderImage(target.PortrailUrl);
                UserNumber = target.Number;
                Title = CheckSchemeTopic(target.DisplayName);
                DeveiceNumber = string.Format("({0})", target.Number);
                DeviceType = target.Type;
                if (mVideoMuteState)
                {
                    State = CallSessionState.eAudioCalling;
                }
                else
                {
                    State = CallSessionState.eCalling;
                }
            }
            catch (Exception e)
            {
                log.Error("CallSessionViewModel - onCalling - " + e.Message);
                log.Error("CallSessionViewModel - onCalling - " + e.StackTrace);
            }

        }

        public void onIncomingCallUrlInfo(CallUrlInfoResponse urlInfo, RestAPIResults result)
        {
            // Setting Topmost true and then false brings the window to the front without leaving
            // it always on top.
            Topmost = true;
            Topmost = false;

            // A failed lookup marks the call as failed before any incoming-call state is shown. A
            // successful lookup with a null response falls back to the call's own remote name,
            // number and URI.
            if (result != RestAPIResults.NoError)
            {
                log.Info("onIncomingCallUrlInfo info is null ");
                State = CallSessionState.eCallFailure;
                return;
            }
            State = CallSessionState.eIncomingCall;

            CallSession call = DataManager.GetInstance().IncomingCallSession;
            if (call == null || call.mCallInfoManaged == null)
            {
                log.Info("onIncomingCall info is null ");
                State = CallSessionState.eCallFailure;
                return;
            }

            log.Info("onIncomingCallUrlInfo info" + JsonUtil.toJson(call));
            // NNR请求失败
            if (urlInfo == null)
            {
                AppUIState.getIntance().SetRemoteHeaderImage(call.mCallInfoManaged.remoteURI);
                UserDisplayName = call.mCallInfoManaged.remoteName;
                UserNumber = call.mCallInfoManaged.remoteTel;
                Title = call.mCallInfoManaged.remoteName;
                DeveiceNumber = string.Format("({0})", (call.mCallInfoManaged.remoteTel));
            }
            else
            {
                log.Info("==> onIncomingCallUrlInfo " + urlInfo + ";number:" + urlInfo.number);
                SetDefaultRemoteHeaderImage(urlInfo.numberType);
                AppUIState.getIntance().SetRemoteHeaderImage(urlInfo.avatar);
                UserDisplayName = call.mCallInfoManaged.remoteName;
                UserNumber = urlInfo.number;
                EDeviceType type = DeviceType;
                String no = UserNumber;
                // analysisDeviceType starts from the current DeviceType and the looked-up number.
                // Only the type it returns is kept; the adjusted number is discarded.
                AppUtils.analysisDeviceType(urlInfo, ref no, ref type);
                DeviceType = type;
                Title = urlInfo.displayName;
                DeveiceNumber = string.Format("({0})", urlInfo.number);
            }
        }

        /// <summary>
        /// Only NALERT call events are shown, as a long in-call hint. Events with no content are
        /// logged and skipped.
        /// </summary>
        public void onCallEventReport(WinXYSDK.CallEventReportInfoManaged info)
        {
            if (info is null || info.eventContent is null)
            {
                log.Info("onCallEventReport info or info.eventContent is null");
                return;
            }
            log.Info("onCallEventReport type: " + info.callEventType + " eventContent" + info.eventContent);
            if (info.callEventType == WinXYSDK.CallEventTypeManaged.NALERT)
            {
                HintMessageShow(info.eventContent, MsgIncallShowState.MsgIncallLongInfoShow, "");
            }
        }
    }
}
