using log4net;
using NemoClient.Locator;
using NemoClient.ViewModel;
using System.Windows;
using System.Windows.Input;
using VellaLix.Service;
using WinXYSDK;

namespace NemoClient.View
{
    /// <summary>
    /// Shown while local media files are shared: the play list, the volume and stop. When one file
    /// has finished, the next file of the list is shared in its place.
    /// </summary>
    public partial class MediaFileShareWindow : Window
    {
        private static ILog log = LogManager.GetLogger(typeof(MediaFileShareWindow).Name);

        public MediaFileShareWindow()
        {
            InitializeComponent();
            DataContext = ViewModelLocator.Instance.MediaFileVM;
            lbPlayList.DataContext = DataManager.GetInstance();
            Loaded += (s, e) => ViewModelLocator.Instance.MediaFileVM.LoadedCommand.Execute(null);
        }

        public void onMediaFileEvent(MediaFileEventArgMananged arg)
        {
            log.Info("media file event");
        }

        /// <summary>
        /// Called when the media stream has ended. Returns true when the next file of the play list
        /// was started, so the share goes on; false when the list is done.
        /// </summary>
        public bool CheckRestartDualStream()
        {
            var playList = DataManager.GetInstance().MediaFilePlayList;
            int current = -1;
            for (int i = 0; i < playList.Count; i++)
            {
                if (!string.IsNullOrEmpty(playList[i].CurPlaying))
                {
                    current = i;
                }
            }
            if (current < 0 || current + 1 >= playList.Count)
            {
                return false;
            }
            var next = playList[current + 1];
            playList[current].CurPlaying = "";
            next.CurPlaying = "playing";
            AppUIState.getIntance().MediaSharingFileName = next.mSafeFileName;
            AppUIState.getIntance().MediaSharingFilePath = next.mFilePath;
            if (!ViewModelLocator.Instance.CallSessionVM.SetDualStreamMode(next.mFilePath))
            {
                log.Warn("next media file can not be shared: " + next.mSafeFileName);
                return false;
            }
            log.Info("share next media file: " + next.mSafeFileName);
            NemoServiceFactory.getNemoService()?.dualStreamStart(AppUIState.getIntance().CallIndex, AppUIState.getIntance().DualStreamMode, DualStreamTypeManaged.DUAL_STREAM_TRANSFER_MEDIA, AppUIState.getIntance().bEnableAnnotation);
            ViewModelLocator.Instance.MediaFileVM.TitleName = next.mSafeFileName;
            return true;
        }

        private void StopShare_Click(object sender, RoutedEventArgs e)
        {
            // Emptying the list first keeps CheckRestartDualStream from going on to the next file.
            DataManager.GetInstance().MediaFilePlayList.Clear();
            NemoServiceFactory.getNemoService()?.dualStreamStop(AppUIState.getIntance().CallIndex, AppUIState.getIntance().DualStreamMode, DualStreamTypeManaged.DUAL_STREAM_TRANSFER_MEDIA);
        }

        private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }
    }
}
