/*
 * Simple confirm/close dialog whose title and text come from the constructor and are written into
 * the named elements once the window has loaded. Each of the two buttons records its choice in
 * tipWindowResult before closing, so a caller reads that field after the window closes; any other
 * way of closing leaves the field at its default value.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using VellaLix.Module.RestAPI;
using VellaLix.Service.Types;

namespace NemoClient.View.CallWindows
{
    /// <summary>
    /// TipWindow.xaml 的交互逻辑
    /// </summary>
    public partial class TipWindow : Window
    {
        public TipWindowResult tipWindowResult;
        private string _title;
        private string _content;
        public TipWindow(string title, string content)
        {
            InitializeComponent();
            _title = title;
            _content = content;
        }

        private void TitleBar_MouseMove(object sender, MouseEventArgs args)
        {
            if (args.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        private void btn_Close_Click(object sender, RoutedEventArgs e)
        {
            // The result is set before Close, so it is already in place when the window's closing
            // and closed handlers run.
            tipWindowResult = TipWindowResult.RET_CLOSE;
            this.Close();
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            title.Text = _title;
            txt1.Text = _content;
        }

        private void btn_Confirm_Click(object sender, RoutedEventArgs e)
        {
            tipWindowResult = TipWindowResult.RET_CONFIRM;
            this.Close();
        }
    }
}
