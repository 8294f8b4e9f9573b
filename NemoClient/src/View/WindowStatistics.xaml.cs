using NemoClient.View.Utils;
using NemoClient.ViewModel;
using System.ComponentModel;
using System.Text;
using System.Windows;

namespace NemoClient.View
{
    /// <summary>
    /// Client state for support: version, server, account, call state and network level.
    /// AppUIState keeps one instance and shows it again, so closing only hides it.
    /// </summary>
    public partial class WindowStatistics : Window
    {
        public WindowStatistics()
        {
            InitializeComponent();
        }

        private void Refresh()
        {
            AppUIState state = AppUIState.getIntance();
            DataManager data = DataManager.GetInstance();
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("version: " + AppUIManager.GetManager().GetDisplayVersion());
            // The ?. leaves the server field blank instead of throwing when no address info is
            // set.
            sb.AppendLine("server: " + state.AddressInfo?.mServerAddress);
            sb.AppendLine("user: " + data.UserDisplayName + " (" + data.UserNumber + ")");
            sb.AppendLine("call state: " + data.CallState + ", call index: " + state.CallIndex);
            sb.AppendLine("meeting: " + state.MeetingRoomNumber);
            sb.Append("network level: " + data.NetWorkIndicateLevel);
            tbStatistics.Text = sb.ToString();
        }

        private void Refresh_Click(object sender, RoutedEventArgs e)
        {
            Refresh();
        }

        /// <summary>
        /// Refreshing on every show makes the reopened window display current values, not those
        /// from the last time it was open.
        /// </summary>
        private void Window_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (IsVisible)
            {
                Refresh();
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // A closed WPF window cannot be shown again, so the close is cancelled and the window
            // hidden to keep the single instance reusable.
            e.Cancel = true;
            Hide();
        }
    }
}
