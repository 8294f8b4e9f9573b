using System.Windows;
using System.Windows.Input;
using VellaLix.Service;
using WinXYSDK;

namespace NemoClient.View
{
    /// <summary>
    /// Shown while a second camera is shared as content. Stopping ends the camera stream; the
    /// disconnect that follows makes AppUIState stop the camera and close this window.
    /// </summary>
    public partial class CameraShareWindow : Window
    {
        public CameraShareWindow()
        {
            InitializeComponent();
        }

        private void StopShare_Click(object sender, RoutedEventArgs e)
        {
            NemoServiceFactory.getNemoService()?.dualStreamStop(AppUIState.getIntance().CallIndex, AppUIState.getIntance().DualStreamMode, DualStreamTypeManaged.eDualStreamTypeCamera);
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
