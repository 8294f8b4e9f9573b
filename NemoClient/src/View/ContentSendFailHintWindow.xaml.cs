using System.Windows;

namespace NemoClient.View
{
    /// <summary>
    /// Tells the user that sending the shared content failed. AppUIState owns the single instance,
    /// so the window is closed through it.
    /// </summary>
    public partial class ContentSendFailHintWindow : Window
    {
        public ContentSendFailHintWindow()
        {
            InitializeComponent();
        }

        private void IKnow_Click(object sender, RoutedEventArgs e)
        {
            AppUIState.getIntance().CloseContentSendFailHintWindow();
        }
    }
}
