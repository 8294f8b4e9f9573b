using log4net;
using NemoClient.ViewModel;
using System.Windows;
using VellaLix.Service;
using WinXYSDK;

namespace NemoClient.View
{
    /// <summary>
    /// Lets the user pick a camera other than the main one and shares it as content. The dialog
    /// result is true once the camera stream has been asked for.
    /// </summary>
    public partial class SharingCameraSettingWindow : Window
    {
        private static ILog log = LogManager.GetLogger(typeof(SharingCameraSettingWindow).Name);

        public SharingCameraSettingWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            cameraComboBox.Items.Clear();
            MediaDevInfoManaged[] cameras = NemoServiceFactory.getNemoService()?.GetMediaDevList(MediaDevTypeManaged.VideoIn);
            if (cameras != null)
            {
                // The camera that carries the main video is left out; it cannot be shared as well.
                foreach (MediaDevInfoManaged camera in cameras)
                {
                    if (!camera.symbolicLink.Equals(AppUIState.getIntance().AppSettingsInfo.videoInID))
                    {
                        cameraComboBox.Items.Add(new CameraListItem(camera));
                    }
                }
            }
            bool hasCamera = cameraComboBox.Items.Count > 0;
            cameraComboBox.SelectedIndex = hasCamera ? 0 : -1;
            tbNoCamera.Visibility = hasCamera ? Visibility.Collapsed : Visibility.Visible;
            BtnOk.IsEnabled = hasCamera;
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            CameraListItem item = cameraComboBox.SelectedItem as CameraListItem;
            if (item == null)
            {
                return;
            }
            AppUIState state = AppUIState.getIntance();
            log.Info("share camera: " + item.devinfo.devFriendlyName);
            state.SharingLocalCameraLink = item.devinfo.symbolicLink;
            ChooseDevParamManaged param = new ChooseDevParamManaged();
            param.devType = MediaDevTypeManaged.VideoIn;
            param.symbolicLink = item.devinfo.symbolicLink;
            param.vidCapOrdinal = VideoCaptureOrdinalManaged.VIDEO_CAPTURE_ORDINAL_CAMERA_SECONDARY;
            NemoServiceFactory.getNemoService()?.ChooseMediaDev(param);
            NemoServiceFactory.getNemoService()?.StartCamera(VideoCaptureOrdinalManaged.VIDEO_CAPTURE_ORDINAL_CAMERA_SECONDARY);
            // When another share is running, PrePlayDualStream stops it and the camera stream is
            // started once that share has ended.
            if (state.PrePlayDualStream(UIDualStreamSharingType.Camera, state.DualStreamMode))
            {
                NemoServiceFactory.getNemoService()?.dualStreamStart(state.CallIndex, state.DualStreamMode, DualStreamTypeManaged.eDualStreamTypeCamera, state.bEnableAnnotation);
            }
            state.UIDualStreamSharingType = UIDualStreamSharingType.Camera;
            DialogResult = true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        /// <summary>
        /// The call window, disabled while this dialog is open, is enabled again however it closes.
        /// </summary>
        private void Window_Closed(object sender, System.EventArgs e)
        {
            AppUIState.getIntance().SetCallWindowEnableStatus(true);
        }
    }
}
