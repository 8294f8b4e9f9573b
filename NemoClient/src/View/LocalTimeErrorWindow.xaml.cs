/*
 * Code-behind for a local-time error window that the user can drag by its title bar. The close,
 * cancel and confirm buttons all just close the window. Closing calls SetMainWindowShadow(1) on
 * AppUIState.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using NemoClient.ViewModel;

namespace NemoClient.View
{
    /// <summary>
    /// LocalTimeErrorWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LocalTimeErrorWindow : Window
    {
        public LocalTimeErrorWindow()
        {
            InitializeComponent();
        }

        private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        private void BtnMainClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Every button path ends here, so this one call covers each way of closing the window.
            AppUIState.getIntance().SetMainWindowShadow(1);
            this.Close();
        }

        private void Cancel_Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Confirming does nothing beyond closing, the same as cancelling.
        /// </summary>
        private void Yes_Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
