using System;
using System.Windows;

namespace NemoClient.View
{
    /// <summary>
    /// Tells the user that a verification mail went to the address of the profile, after binding
    /// or changing the email.
    /// </summary>
    public partial class EmailVerifyWindow : Window
    {
        public EmailVerifyWindow(bool isModifyEmail)
        {
            InitializeComponent();
            tbTitle.Text = isModifyEmail ? "修改邮箱" : "绑定邮箱";
            tbEmail.Text = AppUIState.getIntance().UserProfile?.email;
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            AppUIState.getIntance().SetMainWindowShadow(1d);
        }
    }
}
