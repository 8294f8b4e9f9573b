/*
 * Prompts for a new login under the password policy, filling the ReloginViewModel set as
 * DataContext with localized texts and hiding the left button. Show and OnClosed keep the static
 * IsWindowShowing flag and the main-window shadow in step. The button handlers reset both and
 * raise events without closing the window, leaving that to subscribers.
 */
using System.Windows;
using UICommons.Base;

namespace NemoClient.View.PopupWindows
{
    /// <summary>
    /// ReLoginWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ReLoginWindow : OWindow
    {
        public delegate void ButtonClicked();

        public event ButtonClicked RightClickedEvent;
        public event ButtonClicked LeftBtnClickedEvent;

        /// <summary>
        /// Static, so it is shared by all instances and readable without a reference to the window.
        /// </summary>
        public static bool IsWindowShowing = false;

        public ReLoginWindow()
        {
            InitializeComponent();
            // The cast assumes the XAML assigns a ReloginViewModel; any other DataContext throws
            // here.
            var tempVm = (ReloginViewModel)DataContext;

            tempVm.LeftBtnVisible = Visibility.Collapsed;
            tempVm.LeftBtnText = Utils.Res.GetString("CommonTextIKnow");

            tempVm.RightBtnText = Utils.Res.GetString("PasswordPolicyReLogin");
            tempVm.HintTitle = Utils.Res.GetString("PasswordPolicyReLogin");
            tempVm.Message = Utils.Res.GetString("PasswordPolicyReLoginHint");
        }

        public override void Show()
        {
            IsWindowShowing = true;
            // Passes 0.3 to the main-window shadow while the prompt is up; 1 restores it on close.
            AppUIState.getIntance().SetMainWindowShadow(0.3);
            base.Show();
        }

        protected override void OnClosed(object sender, System.EventArgs e)
        {
            IsWindowShowing = false;
            AppUIState.getIntance().SetMainWindowShadow(1);
            base.OnClosed(sender, e);
        }

        private void RightBtn_OnClick(object sender, RoutedEventArgs e)
        {
            IsWindowShowing = false;
            // Reset here as well as in OnClosed because clicking does not close the window;
            // repeating the reset on close sets the same values again.
            AppUIState.getIntance().SetMainWindowShadow(1);
            RightClickedEvent?.Invoke();
        }

        private void LeftBtn_OnClick(object sender, RoutedEventArgs e)
        {
            IsWindowShowing = false;
            AppUIState.getIntance().SetMainWindowShadow(1);
            LeftBtnClickedEvent?.Invoke();
        }
    }
}
