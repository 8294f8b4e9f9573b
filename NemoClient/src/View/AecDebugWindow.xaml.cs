using log4net;
using NemoClient.View.Common;
using NemoClient.ViewModel;
using System.Windows;

namespace NemoClient.View
{
    /// <summary>
    /// Debug switch for echo-cancellation dumps. Turning it on writes the dump config file and
    /// makes the next call record the dump; turning it off removes both.
    /// </summary>
    public partial class AecDebugWindow : Window
    {
        private static ILog log = LogManager.GetLogger(typeof(AecDebugWindow).Name);

        public AecDebugWindow()
        {
            InitializeComponent();
            cbAecDump.IsChecked = DataManager.GetInstance().EnabledAEDumper;
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            bool enable = cbAecDump.IsChecked == true;
            log.Info("AEC dumper enabled: " + enable);
            DataManager.GetInstance().EnabledAEDumper = enable;
            if (enable)
            {
                ConfigHandle.CreateAecDebugConfigFile();
            }
            else
            {
                ConfigHandle.DeleteAecDebugConfigFile();
            }
            Close();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
