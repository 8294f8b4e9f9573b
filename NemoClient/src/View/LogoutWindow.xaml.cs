using System;
using System.Windows;

namespace NemoClient.View
{
    /// <summary>
    /// Confirms signing out. YesClicked tells the opener, which does the logout.
    /// </summary>
    public partial class LogoutWindow : Window
    {
        public delegate void delYesClicked();
        public event delYesClicked YesClicked;

        public LogoutWindow()
        {
            InitializeComponent();
        }

        private void Yes_Click(object sender, RoutedEventArgs e)
        {
            Close();
            YesClicked?.Invoke();
        }

        private void No_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // The opener dimmed the main window before showing this one.
            AppUIState.getIntance().SetMainWindowShadow(1d);
        }
    }
}
