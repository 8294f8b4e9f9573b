using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using NemoClient.View.Utils;
using VellaLix.Service.Types;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
namespace NemoClient.ViewModel
{
    /// <summary>
    /// AboutViewModle 绑定 界面属性
    /// </summary>
    public class AboutViewModle : ViewModelBase
    {
        #region 字段
        /// <summary>
        /// Created lazily by the LoadedCommand getter and reused after that.
        /// </summary>
        private ICommand mLoadedCommand;
        /// <summary>
        /// Backing field for CheckVersionUpdateVisible. Like the other Visibility fields without an
        /// initializer, it starts as Visible, the enum's zero value, until LoadedCommand copies in
        /// the manager's setting.
        /// </summary>
        private Visibility checkVersionVisible;
        /// <summary>
        /// 加载数据
        /// </summary>
        public AboutViewModle()
        {
            // Loads the values during construction, after the field initializers have run, so a
            // new instance already carries AppUIManager's settings without waiting for a view to
            // execute the command.
            if (LoadedCommand.CanExecute(null))
            {
                LoadedCommand.Execute(null);
            }
        }

        public ICommand LoadedCommand
        {
            get
            {
                if (mLoadedCommand == null)
                {
                    this.mLoadedCommand = new RelayCommand(() =>
                    {
                        CheckVersionUpdateVisible = AppUIManager.GetManager().CheckUpdateVisible;
						LoginLogo = AppUIManager.GetManager().LoginLogo;
						// The localized "version" resource text and the display version are joined
						// with a single space to form the shown version.
						string s = (string)Application.Current.FindResource("version");
						Version = s + " " + AppUIManager.GetManager().GetDisplayVersion();
                        BussinessCopyright = AppUIManager.GetManager().Copyright; 
                        CopyrightVisible = AppUIManager.GetManager().CopyrightVisible;
						ClientDownloadUrl = AppUIManager.GetManager().DownloadUrl;
                        PrivacyPolicyVisible = AppUIManager.GetManager().PrivacyPolicyVisible;
                        ServiceProtocolVisible = AppUIManager.GetManager().ServiceProtocolVisible;

                        // The manager gives this setting as a bool, which is mapped here to
                        // Visible or Collapsed.
                        ProtocolPrivacyVisibility = AppUIManager.GetManager().IsShowProtocolPrivacyWindow ? Visibility.Visible : Visibility.Collapsed;
                    });
                }
                return mLoadedCommand;
            }
        }

        /// <summary>
        /// Default logo from resources; it stays until LoadedCommand or ResetData replaces it.
        /// </summary>
        private BitmapImage mloginLogo = Res.GetBitmapImage("imgLoginLogo");
        public BitmapImage LoginLogo
        {
            get
            {
                return mloginLogo;
            }
            set
            {
                // A null value is ignored, so the logo never returns to null once it has been set.
                if (value != null)
                {
                    mloginLogo = value;
                    this.RaisePropertyChanged("LoginLogo");
                }

            }
        }

        private String mBussinessCopyright = Res.GetString("copyRight");
        public string BussinessCopyright
        {
            get
            {
                return mBussinessCopyright;
            }
            set
            {
                // Skips null and equal strings, so the change notification is raised only for a
                // real change.
                if (value != null && !value.Equals(mBussinessCopyright))
                {
                    mBussinessCopyright = value;
                    this.RaisePropertyChanged("BussinessCopyright");
                }

            }
        }
        
        private string version = String.Empty;
        public string Version
        {
            get
            {
                return version;
            }
            set
            {
                if (value != null && !value.Equals(version))
                {
                    version = value;
                    this.RaisePropertyChanged("Version");
                }
            }
        }

        private String mClientDownloadUrl = String.Empty;
        public String ClientDownloadUrl
        {
            get
            {
                return this.mClientDownloadUrl;
            }
            set
            {
                // Unlike Version and BussinessCopyright, this setter stores any value, null
                // included, and always notifies.
                this.mClientDownloadUrl = value;
                this.RaisePropertyChanged("ClientDownloadUrl");
            }
        }

        /// <summary>
        /// Starts Visible until LoadedCommand copies in the manager's value.
        /// </summary>
        private Visibility mCopyrightVisible = Visibility.Visible;

        public Visibility CopyrightVisible
        {
            get
            {
                return mCopyrightVisible;
            }
            set
            {
                mCopyrightVisible = value;
                this.RaisePropertyChanged(() => CopyrightVisible);
            }
        }

        public Visibility CheckVersionUpdateVisible
        {
            get
            {
                return checkVersionVisible;
            }
            set
            {
                checkVersionVisible = value;
                this.RaisePropertyChanged("CheckVersionUpdateVisible");
            }
        }
        private Visibility protocolPrivacyVisibility;
        public Visibility ProtocolPrivacyVisibility
        {
            get
            {
                return protocolPrivacyVisibility;
            }
            set
            {
                protocolPrivacyVisibility = value;
                this.RaisePropertyChanged("ProtocolPrivacyVisibility");
            }
        }

        private Visibility serviceProtocolVisible;
        public Visibility ServiceProtocolVisible
        {
            get
            {
                return serviceProtocolVisible;
            }
            set
            {
                serviceProtocolVisible = value;
                this.RaisePropertyChanged("ServiceProtocolVisible");
            }
        }

        private Visibility privacyPolicyVisible;
        public Visibility PrivacyPolicyVisible
        {
            get
            {
                return privacyPolicyVisible;
            }
            set
            {
                privacyPolicyVisible = value;
                this.RaisePropertyChanged("PrivacyPolicyVisible");
            }
        }

        #endregion
        #region 函数

        /// <summary>
        /// Reloads the default logo from resources. If that lookup returns null, the setter keeps
        /// the current logo.
        /// </summary>
        public void ResetData()
        {
            LoginLogo = Res.GetBitmapImage("imgLoginLogo");
        }

        #endregion
    }
}
