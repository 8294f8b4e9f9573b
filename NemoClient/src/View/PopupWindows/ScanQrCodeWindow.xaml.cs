/*
 * Shows a share-code popup bound to the DataManager singleton and keeps its code fresh with a
 * timer that runs while the window is open. Window_Loaded starts the timer and captures the native
 * handle, and Window_Closed stops it. VisibleChanged follows the owner window's state and either
 * hides this window through the native handle or calls ShowTop.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using NemoClient.ViewModel;
using UICommons.Base;

namespace NemoClient.View.PopupWindows
{
    /// <summary>
    /// Interaction logic for ScanQrCodeWindow.xaml
    /// </summary>
    public partial class ScanQrCodeWindow : Window
    {
        /// <summary>
        /// The field is static, so every instance shares one timer; loading a second window
        /// replaces the reference, and closing then stops only the latest timer.
        /// </summary>
        private static DispatcherTimer timer;
        public IntPtr Handle = IntPtr.Zero;
        private readonly SolidColorBrush mainWindowBG = null;
        private readonly SolidColorBrush TwoLevelMenuBG = null;

        public ScanQrCodeWindow(Point p)
        {
            InitializeComponent();
            this.DataContext = ViewModel.DataManager.GetInstance();
            this.TwoLevelMenuBG = this.FindResource("TwoLevelMenuBG") as SolidColorBrush;
            this.mainWindowBG = this.FindResource("mainWindowBG") as SolidColorBrush;
            this.SetWindowLocation(p);
        }

        public void SetWindowLocation(Point p)
        {
            // Like the Top line, this divides the point by the system scale and then applies a
            // fixed sum of offsets, which is +126 here and −77 for Top.
            this.Left = p.X / View.Utils.AppUtils.GetSystemScale() + 72 + 89 - 10 - 7 - 30;
            this.Top = p.Y / View.Utils.AppUtils.GetSystemScale() + 5 - 104 + 10 + 12;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            timer = new DispatcherTimer()
            {
                Interval = TimeSpan.FromMilliseconds(30000)
            };
            timer.Start();
            timer.Tick += (s, arg) =>
            {
                var now = DateTime.Now;
                // When ShareCode is null, spend is null, the lifted comparison below is false, and
                // no refresh is requested.
                double? spend = (now - DataManager.GetInstance().ShareCode?.storedTime)?.TotalSeconds; //已经延时了spend秒
                 
                //如果剩余时间大于60，就是说当前的时间点不需要刷新，如果要刷新，就是说剩余时间小于60，不足以支持下次再刷新之前的时间。
                long? waitTime = DataManager.GetInstance()?.ShareCode?.storeDuration - 60 > 0
                    ? DataManager.GetInstance()?.ShareCode?.storeDuration - 60
                    : DataManager.GetInstance()?.ShareCode?.storeDuration;
                // Example: with storeDuration 300, the wait is 240; a code stored 250 s ago gives
                // 250 − 240 > 0, so a new code is fetched. A duration of 60 or less is used whole.
                if (spend - waitTime > 0)
                {
                    VellaLix.Service.NemoServiceFactory.getNemoService()?.restGetShareCodeInfo(DataManager.GetInstance().UserNumber);
                }
            };
            this.IsVisibleChanged += this.QrcodeWindow_IsVisibleChanged;

            // Valid only after load, because before that the window has no native handle.
            this.Handle = new WindowInteropHelper(this).Handle;
        }

        private void QrcodeWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            if(timer != null)
            {
                timer.Stop();
            }
        }

        public void ShowTop()
        {
            switch (AppUIState.getIntance().MainWindowLabel)
            {
                case MainWindowRoute.ConferencesPage:
                case MainWindowRoute.SettingsPage:
                    break;
                case MainWindowRoute.ContactsPage:
                case MainWindowRoute.FoldersPage:
                    if (!AppUIState.getIntance().UserInEnterprise)
                    {
                        break;
                    }

                    break;
            }
        }

        public void HideWindow(bool onlyPart = false)
        {
            if (onlyPart) return;
            // Before load, PresentationSource.FromVisual gives no source, so the cast and the
            // Handle access would fail; returning early avoids that.
            if (!this.IsLoaded)
            {
                return;
            }
            Win32.ShowWindow(((HwndSource)PresentationSource.FromVisual(this)).Handle, 0);
        }

        public void VisibleChanged()
        {
            if (this.Owner != null)
            {
                // This branch applies only when an owner is set. A hidden or minimized owner
                // always hides this window, and a visible owner does so as well unless the address
                // is in the default partition.
                if (this.Owner.IsVisible && this.Owner.WindowState != WindowState.Minimized)
                {
                    if (!AppUIState.getIntance().AddressInfo.isInDefaultPartition)
                    {
                        this.HideWindow(false);
                    }
                    else
                    {
                        this.ShowTop();
                    }
                }
                else
                {
                    this.HideWindow(false);
                }
            }
        }

        public void SetOpacity(double value)
        {
            // Any value other than exactly 1 shows the mask at that opacity, for example 0.5 gives
            // a half-transparent overlay; 1 collapses it entirely.
            if (value != 1)
            {
                this.Maskeffect.Visibility = Visibility.Visible;
                this.Maskeffect.Opacity = value;
            }
            else
            {
                this.Maskeffect.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Calls through a ScanQrCodeWindow reference reach HideWindow instead of Window.Hide,
        /// while calls through a Window reference still use the base method.
        /// </summary>
        public void Hide()
        {
            this.HideWindow();
        }
    }
}
