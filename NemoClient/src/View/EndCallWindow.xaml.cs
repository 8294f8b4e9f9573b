using NemoClient.View.PopupWindows;
using System.Windows;

namespace NemoClient.View
{
    /// <summary>
    /// Asks the host of the meeting whether to end it for everyone or only to leave it. Result stays
    /// CANCEL when the window is closed without a choice.
    /// </summary>
    public partial class EndCallWindow : Window
    {
        public EndCallWindowResult Result { get; private set; } = EndCallWindowResult.CANCEL;

        public EndCallWindow()
        {
            InitializeComponent();
        }

        private void End_Click(object sender, RoutedEventArgs e)
        {
            Result = EndCallWindowResult.END;
            Close();
        }

        private void Leave_Click(object sender, RoutedEventArgs e)
        {
            Result = EndCallWindowResult.LEAVE;
            Close();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Result = EndCallWindowResult.CANCEL;
            Close();
        }
    }
}
