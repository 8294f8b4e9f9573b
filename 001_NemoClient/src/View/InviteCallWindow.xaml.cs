using NemoClient.View.PopupWindows;
using NemoClient.View.Utils;
using NemoClient.ViewModel;
using System.Windows;
using System.Windows.Input;
using UICommons.Base;

namespace NemoClient.View
{
    /// <summary>
    /// Invites others to the running meeting with the share information AppUIState fetched: the
    /// link, the invitation text and the WeChat QR code, each in its share window.
    /// </summary>
    public partial class InviteCallWindow : OWindow
    {
        public InviteCallWindow()
        {
            InitializeComponent();
            DataContext = DataManager.GetInstance().SharedConfInfo;
            btnWeChat.Visibility = DataManager.GetInstance().StartMeetingShareWxVisible;
        }

        private void InviteLink_Click(object sender, RoutedEventArgs e)
        {
            OpenShareWindow(new InviteLinkWindow());
        }

        private void InviteText_Click(object sender, RoutedEventArgs e)
        {
            OpenShareWindow(new InviteTextWindow());
        }

        private void WeChat_Click(object sender, RoutedEventArgs e)
        {
            OpenShareWindow(new WeChatShare());
        }

        private void OpenShareWindow(OShareWindow window)
        {
            window.Owner = this;
            window.Prompt = ShowPrompt;
            window.ShowDialog();
        }

        /// <summary>
        /// Shows a share window's message (such as "copied") over this window.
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
