/*
 * Holds four tables of call statistics for a view to bind to: network detection, content,
 * participants and media encryption, each an ObservableCollection of CallStatictisLineItems. Each
 * collection has a computed Has flag, which is true only when the collection is non-null and holds
 * at least one item. A setter replaces the whole collection and raises change notifications for
 * both the collection and its flag, so a view can show or hide that section.
 */
using GalaSoft.MvvmLight;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace NemoClient.ViewModel
{
    class CallStatisticViewModel:ObservableObject
    {
        /// <summary>
        /// All collections start null, so every Has flag is false until a collection is assigned.
        /// </summary>
        private ObservableCollection<CallStatictisLineItems> mNetworkDetectStatictis = null;
        private ObservableCollection<CallStatictisLineItems> mContentStatictis = null;
        private ObservableCollection<CallStatictisLineItems> mParticipantStatictis = null;
        private ObservableCollection<CallStatictisLineItems> mMediaEncryptStatistics = null;
        public CallStatisticViewModel()
        {
        }

		/// <summary>
		/// Computed on each read. It is re-announced only when NetworkDetectStatictis is replaced,
		/// not when items are added to or removed from the current collection.
		/// </summary>
		public bool HasNetworkDetectStatictis
		{
			get
			{
				return mNetworkDetectStatictis != null && mNetworkDetectStatictis.Count > 0;
			}
		}
        public ObservableCollection<CallStatictisLineItems> NetworkDetectStatictis
        {
            get
            {
                return mNetworkDetectStatictis;
            }
            set
            {
                mNetworkDetectStatictis = value;
                RaisePropertyChanged("NetworkDetectStatictis");
				// Needed because the flag has no field of its own; without this call, a binding
				// would keep the old flag value after the collection is replaced.
				RaisePropertyChanged("HasNetworkDetectStatictis");
            }
        }

		public bool HasContentStatictis
		{
			get
			{
				return mContentStatictis != null && mContentStatictis.Count > 0;
			}
		}
		public ObservableCollection<CallStatictisLineItems> ContentStatictis
        {
            get
            {
                return mContentStatictis;
            }
            set
            {
                mContentStatictis = value;
                RaisePropertyChanged("ContentStatictis");
				RaisePropertyChanged("HasContentStatictis");
            }
        }
        /// <summary>
        /// Follows the same rule as the other flags, written as an expression-bodied property.
        /// </summary>
        public bool HasMediaEncryptStatistics => mMediaEncryptStatistics != null && mMediaEncryptStatistics.Count > 0;
        public ObservableCollection<CallStatictisLineItems> MediaEncryptStatistics
        {
            get
            {
                return mMediaEncryptStatistics;
            }
            set
            {
                mMediaEncryptStatistics = value;
                RaisePropertyChanged("MediaEncryptStatistics");
                RaisePropertyChanged("HasMediaEncryptStatistics");
            }
        }
        public bool HasParticipantStatictis
        {
            get
            {
                return mParticipantStatictis != null && mParticipantStatictis.Count > 0;
            }
        }
        public ObservableCollection<CallStatictisLineItems> ParticipantStatictis
        {
            get
            {
                return mParticipantStatictis;
            }
            set
            {
                mParticipantStatictis = value;
                RaisePropertyChanged("ParticipantStatictis");
                RaisePropertyChanged("HasParticipantStatictis");
            }
        }
        private static log4net.ILog log = log4net.LogManager.GetLogger(typeof(CallStatisticViewModel).Name);

    }
}
