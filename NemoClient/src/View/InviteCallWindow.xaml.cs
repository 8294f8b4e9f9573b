using log4net;
using NemoClient.View.Utils;
using NemoClient.ViewModel;
using System;
using System.Text;
using System.Windows;
using System.Windows.Input;
using UICommons.Base;

namespace NemoClient.View
{
    /// <summary>
    /// Invites others to the running meeting with the share information AppUIState fetched: it
    /// copies the link and the invitation text and shows the WeChat QR code itself. The main
    /// window's share windows are not used: they fetch the user's own cloud room when they load.
    /// </summary>
    public partial class InviteCallWindow : OWindow
    {
        private static ILog log = LogManager.GetLogger(typeof(InviteCallWindow).Name);

        public InviteCallWindow()
        {
            InitializeComponent();
            DataContext = DataManager.GetInstance().SharedConfInfo;
            qrShare.DataContext = DataManager.GetInstance();
            btnWeChat.Visibility = DataManager.GetInstance().StartMeetingShareWxVisible;
        }

        private void InviteLink_Click(object sender, RoutedEventArgs e)
        {
            CopyToClipboard(DataManager.GetInstance().SharedConfInfo.inviteUrl, "InviteLinkCopySuceess");
        }

        /// <summary>
        /// Copies the invitation text in the form of the main window's InviteTextWindow.
        /// </summary>
        private void InviteText_Click(object sender, RoutedEventArgs e)
        {
            DataManager.ShareConfInfo info = DataManager.GetInstance().SharedConfInfo;
            StringBuilder text = new StringBuilder();
            text.Append(info.displayName).Append(Res("邀请您参加视频会议")).AppendLine().AppendLine();
            text.Append(Res("客户端入会链接")).AppendLine().Append(info.inviteUrl).AppendLine().AppendLine();
            text.Append(Res("硬件终端入会")).AppendLine().Append(Res("拨打云会议室号")).Append(info.number).AppendLine();
            text.Append(info.HWPassword).AppendLine().AppendLine();
            if (AppUIManager.IsInviteTextPhoneJoinMeetingShow())
            {
                text.Append(Res("电话语音入会")).AppendLine().Append(Res("点击链接拨号")).Append(info.linkNumber).AppendLine();
                text.Append(Res("或拨打")).Append(info.pstnNumber).AppendLine().Append(Res("按语音提示输入")).Append(info.voiceNumber);
            }
            CopyToClipboard(text.ToString(), "InviteMsgCopySuceess");
        }

        private void WeChat_Click(object sender, RoutedEventArgs e)
        {
            qrShare.Visibility = Visibility.Visible;
        }

        private static string Res(string key)
        {
            return (string)Application.Current.TryFindResource(key);
        }

        private void CopyToClipboard(string text, string sucKey)
        {
            try
            {
                Clipboard.Clear();
                Clipboard.SetData(DataFormats.UnicodeText, text);
                ShowPrompt(Res(sucKey));
            }
            catch (Exception ex)
            {
                log.Error("copy invitation to clipboard failed ex:" + ex.Message);
                ShowPrompt(Res("Copy2ClipboardFail"));
            }
        }

        /// <summary>
        /// Shows a copy's message (such as "copied") over this window.
        /// </summary>
        private void ShowPrompt(string msg)
        {
            if (string.IsNullOrEmpty(msg) || !IsLoaded)
            {
                return;
            }
            PopupNotify notify = new PopupNotify();
            notify.SetParameter(msg, this, 180, 3000, null, 14, 0.9, false);
        }

        private void BtnMainClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }
    }
}
