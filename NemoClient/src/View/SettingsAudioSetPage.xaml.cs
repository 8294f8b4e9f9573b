/*
 * Drives an audio settings page. It lists microphone and speaker devices from the Nemo service in
 * two comboboxes, picks and applies a device for each, and runs a speaker playback test and a
 * microphone listen test with live level meters. When it picks a device automatically, it follows
 * one order: the stored current ID in AppSettingsInfo, then the ID kept in AppsettingsHistory,
 * then the first device marked for the communications role. The isInitSelectChanged flag is raised
 * while the comboboxes are refilled, so the selection handlers ignore programmatic changes. A 100
 * ms timer, started by Init and stopped by UnInit, updates the meters on the UI thread and ends
 * both tests once the shared AppUIState.isAudioTesting flag is cleared.
 */
using log4net;
using System;
using System.Windows;
using System.Windows.Controls;
using WinXYSDK;
using NemoClient.ViewModel;
using System.Windows.Controls.Primitives;
using System.Timers;
using VellaLix.Module;
using VellaLix.Module.RestAPI;
using VellaLix.Service.Types;
using NemoClient.Controls.UserControl;
using VellaLix.Service;

namespace NemoClient.View
{
    /// <summary>
    /// SettingsAudioSetPage.xaml 的交互逻辑
    /// </summary>
    public partial class SettingsAudioSetPage : Page 
    {
        private static ILog log = LogManager.GetLogger(typeof(SettingsAudioSetPage).Name);

        /// <summary>
        /// These hold the last device lists fetched from the service. Combobox items are added in
        /// array order, so a combobox SelectedIndex is also an index into the matching array.
        /// </summary>
        private MediaDevInfoManaged[] audioInDeviceList = null;
        private MediaDevInfoManaged[] audioOutDeviceList = null;

        /// <summary>
        /// True while the comboboxes are cleared and refilled. Both SelectionChanged handlers
        /// return early while it is set, so filling the lists neither calls ChooseMediaDev nor
        /// overwrites the history IDs. It starts true, so selection events raised before Init
        /// finishes are ignored as well.
        /// </summary>
        private bool isInitSelectChanged = true;

        /// <summary>
        /// Drives the level meters every 100 ms. It is created in Init and stopped and dropped in
        /// UnInit, which also runs when no microphone is found.
        /// </summary>
        private System.Timers.Timer mAudioInputTimer = null;

        /// <summary>
        /// Set while each test runs. The timer reads them to decide whether to sample a meter, and
        /// the Stop methods check them so that stopping twice does nothing.
        /// </summary>
        private bool isCheckingSpeaker = false;
        private bool isCheckingMic = false;

        /// <summary>
        /// Milliseconds left before the microphone hint popup hides. It is reset to 5000 when the
        /// mic test starts and lowered by 100 on each timer tick, so the popup closes after 50
        /// ticks, about five seconds.
        /// </summary>
        private int popTip4MicShowTime = 5000;
        public SettingsAudioSetPage()
        {
            InitializeComponent();

            // Leaving the page stops a running speaker test; the visible stop button shows that
            // one is running.
            this.Unloaded += (sender, e) =>
            {
                if (btn_audioout_test_stop.IsVisible)
                {
                    HandleTestAudioOutStop(null, null);
                }
            };

            this.Loaded += (sender, e) =>
            {
                // UpdateTarget re-reads both volume values from the DataContext, so the sliders
                // show the current levels each time the page is loaded.
                SpkVolumeSlider.GetBindingExpression(Slider.ValueProperty).UpdateTarget();
                MicVolumeSlider.GetBindingExpression(Slider.ValueProperty).UpdateTarget();
            };

            this.DataContext = DataManager.GetInstance();
        }

