/*
 * Manages the camera settings page: it lists the video input devices reported by the Nemo service,
 * keeps the chosen device in AppUIState's settings and shows a live local preview. Device
 * selection always prefers the saved current ID, then the saved history ID, then the first device,
 * both when the combo box is filled and when devices change. The preview element from the service
 * is moved into a separate WindowOverlay placed over LocalCameraBd. The expected order is
 * constructor, Init, Page_Loaded, and Uninit when leaving. The isInitSelectChanged flag keeps
 * programmatic combo-box changes from acting as user choices.
 */
using log4net;
using VellaLix.Service;
using System;
using System.Windows;
using System.Windows.Controls;
using WinXYSDK;
using VellaLix.Utils.Common;
using System.Windows.Threading;
using VellaLix.Service.Types;
using NemoClient.View.Utils;
using VellaLix.Module.RestAPI;
using NemoClient.ViewModel;

namespace NemoClient.View
{
    /// <summary>
    /// SettingsVideoSetPage.xaml 的交互逻辑
    /// </summary>
    public partial class SettingsVideoSetPage : Page
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(SettingsVideoSetPage).Name);

        /// <summary>
        /// Latest device array from the service, reloaded by InitCameraStatus, Init and
        /// InitVideoInDeviceList; combo-box item i is built from element i, so indexes line up.
        /// </summary>
        private WinXYSDK.MediaDevInfoManaged[] videoInDeviceList = null;

        /// <summary>
        /// True while code fills the combo box, so videoDeviceComboBox_SelectionChanged ignores
        /// those selections; it starts true and is lowered after each fill.
        /// </summary>
        private bool isInitSelectChanged = true;
        /// <summary>
        /// Overlay window hosting the camera video; replaced on each Page_Loaded and closed in
        /// Uninit.
        /// </summary>
        private WindowOverlay windowOverlay = null;
        /// <summary>
        /// Local camera video element from the service, set in Init when at least one camera exists
        /// and placed into the overlay by Page_Loaded.
        /// </summary>
        private FrameworkElement elemt = null;

        public SettingsVideoSetPage()
        {
            InitializeComponent();

            InitCameraStatus();
        }

        /// <summary>
        /// Refreshes the device array and sets DataManager.NoCameraAvailable to whether it is
        /// empty.
        /// </summary>
        private void InitCameraStatus()
        {
            videoInDeviceList = NemoServiceFactory.getNemoService()?.GetMediaDevList(MediaDevTypeManaged.VideoInput);
            log.Info("videoInDeviceList:" + JsonUtil.toJson(videoInDeviceList));
            if (videoInDeviceList.Length == 0)
                DataManager.GetInstance().NoCameraAvailable = true;
            else
                DataManager.GetInstance().NoCameraAvailable = false;
        }
        /// <summary>
        /// Fills the combo box with the guard flag raised, then reloads the devices; with none,
        /// LocalCameraBd shows a background image, otherwise the saved current device is chosen and
        /// the camera started.
        /// </summary>
        public void Init()
        {
            isInitSelectChanged = true;
            InitVideoInDeviceList();
            isInitSelectChanged = false;

            LocalCameraBd.Child = null;
            videoInDeviceList = NemoServiceFactory.getNemoService()?.GetMediaDevList(MediaDevTypeManaged.VideoInput);

            if (videoInDeviceList.Length == 0)
            {
                //没有摄像头的话，显示默认背景图
                Image img = new Image();
                img.Source = Application.Current.FindResource("imgLayoutItemBG") as System.Windows.Media.Imaging.BitmapImage;
                LocalCameraBd.Child = img;
            }
            else
            {
                log.Info("---Init else---");
                WinXYSDK.ChooseDevParamManaged param = new WinXYSDK.ChooseDevParamManaged();
                param.devType = WinXYSDK.MediaDevTypeManaged.VideoInput;
                param.symbolicLink = AppUIState.getIntance().AppSettingsInfo.videoInID;
                param.vidCapOrdinal = WinXYSDK.VideoCaptureOrdinalManaged.VIDEOLOCAL;
                NemoServiceFactory.getNemoService()?.ChooseMediaDev(param);

                NemoServiceFactory.getNemoService()?.StartCamera(VideoCaptureOrdinalManaged.VIDEOLOCAL);
                elemt = NemoServiceFactory.getNemoService()?.getVideoElement4Camera(VideoCaptureOrdinalManaged.VIDEOLOCAL);
                // A WPF element can have only one parent, so the video element is removed from its
                // current Border before Page_Loaded places it in the overlay.
                if (elemt.Parent != null)
                    ((Border)(elemt.Parent)).Child = null;
            }

            // The checkbox shows the stored isCallDisableCamera setting.
            CallDefaultVideoCb.IsChecked = AppUIState.getIntance().mLocalSetting.isCallDisableCamera;

        }

        public void Uninit()
        {
            // 离开该页面则停止视频/音频的预览采集
            if ((windowOverlay != null))
            {
                // The video element is taken out of the overlay before closing it so the element
                // is left without a parent and can be placed again later.
                windowOverlay.CameraBorder.Child = null;
                windowOverlay.Close();
            }

            NemoServiceFactory.getNemoService()?.StopCamera(VideoCaptureOrdinalManaged.VIDEOLOCAL);
            LocalCameraBd.Child = null;
        }

        public void onUserProfileChanged(VellaLix.Module.RestAPI.UserProfile profile)
        {
            CheckVideoInDevice();
        }

        /// <summary>
        /// Only video input events matter; DEFAULT_UPDATED also reselects the device, and every
        /// video input event rebuilds the combo box under the guard flag.
        /// </summary>
        public void onMediaDeviceChanged(WinXYSDK.MediaDevTypeManaged type, WinXYSDK.MediaDevEventManaged evt)
        {
            log.Info("onMediaDeviceChanged type: " + type.ToString() + ", evt:" + evt.ToString());

            if (type != WinXYSDK.MediaDevTypeManaged.VideoInput)
                return;

            if (evt == WinXYSDK.MediaDevEventManaged.DEFAULT_UPDATED)
            {
                CheckVideoInDevice();
                SetAppSettingsInfo();
            }

            isInitSelectChanged = true;
            InitVideoInDeviceList();
            isInitSelectChanged = false;
        }

        /// <summary>
        /// Picks a device in three steps: the current ID, then the history ID (copied into the
        /// current ID), then the first device. With devices [A, B], current ID C and history ID B,
        /// B is chosen and becomes current; with history ID D, A is chosen. An empty list chooses
        /// nothing. The camera restarts only while the settings window is on the video tab.
        /// </summary>
        private void CheckVideoInDevice()
        {
            //显示摄像头状态
            InitCameraStatus();

            //设置摄像头设备
            int selectidx = 0;
            bool isFind = false;
            WinXYSDK.ChooseDevParamManaged param = new WinXYSDK.ChooseDevParamManaged();
            isFind = false;
            if (videoInDeviceList.Length != 0)
            {
                for (selectidx = 0; selectidx < videoInDeviceList.Length; selectidx++)
                {
                    if (videoInDeviceList[selectidx].symbolicLink.Equals(AppUIState.getIntance().AppSettingsInfo.videoInID))
                    {
                        isFind = true;
                        param.devType = WinXYSDK.MediaDevTypeManaged.VideoInput;
                        param.symbolicLink = videoInDeviceList[selectidx].symbolicLink;
                        param.vidCapOrdinal = WinXYSDK.VideoCaptureOrdinalManaged.VIDEOLOCAL;
                        NemoServiceFactory.getNemoService()?.ChooseMediaDev(param);
                        if (AppUIState.getIntance().MainWindowLabel == MainWindowRoute.SettingsPage &&
                            AppUIState.getIntance().SetPageLabel == SetPageRoute.SetVideoPage)
                            NemoServiceFactory.getNemoService()?.StartCamera(VideoCaptureOrdinalManaged.VIDEOLOCAL);
                        break;
                    }
                }

                // The current ID matched no device, so the history ID is tried next.
                if (!isFind)
                {
                    for (int i = 0; i < videoInDeviceList.Length; i++)
                    {
                        if (videoInDeviceList[i].symbolicLink.Equals(AppUIState.getIntance().AppsettingsHistory.videoInID))
                        {
                            isFind = true;
                            param.devType = WinXYSDK.MediaDevTypeManaged.VideoInput;
                            param.symbolicLink = videoInDeviceList[i].symbolicLink;
                            param.vidCapOrdinal = WinXYSDK.VideoCaptureOrdinalManaged.VIDEOLOCAL;
                            NemoServiceFactory.getNemoService()?.ChooseMediaDev(param);
                            if (AppUIState.getIntance().MainWindowLabel == MainWindowRoute.SettingsPage && AppUIState.getIntance().SetPageLabel == SetPageRoute.SetVideoPage)
                                NemoServiceFactory.getNemoService()?.StartCamera(VideoCaptureOrdinalManaged.VIDEOLOCAL);
                            AppUIState.getIntance().AppSettingsInfo.videoInID = AppUIState.getIntance().AppsettingsHistory.videoInID;
                            SetAppSettingsInfo();
                            break;
                        }
                    }
                }

                // Neither saved ID matched, so the first device becomes the current setting.
                if (!isFind)
                {
                    AppUIState.getIntance().AppSettingsInfo.videoInID = videoInDeviceList[0].symbolicLink;
                    param.devType = WinXYSDK.MediaDevTypeManaged.VideoInput;
                    param.symbolicLink = videoInDeviceList[0].symbolicLink;
                    param.vidCapOrdinal = WinXYSDK.VideoCaptureOrdinalManaged.VIDEOLOCAL;
                    NemoServiceFactory.getNemoService()?.ChooseMediaDev(param);
                    if (AppUIState.getIntance().MainWindowLabel == MainWindowRoute.SettingsPage && AppUIState.getIntance().SetPageLabel == SetPageRoute.SetVideoPage)
                        NemoServiceFactory.getNemoService()?.StartCamera(VideoCaptureOrdinalManaged.VIDEOLOCAL);
                    SetAppSettingsInfo();
                }
            }
        }

        /// <summary>
        /// Items are added in array order and index 0 is selected by default. A match on the
        /// current ID is selected and returns at once. Otherwise a match on the history ID is
        /// selected and also copied into the current ID. If neither matches, index 0 stays selected
        /// but the saved setting is left unchanged.
        /// </summary>
        private void InitVideoInDeviceList()
        {
            videoDeviceComboBox.Items.Clear();
            videoInDeviceList = NemoServiceFactory.getNemoService()?.GetMediaDevList(MediaDevTypeManaged.VideoInput);

            if (videoInDeviceList.Length == 0)
            {
                log.Info("InitAudioInDeviceList videoInDeviceList is null");
            }
            else
            {
                int selectidx = 0;
                for (selectidx = 0; selectidx < videoInDeviceList.Length; selectidx++)
                {
                    videoDeviceComboBox.Items.Add(new CameraListItem(videoInDeviceList[selectidx]));
                }

                if (selectidx >= 0)
                {
                    videoDeviceComboBox.SelectedIndex = 0;
                    for (int i = 0; i < videoInDeviceList.Length; i++)
                    {
                        if (videoInDeviceList[i].symbolicLink.Equals(AppUIState.getIntance().AppSettingsInfo.videoInID))
                        {
                            videoDeviceComboBox.SelectedIndex = i;
                            return;
                        }
                    }
                    for (int i = 0; i < videoInDeviceList.Length; i++)
                    {
                        if (videoInDeviceList[i].symbolicLink.Equals(AppUIState.getIntance().AppsettingsHistory.videoInID))
                        {
                            videoDeviceComboBox.SelectedIndex = i;
                            AppUIState.getIntance().AppSettingsInfo.videoInID = AppUIState.getIntance().AppsettingsHistory.videoInID;
                            SetAppSettingsInfo();
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs only for real user choices within range. It chooses and starts the device, moves
        /// the old current ID into history and stores the new one; picking B while A is current
        /// leaves history A and current B.
        /// </summary>
        private void videoDeviceComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            WinXYSDK.ChooseDevParamManaged param = new WinXYSDK.ChooseDevParamManaged();

            int selectidx = videoDeviceComboBox.SelectedIndex;
            if (selectidx < 0 || isInitSelectChanged)
                return;
            if (selectidx >= videoInDeviceList.Length)
                return;

            param.devType = WinXYSDK.MediaDevTypeManaged.VideoInput;
            param.symbolicLink = videoInDeviceList[selectidx].symbolicLink;
            param.vidCapOrdinal = WinXYSDK.VideoCaptureOrdinalManaged.VIDEOLOCAL;
            NemoServiceFactory.getNemoService()?.ChooseMediaDev(param);

            NemoServiceFactory.getNemoService()?.StartCamera(VideoCaptureOrdinalManaged.VIDEOLOCAL);
            AppUIState.getIntance().AppsettingsHistory.videoInID = AppUIState.getIntance().AppSettingsInfo.videoInID;
            AppUIState.getIntance().AppSettingsInfo.videoInID = videoInDeviceList[selectidx].symbolicLink;
            SetAppSettingsInfo();
        }

        /// <summary>
        /// Assigns each settings object back to its own property so that any property setter logic
        /// runs again after the objects were changed in place.
        /// </summary>
        private void SetAppSettingsInfo()
        {
            AppUIState.getIntance().AppSettingsInfo = AppUIState.getIntance().AppSettingsInfo;
            AppUIState.getIntance().AppsettingsHistory = AppUIState.getIntance().AppsettingsHistory;
        }

        /// <summary>
        /// Stores the flip choice in AppUIState and applies it to the local preview straight away.
        /// </summary>
        private void VideoImageCB_Click(object sender, RoutedEventArgs e)
        {
            AppUIState.getIntance().IsLocalPreviewFlip = VideoImageCB.IsChecked.Value;

            NemoServiceFactory.getNemoService()?.SetLocalPreviewFlipping(VideoCaptureOrdinalManaged.VIDEOLOCAL, VideoImageCB.IsChecked.Value);

        }

        /// <summary>
        /// Saves whether calls start with the camera off, persists the local settings and sets the
        /// in-call video mute state to match; a null checkbox or state counts as unchecked.
        /// </summary>
        private void CallDefaultVideoCb_OnClick(object sender, RoutedEventArgs e)
        {
            AppUIState.getIntance().mLocalSetting.isCallDisableCamera = CallDefaultVideoCb?.IsChecked ?? false;
            StringDbManager.GetInstance().UpdateLocalSetting();

            DataManager.GetInstance().InCallVideoMute = CallDefaultVideoCb?.IsChecked ?? false;
        }

        /// <summary>
        /// Closes any earlier overlay and creates a new one over LocalCameraBd, tied to the main
        /// control window. A VideoHWND preview is re-parented before it goes into the overlay's
        /// border.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            Window localWindow = AppUIState.getIntance().MainControlWindow;

            windowOverlay?.Close();
            windowOverlay = new WindowOverlay(LocalCameraBd, localWindow as Window);
            if (windowOverlay != null)
            {
                if (elemt as VideoHWND is VideoHWND videoHWND)
                {
                    videoHWND.ResetParent();
                }
                windowOverlay.CameraBorder.Child = elemt as UIElement;
            }
            windowOverlay.Show();
            // Keeps the overlay aligned with the page whenever the page is resized.
            this.SizeChanged += SettingsVideoSetPage_SizeChanged;
        }
        /// <summary>
        /// Tells the overlay to recompute its size and position after the page changes size.
        /// </summary>
        private void SettingsVideoSetPage_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (windowOverlay != null)
            {
                windowOverlay.OnSizeLocationChanged();
            }
        }
    }
}
