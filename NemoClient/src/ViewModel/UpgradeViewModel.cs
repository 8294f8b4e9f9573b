using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Windows;
using GalaSoft.MvvmLight;
using log4net;

namespace NemoClient.ViewModel
{
    /// <summary>
    /// Downloads and starts the installer of the latest version that the version check found
    /// (AppUIState.LatestVersionUrl). One instance serves the upgrade window and the upgrade tip.
    /// </summary>
    public class UpgradeViewModel : ViewModelBase
    {
        private static ILog log = LogManager.GetLogger(typeof(UpgradeViewModel).Name);
        private static readonly object lockObj = new object();
        private static UpgradeViewModel mInstance = null;

        /// <summary>
        /// Raised with the installer's path when a download finishes that is not to be
        /// installed at once.
        /// </summary>
        public static event Action<string> InstallApp;

        private UpgradeState mState = UpgradeState.E_INIT;
        private int mProgress = 0;
        private WebClient mWebClient = null;

        public static UpgradeViewModel GetInstance()
        {
            lock (lockObj)
            {
                if (mInstance == null)
                {
                    mInstance = new UpgradeViewModel();
                }
            }
            return mInstance;
        }

        public UpgradeState State
        {
            get { return mState; }
            set
            {
                mState = value;
                RaisePropertyChanged("State");
            }
        }

        /// <summary>
        /// Download progress, 0 to 100.
        /// </summary>
        public int Progress
        {
            get { return mProgress; }
            set
            {
                mProgress = value;
                RaisePropertyChanged("Progress");
            }
        }

        /// <summary>
        /// Starts from the last version check: a new or a mandatory version, not yet downloaded.
        /// A download in progress is left running.
        /// </summary>
        public void init(bool autoNotify)
        {
            log.Info("init autoNotify:" + autoNotify);
            if (State == UpgradeState.E_DOWNLOADING)
            {
                return;
            }
            Progress = 0;
            State = AppUIState.getIntance().MandatoryUpgrade ? UpgradeState.E_MANDATORY_UPGRADE : UpgradeState.E_HAS_NEW_VERSOIN;
        }

        /// <summary>
        /// Downloads the installer into folder. When it is done it is started at once if the user
        /// asked to upgrade now (AppUIState.InstallRightNow), else InstallApp is raised.
        /// </summary>
        public void startDownload(string folder)
        {
            string url = AppUIState.getIntance().LatestVersionUrl;
            if (string.IsNullOrEmpty(url) || State == UpgradeState.E_DOWNLOADING)
            {
                log.Warn("startDownload skipped, state:" + State);
                return;
            }
            string fileName = Path.GetFileName(new Uri(url).LocalPath);
            if (string.IsNullOrEmpty(fileName))
            {
                fileName = "setup.exe";
            }
            string path = Path.Combine(folder, fileName);
            log.Info("startDownload to " + path);

            Progress = 0;
            State = UpgradeState.E_DOWNLOADING;
            mWebClient = new WebClient();
            mWebClient.DownloadProgressChanged += (s, e) => Progress = e.ProgressPercentage;
            mWebClient.DownloadFileCompleted += (s, e) => OnDownloadCompleted(e, path);
            mWebClient.DownloadFileAsync(new Uri(url), path);
        }

        /// <summary>
        /// Cancels a download in progress.
        /// </summary>
        public void stop()
        {
            if (mWebClient != null && mWebClient.IsBusy)
            {
                mWebClient.CancelAsync();
            }
        }

        /// <summary>
        /// Starts the installer and closes the program so the installer can replace it.
        /// </summary>
        public void InstallNewVersion(string path)
        {
            log.Info("InstallNewVersion " + path);
            try
            {
                Process.Start(path);
                Application.Current.Shutdown();
            }
            catch (Exception e)
            {
                log.Error("InstallNewVersion failed: " + e.Message);
                State = UpgradeState.E_FAILURE;
            }
        }

        private void OnDownloadCompleted(AsyncCompletedEventArgs e, string path)
        {
            mWebClient.Dispose();
            mWebClient = null;
            if (e.Cancelled || e.Error != null)
            {
                log.Error("download failed: " + (e.Cancelled ? "cancelled" : e.Error.Message));
                State = e.Cancelled ? UpgradeState.E_HAS_NEW_VERSOIN : UpgradeState.E_FAILURE;
                return;
            }
            Progress = 100;
            State = UpgradeState.E_COMPLETED;
            if (AppUIState.getIntance().InstallRightNow)
            {
                InstallNewVersion(path);
            }
            else
            {
                InstallApp?.Invoke(path);
            }
        }
    }
}
