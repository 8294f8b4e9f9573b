/*
 * Upgrade prompt bound to the shared UpgradeViewModel instance. Closing is turned into hiding, so
 * the same window can be shown again. Under a mandatory upgrade, dismissing it shuts down the
 * whole application instead. The upgrade button downloads into the user's temp folder.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using NemoClient.ViewModel;
using VellaLix.Module.RestAPI;

namespace NemoClient.View
{
    /// <summary>
    /// UpgradeWindow.xaml 的交互逻辑
    /// </summary>
    public partial class UpgradeWindow : Window
    {  
        public UpgradeWindow()
        {
            InitializeComponent();
            DataContext = UpgradeViewModel.GetInstance();
        }

        public void Init()
        {
            ((UpgradeViewModel)this.DataContext).init(false);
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
            // With a mandatory upgrade the app cannot continue without upgrading, so it exits
            // rather than hides.
            if (AppUIState.getIntance().MandatoryUpgrade)
                Application.Current.Shutdown();
            else 
                hideWindow();
        }

        private void Yes_Button_Click(object sender, RoutedEventArgs e)
        {
            if (AppUIState.getIntance().MandatoryUpgrade)
                Application.Current.Shutdown();
            else
                hideWindow();
        }

        private void upgrade_Click(object sender, RoutedEventArgs e)
        {
            String installPath = System.IO.Path.GetTempPath();                        
            // InstallRightNow is set before the download starts.
            AppUIState.getIntance().InstallRightNow = true;            
            ((UpgradeViewModel)this.DataContext).startDownload(installPath);
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            this.Hide();
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Cancelling keeps the window alive for later Show calls. Unlike hideWindow, this does
            // not stop the view model.
            e.Cancel = true;
            this.Hide();
        }

        /// <summary>
        /// Stops the view model before hiding. Both dismiss buttons use this path when the upgrade
        /// is not mandatory.
        /// </summary>
        private void hideWindow()
        {
            ((UpgradeViewModel)this.DataContext).stop();
            this.Hide();
        }
    }
}
