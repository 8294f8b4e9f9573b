/*
 * Lets the user choose a microphone, speaker and camera and passes each choice to the media
 * service. Each combo box is rebuilt from the service's device list. The selection tries the
 * current settings ID, then the history ID, then for audio the first device with the
 * communications role. A fallback choice is written back and applied through SetAppSetting.
 * isInitSelectChanged is raised around every rebuild so the SelectionChanged handlers ignore
 * programmatic selections. A user pick moves the old ID into AppsettingsHistory and makes the new
 * one current.
 */
using log4net;
using NemoClient.View.Common;
using NemoClient.ViewModel;
using VellaLix.Service;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WinXYSDK;

namespace NemoClient.View
{
    /// <summary>
    /// SettingWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SettingWindow : Window
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(SettingWindow).Name);
        /// <summary>
        /// These arrays are kept so the handlers can map a selected index back to a device's
        /// symbolicLink. The audio boxes list every array entry in the same order, so their indices
        /// match the arrays.
        /// </summary>
        private MediaDevInfoManaged[] audioInDeviceList = null;
        private MediaDevInfoManaged[] audioOutDeviceList = null;
        private MediaDevInfoManaged[] videoInDeviceList = null;
        /// <summary>
        /// Starts true, and InitAppSettingsInfo lowers it once all three lists are built. While it
        /// is true, a change of selection is not saved.
        /// </summary>
        private bool isInitSelectChanged = true;

        private string mUserId = string.Empty;

        public SettingWindow()
        {
            InitializeComponent();
            this.DataContext = DataManager.GetInstance();
            InitAppSettingsInfo();
        }

        public void InitAppSettingsInfo()
        {
            cbShareAudio.IsChecked = AppUIState.getIntance().EnableContentAudio;
            mUserId = AppUIState.getIntance().UserProfile.id.ToString();

            // Raised before the rebuilds and lowered after them, because clearing items and
            // setting SelectedIndex both fire SelectionChanged.
            isInitSelectChanged = true;
            InitAudioInDeviceList();
            InitAudioOutDeviceList();
            InitVideoInDeviceList();
            isInitSelectChanged = false;
        }

        /// <summary>
        /// Called with a device type and event. Only a removal event changes the settings; every
        /// event rebuilds that type's list.
        /// </summary>
        public void onMediaDeviceChanged(MediaDevTypeManaged type, MediaDevEventManaged evt)
        {
            log.Info("onMediaDeviceChanged type: " + type.ToString() + ", evt:" + evt.ToString());
            // When a device is removed, the current ID falls back to the history ID, or to empty
            // when there is no history. An empty ID makes SetAppSetting skip that device type.
            if (evt == MediaDevEventManaged.APP_DEVICE_INFO_REMOVED)
            {
                switch (type)
                {
                    case MediaDevTypeManaged.AudioIn:
                        if (AppUIState.getIntance().AppsettingsHistory != null)
                        {
                            AppUIState.getIntance().AppSettingsInfo.audioInID = AppUIState.getIntance().AppsettingsHistory.audioInID;
                        }
                        else
                        {
                            AppUIState.getIntance().AppSettingsInfo.audioInID = "";
                        }
                        break;
                    case MediaDevTypeManaged.AudioOut:
                        if (AppUIState.getIntance().AppsettingsHistory != null)
                        {
                            AppUIState.getIntance().AppSettingsInfo.audioOutID = AppUIState.getIntance().AppsettingsHistory.audioOutID;
                        }
                        else
                        {
                            AppUIState.getIntance().AppSettingsInfo.audioOutID = "";
                        }
                        break;
                    case MediaDevTypeManaged.VideoIn:
                        if (AppUIState.getIntance().AppsettingsHistory != null)
                        {
                            AppUIState.getIntance().AppSettingsInfo.videoInID = AppUIState.getIntance().AppsettingsHistory.videoInID;
                        }
                        else
                        {
                            AppUIState.getIntance().AppSettingsInfo.videoInID = "";
                        }
                        break;
                }
            }
            // Assigning the property to itself runs its setter again with the edited object.
            AppUIState.getIntance().AppSettingsInfo = AppUIState.getIntance().AppSettingsInfo;

            isInitSelectChanged = true;
            switch (type)
            {
                case MediaDevTypeManaged.AudioIn:
                    InitAudioInDeviceList();
                    break;
                case MediaDevTypeManaged.AudioOut:
                    InitAudioOutDeviceList();
                    break;
                case MediaDevTypeManaged.VideoIn:
                    InitVideoInDeviceList();
                    break;
            }
            isInitSelectChanged = false;
        }

        private void InitAudioInDeviceList()
        {
            audioInDeviceComboBox.Items.Clear();
            // The items are cleared first so a rebuild does not append duplicates.
            audioInDeviceList = NemoServiceFactory.getNemoService()?.GetMediaDevList(MediaDevTypeManaged.AudioIn);
            // An empty list leaves the box empty and the current audioInID unchanged.
            if (audioInDeviceList.Length == 0)
            {
                log.Info("InitAudioInDeviceList audioInDeviceList is null");
                return;
            }
            int i = 0;
            for (i = 0; i < audioInDeviceList.Length; i++)
            {
                audioInDeviceComboBox.Items.Add(new CameraListItem(audioInDeviceList[i]));
            }
            if (i < 0)
            {
                return;
            }

            bool isChooseMicSuccess = false;

            // Index 0 is set while the flag is raised, so it is only shown, not saved. For
            // example, with devices [A, B, C]: a current ID of B selects index 1; if B is gone and
            // the history ID is C, index 2 is selected and C is saved. If neither matches, the
            // first communications-role device is chosen and saved. If there is none, index 0
            // stays shown and the settings are unchanged.
            audioInDeviceComboBox.SelectedIndex = 0;
            for (int j = 0; j < audioInDeviceList.Length; j++)
            {
                if(audioInDeviceList[j].symbolicLink.Equals(AppUIState.getIntance().AppSettingsInfo.audioInID))
                {
                    isChooseMicSuccess = true;
                    audioInDeviceComboBox.SelectedIndex = j;
                    break;
                }
            }

            if (!isChooseMicSuccess)
            {
                for (int j = 0; j < audioInDeviceList.Length; j++)
                {
                    if (audioInDeviceList[j].symbolicLink.Equals(AppUIState.getIntance().AppsettingsHistory.audioInID))
                    {
                        isChooseMicSuccess = true;
                        audioInDeviceComboBox.SelectedIndex = j;
                        // SetAppSetting applies all three current device IDs, not only the
                        // microphone.
                        AppUIState.getIntance().AppSettingsInfo.audioInID = AppUIState.getIntance().AppsettingsHistory.audioInID;
                        SetAppSetting();
                        break;
                    }
                }
            }
            
            if(!isChooseMicSuccess)
            {
                for (int j = 0; j < audioInDeviceList.Length; j++)
                {
                    if (audioInDeviceList[j].audioDevInfo.bCommunicationsRole)
                    {
                        audioInDeviceComboBox.SelectedIndex = j;
                        AppUIState.getIntance().AppSettingsInfo.audioInID = audioInDeviceList[j].symbolicLink;
                        SetAppSetting();
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Builds the speaker list by the same steps as the microphone list, using audioOutID and
        /// audioOutDeviceList.
        /// </summary>
        private void InitAudioOutDeviceList()
        {
            audioOutDeviceComboBox.Items.Clear();
            audioOutDeviceList = NemoServiceFactory.getNemoService()?.GetMediaDevList(MediaDevTypeManaged.AudioOut);
            if (audioOutDeviceList.Length == 0)
            {
                log.Info("InitAudioInDeviceList audioInDeviceList is null");
                return;
            }
            int i = 0;
            for (i = 0; i < audioOutDeviceList.Length; i++)
            {
                audioOutDeviceComboBox.Items.Add(new CameraListItem(audioOutDeviceList[i]));
            }
            if (i < 0)
            {
                return;
            }

            bool isChooseSpkSuccess = false;

            audioOutDeviceComboBox.SelectedIndex = 0;
            for (int j = 0; j < audioOutDeviceList.Length; j++)
            {
                if (audioOutDeviceList[j].symbolicLink.Equals(AppUIState.getIntance().AppSettingsInfo.audioOutID))
                {
                    isChooseSpkSuccess = true;
                    audioOutDeviceComboBox.SelectedIndex = j;
                    break;
                }
            }

            if (!isChooseSpkSuccess)
            {
                for (int j = 0; j < audioOutDeviceList.Length; j++)
                {
                    if (audioOutDeviceList[j].symbolicLink.Equals(AppUIState.getIntance().AppsettingsHistory.audioOutID))
                    {
                        isChooseSpkSuccess = true;
                        audioOutDeviceComboBox.SelectedIndex = j;
                        AppUIState.getIntance().AppSettingsInfo.audioOutID = AppUIState.getIntance().AppsettingsHistory.audioOutID;
                        SetAppSetting();
                        break;
                    }
                }
            }

            if (!isChooseSpkSuccess)
            {

                for (int j = 0; j < audioOutDeviceList.Length; j++)
                {
                    if (audioOutDeviceList[j].audioDevInfo.bCommunicationsRole)
                    {
                        audioOutDeviceComboBox.SelectedIndex = j;
                        AppUIState.getIntance().AppSettingsInfo.audioOutID = audioOutDeviceList[j].symbolicLink;
                        SetAppSetting();
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the audio lists, this leaves out the camera whose link equals
        /// SharingLocalCameraLink and has no communications-role fallback. When nothing matches,
        /// index 0 is only shown.
        /// </summary>
        private void InitVideoInDeviceList()
        {
            videoDeviceComboBox.Items.Clear();
            videoInDeviceList = NemoServiceFactory.getNemoService()?.GetMediaDevList(MediaDevTypeManaged.VideoIn);
            if (videoInDeviceList.Length == 0)
            {
                log.Info("InitAudioInDeviceList audioInDeviceList is null");
                return;
            }
            int i = 0;

            for (i = 0; i < videoInDeviceList.Length; i++)
            {
                // Skipping the shared camera shifts indices. For example, the array [X, S, Y] with
                // S shared gives the items [X, Y], so Y sits at combo index 1 but array index 2.
                if (videoInDeviceList[i].symbolicLink.Equals(AppUIState.getIntance().SharingLocalCameraLink))
                    continue;

                videoDeviceComboBox.Items.Add(new CameraListItem(videoInDeviceList[i]));
            }

            if (i < 0)
            {
                return;
            }

            videoDeviceComboBox.SelectedIndex = 0;
            // j indexes the combo box items, which leave out the shared camera.
            for (int j = 0; j < videoDeviceComboBox.Items.Count; j++)
            {
                if (((CameraListItem)videoDeviceComboBox.Items[j]).devinfo.symbolicLink.Equals(AppUIState.getIntance().AppSettingsInfo.videoInID))
                {
                    videoDeviceComboBox.SelectedIndex = j;
                    // The current ID is present, so nothing is written and the history step is
                    // skipped.
                    return;
                }
            }

            for (int j = 0; j < videoDeviceComboBox.Items.Count; j++)
            {
                if (((CameraListItem)videoDeviceComboBox.Items[j]).devinfo.symbolicLink.Equals(AppUIState.getIntance().AppsettingsHistory.videoInID))
                {
                    videoDeviceComboBox.SelectedIndex = j;
                    AppUIState.getIntance().AppSettingsInfo.videoInID = AppUIState.getIntance().AppsettingsHistory.videoInID;
                    SetAppSetting();
                    break;
                }
            }
        }

        /// <summary>
        /// A SelectedIndex of -1, as after Items.Clear, and any selection made during a rebuild are
        /// both ignored.
        /// </summary>
        private void audioInDeviceComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int selectedMicIndex = audioInDeviceComboBox.SelectedIndex;
            if (selectedMicIndex < 0 || isInitSelectChanged)
            {
                return;
            }

            if (selectedMicIndex > audioInDeviceList.Length)
            {
                return;
            }

            // The outgoing ID is saved as history before it is overwritten. That history is what
            // the removal handling and the rebuild fallback restore later.
            AppUIState.getIntance().AppsettingsHistory.audioInID = AppUIState.getIntance().AppSettingsInfo.audioInID;
            AppUIState.getIntance().AppSettingsInfo.audioInID = audioInDeviceList[selectedMicIndex].symbolicLink;
            SetAppSetting();

            // UpdateTarget pulls the slider's bound value again after the device switch.
            MicVolumeSlider.GetBindingExpression(Slider.ValueProperty).UpdateTarget();
        }

        private void audioOutDeviceComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int selectedSpeakerIndex = audioOutDeviceComboBox.SelectedIndex;
            if (selectedSpeakerIndex < 0 || isInitSelectChanged)
            {
                return;
            }

            if (selectedSpeakerIndex > audioOutDeviceList.Length)
            {
                return;
            }

            AppUIState.getIntance().AppsettingsHistory.audioOutID = AppUIState.getIntance().AppSettingsInfo.audioOutID;
            AppUIState.getIntance().AppSettingsInfo.audioOutID = audioOutDeviceList[selectedSpeakerIndex].symbolicLink;
            SetAppSetting();

            SpkVolumeSlider.GetBindingExpression(Slider.ValueProperty).UpdateTarget();

        }

        private void videoDeviceComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int selectedVideoInIndex = videoDeviceComboBox.SelectedIndex;
            if (selectedVideoInIndex < 0 || isInitSelectChanged)
            {
                return;
            }

            if (selectedVideoInIndex > videoInDeviceList.Length)
            {
                return;
            }

            // The previous camera ID is kept as history, as the audio handlers do.
            AppUIState.getIntance().AppsettingsHistory.videoInID = AppUIState.getIntance().AppSettingsInfo.videoInID;
            // The selected item is read, not the index: the combo box leaves out the shared camera.
            AppUIState.getIntance().AppSettingsInfo.videoInID = ((CameraListItem)videoDeviceComboBox.SelectedItem).devinfo.symbolicLink;
            SetAppSetting();
        }

        #region 设备参数
        /// <summary>
        /// 设置音视频设备
        /// </summary>
        private void SetAppSetting()
        {
            // One parameter object is reused for up to three calls, with its fields overwritten
            // each time. vidCapOrdinal is set only in the video branch but stays set on the object
            // for the audio calls after it.
            ChooseDevParamManaged chooseDevParam = new ChooseDevParamManaged();
            // An empty ID skips that device type. For example, if only audioOutID is set, just one
            // ChooseMediaDev call is made.
            if (AppUIState.getIntance().AppSettingsInfo.videoInID != string.Empty)
            {
                chooseDevParam.devType = MediaDevTypeManaged.VideoIn;
                chooseDevParam.symbolicLink = AppUIState.getIntance().AppSettingsInfo.videoInID;
                chooseDevParam.vidCapOrdinal = VideoCaptureOrdinalManaged.VideoCaptureOrdinal_CaptureSetting;
                NemoServiceFactory.getNemoService()?.ChooseMediaDev(chooseDevParam);
            }
            if (AppUIState.getIntance().AppSettingsInfo.audioInID != string.Empty)
            {
                chooseDevParam.devType = MediaDevTypeManaged.AudioIn;
                chooseDevParam.symbolicLink = AppUIState.getIntance().AppSettingsInfo.audioInID;
                NemoServiceFactory.getNemoService()?.ChooseMediaDev(chooseDevParam);
            }
            if (AppUIState.getIntance().AppSettingsInfo.audioOutID != string.Empty)
            {
                chooseDevParam.devType = MediaDevTypeManaged.AudioOut;
                chooseDevParam.symbolicLink = AppUIState.getIntance().AppSettingsInfo.audioOutID;
                NemoServiceFactory.getNemoService()?.ChooseMediaDev(chooseDevParam);
            }
            // Both objects are assigned to themselves so their setters run with the updated IDs.
            AppUIState.getIntance().AppSettingsInfo = AppUIState.getIntance().AppSettingsInfo;
            AppUIState.getIntance().AppsettingsHistory = AppUIState.getIntance().AppsettingsHistory;
        }
        #endregion

        private void Cancel_Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Selections are applied as soon as they are made, so Yes only applies them again, and
        /// Cancel leaves them in place.
        /// </summary>
        private void Yes_Button_Click(object sender, RoutedEventArgs e)
        {
            SetAppSetting();
            Close();
        }

        private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        private void BtnMainClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// On every close, AppUIState is told the settings window is gone and the call window is
        /// enabled again.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            AppUIState.getIntance().CloseSettingWindow();
            AppUIState.getIntance().SetCallWindowEnableStatus(true);
        }

        private void cbShareAudio_Click(object sender, RoutedEventArgs e)
        {
            // Saved on click, so closing with Cancel keeps the new value.
            AppUIState.getIntance().EnableContentAudio = cbShareAudio.IsChecked.Value;
        }
    }
}
