/*
 * Shows the current user's profile popup next to a given screen point, with name, phone and
 * buttons chosen by enterprise membership and admin rights. Link buttons close the popup and open
 * a page through the shell. Losing focus closes the popup and reopens the main control window. The
 * exception is once after the header icon is clicked, when a ChangeHeaderWindow takes its place
 * and follows this window's moves.
 */
using UICommons.Base;
using NemoClient.View.Utils;
using NemoClient.ViewModel;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using VellaLix.Service;

namespace NemoClient.View.PopupWindows
{
    /// <summary>
    /// Interaction logic for HeaderPopupWindow.xaml
    /// </summary>
    public partial class HeaderPopupWindow : OWindow
    {
        /// <summary>
        /// Set by HeaderIconButton_OnClick just before ChangeHeaderWindow is shown, so the
        /// Deactivated event that Show triggers skips reopening the main control window; the
        /// handler then clears it.
        /// </summary>
        private bool mIsClickChangeHeader = false;

        public HeaderPopupWindow(Point point)
        {
            InitializeComponent();
            DataContext = DataManager.GetInstance();
            SetLocation(point);
            LoadData();

            DownloadPhoneApp.Visibility = AppUIManager.GetManager().DownloadPhoneAppVisible;
            UserGuide.Visibility = AppUIManager.GetManager().UserGuideVisible;
        }

        public void SetLocation(Point point)
        {
            // Both coordinates are divided by the system scale and then offset; with point (300,
            // 100) and scale 1.5, Left is 250 and Top about 68.67.
            Left = point.X / AppUtils.GetSystemScale() + 50;
            Top = point.Y / AppUtils.GetSystemScale() + 2;
        }

        private void LoadData()
        {
            var userProfile = AppUIState.getIntance().UserProfile;
            // A null profile yields null for both texts rather than an exception.
            UserName.Text = userProfile?.displayName;
            PhoneNumber.Text = userProfile?.cellPhone;
            //企业
            if (AppUIState.getIntance().LoginResponse?.userInEnterprise ?? false)
            {
                // A missing login response counts as not in an enterprise and not admin. Members
                // cannot create an enterprise, and only admins see the user-type badge and the
                // management console entry.
                CreateEnterprise.Visibility = Visibility.Collapsed;
                //是否为管理员
                if (AppUIState.getIntance().LoginResponse?.admin ?? false)
                {
                    UserTypeBorder.Visibility = Visibility.Visible;
                    ManagerPlatform.Visibility = Visibility.Visible;
                }
                else
                {
                    ManagerPlatform.Visibility = Visibility.Collapsed;
                    UserTypeBorder.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                CreateEnterprise.Visibility = Visibility.Visible;
                ManagerPlatform.Visibility = Visibility.Collapsed;
                EnterpriseName.Text = Application.Current.FindResource("NotBelongEnterprise") as string;
            }

            // Width is 102 when UserType is visible, otherwise 152.
            UserName.MaxWidth = UserType.Visibility == Visibility.Visible ? 102 : 152;
        }

        private void CreateEnterprise_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
            AppUIState.getIntance().MainControlWindow.GotoContactPage();
        }

        private void DownloadPhoneApp_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
            // The popup closes before the URL from AppUIManager is handed to the shell to open.
            Process.Start(AppUIManager.GetManager().DownloadUrl);
        }

        private void UserGuide_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
            Process.Start("https://www.vendor.example/support/tutorial#PC-client");
        }

        private void ManagerPlatform_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
            Process.Start("https://vip.vendor.example/console/login");
        }

        private void HeaderPopupWindow_OnDeactivated(object sender, EventArgs e)
        {
            if (!mIsClickChangeHeader)
            {
                Close();
                AppUIState.getIntance().OpenMainControlWindow();
            }
            else
            {
                mIsClickChangeHeader = false;
            }
        }

        private void HeaderIconButton_OnClick(object sender, RoutedEventArgs e)
        {
            mIsClickChangeHeader = true;

            // PointToScreen gives the icon's top-left corner in screen pixels, the same kind of
            // point this class's SetLocation divides by the system scale.
            Point point = HeaderIconButton.PointToScreen(new Point(0, 0));
            ChangeHeaderWindow window = new ChangeHeaderWindow(point);

            //父窗口移动，子窗口也跟着动
            LocationChanged += delegate(object o, EventArgs args)
            {
                // Recomputed on every move so the child window stays aligned with the icon.
                Point panentPoint = HeaderIconButton.PointToScreen(new Point(0, 0));
                window.SetLocation(panentPoint);
            };

            window.Show();
            Close();
        }
    }
}
