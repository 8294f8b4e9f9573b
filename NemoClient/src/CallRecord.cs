/*
 * Represents one call-history entry: the peer device, a tick timestamp, a calling/called category
 * and the images a list shows for it. A record is built either from a live device, stamped with
 * the current local time, or from a stored DBCallRecordInfo row. convertToCallRecordInfo turns a
 * record back into a row. The device type is stored as an integer, mapped by getDeviceType and
 * deviceTypeToInt32, and in every constructor the same type picks the default images. ShowTime
 * formats the stored ticks against the current clock for display.
 */
using VellaLix.Service.Types;
using NemoClient.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace NemoClient
{

    class CallRecord
    {
        /// <summary>
        /// These category values are stored in category and written unchanged to the database row;
        /// the single-argument constructor uses CALLING.
        /// </summary>
        public const int CALLING = 0;
        public const int CALLED = 1;

        private DeviceInfo peer;
        /// <summary>
        /// Holds local-time ticks: taken from DateTime.Now when the record is made from a live
        /// device, or copied from the row when it is loaded; ShowTime turns it back into a DateTime
        /// with new DateTime(ticks).
        /// </summary>
        private long date;
        private int category;
        private BitmapImage frameImage;
        private BitmapImage image;

        public CallRecord(DeviceInfo device, int category){
            this.peer = device.Clone();
            this.date = DateTime.Now.Ticks;
            this.category = category;
            // Nemo peers get a default contact picture plus a frame; every other type, unknown
            // included, gets only the conference frame and leaves image null.
            if (device.Type == EDeviceType.EDTNemo)
            {
                this.image = (BitmapImage)Application.Current.FindResource("imageDefaulContact104");
                this.frameImage = (BitmapImage)Application.Current.FindResource("imageNemoBG");
            }
            else
            {
                this.frameImage = (BitmapImage)Application.Current.FindResource("imageDefaulConference");
            }
        }

        public CallRecord(DeviceInfo device)
        {
            this.peer = device.Clone();
            this.date = DateTime.Now.Ticks;
            this.category = CALLING;
            if (device.Type == EDeviceType.EDTNemo)
            {
                this.image = (BitmapImage)Application.Current.FindResource("imageDefaulContact104");
                this.frameImage = (BitmapImage)Application.Current.FindResource("imageNemoBG");
            }
            else
            {
                this.frameImage = (BitmapImage)Application.Current.FindResource("imageDefaulConference");
            }
        }

        /// <summary>
        /// Rebuilds a record from a stored row. id, displayName, dialNumber and portrailUrl are
        /// each trimmed, so none of them may be null. The integer type goes through getDeviceType,
        /// which turns any value other than 0 or 1 into EDTUnknown.
        /// </summary>
        public CallRecord(VellaLix.Service.Types.DBCallRecordInfo info)
        {
            this.peer = new DeviceInfo(info.id.Trim(), info.displayName.Trim(),
                info.dialNumber.Trim(), info.portrailUrl.Trim(), getDeviceType(info.type),
                string.Empty, info.needPassword);
            this.date = info.date;
            this.category = info.category;
            if(peer.Type == EDeviceType.EDTNemo)
            {
                this.image = (BitmapImage)Application.Current.FindResource("imageDefaulContact104");
                this.frameImage = (BitmapImage)Application.Current.FindResource("imageNemoBG");
            }
            else
            {
                this.frameImage = (BitmapImage)Application.Current.FindResource("imageDefaulConference");
            }
        }

        /// <summary>
        /// Builds the row to persist for this record. The type is encoded by deviceTypeToInt32, so
        /// an unknown peer is stored as -1 and reads back as EDTUnknown.
        /// </summary>
        public DBCallRecordInfo convertToCallRecordInfo()
        {
            DBCallRecordInfo info = new DBCallRecordInfo();
            info.displayName = this.peer.DisplayName;
            info.dialNumber = this.peer.Number;
            info.portrailUrl = this.peer.PortrailUrl;
            info.type = deviceTypeToInt32(this.peer.Type);
            info.needPassword = this.peer.NeedPassword;
            info.date = this.date;
            info.category = this.category;
            // Only cloud meeting rooms and Nemo peers get an id here, built from the dial number:
            // number 123456 gives "123456@CONFNO". Other types leave id at DBCallRecordInfo's
            // default.
            if (this.peer.Type == EDeviceType.EDTCloudMeetingRoom
               || this.peer.Type == EDeviceType.EDTNemo)
            {
                info.id = this.peer.Number + "@CONFNO";
            }
            return info;
        }

        public DeviceInfo Peer
        {
            get
            {
                return this.peer;
            }
            set
            {
                this.peer = value;
            }
        }

        /// <summary>
        /// Uses a shorter format the closer the call is to now. A call from an earlier year shows
        /// "yyyy-MM-dd HH:mm", and one from this year on another day shows "MM-dd HH:mm". One from
        /// today shows only "HH:mm". Example: a call on March 3 at 14:05, viewed on March 5 of the
        /// same year, shows "03-03 14:05".
        /// </summary>
        public String ShowTime
        {
            get
            {
                String showTime;

                DateTime now = new DateTime(DateTime.Now.Ticks);
                DateTime historyTime = new DateTime(this.date);

                if (now.Year > historyTime.Year)
                {
                    showTime = string.Format("{0:yyyy-MM-dd HH:mm}", historyTime);
                }
                else if (now.Month > historyTime.Month || historyTime.Day != now.Day)
                {
                    showTime = string.Format("{0:MM-dd HH:mm}", historyTime);
                }
                else
                {
                    showTime = string.Format("{0:HH:mm}", historyTime);
                }

                return showTime;
            }

            // Accepts any value and ignores it, because the text is always derived from date.
            set
            {

            }

        }

        public long Date
        {
            get
            {
                return this.date;
            }
            set
            {
                this.date = value;
            }
        }


        public int Category
        {
            get
            {
                return this.category;
            }
            set
            {
                this.category = value;
            }
        }


        public BitmapImage Image
        {
            get
            {
                return this.image;
            }
            set
            {
                this.image = value;
            }
        }


        public BitmapImage FrameImage
        {
            get
            {
                return this.frameImage;
            }
            set
            {
                this.frameImage = value;
            }
        }

        /// <summary>
        /// Maps the stored integer to a device type: 0 is a cloud meeting room, 1 is Nemo, and any
        /// other value is EDTUnknown.
        /// </summary>
        private EDeviceType getDeviceType(Int32 type)
        {
            switch (type)
            {
                case 0:
                    return EDeviceType.EDTCloudMeetingRoom;
                case 1:
                    return EDeviceType.EDTNemo;
                default:
                    break;
            }

            return EDeviceType.EDTUnknown;
        }

        /// <summary>
        /// Inverse of getDeviceType for the two known types; every other type becomes -1.
        /// </summary>
        private Int32 deviceTypeToInt32(EDeviceType type)
        {
            switch(type)
            {
                case EDeviceType.EDTCloudMeetingRoom:
                    return 0;
                case EDeviceType.EDTNemo:
                    return 1;
                default:
                    break;
            }

            return -1;
        }
    }
}
