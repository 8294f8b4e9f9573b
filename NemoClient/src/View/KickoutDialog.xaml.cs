/*
 * A small window that tells the user they were logged out. It can be dragged by its title bar.
 * Each button closes it, and the relogin button first asks the login window's view model to log in
 * again.
 */
using System.Windows;
using System.Windows.Input;
using NemoClient.ViewModel;

namespace NemoClient.View
{
    /// <summary>
    /// KickoutDialog.xaml 的交互逻辑
    /// </summary>
    public partial class KickoutDialog : Window
    {
        public KickoutDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Dragging runs only while the left button is held, because DragMove requires the left
        /// mouse button to be down.
        /// </summary>
        private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        private void BtnMainClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Yes_Button_Click(object sender, RoutedEventArgs e)
        {            
            Close();
        }

        private void Relogin_Button_Click(object sender, RoutedEventArgs e)
        {            
            ((LoginViewModel) AppUIState.getIntance().LoginWindow.DataContext).reLogin();
            // Close runs only after reLogin returns. If the login window's DataContext is not a
            // LoginViewModel, the cast throws and the dialog stays open.
            Close();
        }
    }
}
