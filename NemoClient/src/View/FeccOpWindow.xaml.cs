using log4net;
using NemoClient.Locator;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace NemoClient.View
{
    /// <summary>
    /// Far-end camera control pad beside the call window. The pad is usable only while the
    /// selected far end reports a camera it lets others steer (AppUIState.ForcedCap) and the
    /// meeting allows it.
    /// </summary>
    public partial class FeccOpWindow : Window
    {
        private static ILog log = LogManager.GetLogger(typeof(FeccOpWindow).Name);

        public FeccOpWindow()
        {
            InitializeComponent();
        }

        public void updatePidDevCapability()
        {
            bool enabled = AppUIState.getIntance().ForcedCap != 0 && ViewModelLocator.Instance.CallSessionVM.IsFeccEnable;
            gridDirection.IsEnabled = enabled;
            btnZoomIn.IsEnabled = enabled;
            btnZoomOut.IsEnabled = enabled;
        }

        private void Fecc_Click(object sender, RoutedEventArgs e)
        {
            log.Info("fecc " + (sender as Button)?.Tag + ", cap: " + AppUIState.getIntance().ForcedCap);
        }

        private void BtnMainClose_Click(object sender, RoutedEventArgs e)
        {
            AppUIState.getIntance().CloseFECCWindow();
        }

        private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }
    }
}
