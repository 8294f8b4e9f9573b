/*
 * A frameless WPF dialog that shows a title and a message and reports whether the user pressed OK
 * or Cancel. The static Show overloads that return a MessageBoxResult build a fresh box, place it,
 * and block in ShowDialog until a button handler sets Result and closes it. The overload taking
 * two actions, and CreateMessageBox, leave the box modeless. The button handlers run OkAction or
 * CancelAction after closing the box. Placement is centred on the screen, centred on an owner
 * window, or computed by hand next to a given control using the desktop DPI scale.
 */
using NemoClient.View.Utils;
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using UICommons.Base;

namespace NemoClient.View
{
    /// <summary>
    /// CustomMessageBox.xaml 的交互逻辑
    /// </summary>
    public partial class CustomMessageBox : Window
    {
        /// <summary>
        /// Holds the box most recently created by a blocking Show overload; each such call replaces
        /// it before showing.
        /// </summary>
        static CustomMessageBox mDialog;

        public Action CancelAction { get; set; }
        public Action OkAction { get; set; }

        /// <summary>
        /// Set by the Closed handler so the owner-close hooks can tell whether the box still needs
        /// cancelling.
        /// </summary>
        public Boolean IsClosed { get; private set; }

        /// <summary>
        /// Starts as None and keeps that value if the window closes without going through one of
        /// the button handlers.
        /// </summary>
        internal MessageBoxResult Result { get => mResult; set => mResult = value; }

        MessageBoxResult mResult = MessageBoxResult.None;


        private CustomMessageBox()
        {
            this.InitializeComponent();

            // Marks the box closed however it was closed, whether by a button handler or by an
            // owner-close hook.
            Closed += (object sender, EventArgs args) =>
            {
                IsClosed = true;
            };
        }

        /// <summary>
        /// Blocking overload with no owner, centred on the screen; the caller gets OK, Cancel or
        /// None from Result once the dialog ends.
        /// </summary>
        public static MessageBoxResult Show(string title, string message)
        {
            MessageBoxResult result = MessageBoxResult.None;
            mDialog = new CustomMessageBox();
            mDialog.title.Text = title;
            mDialog.message.Text = message;
            mDialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // ShowDialog does not return until the window closes, so Result has already been
            // written by a button handler when it is read below.
            mDialog.ShowDialog();
            result = mDialog.Result;
            return result;
        }

