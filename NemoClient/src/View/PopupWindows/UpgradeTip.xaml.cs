/*
 * Drives the upgrade prompt through the UpgradeViewModel singleton, which the constructor
 * initialises with the autoNotify flag. "Update now" installs an already downloaded package when
 * AppUIState holds its path, and otherwise downloads one to the temp folder. "Later" reports false
 * through the updateTip delegate before closing.
 */
using log4net;
using NemoClient.ViewModel;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace NemoClient.View.PopupWindows
{
    /// <summary>
    /// Interaction logic for UpgradeTip.xaml
    /// </summary>
    public partial class UpgradeTip : Window
    {
        private static ILog log = LogManager.GetLogger(typeof(UpgradeTip).Name);

        /// <summary>
        /// Must be assigned by the creator before "Later" is clicked, because Promptlater_Click
        /// invokes it without a check.
        /// </summary>
        public MainWindow.UpdateUpgradeTip updateTip;

        public UpgradeTip(bool autoNotify = false)
        {
            InitializeComponent();
            DataContext = NemoClient.ViewModel.UpgradeViewModel.GetInstance();
            (DataContext as UpgradeViewModel).init(autoNotify);
        }
        private void BtnMainClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void updatenow_Click(object sender, RoutedEventArgs e)
        {
            if (String.IsNullOrEmpty(AppUIState.getIntance().InstallAPPPath) == false)
            {
                //install
                (DataContext as UpgradeViewModel).InstallNewVersion(AppUIState.getIntance().InstallAPPPath);
            }
            else
            {
                StartDownload();
            }
        }

        private void Promptlater_Click(object sender, RoutedEventArgs e)
        {
            this.updateTip(false);
            Close();
        }

        // 下载失败
        private void NormalRetry_Click(object sender, RoutedEventArgs e)
        {
            // Retries use the same path as the first attempt, so InstallRightNow is set again each
            // time.
            StartDownload();

        }
        private void StartDownload()
        {
            string savePath = Path.GetTempPath();
            // Set before the download starts, so AppUIState already asks for an immediate install
            // by the time the view model begins.
            AppUIState.getIntance().InstallRightNow = true;
            (DataContext as UpgradeViewModel).startDownload(savePath);
        }

        private void iknown_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