        public void Init()
        {
            // Clears both test messages, then fills the comboboxes with the guard raised, then
            // starts the meter timer and loads the in-call microphone checkbox from local
            // settings. Each call builds a new timer, so it pairs with UnInit.
            TestSpeakerNotify(string.Empty);
            TestMicNotify(string.Empty);

            // The guard is raised around both fills so that the SelectedIndex assignments inside
            // them do not reach the SelectionChanged handlers.
            isInitSelectChanged = true;

            InitAudioInDeviceList();
            InitAudioOutDeviceList();

            isInitSelectChanged = false;

            // System.Timers.Timer raises Elapsed on a thread-pool thread, which is why the handler
            // hands its work to the UI dispatcher.
            mAudioInputTimer = new System.Timers.Timer();
            //Set Event
            mAudioInputTimer.Elapsed += new ElapsedEventHandler(OnAudioInputTimerEvent);
            //Set Interval (Milisecon)
            mAudioInputTimer.Interval = 100;
            //Set Auto Reset
            mAudioInputTimer.AutoReset = true;
            //Run Timer
            mAudioInputTimer.Enabled = true;
            mAudioInputTimer.Start();
            //set default setting
            CallDefaultMicrophoneCb.IsChecked = AppUIState.getIntance().mLocalSetting.isCallDisableMicrophone;
        }

        public void UnInit()
        {
            // The field is cleared after Stop and Close, so a second call finds null and does
            // nothing.
            if (mAudioInputTimer != null)
            {
                mAudioInputTimer.Stop();
                mAudioInputTimer.Close();
                mAudioInputTimer = null;
            }
        }

        public void onUserProfileChanged(UserProfile profile)
        {
            // The stored IDs may differ after a profile change, so both devices are resolved and
            // applied again; the comboboxes are not refilled here.
            CheckAudioInDevice();
            CheckAudioOutDevice();
        }

        public void onMediaDeviceChanged(MediaDevTypeManaged type, MediaDevEventManaged evt)
        {
            log.Info("onMediaDeviceChanged type: " + type.ToString() + ", evt:" + evt.ToString());

            // Only audio device events are handled; other types are just logged.
            if (type == MediaDevTypeManaged.kAudioOut || type == MediaDevTypeManaged.kAudioIn)
            {
                // On removal the stored current ID is cleared first. The Check method then cannot
                // match it and falls through to the history ID or the communications-role device,
                // which it applies and saves.
                if (evt == MediaDevEventManaged.kRemoved)
                {
                    switch (type)
                    {
                        case MediaDevTypeManaged.kAudioIn:
                            AppUIState.getIntance().AppSettingsInfo.audioInID = string.Empty;
                            CheckAudioInDevice();
                            break;
                        case MediaDevTypeManaged.kAudioOut:
                            AppUIState.getIntance().AppSettingsInfo.audioOutID = string.Empty;
                            CheckAudioOutDevice();
                            break;
                    }

                    SetAppSettingsInfo();
                }

                // For both added and removed devices, the matching combobox is refilled under the
                // guard and any running test for that direction is stopped.
                isInitSelectChanged = true;

                switch (type)
                {
                    case MediaDevTypeManaged.kAudioIn:
                        InitAudioInDeviceList();
                        StopAudioInTest();
                        break;
                    case MediaDevTypeManaged.kAudioOut:
                        InitAudioOutDeviceList();
                        StopAudioOutTest();
                        break;
                }

                isInitSelectChanged = false;
            }
        }

