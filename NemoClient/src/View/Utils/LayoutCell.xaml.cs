/*
 * Drives one video tile in a conference layout. It takes layout data from the SDK and decides
 * whether the tile shows live video, a picture, or a notice with a name and state text, then hands
 * the result to the base class's update methods. A single static tip window is shared by all
 * tiles: InitTipPopWin creates and shows it, ReleaseTipPopWin closes it, and each tile receives
 * whatever window exists when it is constructed. The tile also reports a volume percentage for its
 * call URI from the shared audio meter list. It raises sizeChangedEvent when its rendered size
 * crosses into a different video-size class.
 */
using VellaLix.Utils.Common;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using UICommons.Base;
using log4net;
using NemoClient.ViewModel;
using WinXYSDK;
using System.Windows.Interop;

namespace NemoClient.View.Utils
{
    public partial class LayoutCell : CommonLayoutCell
    {
        /// <summary>
        /// Shared by every LayoutCell and passed to the base constructor. Tiles built before
        /// InitTipPopWin, or after ReleaseTipPopWin, therefore receive null.
        /// </summary>
        private static VideoTipWin mVideoTipWin;
        private ILog log = LogManager.GetLogger(typeof(LayoutCell).Name);

        private Image mPicContent = null;

        /// <summary>
        /// sessionId and callUri are set only when a ready live video element is shown. Until then
        /// they stay -1 and empty, and GetVolumePersent returns 0.
        /// </summary>
        public int sessionId = -1;
        public String callUri = "";
        /// <summary>
        /// Starts muted, so UpdateAudioVolume ignores levels until an update reports the audio as
        /// unmuted.
        /// </summary>
        public bool isAudioMute_ = true;
        public UILayoutResultElementManaged info = null;
        
        public SizeChangedEvent sizeChangedEvent = null;

        /// <summary>
        /// Raises sizeChangedEvent only when the size class from CustomLayoutMgr changes, not on
        /// every pixel of resizing. It does nothing at all while window size followup is disabled.
        /// </summary>
        private void LayoutCell_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (DataManager.GetInstance().EnableWindowSizeFollowup == false)
            {
                return;
            }

            VedioSize curVedioSize = CustomLayoutMgr.GetVedioSizeByWH(ActualWidth, ActualHeight);

            if (curVedioSize != preVedioSize)
            {
                preVedioSize = curVedioSize;

                if (sizeChangedEvent != null)
                {
                    sizeChangedEvent();
                }
            }
        }

        /// <summary>
        /// The initial class is P1080, so the first resize notifies only if the tile's size maps to
        /// some other class.
        /// </summary>
        private VedioSize preVedioSize = VedioSize.P1080;
        public LayoutCell()
            : base(mVideoTipWin)
        {
            // All images and the brush come from the application resources. FindResource throws if
            // a key is missing, so a tile cannot be constructed without these entries.
            MicMuteImage = (BitmapImage)Application.Current.FindResource("imgMicMuteOnVideo");
            MicVolumeImage = (BitmapImage)Application.Current.FindResource("imgMuteMic");
            MicBaseImage = (BitmapImage)Application.Current.FindResource("imgMuteMicBase");
            MicVolumeBrush = (Brush)(SolidColorBrush)Application.Current.FindResource("MicVolumeBar");
            LayoutCellBgImage = (BitmapImage)Application.Current.FindResource("imgLayoutItemBG");
            DefaultRoundHeadImage = (BitmapImage)Application.Current.FindResource("imageDefaulContact104");
            Loaded += LayoutCell_Loaded;

            //用于布局宫格在50%缩放后，缩放回来，底部（ct_bottom,ct_top）在FullScrean时的错位
            SizeChanged -= LayoutCell_SizeChanged;
            // The removal just above ensures this handler ends up attached exactly once.
            SizeChanged += LayoutCell_SizeChanged;
            
        }

        public static void InitTipPopWin(FrameworkElement parentFe, int CommonMultiple)
        {
            // A new window is created only when none exists or the old one was closed, so repeated
            // calls do not stack windows. Existing tiles keep the window they were constructed
            // with.
            if (null == mVideoTipWin || mVideoTipWin.IsClosed)
            {
                mVideoTipWin = new VideoTipWin("VedioTipPopWin", parentFe);
                mVideoTipWin.InitGrid(CommonMultiple);
                mVideoTipWin.Show();
            }

        }

