using System.Windows;
using System.Windows.Controls;
using UICommons.Base;
using WinXYSDK;

namespace NemoClient.View
{
    /// <summary>
    /// Transparent window over a video cell that frames one recognized face and names the person.
    /// Face positions come on a 0 to 10000 scale of the cell. The call view model keeps a pool of
    /// these windows and reuses them for the faces of each update.
    /// </summary>
    public partial class AiDisplayPopWin : LayoutCellPopWin
    {
        private const double FaceScale = 10000;

        public string callUri = string.Empty;
        public int sessionId = -1;

        /// <summary>
        /// Updates left before the face counts as gone.
        /// </summary>
        public int expire = 3;

        public FacePositionInfo FaceAreaPostion = null;

        public AiDisplayPopWin(string name, FrameworkElement parentFe, bool isToolWindow)
            : base(name, parentFe)
        {
            InitializeComponent();
            ShowInTaskbar = !isToolWindow;
        }

        /// <summary>
        /// Moves the window onto another cell, when the face's participant is shown elsewhere.
        /// </summary>
        public void ResetParentCellLayout(FrameworkElement cell)
        {
            mParentFe = cell;
            HanleWindowPosChanged();
        }

        public void UpdateFaceAreaPosition(FacePositionInfo info)
        {
            FaceAreaPostion = info;
            expire = 3;
            if (!IsVisible)
            {
                Show();
            }
            PlaceFace();
        }

        public void UpdateUserInfo(string userName, string userTitle)
        {
            tbUserName.Text = userName ?? string.Empty;
            tbUserTitle.Text = userTitle ?? string.Empty;
            spUserInfo.Visibility = string.IsNullOrEmpty(userName) && string.IsNullOrEmpty(userTitle) ? Visibility.Collapsed : Visibility.Visible;
        }

        private void PlaceFace()
        {
            if (FaceAreaPostion == null)
            {
                bdFace.Visibility = Visibility.Collapsed;
                return;
            }
            double left = FaceAreaPostion.left * ActualWidth / FaceScale;
            double top = FaceAreaPostion.top * ActualHeight / FaceScale;
            bdFace.Width = System.Math.Max(0, (FaceAreaPostion.right - FaceAreaPostion.left) * ActualWidth / FaceScale);
            bdFace.Height = System.Math.Max(0, (FaceAreaPostion.bottom - FaceAreaPostion.top) * ActualHeight / FaceScale);
            Canvas.SetLeft(bdFace, left);
            Canvas.SetTop(bdFace, top);
            Canvas.SetLeft(spUserInfo, left);
            Canvas.SetTop(spUserInfo, top + bdFace.Height);
            bdFace.Visibility = Visibility.Visible;
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            PlaceFace();
        }
    }
}
