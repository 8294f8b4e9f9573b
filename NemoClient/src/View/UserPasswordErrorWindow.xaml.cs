/*
 * Password-error window owned by the login window. Its close and OK buttons both just close it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;

namespace NemoClient.View
{
    public partial class UserPasswordErrorWindow : Window
    {
        public UserPasswordErrorWindow()
        {
            InitializeComponent();         
            WindowInteropHelper m_WndInterop = new WindowInteropHelper(this);
            // Links the window to the login window through its Win32 handle. Unlike
            // UserLoginErrorHintWindow, showing the window is left to the caller.
            m_WndInterop.Owner = new WindowInteropHelper(AppUIState.getIntance().LoginWindow).Handle;
        }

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
    }
}