        private void CheckAudioInDevice()
        {
            // Resolves and applies the microphone without touching the combobox. The current ID is
            // tried first, then the history ID, which is copied into current and saved, then the
            // first communications-role device, which is stored as current and saved. If none
            // match, no device is chosen. Example: if current is A and absent while history B is
            // present, B is applied and current becomes B.
            audioInDeviceList = NemoServiceFactory.getNemoService()?.GetMediaDevList(MediaDevTypeManaged.kAudioIn);
            int index = 0;
            bool bSetDevice = false;
            ChooseDevParamManaged chooseParam = new ChooseDevParamManaged();

            if (audioInDeviceList.Length > 0)
            {
                //current device is exist
                for (index = 0; index < audioInDeviceList.Length; index++)
                {
                    if (audioInDeviceList[index].symbolicLink.Equals(AppUIState.getIntance().AppSettingsInfo.audioInID))
                    {
                        bSetDevice = true;
                        chooseParam.devType = MediaDevTypeManaged.kAudioIn;
                        chooseParam.symbolicLink = audioInDeviceList[index].symbolicLink;
                        NemoServiceFactory.getNemoService()?.ChooseMediaDev(chooseParam);
                        break;
                    }
                }

                //default device is exist
                if (!bSetDevice)
                {
                    for (var i = 0; i < audioInDeviceList.Length; i++)
                    {
                        if (audioInDeviceList[i].symbolicLink.Equals(AppUIState.getIntance().AppsettingsHistory.audioInID))
                        {
                            bSetDevice = true;
                            chooseParam.devType = MediaDevTypeManaged.kAudioIn;
                            chooseParam.symbolicLink = audioInDeviceList[i].symbolicLink;
                            NemoServiceFactory.getNemoService()?.ChooseMediaDev(chooseParam);
                            AppUIState.getIntance().AppSettingsInfo.audioInID = AppUIState.getIntance().AppsettingsHistory.audioInID;
                            SetAppSettingsInfo();
                            break;
                        }
                    }
                }

                if (!bSetDevice)
                {
                    //default device by system
                    for (index = 0; index < audioInDeviceList.Length; index++)
                    {
                        if (audioInDeviceList[index].audioDevInfo.bCommunicationsRole)
                        {
                            AppUIState.getIntance().AppSettingsInfo.audioInID = audioInDeviceList[index].symbolicLink;

                            chooseParam.devType = MediaDevTypeManaged.kAudioIn;
                            chooseParam.symbolicLink = audioInDeviceList[index].symbolicLink;
                            NemoServiceFactory.getNemoService()?.ChooseMediaDev(chooseParam);

                            SetAppSettingsInfo();
                            break;
                        }
                    }
                }
            }
            else
            {
                // With no microphones, the input meter is hidden and the meter timer is stopped
                // through UnInit.
                AudioInputPB.Visibility = Visibility.Collapsed;
                UnInit();
            }
        }

        private void CheckAudioOutDevice()
        {
            // Uses the same resolution order as CheckAudioInDevice, but for the speaker. An empty
            // list changes nothing here, and the timer keeps running.
            audioOutDeviceList = NemoServiceFactory.getNemoService()?.GetMediaDevList(MediaDevTypeManaged.kAudioOut);
            int index = 0;
            bool bSetDevice = false;
            ChooseDevParamManaged chooseParam = new ChooseDevParamManaged();
            bSetDevice = false;

            if (audioOutDeviceList.Length > 0)
            {
                //current device is exist
                for (index = 0; index < audioOutDeviceList.Length; index++)
                {
                    if (audioOutDeviceList[index].symbolicLink.Equals(AppUIState.getIntance().AppSettingsInfo.audioOutID))
                    {
                        bSetDevice = true;
                        chooseParam.devType = MediaDevTypeManaged.kAudioOut;
                        chooseParam.symbolicLink = audioOutDeviceList[index].symbolicLink;
                        NemoServiceFactory.getNemoService()?.ChooseMediaDev(chooseParam);
                        break;
                    }
                }

                //default device is exist
                if (!bSetDevice)
                {
                    for (var i = 0; i < audioOutDeviceList.Length; i++)
                    {
                        if (audioOutDeviceList[i].symbolicLink.Equals(AppUIState.getIntance().AppsettingsHistory.audioOutID))
                        {
                            bSetDevice = true;
                            chooseParam.devType = MediaDevTypeManaged.kAudioOut;
                            chooseParam.symbolicLink = audioOutDeviceList[i].symbolicLink;
                            NemoServiceFactory.getNemoService()?.ChooseMediaDev(chooseParam);
                            AppUIState.getIntance().AppSettingsInfo.audioOutID = AppUIState.getIntance().AppsettingsHistory.audioOutID;
                            SetAppSettingsInfo();
                            break;
                        }
                    }
                }

                if (!bSetDevice)
                {
                    //default device by system
                    for (index = 0; index < audioOutDeviceList.Length; index++)
                    {
                        if (audioOutDeviceList[index].audioDevInfo.bCommunicationsRole)
                        {
                            AppUIState.getIntance().AppSettingsInfo.audioOutID = audioOutDeviceList[index].symbolicLink;

                            chooseParam.devType = MediaDevTypeManaged.kAudioOut;
                            chooseParam.symbolicLink = audioOutDeviceList[index].symbolicLink;
                            NemoServiceFactory.getNemoService()?.ChooseMediaDev(chooseParam);

                            SetAppSettingsInfo();
                            break;
                        }
                    }
                }
            }
        }

