using NemoClient.Locator;
using NemoClient.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace NemoClient.View.MiniWindow
{
    /// <summary>
    /// Small always-on-top window that carries the call while the call window is minimized: the
    /// active speaker's video, or a hold notice, and the way back to the full window.
    /// </summary>
    public partial class MiniCallSessionWindow : Window
    {
        private bool mHolding = false;

        public MiniCallSessionWindow()
        {
            InitializeComponent();
            CallSessionViewModel vm = ViewModelLocator.Instance.CallSessionVM;
            DataContext = vm;
            vm.updateSmallVideo += UpdateSmallVideo;
            vm.removeChild += RemoveVideo;
            // The view model outlives the call window, so a closed mini window lets go of it.
            Closed += (s, e) =>
            {
                vm.updateSmallVideo -= UpdateSmallVideo;
                vm.removeChild -= RemoveVideo;
            };
        }

        /// <summary>
        /// While the call is on hold no video is shown.
        /// </summary>
        public bool Holding
        {
            get { return mHolding; }
            set
            {
                mHolding = value;
                tbHolding.Visibility = mHolding ? Visibility.Visible : Visibility.Collapsed;
                bdVideo.Visibility = mHolding ? Visibility.Hidden : Visibility.Visible;
            }
        }

        /// <summary>
        /// Leaves the mini window for the full call window.
        /// </summary>
        public void ExitSmallWindow()
        {
            CallSessionViewModel vm = ViewModelLocator.Instance.CallSessionVM;
            if (vm.WindowShowMode == WindowMode.MiniWindow)
            {
                vm.Action_MiniWindow(WindowMode.NormalWindow);
            }
            Hide();
            Window callWindow = AppUIState.getIntance().mCallSessionWindow;
            if (callWindow != null && callWindow.WindowState == WindowState.Minimized)
            {
                callWindow.WindowState = WindowState.Normal;
            }
        }

        private void UpdateSmallVideo(FrameworkElement element, bool isHolding)
        {
            Holding = isHolding;
            if (element == null || bdVideo.Child == element)
            {
                return;
            }
            // The video element belongs to a cell of the call window until it is moved here.
            DependencyObject parent = System.Windows.Media.VisualTreeHelper.GetParent(element) ?? element.Parent;
            if (parent is Decorator)
            {
                ((Decorator)parent).Child = null;
            }
            else if (parent is Panel)
            {
                ((Panel)parent).Children.Remove(element);
            }
            else if (parent is ContentControl)
            {
                ((ContentControl)parent).Content = null;
            }
            bdVideo.Child = element;
        }

        private void RemoveVideo()
        {
            bdVideo.Child = null;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ViewModelLocator.Instance.CallSessionVM.SmallwindowLoadedCommand.Execute(this);
        }

        private void Window_MouseMove(object sender, MouseEventArgs e)
        {
            ViewModelLocator.Instance.CallSessionVM.Smallwindow_MouseMove.Execute(e);
        }

        private void Window_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ExitSmallWindow();
        }

        private void Restore_Click(object sender, RoutedEventArgs e)
        {
            ExitSmallWindow();
        }
    }
}