        public static System.Windows.Window TipPopWin
        {
            get
            {
                return mVideoTipWin;
            }

        }
        public static void ReleaseTipPopWin()
        {
            if (null != mVideoTipWin)
            {
                // Close first, then clear the field, so the next InitTipPopWin builds a fresh
                // window.
                mVideoTipWin.Close();
                mVideoTipWin = null;
            }

        }
        private void LayoutCell_Loaded(object sender, RoutedEventArgs e)
        {
        }

        public double GetVolumePersent()
        {
            double dVolume = 0;
            if (AppUIState.getIntance().audioMeterInfos == null || string.IsNullOrEmpty(callUri))
            {
                return dVolume;
            }
            foreach (AudioMeterInfoManaged am in AppUIState.getIntance().audioMeterInfos)
            {
                if (am.callUri == callUri)
                {
                    // Energy is on a 0–127 scale and is mapped to 0–100. For example, 127 gives
                    // 100 and 64 gives about 50.4. Only the first meter with a matching URI is
                    // used.
                    dVolume = am.energy * 100d / 127d;
                    break;
                }
            }
            return dVolume;
        }
        public override void UpdateLocalPreview(FrameworkElement tartget, string displayname, bool isAudioMute, bool isVideoMute, bool hidePopWin = false, bool delayPopWin = false, bool isPIP = false)
        {
            isAudioMute_ = isAudioMute;
            // A muted local camera shows the local-preview label, the generic mute text and the
            // default head image instead of the video element.
            if (isVideoMute)
            {
                UpdateNotify((string)Application.Current.FindResource("localPreviewLable"),
                    (string)Application.Current.FindResource("layoutStateMute"), isAudioMute,false,DefaultRoundHeadImage,delayPopWin,hidePopWin,isPIP);
            }
            else
            {
                UpdateFrameworkElement(tartget, displayname, "element: local preview is null.", isAudioMute,false, true,delayPopWin, hidePopWin, isPIP);
            }
        }

        private void UpdatePicContent(FrameworkElement picContent, bool isPIP = false)
        {
            UpdateFrameworkElement(picContent, string.Empty, "element: pic content is null.", false,false, false,false,false, isPIP);
        }

        public void UpdateAudioVolume(double dVolume = -1)
        {
            // The default -1 and any value outside 0–100 are ignored. Every value is ignored while
            // this tile's audio is muted.
            if (isAudioMute_ == false && dVolume >= 0 && dVolume <= 100)
            {
                UpdateVolume(dVolume);
            }
        }

        public override void UpdateLayoutCell(object layoutInfo, bool hidePopWin = false, bool delayPopWin = false, bool isPIP = false, bool displayNameLeftTop = false)
        {
            info = layoutInfo as WinXYSDK.UILayoutResultElementManaged;
            if (info == null)
            {
                log.Warn("layoutInfo is null.");
            }
            else
            {
                // The local participant is never shown as active speaker. The flag is cleared on
                // the info object itself, not on a copy held here.
                if(info.sessionType == AVSessionTypeManaged.AV_LOCAL_SESSION &&
                    info.isActiveSpeaker)
                {
                    info.isActiveSpeaker = false;
                }
                log.Debug("UpdateLayoutCell info:" + JsonUtil.toJson(info));

                string remoteUri = info.callUri;
                BitmapImage userPhoto = null;
                // Cached photos are keyed by call URI. Without one, the notice falls back to
                // DefaultRoundHeadImage.
                if (CallSessionViewModel.LatoutCellUserImagelist.ContainsKey(remoteUri))
                {
                    userPhoto = CallSessionViewModel.LatoutCellUserImagelist[remoteUri];
                }


                isAudioMute_ = info.isAudioMute;
                //水印处理
                string watermarkText = null;
                // Visible watermark text is applied only to the local tile; every other tile
                // passes null.
                if (info.sessionType == AVSessionTypeManaged.AV_LOCAL_SESSION
                    && NemoClient.Util.WatermarkUtil.IsShowApparentWatermark())
                {
                    watermarkText = NemoClient.Util.WatermarkUtil.GetApparentWatermarkText(true);
                }

                // Any state other than ready shows a notice instead of video. The notice uses the
                // base64-decoded remote name plus a state text from GetRemoteVideoStateString.
                if (info.layoutState != LayoutVideoStateManaged.STATE_READY)
                {
                    UpdateNotify(UICommons.Base.Utils.DecodeBase64String(info.remoteName),
                        GetRemoteVideoStateString(info.layoutState, info.videoMuteReason),
                        info.isAudioMute, info.isActiveSpeaker,
                        userPhoto == null ? DefaultRoundHeadImage : userPhoto, false, delayPopWin, hidePopWin, isPIP, watermarkText);
                }
                else
                {
                    //更新图片
                    //云录制
                    if(info.uiResource.viewId == IntPtr.Zero
                        && info.sessionType == AVSessionTypeManaged.AV_LOCAL_SESSION)
                    {
                        // The image is created once and reused. Its Source is bound two-way to
                        // ContentImage on the tile's DataContext, so new pictures arrive through
                        // the binding rather than through this call.
                        if (null == mPicContent)
                        {
                            mPicContent = new Image();
                            Binding oBinding = new Binding();
                            oBinding.Mode = BindingMode.TwoWay;
                            oBinding.Path = new PropertyPath("ContentImage", new object[0]);
                            mPicContent.SetBinding(Image.SourceProperty, oBinding);
                        }
                        UpdatePicContent(mPicContent,isPIP);
                    }
                    else
                    {
                        callUri = info.callUri;
                        sessionId = (int)info.sessionId;
                        // The ?. operator yields null when no service is available. In that case
                        // the base update receives a null element along with a message naming the
                        // URI.
                        FrameworkElement userVideoImage = VellaLix.Service.NemoServiceFactory.getNemoService()?.getVideoElement(info.dataSourceID);
                        UpdateFrameworkElement(userVideoImage, UICommons.Base.Utils.DecodeBase64String(info.remoteName),
                        "element: " + info.callUri + " is null.",
                        info.isAudioMute, info.isActiveSpeaker,
                        false, delayPopWin, hidePopWin, isPIP, displayNameLeftTop, watermarkText);
                    }
                }
            }
        }

