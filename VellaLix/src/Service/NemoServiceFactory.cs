using log4net;

namespace VellaLix.Service
{
    /// <summary>
    /// Makes the one service of the process and hands it out.
    /// </summary>
    public static class NemoServiceFactory
    {
        private static ILog log = LogManager.GetLogger(typeof(NemoServiceFactory).Name);
        private static NemoService mService;

        /// <summary>
        /// Makes the service. The observer is the client's one receiver of everything the service reports: the
        /// service hands it to each of its parts as the callback interface that part reports through.
        /// appPath is the folder of the local store. A second call makes a new service on the same store.
        /// </summary>
        public static NemoService createNemoService(INemoServiceObserver observer, string appPath, bool debug)
        {
            log.Info("createNemoService, appPath: " + appPath + ", debug: " + debug);
            mService = new NemoService(observer, appPath);
            return mService;
        }

        public static NemoService getNemoService()
        {
            return mService;
        }
    }
}
