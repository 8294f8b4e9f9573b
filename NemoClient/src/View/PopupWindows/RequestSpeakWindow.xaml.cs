/*
 * Lists speak requests from the call session by binding to the shared CallSessionVM from
 * ViewModelLocator. Close and minimize both only hide the window, so the same instance and binding
 * can be shown again.
 */
using NemoClient.Locator;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using UICommons.Base;

namespace NemoClient.View.PopupWindows
{
    /// <summary>
    /// RequestSpeakWindow.xaml 的交互逻辑
    /// </summary>
    public partial class RequestSpeakWindow : OWindow
    {
        public RequestSpeakWindow()
        {
            InitializeComponent();
            DataContext = ViewModelLocator.Instance.CallSessionVM;
        }

        private void BtnMainClose_OnClick(object sender, RoutedEventArgs e)
        {
            Hide();
        }

        private void BtnMainMin_OnClick(object sender, RoutedEventArgs e)
        {
            Hide();
        }

        private void RequestListView_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing the selection at once stops rows from staying highlighted; the resulting
            // second SelectionChanged just sets -1 again.
            RequestListView.SelectedIndex = -1;
        }

        private void TitleGird_OnMouseMove(object sender, MouseEventArgs e)
        {

            // DragMove needs the left button held, so the drag starts only then.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }
    }
}
