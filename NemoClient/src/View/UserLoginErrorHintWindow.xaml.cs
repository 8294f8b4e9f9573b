/*
 * Shows the given error text in a window centred on the login window and blocks until the user
 * closes it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;

namespace NemoClient.View
{
    public partial class UserLoginErrorHintWindow : Window
    {
        public UserLoginErrorHintWindow(String errorInfo)
        {
            InitializeComponent();
            SetHintInfo(errorInfo);
        }

        private void SetHintInfo(String errorInfo)
        {
            tbErrorInfo.Text = errorInfo;
            WindowInteropHelper helper = new WindowInteropHelper(this);
            // Setting the owner to the login window's Win32 handle is what lets CenterOwner centre
            // on it.
            helper.Owner = new WindowInteropHelper(AppUIState.getIntance().LoginWindow).Handle;
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // ShowDialog runs inside the constructor, so construction returns only after the
            // window closes. A caller only needs to create it.
            this.ShowDialog();            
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
