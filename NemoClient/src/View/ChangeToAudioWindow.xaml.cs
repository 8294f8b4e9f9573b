using System.Windows;

namespace NemoClient.View
{
    /// <summary>
    /// Tells the user that the meeting switched this call to audio only.
    /// </summary>
    public partial class ChangeToAudioWindow : Window
    {
        public ChangeToAudioWindow()
        {
            InitializeComponent();
        }

        private void IKnow_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
