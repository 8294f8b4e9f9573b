/*
 * Drives the media-file sharing window: it picks a file, chooses a dual-stream mode from the
 * file's media type, and controls playback volume through the Nemo service. The chosen file name
 * and path are stored on the shared AppUIState, and LoadedCommand later shows that name as the
 * window title. If the chosen mode equals the current DualStreamMode, the file is prepared
 * directly; otherwise only the mode is changed on AppUIState. Commands are created lazily on first
 * access and reused after that.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Microsoft.Win32;
using NemoClient.View;
using VellaLix.Service.Types;
using System.Windows;
using System.Windows.Input;
using WinXYSDK;

namespace NemoClient.ViewModel
{
    /// <summary>
    /// 媒体文件 窗口界面 ViewModel
    /// </summary>
    public class MediaFileShareViewModel : ViewModelBase
	{
		private string mTitleName;
		public string TitleName
		{
			get { return mTitleName; }
			set
			{
				mTitleName = value;
				this.RaisePropertyChanged("TitleName");
			}
		}

        /// <summary>
        /// Kept on a 0 to 100 scale for the view. The setter sends it to the service divided by
        /// 100, so the default 50 becomes 0.5f. No change notification is raised.
        /// </summary>
        private double mVolumnValue = 50;
        public double VolumnValue
        {
            get { return mVolumnValue; }
            set
            {
                mVolumnValue = value;
                // The null-conditional call skips the volume change when no service is returned.
                VellaLix.Service.NemoServiceFactory.getNemoService()?.mediaFileAdjustVolume((float)(mVolumnValue / 100));
            }
        }

		private ICommand mOpenMediaFileCommand;
		public ICommand OpenMediaFileCommand
		{
			get
			{
				if(mOpenMediaFileCommand == null)
				{
					mOpenMediaFileCommand = new RelayCommand(() =>
                            {
                                // Multiselect is enabled, but only the first selected file's name
                                // and path are read below, through SafeFileName and FileName.
                                OpenFileDialog dlg = new OpenFileDialog();
                                // The first filter lists common video and audio extensions, and
                                // FilterIndex 1 selects it; All Files is the second choice.
                                dlg.Filter = "Media Files(*.wmv,*.mp4,*.mpeg,*.avi,*.mov,*.rmvb,*.mkv,*.3gp,*.mp3,*.wav,*.wma)|*.wmv;*.mp4;*.mpeg;*.avi;*.mov;*.rmvb;*.mkv;*.3gp;*.mp3;*.wav;*.wma|All Files(*.*)|*.*";
                                dlg.FilterIndex = 1;
                                dlg.Multiselect = true;
                                bool? result = dlg.ShowDialog();
                                if (result == true)
                                {
                                    AppUIState.getIntance().MediaSharingFileName = dlg.SafeFileName;
                                    AppUIState.getIntance().MediaSharingFilePath = dlg.FileName;
                                    // 最好在这里判断文件类型和分辨率
                                    DualStreamModeManaged carryMode = DualStreamModeManaged.DSM_Content;
                                    MediaFileInfoManaged info = VellaLix.Service.NemoServiceFactory.getNemoService()?.getMediaFileType(dlg.FileName);
                                   //SDK 限制文件分辨率不允许超过1080
                                    if (info.width > 1920 && info.height > 1080)
                                    {
                                        log.Error("sharing media file resulution large than 1080, height: "+info.height+" width: "+info.width);
                                        MessageHint((string)Application.Current.FindResource("MEDIA_SHARING_VIDEO_OUTOFRANGE"));
                                    }
                                    else
                                    { 
                                        // Maps the media type to a stream mode: audio with video
                                        // becomes DSM_Video, audio only becomes DSM_Audio, video
                                        // only becomes DSM_VideoOnly, and any other type gets
                                        // DSM_Content.
                                        switch (info.type)
                                        {
                                            case MediaFileTypeManaged.MFT_AUDIO_VIDEO:
                                                carryMode = DualStreamModeManaged.DSM_Video;
                                                break;
                                            case MediaFileTypeManaged.MFT_AUDIO_ONLY:
                                                carryMode = DualStreamModeManaged.DSM_Audio;
                                                break;
                                            case MediaFileTypeManaged.MFT_VIDEO_ONLY:
                                                carryMode = DualStreamModeManaged.DSM_VideoOnly;
                                                break;
                                            default:
                                                carryMode = DualStreamModeManaged.DSM_Content;
                                                break;
                                        }
                                        // When the mode is unchanged, the file is prepared here
                                        // directly. When the mode differs, this branch only
                                        // assigns DualStreamMode and makes no prepare call.
                                        if (carryMode == AppUIState.getIntance().DualStreamMode) // 相同的模式
                                        {
                                            VellaLix.Service.NemoServiceFactory.getNemoService()?.mediaFilePrepare(dlg.FileName, 0.5f);
                                        }
                                        else // 直接setvalue
                                        {
                                            AppUIState.getIntance().DualStreamMode = carryMode;
                                        }
                                    }
                                }
                            });
				}
				return mOpenMediaFileCommand;
			}
		}

        private void MessageHint(string v)
        {
            // The notice is 224 wide and lasts 3000 ms, anchored to the media share window.
            AppUIState.getIntance().popupNotify(v, AppUIState.getIntance().ShareMediaWindow, 224, 3000);
        }

        private ICommand mLoadedCommand;
        public ICommand LoadedCommand
        {
            get
            {
                if (mLoadedCommand == null)
                {
                    // Runs when the window loads: it copies the file name chosen earlier into the
                    // title and calls ParentWindowBtnDisable on AppUIState.
                    mLoadedCommand = new RelayCommand(() =>
                        {
                            TitleName = AppUIState.getIntance().MediaSharingFileName;
                            AppUIState.getIntance().ParentWindowBtnDisable();
                        });
                }
                return mLoadedCommand;
            }
        }

        private static log4net.ILog log = log4net.LogManager.GetLogger(typeof(CallSessionWindow).Name);
    }
}