        private void InitAudioInDeviceList()
        {
            // Refills the microphone combobox and chooses its selection. Unlike CheckAudioInDevice
            // it never calls ChooseMediaDev; it only sets SelectedIndex and the stored IDs. An
            // empty list leaves the combobox empty and returns before any save.
            audioInDeviceComboBox.Items.Clear();
            audioInDeviceList = NemoServiceFactory.getNemoService()?.GetMediaDevList(MediaDevTypeManaged.kAudioIn);

            if (audioInDeviceList.Length == 0)
            {
                log.Info("InitAudioInDeviceList audioInDeviceList is null");
                return;
            }

            int index = 0;
            for (index = 0; index < audioInDeviceList.Length; index++)
            {
                audioInDeviceComboBox.Items.Add(new CameraListItem(audioInDeviceList[index]));
            }
            if (index >= 0)
            {
                bool setDevice = false;
                
                // Index 0 stays selected when no rule below matches. For example, if neither
                // stored ID is present and no device has the communications role, the first device
                // is shown and the stored current ID is left unchanged.
                audioInDeviceComboBox.SelectedIndex = 0;
                //current device is exist
                for (var i = 0; i < audioInDeviceList.Length; i++)
                {
                    if (audioInDeviceList[i].symbolicLink.Equals(AppUIState.getIntance().AppSettingsInfo.audioInID))
                    {
                        setDevice = true;
                        audioInDeviceComboBox.SelectedIndex = i;
                        break;
                    }
                }

                //default device is exist
                if (!setDevice)
                {
                    for (var i = 0; i < audioInDeviceList.Length; i++)
                    {
                        if (audioInDeviceList[i].symbolicLink.Equals(AppUIState.getIntance().AppsettingsHistory.audioInID))
                        {
                            setDevice = true;
                            audioInDeviceComboBox.SelectedIndex = i;
                            // The history ID becomes the current one, so later lookups by current
                            // ID find this device directly.
                            AppUIState.getIntance().AppSettingsInfo.audioInID = AppUIState.getIntance().AppsettingsHistory.audioInID;
                            break;
                        }
                    }
                }

                //default device not exist
                if (!setDevice)
                {
                    for (var i = 0; i < audioInDeviceList.Length; i++)
                    {
                        if (audioInDeviceList[i].audioDevInfo.bCommunicationsRole)
                        {
                            audioInDeviceComboBox.SelectedIndex = i;
                            AppUIState.getIntance().AppSettingsInfo.audioInID = audioInDeviceList[i].symbolicLink;
                            break;
                        }
                    }
                }

                // Saves even when no rule matched, since the history or role match above may have
                // replaced the current ID in place.
                SetAppSettingsInfo();
            }
        }