        private string GetRemoteVideoStateString(LayoutVideoStateManaged state, MuteReasonManaged videoMuteReason)
        {
            string state2String = string.Empty;
            // Maps a layout state to a localized string. For STATE_MUTE, the generic mute text is
            // replaced by a reason-specific one for the four handled reasons; for example,
            // MUTE_BY_BWLIMIT gives layoutStateVideoMuteByBwlimit, and any other reason keeps the
            // generic text. Both audio-only states share one string, and unlisted states fall back
            // to the generic mute text.
            switch (state)
            {
                case LayoutVideoStateManaged.STATE_MUTE:
                    state2String = (string)Application.Current.FindResource("layoutStateMute");
                    if(videoMuteReason == MuteReasonManaged.MUTE_BY_USER)
                    {
                        state2String = (string)Application.Current.FindResource("layoutStateVideoMuteByUser");
                    }else if(videoMuteReason == MuteReasonManaged.MUTE_BY_BWLIMIT)
                    {
                        state2String = (string)Application.Current.FindResource("layoutStateVideoMuteByBwlimit");
                    }
                    else if(videoMuteReason == MuteReasonManaged.MUTE_BY_NOINPUT)
                    {
                        state2String = (string)Application.Current.FindResource("layoutStateVideoMuteByNoinput");
                    }
                    else if(videoMuteReason == MuteReasonManaged.MUTE_BY_CONFMANAGER)
                    {
                        state2String = (string)Application.Current.FindResource("layoutStateVideoMuteByConfmanager");
                    }
                    break;
                case LayoutVideoStateManaged.STATE_REQUESTING:
                    state2String = (string)Application.Current.FindResource("layoutStateRequesting");
                    break;
                case LayoutVideoStateManaged.STATE_NETBAD:
                    state2String = (string)Application.Current.FindResource("layoutStateNetBad");
                    break;
                case LayoutVideoStateManaged.STATE_NOT_SUPPORT_BY_CODEC:
                    state2String = (string)Application.Current.FindResource("LayoutStateNoDecoder");
                    break;
                case LayoutVideoStateManaged.STATE_TELEPHONE:
                    state2String = (string)Application.Current.FindResource("layoutStateTelephone");
                    break;
                case LayoutVideoStateManaged.STATE_AUDIO_ONLY:
                    state2String = (string)Application.Current.FindResource("layoutStateAudioOnly");
                    break;
                case LayoutVideoStateManaged.STATE_AUDIO_ONLY_MUTE:
                    state2String = (string)Application.Current.FindResource("layoutStateAudioOnly");
                    break;
                case LayoutVideoStateManaged.STATE_NO_CPU_RESOURCE:
                    state2String = (string)Application.Current.FindResource("layoutStateNoCpuResource");
                    break;
                default:
                    state2String = (string)Application.Current.FindResource("layoutStateMute");
                    break;
            }

            return state2String;
        }

        /// <summary>
        /// Parameterless callback raised by LayoutCell_SizeChanged; handlers must read the tile's
        /// size themselves.
        /// </summary>
        public delegate void SizeChangedEvent();
    }
}
