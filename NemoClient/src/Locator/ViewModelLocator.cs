/*
 * Provides one process-wide locator that hands out shared view model instances, each created on
 * the first read of its property and reused afterwards. The locator itself and CallSessionVM use
 * double-checked locking on one shared lock object, while the other view model getters create
 * their instance without taking the lock. Each setter replaces the cached instance, and assigning
 * null makes the next read build a fresh one. DataMgr takes its value from
 * DataManager.GetInstance() instead of constructing one.
 */
using NemoClient.ViewModel;


namespace NemoClient.Locator
{
    public class ViewModelLocator
    {
        private static ViewModelLocator sInstance = null;
        /// <summary>
        /// Single lock object shared by the Instance getter and the CallSessionVM getter, so both
        /// lazy creations serialize on the same monitor.
        /// </summary>
        private static volatile object obj = new object();

        /// <summary>
        /// Private, so Instance is the only way to obtain a locator.
        /// </summary>
        private ViewModelLocator()
        {
        }


        public static ViewModelLocator Instance
        {
            get {
                // The outer check skips the lock once the instance exists; the inner check after
                // locking stops a thread that waited on the lock from replacing the instance
                // another thread just created.
                if (sInstance == null)
                {
                    lock(obj)
                    {
                        if(sInstance == null)
                        {
                            sInstance = new ViewModelLocator();
                        }
                    }
                }

                return sInstance;
            }
        }


        private CallSessionViewModel mCallSessionViewModel = null;
        public CallSessionViewModel CallSessionVM 
        {
            get
            {
                if(mCallSessionViewModel == null)
                {
                    lock (obj)
                    {
                        if(mCallSessionViewModel == null)
                        {
                            mCallSessionViewModel = new CallSessionViewModel();
                        }
                    }
                }

                return mCallSessionViewModel;
            }
            // Assigning here does not take the lock that the getter uses.
            set { mCallSessionViewModel = value; }
        }


        private ContentOnlyViewModel mContentRecvViewModel = null;
        public ContentOnlyViewModel ContentRecvVM 
        {
            get
            {
                if(mContentRecvViewModel == null)
                {
                    mContentRecvViewModel = new ContentOnlyViewModel();
                }

                return mContentRecvViewModel;
            }
            set { mContentRecvViewModel = value; }
        }

        private AboutViewModle mAboutViewModle = null;
        public AboutViewModle AboutVM 
        {
            get
            {
                if (mAboutViewModle == null)
                {
                    mAboutViewModle = new AboutViewModle();
                }
                return mAboutViewModle;
            }
            set { mAboutViewModle = value; }
        }

        private LoginViewModel mLoginViewModel = null;
        public LoginViewModel LoginVM
        {
            get
            {
                if (mLoginViewModel == null)
                {
                    mLoginViewModel = new LoginViewModel();
                }

                return mLoginViewModel;
            }
            set { mLoginViewModel = value; }
        }

        private MediaFileShareViewModel mMediaFileVM = null;
        public MediaFileShareViewModel MediaFileVM
        {
            get
            {
                if (mMediaFileVM == null)
                {
                    mMediaFileVM = new MediaFileShareViewModel();
                }

                return mMediaFileVM;
            }
            set { mMediaFileVM = value; }
        }

        private DataManager mDataMgr = null;
        public DataManager DataMgr
        {
            get
            {
                if (mDataMgr == null)
                {
                    mDataMgr = DataManager.GetInstance();
                }

                return mDataMgr;
            }
            set { mDataMgr = value; }
        }

       
    }
}
