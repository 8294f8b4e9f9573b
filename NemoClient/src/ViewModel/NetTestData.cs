/*
 * Shared store for network bandwidth test state: a completion flag, the latest result and
 * exception objects, the received and sent result lists, an item count and the current server
 * route. GetInstance creates the single instance on its first call and returns that same instance
 * afterwards, so every caller sees the same data.
 */
using GalaSoft.MvvmLight;
using System.Collections.ObjectModel;
using WinXYSDK;

namespace NemoClient.ViewModel
{
    class NetTestData : ObservableObject
	{
		public static NetTestData GetInstance()
		{
			if (mInstance == null)
			{
				mInstance = new NetTestData();
			}
			return mInstance;
		}

		private bool mNetTestCompleted = false;
		/// <summary>
		/// 用于描述网络测试是否完成
		/// </summary>
		public bool NetTestCompleted
		{
			get { return mNetTestCompleted; }
			set { mNetTestCompleted = value; }
		}

		/// <summary>
		/// The result and exception start as new objects rather than null, so they can be read
		/// before any test has finished.
		/// </summary>
		private BwTestResultManaged mNetTestResult = new BwTestResultManaged();
		/// <summary>
		///  获取网络测试结果
		/// </summary>
		public BwTestResultManaged NetTestResult
		{
			get { return mNetTestResult; }
			set { mNetTestResult = value; }
		}

		private BwTestExceptionManaged mNetTestException = new BwTestExceptionManaged();
		/// <summary>
		/// 网络测试异常
		/// </summary>
		public BwTestExceptionManaged NetTestException
		{
			get { return mNetTestException; }
			set { mNetTestException = value; }
		}

		/// <summary>
		/// Only the two list properties raise change notifications, and only when a whole
		/// collection is replaced; the other properties change without notifying.
		/// </summary>
		private ObservableCollection<NetTestResult> mNetTestRecvList = new ObservableCollection<NetTestResult>();
		public ObservableCollection<NetTestResult> NetTestRecvList
		{
			get { return mNetTestRecvList; }
			set
			{
				this.mNetTestRecvList = value;
				this.RaisePropertyChanged("NetTestRecvList");
			}
		}

		private ObservableCollection<NetTestResult> mNetTestSendList = new ObservableCollection<NetTestResult>();
		public ObservableCollection<NetTestResult> NetTestSendList
		{
			get { return mNetTestSendList; }
			set
			{
				this.mNetTestSendList = value;
				this.RaisePropertyChanged("NetTestSendList");
			}
		}

		/// <summary>
		/// netTestList中Item的个数
		/// </summary>
		public int NetTestResultCount = 0;
		/// <summary>
		/// 记录当前ServerRoute
		/// </summary>
		private string mCurrentServerRoute = "";
		public string CurrentServerRoute
		{
			get { return mCurrentServerRoute; }
			set { mCurrentServerRoute = value; }
		}
        private static log4net.ILog log = log4net.LogManager.GetLogger(typeof(NetTestData).Name); 

        private static NetTestData mInstance = null;
	}
}
