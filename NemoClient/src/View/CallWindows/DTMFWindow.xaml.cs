/*
 * Keypad window for an ongoing call. Each pressed key's character is added to the on-screen
 * display and sent as a DTMF tone to the control-channel participant in the current layout. Back,
 * Return and Space are swallowed before they reach the controls. The close button and the window's
 * Closed event run the same steps: they tell the shared UI state to close this window and
 * re-enable the call window.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using log4net;
using NemoClient.ViewModel;
using WinXYSDK;

namespace NemoClient.View.CallWindows
{
    /// <summary>
    ///     DTMFWindow.xaml 的交互逻辑
    /// </summary>
    public partial class DTMFWindow : Window
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(DTMFWindow).Name);
        private string mAllContent;

        public DTMFWindow()
        {
            InitializeComponent();
        }

        private void DTMFWindow_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Marking these keys handled in the preview stage stops them from reaching the focused
            // control, so Space or Return cannot press the last keypad button again.
            if ((e.Key == Key.Back) || (e.Key == Key.Return) ||
                e.Key == Key.Space)
                e.Handled = true;
        }

        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            var tag = (string)button.Tag;
            var content = string.Empty;

            // A tag outside the twelve keypad values leaves content empty, so nothing is appended
            // to the display.
            switch (tag)
            {
                case "1":
                    content = "1";
                    break;
                case "2":
                    content = "2";
                    break;
                case "3":
                    content = "3";
                    break;
                case "4":
                    content = "4";
                    break;
                case "5":
                    content = "5";
                    break;
                case "6":
                    content = "6";
                    break;
                case "7":
                    content = "7";
                    break;
                case "8":
                    content = "8";
                    break;
                case "9":
                    content = "9";
                    break;
                case "0":
                    content = "0";
                    break;
                case "*":
                    content = "*";
                    break;
                case "#":
                    content = "#";
                    break;
            }
         
            // Trimming first means any stray whitespace in the display is dropped before the new
            // digit is added.
            input.Content = new StringBuilder(input.Content.ToString().Trim()).Append(content);

            // The display keeps at most 14 characters: after pressing "123456789012345" it becomes
            // "..." plus the last 11 characters, "...56789012345". The "..." then stays as part of
            // the content for later presses.
            if (input.Content.ToString().Length > 14)
            {
                input.Content = "..." + input.Content.ToString().Substring(input.Content.ToString().Length - 11);
            }

            // The display has already been updated, so without an active call only the tone is
            // skipped.
            if (DataManager.GetInstance().ActiveCallSession == null)
            {
                log.Info("error =========  ActiveCallSession is null");
                return;
            }
            // The tone is addressed to the first layout entry of control-channel type; if there is
            // none, no tone is sent.
            var controlChannelContactItem = AppUIState.getIntance().LayoutInfo?.layoutInfos?.Where(
                r => r.remoteType == DevTypeManaged.DevTypeManaged_ControlChannel).FirstOrDefault();

            if (DataManager.GetInstance().ActiveCallSession != null && controlChannelContactItem != null)
            {
                VellaLix.Service.NemoServiceFactory.getNemoService()?.dialDtmf(
                    DataManager.GetInstance().ActiveCallSession.mCallIndex, controlChannelContactItem?.callUri,
                    content);
            }
        }

        /// <summary>
        /// The close button and the Closed handler below run the same two steps.
        /// </summary>
        private void windows_close(object sender, RoutedEventArgs e)
        {
            AppUIState.getIntance().CloseDTMFWindow();
            AppUIState.getIntance().SetCallWindowEnableStatus(true);
        }

        private void DTMFWindow_OnClosed(object sender, EventArgs e)
        {
            AppUIState.getIntance().CloseDTMFWindow();
            AppUIState.getIntance().SetCallWindowEnableStatus(true);
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Lets the user drag the window by pressing the left button anywhere on its body.
            this.DragMove();
        }
    }
}