        private void InitAudioOutDeviceList()
        {
            // Speaker counterpart of InitAudioInDeviceList, with the same fallback order, the same
            // index 0 default and the same early return on an empty list.
            audioOutDeviceComboBox.Items.Clear();
            audioOutDeviceList = NemoServiceFactory.getNemoService()?.GetMediaDevList(MediaDevTypeManaged.kAudioOut);

            if (audioOutDeviceList.Length == 0)
            {
                log.Info("InitAudioInDeviceList audioOutDeviceList is null");
                return;
            }

            int index = 0;
            for (index = 0; index < audioOutDeviceList.Length; index++)
            {
                audioOutDeviceComboBox.Items.Add(new CameraListItem(audioOutDeviceList[index]));
            }
            if (index >= 0)
            {
                bool setDevice = false;

                audioOutDeviceComboBox.SelectedIndex = 0;
                //current device is exist
                for (var i = 0; i < audioOutDeviceList.Length; i++)
                {
                    if (audioOutDeviceList[i].symbolicLink.Equals(AppUIState.getIntance().AppSettingsInfo.audioOutID))
                    {
                        setDevice = true;
                        audioOutDeviceComboBox.SelectedIndex = i;
                        break;
                    }
                }

                //default device is exist
                if (!setDevice)
                {
                    for (var i = 0; i < audioOutDeviceList.Length; i++)
                    {
                        if (audioOutDeviceList[i].symbolicLink.Equals(AppUIState.getIntance().AppsettingsHistory.audioOutID))
                        {
                            setDevice = true;
                            audioOutDeviceComboBox.SelectedIndex = i;
                            AppUIState.getIntance().AppSettingsInfo.audioOutID = AppUIState.getIntance().AppsettingsHistory.audioOutID;
                            break;
                        }
                    }
                }

                //default device not exist
                if (!setDevice)
                {
                    for (var i = 0; i < audioOutDeviceList.Length; i++)
                    {
                        if (audioOutDeviceList[i].audioDevInfo.bCommunicationsRole)
                        {
                            audioOutDeviceComboBox.SelectedIndex = i;
                            AppUIState.getIntance().AppSettingsInfo.audioOutID = audioOutDeviceList[i].symbolicLink;
                            break;
                        }
                    }
                }

                SetAppSettingsInfo();
            }
        }

        //when audio device combobox status is changed, here's handler
        private void audioInDeviceComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Handles a user pick. It is ignored when nothing is selected or the guard is up;
            // otherwise it applies the device, moves the old current ID into history and stores
            // the new one. Example: if current is A and the user picks B, history becomes A and
            // current B; if B is later removed, CheckAudioInDevice falls back to A.
            ChooseDevParamManaged chooseParam = new ChooseDevParamManaged();
            int index = audioInDeviceComboBox.SelectedIndex;
            if (index < 0 || isInitSelectChanged)
            {
                return;
            }

            if (index > audioInDeviceList.Length)
            {
                return;
            }

            chooseParam.devType = MediaDevTypeManaged.kAudioIn;
            chooseParam.symbolicLink = audioInDeviceList[index].symbolicLink;
            NemoServiceFactory.getNemoService()?.ChooseMediaDev(chooseParam);
            // This history write must come before the next line, which overwrites the current ID
            // being copied.
            AppUIState.getIntance().AppsettingsHistory.audioInID = AppUIState.getIntance().AppSettingsInfo.audioInID;

            AppUIState.getIntance().AppSettingsInfo.audioInID = audioInDeviceList[index].symbolicLink;

            SetAppSettingsInfo();
            // Re-reads the microphone volume from its binding, so the slider reflects the value
            // after the device switch.
            MicVolumeSlider.GetBindingExpression(Slider.ValueProperty).UpdateTarget();
        }

        private void audioOutDeviceComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Speaker pick, with the same history rotation as the microphone handler. It also
            // starts a system sound file through StartPlayRing after the switch. Any running
            // speaker test is stopped at the end, even when the pick was not applied.
            ChooseDevParamManaged chooseParam = new ChooseDevParamManaged();
            int index = audioOutDeviceComboBox.SelectedIndex;
            if (index < 0 || isInitSelectChanged)
            {
                return;
            }

