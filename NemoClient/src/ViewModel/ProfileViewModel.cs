/*
 * Singleton view model for the user profile. Name and phone number are read from DataManager on
 * every get, and the header images fall back in a chain. SmallPreviewImage returns its own image
 * if one is set, otherwise UserHeaderImage. UserHeaderImage in turn returns its own image if set,
 * otherwise DataManager's RoundImage. The private constructor and the nested holder keep one
 * shared instance.
 */
using GalaSoft.MvvmLight;
using System.Windows.Media.Imaging;

namespace NemoClient.ViewModel
{
    public class ProfileViewModel : ObservableObject
	{
        private static class InstanceHolder
        {
            /// <summary>
            /// Created once, during the holder type's initialization by the runtime, which gives
            /// the single instance without explicit locking.
            /// </summary>
            public static readonly ProfileViewModel Instance = new ProfileViewModel();
        }

        private BitmapImage mCurrentHeaderImage;
        private BitmapImage smallPreviewImage;

        private ProfileViewModel()
        { }

        bool isZoomButtonEnable = false;

        public static ProfileViewModel GetInstance()
        {
            return InstanceHolder.Instance;
        }

        /// <summary>
        /// 绑定用户名
        /// </summary>
        public string UserName
        {
            get
            {
                return DataManager.GetInstance().UserDisplayName;
            }
        }

        /// <summary>
        /// 绑定手机号码
        /// </summary>
        public string UserPhoneNumber
        {
            get
            {
                return DataManager.GetInstance().UserNumber;
            }
        }

        /// <summary>
        /// 放大预览窗
        /// </summary>
        public BitmapImage UserHeaderImage
        {
            get
            {
                return mCurrentHeaderImage ?? DataManager.GetInstance().RoundImage;
            }

            // Setting null clears the override, so the getter falls back to DataManager's
            // RoundImage. SmallPreviewImage is not re-announced here even when it reads this
            // value.
            set
            {
                mCurrentHeaderImage = value;
                RaisePropertyChanged("UserHeaderImage");
            }
        }

        public BitmapImage SmallPreviewImage
        {
            get
            {
                return smallPreviewImage ?? UserHeaderImage;
            }
            set
            {
                smallPreviewImage = value;
                RaisePropertyChanged("SmallPreviewImage");
            }
        }

        public bool IsZoomButtonEnable
        {
            get
            {
                return isZoomButtonEnable;
            }
            set
            {
                isZoomButtonEnable = value;
                RaisePropertyChanged("IsZoomButtonEnable");
            }
        }
    }
}
