/*
 * Holds one call-history record for a WPF list. Only HistoryVisiablity, ShowFirstJoinButton and
 * IsMeetingRoomOwner raise PropertyChanged, each under its own name. The plain properties,
 * PeoplePicture included, change without notice, so they should be filled before the record is
 * shown.
 */
using System;
using System.ComponentModel;
using System.Windows.Media.Imaging;

namespace NemoClient.ViewModel
{
    /// <summary>
    /// 名称：会议历史记录的数据类
    /// </summary>
    public class CallHistoryData: INotifyPropertyChanged
    {
        #region 会议记录的具体属性

        /// <summary>
        /// Starts true, so a new record is visible until this is set false.
        /// </summary>
        private bool visiable = true;
        public event PropertyChangedEventHandler PropertyChanged;
        public bool HistoryVisiablity
        {
            get => visiable;
            set
            {
                visiable = value;
                if (PropertyChanged != null)
                {
                    // The name passed must match the property name exactly; a bound view updates
                    // only for a matching name.
                    PropertyChanged(this, new PropertyChangedEventArgs("HistoryVisiablity"));
                }
            }
        }
        
        /// <summary>
        /// 通话ID
        /// </summary>
        public String   id { get; set; }

        /// <summary>
        /// 呼叫号码类型：手机、邮件等
        /// </summary>
        public String numberType { get; set; }

        /// <summary>
        /// 对端号码
        /// </summary>
        public String number { get; set; }

        /// <summary>
        /// 呼叫时间
        /// </summary>
        public long callTime { get; set; }

        /// <summary>
        /// 昵称
        /// </summary>
        public String displayName { get; set; }

        /// <summary>
        /// 头像
        /// </summary>
        public String   avatar { get; set; }

        /// <summary>
        /// Plain auto-property with no change notification, like the other record fields.
        /// </summary>
        public long userProfileId { get; set; }

        /// <summary>
        /// 接受 / 呼出 / 呼入未应答
        /// </summary>
        public int callType { get; set; }

        /// <summary>
        /// 设备类型 emulate、phone、pc、boardroom、classroom、bruce、tvbox
        /// </summary>
        public int deviceType { get; set; }

        /// <summary>
        /// 人物头像
        /// </summary>
        private BitmapImage image;
        /// <summary>
        /// A plain wrapper around the field, so assigning a picture after binding does not refresh
        /// the view.
        /// </summary>
        public BitmapImage PeoplePicture
        {
            get { return image; }
            set { image = value; }
        }

        /// <summary>
        /// 时间
        /// </summary>
        public string DateTime { get; set; }
        #endregion

        /// <summary>
        /// Starts false, so the join button stays hidden until it is turned on.
        /// </summary>
        private bool showButton = false;
        public bool ShowFirstJoinButton {
            get => showButton;
            set
            {
                showButton = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("ShowFirstJoinButton"));
                }
            }
        }

        /// <summary>
        /// Starts false, so a record is treated as not owned until this is set.
        /// </summary>
        private bool isOwner = false;
        public bool IsMeetingRoomOwner {
            get => isOwner;
            set {
                isOwner = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("IsMeetingRoomOwner"));
                }
            }   
        }            
    }
}