            if (index <= audioOutDeviceList.Length)
            {
                chooseParam.devType = MediaDevTypeManaged.kAudioOut;
                chooseParam.symbolicLink = audioOutDeviceList[index].symbolicLink;
                NemoServiceFactory.getNemoService()?.ChooseMediaDev(chooseParam);
                AppUIState.getIntance().AppsettingsHistory.audioOutID = AppUIState.getIntance().AppSettingsInfo.audioOutID;

                AppUIState.getIntance().AppSettingsInfo.audioOutID = audioOutDeviceList[index].symbolicLink;
                NemoServiceFactory.getNemoService()?.StartPlayRing(@"C:\Windows\Media\Speech Sleep.wav", 1);


                SetAppSettingsInfo();
                SpkVolumeSlider.GetBindingExpression(Slider.ValueProperty).UpdateTarget();
            }

            StopAudioOutTest();

        }

        private void SetAppSettingsInfo()
        {
            // Reassigns each settings object to itself through the AppUIState properties. The IDs
            // are changed in place elsewhere, so this makes whatever those property setters do run
            // after each change; removing it as a no-op would skip that.
            AppUIState.getIntance().AppSettingsInfo = AppUIState.getIntance().AppSettingsInfo;
            AppUIState.getIntance().AppsettingsHistory = AppUIState.getIntance().AppsettingsHistory;
        }

        //Set Audio Input Volume
        private void OnAudioInputTimerEvent(Object source, ElapsedEventArgs e)
        {
            // Control access is queued to the UI dispatcher because Elapsed is not raised on the
            // UI thread. BeginInvoke does not wait, so ticks can pile up while the UI thread is
            // busy.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (isCheckingMic)
                {
                    // The capture peak is multiplied by 100 for the progress bar; a peak of 0.42
                    // shows as 42.
                    AudioInputPB.Value = NativeMedia.GetInstance().GetCapturePeakMeter(AudioEndpointOrdinalManaged.kRemote) * 100;
                    // Any value above zero counts as input heard; an exact zero shows the no-input
                    // message.
                    if (AudioInputPB.Value > 0)
                        TestMicNotify((string)Application.Current.FindResource("checkSpeaker"));
                    else
                        TestMicNotify((string)Application.Current.FindResource("noInputDetected"));

                    //show pop tip for remote mic has exception.
                    if (popTip4MicShowTime >= 0)
                    {
                        // The step of 100 matches the timer interval. From 5000, the count reaches
                        // 0 on the 50th tick, which hides the popup. It then drops to -100 and
                        // stops counting until the next mic test resets it.
                        popTip4MicShowTime -= 100;
                        if (popTip4MicShowTime <= 0 && popTip4Mic.Visibility != Visibility.Collapsed)
                            popTip4Mic.Visibility = Visibility.Collapsed;
                    }
                }
                else
                    AudioInputPB.Value = 0;

                if (isCheckingSpeaker)
                {
                    // The speaker meter reads the render peak, scaled by 100 in the same way.
                    AudioOutputPB.Value = NativeMedia.GetInstance().GetRenderPeakMeter() * 100;
                }
                else
                    AudioOutputPB.Value = 0;

                //when the user dialog show, close audio check.
                if (!AppUIState.getIntance().isAudioTesting)
                {
                    // isAudioTesting is shared through AppUIState, so when other code clears it,
                    // both tests end here. Each Stop method checks its own flag, so this call does
                    // nothing on ticks with no test running.
                    EndTest();
                }
            }));
        }

        private void HandleTestAudioOutStart(object sender, RoutedEventArgs e)
        {
            // Stops the microphone test first so the two tests never run together. It then swaps
            // the buttons, starts ring.wav playback and sets the shared flag so the timer does not
            // end the test on the next tick.
            StopAudioInTest();
            btn_audioout_test_start.Visibility = Visibility.Collapsed;
            btn_audioout_test_stop.Visibility = Visibility.Visible;
            NemoServiceFactory.getNemoService()?.StartPlayRing("ring.wav", 0);

            TestSpeakerNotify((string)Application.Current.FindResource("switchSpeaker"));
            isCheckingSpeaker = true;
            AppUIState.getIntance().isAudioTesting = true;

        }

        private void HandleTestAudioOutStop(object sender, RoutedEventArgs e)
        {
            StopAudioOutTest();
        }

        private void StopAudioOutTest()
        {
            // Does nothing unless a speaker test is running. Otherwise it restores the buttons,
            // stops playback, clears the hint and clears both the local and the shared flag.
            if (isCheckingSpeaker)
            {
                btn_audioout_test_start.Visibility = Visibility.Visible;
                btn_audioout_test_stop.Visibility = Visibility.Collapsed;
                NemoServiceFactory.getNemoService()?.StopPlayRing();
                TestSpeakerNotify(string.Empty);
                isCheckingSpeaker = false;
                AppUIState.getIntance().isAudioTesting = false;
            }
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            EndTest();
        }

        public void EndTest()
        {
            // Stops the speaker test, then the microphone test; both steps are flag-guarded, so
            // either can be a no-op.
            HandleTestAudioOutStop(null, null);
            StopAudioInTest();
        }

        private void TestSpeakerNotify(string info)
        {
            tbTestSpeakerTip.Text = info;
        }

        private void TestMicNotify(string info)
        {
            tbTestMicTip.Text = info;
        }

        private void btn_audioin_test_start_Click(object sender, RoutedEventArgs e)
        {
            // Stops the speaker test, swaps the buttons and turns on the service listen test for
            // the remote endpoint. It then shows the hint popup with its countdown reset to 5000
            // ms, and sets both flags so the timer starts sampling the capture meter.
            StopAudioOutTest();
            btn_audioin_test_start.Visibility = Visibility.Collapsed;
            btn_audioin_test_stop.Visibility = Visibility.Visible;
            NemoServiceFactory.getNemoService()?.EnableListenTest(AudioEndpointOrdinalManaged.kRemote, true);

            //show your voice, please check your mic;
            popTip4MicShowTime = 5000;
            popTip4Mic.Visibility = Visibility.Visible;
            isCheckingMic = true;
            AppUIState.getIntance().isAudioTesting = true;
        }

        private void btn_audioin_test_stop_Click(object sender, RoutedEventArgs e)
        {
            StopAudioInTest();
        }

        private void StopAudioInTest()
        {
            // Does nothing unless a mic test is running. It turns the listen test off on the same
            // endpoint used to start it, hides the popup, clears the message and clears both
            // flags.
            if (isCheckingMic)
            {
                btn_audioin_test_stop.Visibility = Visibility.Collapsed;
                btn_audioin_test_start.Visibility = Visibility.Visible;
                NemoServiceFactory.getNemoService()?.EnableListenTest(AudioEndpointOrdinalManaged.kRemote, false);

                popTip4Mic.Visibility = Visibility.Collapsed;
                TestMicNotify(string.Empty);
                isCheckingMic = false;
                AppUIState.getIntance().isAudioTesting = false;
            }
        }

        private void CallDefaultMicrophoneCb_OnClick(object sender, RoutedEventArgs e)
        {
            // Stores the checkbox state in local settings, persists it through UpdateLocalSetting
            // and mirrors it to DataManager.InCallMicMute. IsChecked is a nullable bool, so an
            // indeterminate state or a missing checkbox counts as false.
            AppUIState.getIntance().mLocalSetting.isCallDisableMicrophone = CallDefaultMicrophoneCb?.IsChecked ?? false;
            StringDbManager.GetInstance().UpdateLocalSetting();
            DataManager.GetInstance().InCallMicMute = CallDefaultMicrophoneCb?.IsChecked ?? false;
        }
    }
}
