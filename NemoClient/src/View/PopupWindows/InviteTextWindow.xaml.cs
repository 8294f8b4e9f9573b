/*
 * Builds a multi-line meeting invitation from the shared conference info and localized resources,
 * copies it to the clipboard as Unicode text, then closes whatever the outcome. The text has a
 * title, the client join link, and hardware terminal dialing with number and password. A phone
 * section is added only when AppUIManager allows it. On load, the phone rows on screen are hidden
 * separately whenever the user is outside the default partition.
 */
using log4net;
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using NemoClient.View.Utils;
using NemoClient.ViewModel;


namespace NemoClient.View.PopupWindows
{
    /// <summary>
    /// Interaction logic for InviteTextWindow.xaml
    /// </summary>
    public partial class InviteTextWindow : OShareWindow
    {

        private static ILog log = LogManager.GetLogger(typeof(InviteTextWindow).Name);

        public InviteTextWindow()
        {
            InitializeComponent();
            this.DataContext = DataManager.GetInstance().SharedConfInfo;
            // Runs alongside the load handler OShareWindow subscribes in its constructor, which
            // requests the share conference data.
            Loaded += InviteTextWindow_Loaded;
        }

        private void InviteTextWindow_Loaded(object sender, RoutedEventArgs e)
        {
            if (!AppUIState.getIntance().AddressInfo.isInDefaultPartition)
            {
                tbPhoneJoinMeeting.Visibility = Visibility.Collapsed;
                tbPhoneNumberLink.Visibility = Visibility.Collapsed;
                tbPstnNumber.Visibility = Visibility.Collapsed;
                tbVoiceTip.Visibility = Visibility.Collapsed;
            }
        }

        private void copyText_Click(object sender, RoutedEventArgs e)
        {
            StringBuilder mCopyText = new StringBuilder();
            // A missing resource makes TryFindResource return null, and concatenating null adds
            // nothing, so the title would be just the display name.
            string title = DataManager.GetInstance().SharedConfInfo.displayName +
                           (string) Application.Current.TryFindResource("邀请您参加视频会议"); 
            mCopyText.Append(title);
            // The first AppendLine ends the title line and the second leaves a blank line, so
            // sections are separated by an empty line.
            mCopyText.AppendLine();
            mCopyText.AppendLine();

            //入会信息
            string clientText = (string) Application.Current.TryFindResource("客户端入会链接"); 
            mCopyText.Append(clientText);
            mCopyText.AppendLine();
            mCopyText.Append(DataManager.GetInstance().SharedConfInfo.inviteUrl);
            mCopyText.AppendLine();
            mCopyText.AppendLine();

            //硬件终端入会
            string HWText = (string) Application.Current.TryFindResource("硬件终端入会"); 
            mCopyText.Append(HWText).AppendLine();
            // For meeting number 123 this line is the localized prefix followed directly by 123,
            // with no separator added.
            string HWText2 = (string) Application.Current.TryFindResource("拨打云会议室号") + DataManager.GetInstance().SharedConfInfo.number;
            mCopyText.Append(HWText2).AppendLine();
            // The password goes on its own line followed by a blank line; without the phone
            // section the text ends here with these line breaks.
            mCopyText.Append(DataManager.GetInstance().SharedConfInfo.HWPassword).AppendLine().AppendLine();

            // This check governs only the copied text; the on-screen phone rows depend on the
            // partition test in the load handler.
            if (AppUIManager.IsInviteTextPhoneJoinMeetingShow())
            {
                //电话语音入会
                string PhoneText = (string)Application.Current.TryFindResource("电话语音入会");
                string PhoneText2 = (string)Application.Current.TryFindResource("点击链接拨号") +
                                    DataManager.GetInstance().SharedConfInfo.linkNumber;
                string PhoneText3 = (string)Application.Current.TryFindResource("或拨打") +
                                    DataManager.GetInstance().SharedConfInfo.pstnNumber;
                string PhoneText4 = (string)Application.Current.TryFindResource("按语音提示输入") +
                                    DataManager.GetInstance().SharedConfInfo.voiceNumber;

                mCopyText.Append(PhoneText).AppendLine();
                mCopyText.Append(PhoneText2).AppendLine();
                mCopyText.Append(PhoneText3).AppendLine();
                // The last phone line gets no trailing line break.
                mCopyText.Append(PhoneText4);
            }

            try
            {
                Clipboard.Clear();
                Clipboard.SetData(DataFormats.UnicodeText, mCopyText.ToString());

                string sucMsg = (string)Application.Current.TryFindResource("InviteMsgCopySuceess");
                this.Prompt?.Invoke(sucMsg);
            }
            catch (Exception ex)
            {
                log.Error("clip text to board failed ex:" + ex.Message);
                //提示用户邀请信息已经丢失，但仍要返回上一级菜单
                PopupNotify pn = new PopupNotify();
                pn.SetParameter(Application.Current.FindResource("Copy2ClipboardFail") as string,
                    AppUIState.getIntance().MainControlWindow, 180, 6000, null, 14, 0.9, false);
            }
            finally
            {
                Close();
            }
        }


        private void BtnMainClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

     

    }

}
