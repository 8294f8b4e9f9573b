using NemoClient.View.Utils;
using NemoClient.ViewModel;
using System;
using System.Windows;

namespace NemoClient.View
{
    /// <summary>
    /// Enlarged view of the user's head image, opened from the avatar of the header menu and
    /// placed beside it; it closes when it loses focus.
    /// </summary>
    public partial class ChangeHeaderWindow : Window
    {
        public ChangeHeaderWindow(Point point)
        {
            InitializeComponent();
            DataContext = ProfileViewModel.GetInstance();
            SetLocation(point);
        }

        /// <summary>
        /// point is in screen pixels, as PointToScreen gives it.
        /// </summary>
        public void SetLocation(Point point)
        {
            Left = point.X / AppUtils.GetSystemScale();
            Top = point.Y / AppUtils.GetSystemScale() + 50;
        }

        private void Window_Deactivated(object sender, EventArgs e)
        {
            Close();
        }
    }
}
