/*
 * Small window showing the proxy test error text given to its constructor; its title bar drags it
 * and both buttons just close it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace NemoClient.View.PopupWindows
{
    /// <summary>
    /// ProxyTestFeedBack.xaml 的交互逻辑
    /// </summary>
    public partial class ProxyTestFeedBack : Window
    {
        public ProxyTestFeedBack(string msg)
        {
            InitializeComponent();
            tbErrorInfo.Text = msg;
        }

        private void Break_Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {

            // WPF's DragMove throws unless the left button is down, so plain mouse movement is
            // ignored.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        private void BtnMainClose_Click(object sender,  RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
