using NemoClient.View.PopupWindows;
using System.Windows;

namespace NemoClient.View
{
    /// <summary>
    /// One-time hint that the camera and microphone can be switched off on joining; HintResult
    /// tells the caller whether to open the settings.
    /// </summary>
    public partial class CloseCameraOrMicrophoneHintWindow : Window
    {
        public HintWindowResult HintResult { get; private set; } = HintWindowResult.CANCEL;

        public CloseCameraOrMicrophoneHintWindow()
        {
            InitializeComponent();
        }

        private void GoSetting_Click(object sender, RoutedEventArgs e)
        {
            HintResult = HintWindowResult.GO_SETTING;
            Close();
        }

        private void IKnow_Click(object sender, RoutedEventArgs e)
        {
            HintResult = HintWindowResult.CANCEL;
            Close();
        }
    }
}
