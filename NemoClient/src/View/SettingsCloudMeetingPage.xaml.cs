/*
 * Shows and edits the settings of the user's cloud meeting room. On load the page asks the service
 * for room data and the scheduled-call setting, then InitSettingPage copies the room held in
 * AppUIState into the controls, turning the server's string flags ("1"/"0", "true"/"false") into
 * checkboxes, combo indices and radio buttons. Control events such as lost focus, clicks,
 * drop-down close and radio checks funnel into SetCloudMeetingConfig. It copies the controls back
 * into mCloudMeetingRoom, stores the room in AppUIState and sends it with restModifyCloudMeeting.
 * Two password-invalid flags, the IsLoaded check and mRefillingCallInList gate that save, while
 * the only-scheduled-call option travels separately through updateScheduledCall and
 * restModifyConferenceConfig.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using log4net.Repository.Hierarchy;
using NemoClient.View;
using NemoClient.View.Utils;
using NemoClient.ViewModel;
using VellaLix.Service;
using CloudMeetingRoom = VellaLix.Module.RestAPI.CloudMeetingRoom;

namespace NemoClient.View
{
    /// <summary>
    /// Interaction logic for SettingsCloudMeetingPage.xaml
    /// </summary>
    public partial class SettingsCloudMeetingPage : Page
    {
        /// <summary>
        /// Working copy of the room that the controls are read from and written to; each
        /// InitSettingPage replaces it with the room held in AppUIState.
        /// </summary>
        private CloudMeetingRoom mCloudMeetingRoom = new CloudMeetingRoom();
        /// <summary>
        /// Set by the call-password lost-focus check. While either this or
        /// mHostMeetingPasswordInvaild is true, SetCloudMeetingConfig saves nothing, and
        /// InitSettingPage clears both.
        /// </summary>
        private bool mCallMeetingPasswordInvaild = false;
        private bool mHostMeetingPasswordInvaild = false;
        /// <summary>
        /// Entries backing AllowCallInCB: three items for enterprise users and two otherwise.
        /// InitSettingPage uses its Count to tell the two cases apart.
        /// </summary>
        private List<string> list = null;
        /// <summary>
        /// Media encryption choice: "AUTO", "AES256" or "SM4". InitSafeSetting sets it before
        /// checking a radio button, so the matching OnChecked handler sees no change and does not
        /// save.
        /// </summary>
        private string mediaEncryptType = "AUTO";
        /// <summary>
        /// True only while AllowCallInCB.ItemsSource is being replaced, so a SelectionChanged
        /// raised by the refill does not push a half-filled page to the server.
        /// </summary>
        private bool mRefillingCallInList = false;

        public SettingsCloudMeetingPage()
        {
            this.InitializeComponent();
            this.Loaded += OnLoaded;
            DataManager.GetInstance().registerCloudMeetingSettingPage(this);
            this.DataContext = DataManager.GetInstance();
            // Item order matters: autoMute is used directly as the index, with 0 intelligent mute,
            // 1 mute all and 2 unmute. InitSettingPage rebuilds the same three items in the same
            // order.
            MuteModeCB.Items.Clear();
            MuteModeCB.Items.Add((string)Application.Current.FindResource("cloudMeetingSetIntelligentMute"));
            MuteModeCB.Items.Add((string)Application.Current.FindResource("cloudMeetingSetAllMute"));
            MuteModeCB.Items.Add((string)Application.Current.FindResource("cloudMeetingSetUnMute"));
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // The purchase link and its panel are hidden for enterprise users.
            if (AppUIState.getIntance().UserInEnterprise)
            {
                buy.Visibility = Visibility.Collapsed;
                buySP.Visibility = Visibility.Collapsed;
            } else
            {
                buy.Visibility = Visibility.Visible;
                buySP.Visibility = Visibility.Visible;
            }
            // Requests fresh room data from the service when one exists. InitSettingPage then
            // fills the controls from the room currently held in AppUIState.
            NemoServiceFactory.getNemoService()?.getCloudMeetingList(-1);
            NemoServiceFactory.getNemoService()?.restGetcloudMeetingNum(AppUIState.getIntance().CloudMeetingRoom.meetingNumber);
            NemoServiceFactory.getNemoService()?.restGetOnlyScheduledCall(AppUIState.getIntance().CloudMeetingRoom.meetingNumber);
            InitSettingPage();
        }

        private void InitSettingPage()
        {
            MuteModeCB.Items.Clear();
            MuteModeCB.Items.Add((string)Application.Current.FindResource("cloudMeetingSetIntelligentMute"));
            MuteModeCB.Items.Add((string)Application.Current.FindResource("cloudMeetingSetAllMute"));
            MuteModeCB.Items.Add((string)Application.Current.FindResource("cloudMeetingSetUnMute"));

            // Enterprise users get a third, middle entry for all contacts. SetCloudMeetingConfig
            // maps index 1 differently depending on the same UserInEnterprise test.
            list = new List<string>();
            list.Add((string)Application.Current.FindResource("cloudMeetingSetAllowCallInAll"));
            if (AppUIState.getIntance().UserInEnterprise)
            {
                list.Add((string)Application.Current.FindResource("cloudMeetingSetAllowCallInAllContacts"));
            }
            list.Add((string)Application.Current.FindResource("cloudMeetingSetAllowCallInNonAnonymous"));
            mRefillingCallInList = true;
            AllowCallInCB.ItemsSource = list;
            mRefillingCallInList = false;

            mCloudMeetingRoom = AppUIState.getIntance().CloudMeetingRoom;
            tbCloudMeetingName.Text = mCloudMeetingRoom.displayName;
            tbCloudMeetingCallPassword.Text = mCloudMeetingRoom.password;
            tbCloudMeetingHostPassword.Text = mCloudMeetingRoom.meetingControlPassword;
            // Hold accepts either "1" or "true" here but is saved as "1"/"0"; the other flags
            // below compare against one exact spelling each.
            cbOnhold.IsChecked = (mCloudMeetingRoom.configs.supportHold == "1" || string.Equals(mCloudMeetingRoom.configs.supportHold, "true"));
            cb_SHOW_RECORD_TIP.IsChecked = mCloudMeetingRoom.configs.showRecordTip == "true";
            cb_HIGH_RESOLUTION_RECORD.IsChecked = mCloudMeetingRoom.configs.hrRecord == "true";
            cb_ONLY_MAIN_IMAGE.IsChecked = mCloudMeetingRoom.configs.onlyMainImage == "1";
            cb_ADD_DEVICE_NAME.IsChecked = mCloudMeetingRoom.configs.addDeviceName == "true";
            cb_transcription.IsChecked = mCloudMeetingRoom.configs.transcription == "true";
            cb_subtitle.IsChecked = mCloudMeetingRoom.configs.subtitle == "true";
            // Recording options are stored as "1"/"0"; any other value, including null, leaves the
            // box unchecked.
            cb_allowMultipleRecord.IsChecked = mCloudMeetingRoom.configs?.multipleRecord?.Equals("1") == true;
            cb_separatelyAudioRecord.IsChecked = mCloudMeetingRoom.configs?.separateRecordAudio?.Equals("1") == true;
            cb_separatelyRecord.IsChecked = mCloudMeetingRoom.configs?.allowSeparateRecord?.Equals("1") == true;
            cb_forceRecord.IsChecked = mCloudMeetingRoom.configs?.forceRecord?.Equals("1") == true;
            // The reminder is read as "1" or "true" but written back as "true"/"false".
            cbShowReminder.IsChecked = mCloudMeetingRoom?.configs?.inoutReminder == "1" || mCloudMeetingRoom?.configs?.inoutReminder == "true";

            // With no configDisplays, both panels keep whatever visibility they had. A panel is
            // hidden only when defaultDisplay is true and its own flag is false; with
            // defaultDisplay false, both are shown regardless.
            if (mCloudMeetingRoom.configDisplays != null)
            {
                if (mCloudMeetingRoom.configDisplays.defaultDisplay && !mCloudMeetingRoom.configDisplays.transcription)
                {
                    sp_transcription.Visibility = Visibility.Collapsed;
                }
                else
                {
                    sp_transcription.Visibility = Visibility.Visible;
                }
                if (mCloudMeetingRoom.configDisplays.defaultDisplay && !mCloudMeetingRoom.configDisplays.subtitle)
                {
                    sp_subtitle.Visibility = Visibility.Collapsed;
                }
                else
                {
                    sp_subtitle.Visibility = Visibility.Visible;
                }
            }

            // These helpers read mCloudMeetingRoom, so it must be assigned above before they run.
            this.InitSafeSetting();
            this.InitAdvancedFeatureSetting();
            this.InitWatermarkSetting();
            // Mirrors the passwords into the shared DataManager, which is also this page's
            // DataContext.
            DataManager.GetInstance().CloudMeetingCallPassword = tbCloudMeetingCallPassword.Text;
            DataManager.GetInstance().CloudMeetingHostPassword = tbCloudMeetingHostPassword.Text;
            // Setting the index in code does not save, because MuteModeCB_SelectionChanged is
            // empty and the mute mode is only sent from MuteModeCB_DropDownClosed.
            MuteModeCB.SelectedIndex = mCloudMeetingRoom.autoMute;
            // An empty or missing scope is shown as "all". Any number other than 1 or 2 is shown
            // as the last entry, non-anonymous.
            if(!string.IsNullOrEmpty(mCloudMeetingRoom.configs.allowCallScope)){
                // Example: scope "2" for a non-enterprise user (two entries) selects index 0,
                // "all", because there is no contacts entry, while for an enterprise user it
                // selects 1. Scope "5" selects list.Count - 1.
                if(int.Parse(mCloudMeetingRoom.configs.allowCallScope) == 1){
                    AllowCallInCB.SelectedIndex = 0;
                }else if (int.Parse(mCloudMeetingRoom.configs.allowCallScope) == 2){
                    if(list.Count == 2){
                        AllowCallInCB.SelectedIndex = 0;
                    }else{
                        AllowCallInCB.SelectedIndex = 1;
                    }
                }else{
                    AllowCallInCB.SelectedIndex = list.Count - 1;
                }
            }else{
                AllowCallInCB.SelectedIndex = 0;
            }
            // Reloading discards any earlier validation result and hides both hints, so an error
            // from before the reload no longer blocks saving.
            mCallMeetingPasswordInvaild = false;
            mHostMeetingPasswordInvaild = false;
            CallMeetingPasswdHint.Visibility = Visibility.Collapsed;
            HostMeetingPasswordHint.Visibility = Visibility.Collapsed;
            // The capacity panel is hidden for the "private" version spec.
            if (AppUtils.getVersionSpec().Equals("private"))
            {
                SpMeetingCapacity.Visibility = Visibility.Collapsed;
            }  
        }

        private void InitSafeSetting()
        {
            // A null room, configs or mediaEncrypt becomes "AUTO". Any other value is kept in
            // mediaEncryptType as is, but only "AES256" and "SM4" get their own button; everything
            // else checks Auto.
            mediaEncryptType = this.mCloudMeetingRoom?.configs?.mediaEncrypt ?? "AUTO";
            if (this.mCloudMeetingRoom?.configs?.mediaEncrypt == "AES256")
            {
                MediaEncryptAesRb.IsChecked = true;
            }
            else if (this.mCloudMeetingRoom?.configs?.mediaEncrypt == "SM4")
            {
                MediaEncryptSm4Rb.IsChecked = true;
            }
            else
            {
                MediaEncryptAutoRb.IsChecked = true;
            }
        }

        private void InitAdvancedFeatureSetting()
        {
            // Both panels need configDisplays.translate to be exactly true, so a null
            // configDisplays hides them. The checkbox state comes from configs.translate via
            // ValueIsTrue.
            AdvancedFeaturesSp.Visibility = this.mCloudMeetingRoom?.configDisplays?.translate == true ? Visibility.Visible : Visibility.Collapsed;
            InterpretationSp.Visibility = this.mCloudMeetingRoom?.configDisplays?.translate == true ? Visibility.Visible : Visibility.Collapsed;
            InterpretationCb.IsChecked = this.ValueIsTrue(this.mCloudMeetingRoom?.configs?.translate);
        }

        private void InitWatermarkSetting()
        {
            // Only the concealed option is gated by configDisplays.hideWatermark; the
            // visible-watermark box is always shown.
            ConcealedWatermarkSp.Visibility = this.mCloudMeetingRoom?.configDisplays?.hideWatermark == true ? Visibility.Visible : Visibility.Collapsed;
            // Watermark code: "1" is visible only, "2" concealed only, "3" both, and anything else
            // neither. GetUserSetWatermarkValue builds the same codes back from the two boxes.
            string value = this.mCloudMeetingRoom?.configs?.watermark ?? "0";
            switch (value)
            {
                case "1":
                    ApparentWatermarkCb.IsChecked = true;
                    ConcealedWatermarkCb.IsChecked = false;
                    break;
                case "2":
                    ApparentWatermarkCb.IsChecked = false;
                    ConcealedWatermarkCb.IsChecked = true;
                    break;
                case "3":
                    ApparentWatermarkCb.IsChecked = true;
                    ConcealedWatermarkCb.IsChecked = true;
                    break;
                default:
                    ApparentWatermarkCb.IsChecked = false;
                    ConcealedWatermarkCb.IsChecked = false;
                    break;
            }
        }


        /// <summary>
        /// Null or empty is false, and "1" or "true" in any letter case is true. For example,
        /// "True" gives true, while "0" or "yes" gives false.
        /// </summary>
        private bool ValueIsTrue(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return false;
            }
            return value == "1" || value.ToLower() == "true";
        }

        /// <summary>
        /// Numeric flag spelling, "1" or "0", as used for the watermark field.
        /// </summary>
        private string Bool2NumberString(bool value)
        {
            return value ? "1" : "0";
        }

        /// <summary>
        /// Textual flag spelling, "true" or "false", as used for the translate field.
        /// </summary>
        private string Bool2String(bool value)
        {
            return value ? "true" : "false";
        }

        /// <summary>
        /// Copies the controls into mCloudMeetingRoom, stores it back in AppUIState and sends it
        /// with restModifyCloudMeeting. Most control handlers call it, so each edit sends the whole
        /// room object, not just the changed field.
        /// </summary>
        public void SetCloudMeetingConfig()
        {
            // Before the page is loaded, or while the call-in list is being replaced, control
            // changes come from code rather than the user and are not saved.
            if (!this.IsLoaded || mRefillingCallInList)
            {
                return;
            }
            // If either password failed its last check, nothing is written until the password is
            // corrected, including unrelated changes such as checkbox clicks.
            if (!mCallMeetingPasswordInvaild && !mHostMeetingPasswordInvaild)
            {
                mCloudMeetingRoom.displayName = tbCloudMeetingName.Text;
                mCloudMeetingRoom.password = tbCloudMeetingCallPassword.Text;
                mCloudMeetingRoom.meetingControlPassword = tbCloudMeetingHostPassword.Text;
                mCloudMeetingRoom.autoMute = MuteModeCB.SelectedIndex;
                mCloudMeetingRoom.configs.supportHold = cbOnhold.IsChecked == true ? "1" : "0";
                mCloudMeetingRoom.configs.addDeviceName = cb_ADD_DEVICE_NAME.IsChecked == true ? "true" : "false";
                mCloudMeetingRoom.configs.hrRecord = cb_HIGH_RESOLUTION_RECORD.IsChecked == true ? "true" : "false"; 
                mCloudMeetingRoom.configs.onlyMainImage = cb_ONLY_MAIN_IMAGE.IsChecked == true ? "1" : "0";
                mCloudMeetingRoom.configs.inoutReminder = cbShowReminder.IsChecked == true ? "true" : "false";
                // Transcription and subtitle are written only when defaultDisplay is true;
                // otherwise the values loaded from the server stay as they were.
                if (mCloudMeetingRoom.configDisplays?.defaultDisplay == true)
                {
                    mCloudMeetingRoom.configs.transcription = cb_transcription.IsChecked == true ? "true" : "false";
                    mCloudMeetingRoom.configs.subtitle = cb_subtitle.IsChecked == true ? "true" : "false";
                }                
                mCloudMeetingRoom.configs.multipleRecord = cb_allowMultipleRecord.IsChecked == true ? "1" : "0";
                mCloudMeetingRoom.configs.separateRecordAudio = cb_separatelyAudioRecord.IsChecked == true ? "1" : "0";
                mCloudMeetingRoom.configs.allowSeparateRecord = cb_separatelyRecord.IsChecked == true ? "1" : "0";
                mCloudMeetingRoom.configs.forceRecord = cb_forceRecord.IsChecked == true ? "1" : "0";
                mCloudMeetingRoom.configs.watermark = Bool2NumberString(this.ApparentWatermarkCb.IsChecked == true);
                mCloudMeetingRoom.configs.mediaEncrypt = this.mediaEncryptType;
                mCloudMeetingRoom.configs.translate = Bool2String(this.InterpretationCb.IsChecked == true);
                // The stored watermark code combines both checkboxes; for example, visible plus
                // concealed gives "3".
                mCloudMeetingRoom.configs.watermark = GetUserSetWatermarkValue();
                // The record-tip choice is also mirrored in DataManager as a Visibility value.
                if (cb_SHOW_RECORD_TIP.IsChecked == true)
                {
                    mCloudMeetingRoom.configs.showRecordTip = "true";
                    DataManager.GetInstance().ShowRecordTip = Visibility.Visible;
                }
                else{
                    mCloudMeetingRoom.configs.showRecordTip = "false";
                    DataManager.GetInstance().ShowRecordTip = Visibility.Collapsed;
                }
                // Index 0 maps to scope "1" (all). Index 1 is the contacts scope "2" for
                // enterprise users but non-anonymous "3" otherwise, because their list has only
                // two items. Index 2 exists only for enterprise users, and with no selection (-1)
                // the scope is left unchanged.
                switch (AllowCallInCB.SelectedIndex)
                {
                    case 0:
                        mCloudMeetingRoom.configs.allowCallScope = "1";
                        break;
                    case 1:
                        if (AppUIState.getIntance().UserInEnterprise)
                        {
                            mCloudMeetingRoom.configs.allowCallScope = "2";
                        }
                        else
                            mCloudMeetingRoom.configs.allowCallScope = "3";
                        break;
                    case 2:
                        mCloudMeetingRoom.configs.allowCallScope = "3";
                        break;
                }
                DataManager.GetInstance().CloudMeetingCallPassword = tbCloudMeetingCallPassword.Text;
                DataManager.GetInstance().CloudMeetingHostPassword = tbCloudMeetingHostPassword.Text;
                // The room is written back to AppUIState before the request, so the next
                // InitSettingPage shows the edited values.
                AppUIState.getIntance().CloudMeetingRoom = mCloudMeetingRoom;
                NemoServiceFactory.getNemoService()?.restModifyCloudMeeting(mCloudMeetingRoom);
            }
        }

        private string GetUserSetWatermarkValue()
        {
            string result;
            if (this.ApparentWatermarkCb.IsChecked == true)
            {
                if (this.ConcealedWatermarkCb.IsChecked == true)
                {
                    result = "3";
                }
                else
                {
                    result = "1";
                }
            }
            else
            {
                if (this.ConcealedWatermarkCb.IsChecked == true)
                {
                    result = "2";
                }
                else
                {
                    result = "0";
                }
            }
            return result;
        }

        private void tbCloudMeetingName_LostFocus(object sender, RoutedEventArgs e)
        {
            SetCloudMeetingConfig();
        }

        private void tbCloudMeetingCallPassword_LostFocus(object sender, RoutedEventArgs e)
        {
            string passwordStr = tbCloudMeetingCallPassword.Text;
            // Together with the length test, this accepts exactly six digits, and an empty call
            // password is also accepted. For example, "" and "123456" pass, while "12345" and
            // "12a456" show the hint.
            bool isMatch = Regex.IsMatch(passwordStr, "^[0-9]\\d*$");
            
            var callPasswordLength = passwordStr.Length;
            if (callPasswordLength == 0 || (callPasswordLength == 6 && isMatch))
            {
                mCallMeetingPasswordInvaild = false;
                CallMeetingPasswdHint.Visibility = Visibility.Collapsed;
            }
            else
            {
                mCallMeetingPasswordInvaild = true;
                CallMeetingPasswdHint.Visibility = Visibility.Visible;
            }
            // Saves even after a failed check; SetCloudMeetingConfig then does nothing because the
            // flag is set.
            SetCloudMeetingConfig();
        }

        private void tbCloudMeetingHostPassword_LostFocus(object sender, RoutedEventArgs e)
        {
            string passwordStr = tbCloudMeetingHostPassword.Text;
            // Unlike the call password, the host password may not be empty, and whitespace-only
            // text counts as empty. Each kind of failure sets its own hint text.
            if (string.IsNullOrWhiteSpace(passwordStr))
            {
                mHostMeetingPasswordInvaild = true;
                HostMeetingPasswordHint.Text = Application.Current.FindResource("cloudMeetingHostPwdNotEmptyHint").ToString();
                HostMeetingPasswordHint.Visibility = Visibility.Visible;
            }
            else
            {
                bool isMatch = Regex.IsMatch(passwordStr, "^\\d{6}$");
                if (!isMatch)
                {
                    mHostMeetingPasswordInvaild = true;
                    HostMeetingPasswordHint.Text = Application.Current.FindResource("cloudMeetingSetPassError").ToString();
                    HostMeetingPasswordHint.Visibility = Visibility.Visible;
                }
                else
                {
		            HostMeetingPasswordHint.Visibility = Visibility.Collapsed;
		            mHostMeetingPasswordInvaild = false;
		            // A save is attempted only when the host password is valid.
		            SetCloudMeetingConfig();
	            }
            }
        }

        private void MuteModeCB_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
  
        }

        private void cbOnhold_Click(object sender, RoutedEventArgs e)
        {
            SetCloudMeetingConfig();
        }

        private void cb_HIGH_RESOLUTION_RECORD_Checked(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// This also fires when ItemsSource or SelectedIndex is changed in code; the guards in
        /// SetCloudMeetingConfig decide whether that change is saved.
        /// </summary>
        private void AllowCallInCB_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SetCloudMeetingConfig();
        }

        private void HandlePurchaseUpgrateClick(object sender, RoutedEventArgs e)
        {
            // The jdUrl link is preferred, and buyUrl is the fallback when jdUrl is null or empty.
            // If both are empty, nothing is opened.
            string url = string.IsNullOrEmpty(DataManager.GetInstance()?.CloudMeetingInfo?.jdUrl) ? DataManager.GetInstance()?.CloudMeetingInfo?.buyUrl : DataManager.GetInstance()?.CloudMeetingInfo?.jdUrl;
            if (!string.IsNullOrEmpty(url))
            {
                Process.Start(url);
            }
        }

        private void Image_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
 
        }

        private void MuteModeCB_DropDownClosed(object sender, EventArgs e)
        {
            SetCloudMeetingConfig();
        }

        /// <summary>
        /// Queues InitSettingPage on the application's UI dispatcher, so the controls are touched
        /// on the UI thread. The page is rebuilt from the room held in AppUIState.
        /// </summary>
        public void updateMeetingRoomItems(List<CloudMeetingRoom> rooms)
        {
            Application.Current.Dispatcher.BeginInvoke(
                new Action(() =>
                {
                    this.InitSettingPage();
                })
            );
        }

        /// <summary>
        /// These Checked handlers keep separate recording exclusive of multiple recording and
        /// separate audio recording. Turning either of the latter on clears separate recording.
        /// They do not save by themselves.
        /// </summary>
        private void cb_separatelyAudioRecord_Checked(object sender, RoutedEventArgs e)
        {
            if (cb_separatelyAudioRecord.IsChecked == true)
            {
                if (cb_separatelyRecord.IsChecked == true)
                {
                    cb_separatelyRecord.IsChecked = false;
                }
            }
        }

        private void cb_allowMultipleRecord_Checked(object sender, RoutedEventArgs e)
        {
            if (cb_allowMultipleRecord.IsChecked == true)
            {
                if (cb_separatelyRecord.IsChecked == true)
                {
                    cb_separatelyRecord.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// The reverse rule: turning separate recording on clears both of the other options.
        /// </summary>
        private void cb_separatelyRecord_Checked(object sender, RoutedEventArgs e)
        {
            if (cb_separatelyRecord.IsChecked == true)
            {
                if (cb_allowMultipleRecord.IsChecked == true)
                {
                    cb_allowMultipleRecord.IsChecked = false;
                }

                if (cb_separatelyAudioRecord.IsChecked == true)
                {
                    cb_separatelyAudioRecord.IsChecked = false;
                }
            }
        }

        private void cbShowReminder_Click(object sender, RoutedEventArgs e)
        {
            SetCloudMeetingConfig();
        }

        /// <summary>
        /// Each encryption handler saves only when the type actually changes, so checking the
        /// option that is already current sends nothing.
        /// </summary>
        private void MediaEncryptAesRb_OnChecked(object sender, RoutedEventArgs e)
        {
            if (this.MediaEncryptAesRb.IsChecked == true && this.mediaEncryptType != "AES256")
            {
                this.mediaEncryptType = "AES256";
                this.ChangeConfig_OnClick(sender, e);
            }
        }

        private void MediaEncryptAutoRb_OnChecked(object sender, RoutedEventArgs e)
        {
            if (this.MediaEncryptAutoRb.IsChecked == true && this.mediaEncryptType != "AUTO")
            {
                this.mediaEncryptType = "AUTO";
                this.ChangeConfig_OnClick(sender, e);
            }
        }

        private void MediaEncryptSm4Rb_OnChecked(object sender, RoutedEventArgs e)
        {
            if (this.MediaEncryptSm4Rb.IsChecked == true && this.mediaEncryptType != "SM4")
            {
                this.mediaEncryptType = "SM4";
                this.ChangeConfig_OnClick(sender, e);
            }
        }

        /// <summary>
        /// Shared save entry for the encryption radio buttons.
        /// </summary>
        private void ChangeConfig_OnClick(object sender, RoutedEventArgs e)
        {
            this.SetCloudMeetingConfig();
        }


        /// <summary>
        /// Applies the only-scheduled-call data fetched separately from the room. The checkbox is
        /// on only for "true" in any case. The option stays editable when
        /// disableUserUpdateOnlyScheduledCall is null or "false" in any case, and any other value
        /// disables it.
        /// </summary>
        public void updateScheduledCall(VellaLix.Module.RestAPI.MeetingRoomScheduledCallData meetingroomsData) 
        {
            if (meetingroomsData != null)
            {
                cbOnlyAllowAppointments.IsChecked = meetingroomsData?.onlyScheduledCall?.ToLower().Equals("true") ?? false;
                DataManager.GetInstance().enableOnlyAllowAppointments = meetingroomsData?.disableUserUpdateOnlyScheduledCall?.ToLower().Equals("false") ?? true;

                // The raw strings are also stored on the AppUIState room, which
                // cbOnlyAllowAppointments_Click reads.
                AppUIState.getIntance().CloudMeetingRoom.onlyScheduledCall = meetingroomsData?.onlyScheduledCall;
                AppUIState.getIntance().CloudMeetingRoom.disableUserUpdateOnlyScheduledCall = meetingroomsData?.disableUserUpdateOnlyScheduledCall;
            }
        }

        
        /// <summary>
        /// When the server forbids user changes ("true" in any case), nothing is sent. Otherwise
        /// the new state goes out through restModifyConferenceConfig, not through
        /// SetCloudMeetingConfig.
        /// </summary>
        private void cbOnlyAllowAppointments_Click(object sender, RoutedEventArgs e)
        {
            if (AppUIState.getIntance().CloudMeetingRoom?.disableUserUpdateOnlyScheduledCall?.ToLower().Equals("true") == true)
            {
            
            }
            else
            {
                bool isChecked = cbOnlyAllowAppointments.IsChecked ?? false;
                NemoServiceFactory.getNemoService()?.restModifyConferenceConfig(mCloudMeetingRoom.meetingNumber, isChecked);
            }

        }

        /// <summary>
        /// Re-requests the scheduled-call setting for this room's meeting number from the service.
        /// </summary>
        public void OnRestoreConferenceConfig() 
        {
            NemoServiceFactory.getNemoService()?.restGetOnlyScheduledCall(mCloudMeetingRoom.meetingNumber);
        }

        private void MediaEncryptSm4Rb_OnClick(object sender, RoutedEventArgs e)
        {
        }
    }
}
