using System;
using System.Windows;
using System.Windows.Input;

namespace NemoClient.View
{
    /// <summary>
    /// Small bar over a shared screen with one button to stop sharing; ShareStoped tells the
    /// window that shows it.
    /// </summary>
    public partial class StopShareToolbar : Window
    {
        public event EventHandler ShareStoped;

        public StopShareToolbar()
        {
            InitializeComponent();
        }

        private void StopShare_Click(object sender, RoutedEventArgs e)
        {
            AppUIState.getIntance().StopShare();
            ShareStoped?.Invoke(this, EventArgs.Empty);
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
