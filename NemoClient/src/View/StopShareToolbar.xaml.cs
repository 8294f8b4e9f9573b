using System.Windows;
using System.Windows.Input;

namespace NemoClient.View
{
    /// <summary>
    /// Small bar over a shared screen with one button to stop sharing.
    /// </summary>
    public partial class StopShareToolbar : Window
    {
        public StopShareToolbar()
        {
            InitializeComponent();
        }

        private void StopShare_Click(object sender, RoutedEventArgs e)
        {
            AppUIState.getIntance().StopShare();
        }

        private void Toolbar_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }
    }
}
