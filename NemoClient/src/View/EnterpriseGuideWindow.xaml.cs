/*
 * Code-behind for a guide window bound to the shared DataManager instance. Dragging the title bar
 * with the left button pressed moves the window, the close button closes it, and closing calls
 * SetMainWindowShadow(1) on AppUIState.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using NemoClient.ViewModel;

namespace NemoClient.View
{
    /// <summary>
    /// EnterpriseGuideWindow.xaml 的交互逻辑
    /// </summary>
    public partial class EnterpriseGuideWindow : Window
    {
        public EnterpriseGuideWindow()
        {
            InitializeComponent();
            // Bindings in the XAML resolve against the one shared DataManager, not a per-window
            // object.
            this.DataContext = DataManager.GetInstance();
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
            AppUIState.getIntance().SetMainWindowShadow(1);
            this.Close();
        }
    }
}