        public static MessageBoxResult Show(string title, string message, Window parent)
        {
            MessageBoxResult result = MessageBoxResult.None;
            mDialog = new CustomMessageBox();
            mDialog.title.Text = title;
            mDialog.message.Text = message;
            mDialog.Owner = parent;
            mDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            mDialog.ShowDialog();
            result = mDialog.Result;
            return result;
        }
        /// <summary>
        /// Builds and places a box but neither shows it nor sets its actions; the caller sets
        /// OkAction or CancelAction and then calls Show or ShowDialog. A null parent leaves the box
        /// ownerless and screen-centred.
        /// </summary>
        public static CustomMessageBox CreateMessageBox(string titleText, string messageText, Window parent)
        {
            CustomMessageBox box = new CustomMessageBox();
            box.title.Text = titleText;
            box.message.Text = messageText;

            if (parent != null)
            {
                box.Owner = parent;
                // Closing the owner cancels a box that is still open, so CancelAction runs though
                // the user never answered.
                parent.Closed += (object sender, EventArgs args) =>
                {
                    if (!box.IsClosed)
                        box.Cancel_Button_Click(null, null);
                };
                box.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            else
            {
                box.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }

            return box;
        }

        /// <summary>
        /// Modeless overload: it returns as soon as the box appears, so the answer arrives only
        /// through okAction or cancleAction, and either may be null.
        /// </summary>
        public static void Show(string titleText, string messageText, Window parent, Action okAction, Action cancleAction)
        {
            CustomMessageBox box = new CustomMessageBox
            {
                title = { Text = titleText },
                message = { Text = messageText }
            };

            if (parent != null)
            {
                box.Owner = parent;
                // Same owner-close hook as in CreateMessageBox: if the owner closes while this box
                // is open, the box is cancelled and cancleAction runs.
                parent.Closed += (object sender, EventArgs args) =>
                {
                    if (!box.IsClosed)
                        box.Cancel_Button_Click(null, null);
                };
                box.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            else
            {
                box.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            }
            box.CancelAction = cancleAction; 
            box.OkAction = okAction;
            box.Show();
        }

        #region Events
        // 窗口事件
        private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        /// <summary>
        /// Each button handler stores Result first, then closes, then invokes its action. A
        /// blocking caller sees Result after ShowDialog returns, and the callback runs once the
        /// window is already closed.
        /// </summary>
        private void BtnMainClose_Click(object sender, RoutedEventArgs e)
        {
            Result = MessageBoxResult.Cancel;
            Close();
            CancelAction?.Invoke();
        }

        private void Yes_Button_Click(object sender, RoutedEventArgs e)
        {
            Result = MessageBoxResult.OK;
            Close();
            OkAction?.Invoke();
        }

        /// <summary>
        /// Also called by the owner-close hooks with null arguments, which it never reads.
        /// </summary>
        private void Cancel_Button_Click(object sender, RoutedEventArgs e)
        {
            Result = MessageBoxResult.Cancel;
            Close();
            CancelAction?.Invoke();
        }
        #endregion

        #region 相对某控件弹出窗口
        /// <summary>
        /// Opens the box topmost near a control: its top edge level with the control's top and its
        /// left edge placed from the control's horizontal centre.
        /// </summary>
        public static MessageBoxResult Show(string title, string message, System.Windows.Controls.Control locateControl)
        {
            MessageBoxResult result = MessageBoxResult.None;
            mDialog = new CustomMessageBox();
            mDialog.title.Text = title;
            mDialog.message.Text = message;
            mDialog.Topmost = true;          
            mDialog.WindowStartupLocation = WindowStartupLocation.Manual;
            // PointToScreen gives physical pixels, while Left and Top are device-independent
            // units, so the point is divided by the DPI scale.
            System.Windows.Point formPoint = locateControl.PointToScreen(new System.Windows.Point(0, 0));
            var scala = GetSystemScale();
            // For example, a control at x 960 px on a 144 DPI screen (scale 1.5) with width 200
            // gives Left = 640 + 100 − 190 = 550.
            mDialog.Left = formPoint.X / scala + locateControl.ActualWidth / 2 - 190;
            mDialog.Top = formPoint.Y / scala;
            mDialog.ShowDialog();
            result = mDialog.Result;
            return result;
        }

        /// <summary>
        /// Same placement as the Control overload, but it also accepts an extra vertical shift and
        /// can hide the Cancel button.
        /// </summary>
        public static MessageBoxResult Show(string title, string message, System.Windows.FrameworkElement locateControl, bool showCancel = true , double offsetY = 0)
        {
            MessageBoxResult result = MessageBoxResult.None;
            mDialog = new CustomMessageBox();
            mDialog.title.Text = title;
            mDialog.message.Text = message;
            mDialog.Topmost = true;
            mDialog.WindowStartupLocation = WindowStartupLocation.Manual;
            System.Windows.Point formPoint = locateControl.PointToScreen(new System.Windows.Point(0, 0));
            var scala = GetSystemScale();
            mDialog.Left = formPoint.X / scala + locateControl.ActualWidth / 2 - 190;
            // offsetY is added after scaling, so it is in device-independent units.
            mDialog.Top = formPoint.Y / scala + offsetY;
            if (showCancel==false)
            {
                // Hidden keeps the button's layout space, so the OK button does not move.
                mDialog.BtnCancel.Visibility = Visibility.Hidden;
            }
            mDialog.ShowDialog();
            result = mDialog.Result;
            return result;
        }
        /// <summary>
        /// Reads the horizontal DPI of the desktop through System.Drawing and divides it by 96, so
        /// 96 DPI gives 1.0 and 120 DPI gives 1.25.
        /// </summary>
        public static double GetSystemScale()
        {
            double screenScale = 1.0;
            using (Graphics gs = Graphics.FromHwnd(IntPtr.Zero))
            {
                screenScale = gs.DpiX / 96.0;
            }
            return screenScale;
        }
        #endregion
    }
}
