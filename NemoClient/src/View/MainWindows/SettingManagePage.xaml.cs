/*
 * Opens an external page with the shell when the enter button is clicked. Init has an empty body.
 */
using log4net;
using VellaLix.Utils.Common;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

namespace NemoClient.View.MainWindows
{
    /// <summary>
    /// SettingManagePage.xaml 的交互逻辑
    /// </summary>
    public partial class SettingManagePage : Page
    {
        private static ILog log = LogManager.GetLogger(typeof(SettingManagePage).Name);
        public SettingManagePage()
        {
            InitializeComponent();
        }

        private void EnterBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Process.Start("https://portal.example/console/login");
            }
            catch (Exception ex)
            {
                // Any exception from launching is logged with its full text and swallowed, so a
                // failed launch never reaches the user.
                log.Error(string.Format("fail to start manage platform with exception:{0}", ex));
            }
            
        }

        public void Init()
        { }
    }
}
