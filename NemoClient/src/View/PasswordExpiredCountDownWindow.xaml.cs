using NemoClient.ViewModel;
using System.Windows;

namespace NemoClient.View
{
    /// <summary>
    /// Counts down the days DataManager computed until the password expires and offers to change
    /// it now.
    /// </summary>
    public partial class PasswordExpiredCountDownWindow : Window
    {
        public PasswordExpiredCountDownWindow()
        {
            InitializeComponent();
            DataContext = DataManager.GetInstance();
        }

        private void ModifyPassword_Click(object sender, RoutedEventArgs e)
        {
            Close();
            AppUIState.getIntance().OpenPasswordModifyWindow(true);
        }

        private void IKnow_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
