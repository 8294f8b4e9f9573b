using System.Windows;

namespace NemoClient.View
{
    /// <summary>
    /// Tells the user that the meeting switched this call back from audio only to video.
    /// </summary>
    public partial class ExitAudioTipWindow : Window
    {
        public ExitAudioTipWindow()
        {
            InitializeComponent();
        }

        private void IKnow_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
