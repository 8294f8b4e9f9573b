/*
 * Wraps a DeviceInfo with the images a device list shows for it. The constructor picks FrameImage
 * from application resources according to the device type. Only for Nemo devices does it also set
 * Image to the default contact picture; for every other type Image stays null until assigned.
 * ListTitle and NoCallFunction start false. The resource lookups need Application.Current, and
 * each key must resolve to a BitmapImage.
 */
using System;
using System.Windows.Media.Imaging;

namespace NemoClient.ViewModel
{
    /// <summary>
    /// 名称：设备详情对象
    /// </summary>
    class DeviceDetail
    {
        private DeviceInfo info;
        private BitmapImage image;
        private BitmapImage frameImage;
        private Boolean listTitle;
        private Boolean noCallFunction;

        public DeviceDetail(DeviceInfo info)
        {
            // info is read on the next line, so a null argument throws NullReferenceException.
            this.Info = info;

            // Example: EDTBRUCE and EDTTVBOX both get "imageBruceBG". Any type not listed, such as
            // EDTAPP or EDTUnknown, falls to the final branch and uses the default contact picture
            // as its frame.
            if (info.Type == EDeviceType.EDTNemo)
            {
                this.FrameImage = (BitmapImage)System.Windows.Application.Current.FindResource("imageNemoBG");
                this.Image = (BitmapImage)System.Windows.Application.Current.FindResource("imageDefaulContact104");
            }
            else if (info.Type == EDeviceType.EDTCloudMeetingRoom)
            {
                this.FrameImage = (BitmapImage)System.Windows.Application.Current.FindResource("imageDefaulConference");
            }
            else if (info.Type == EDeviceType.EDTH323)
            {
                this.FrameImage = (BitmapImage)System.Windows.Application.Current.FindResource("imageH323BG");
            }
            else if (info.Type == EDeviceType.EDTBRUCE)
            {
                this.FrameImage = (BitmapImage)System.Windows.Application.Current.FindResource("imageBruceBG");
            }
            else if (info.Type == EDeviceType.EDTTVBOX)
            {
                this.FrameImage = (BitmapImage)System.Windows.Application.Current.FindResource("imageBruceBG");
            }
            else if (info.Type == EDeviceType.EDTGroup)
            {
                this.FrameImage = (BitmapImage)System.Windows.Application.Current.FindResource("imageGroupBG");
            }
            else
            {
                this.FrameImage = (BitmapImage)System.Windows.Application.Current.FindResource("imageDefaulContact104");
            }
            this.listTitle = false;
            this.noCallFunction = false;
        }

        /// <summary>
        /// Like the other properties, this is a plain get/set with no change notification, so later
        /// assignments do not refresh a bound view.
        /// </summary>
        public DeviceInfo Info
        {
            get => this.info;
            set => this.info = value;
        }

        public BitmapImage Image
        {
            get => this.image;
            set => this.image = value;
        }

        public BitmapImage FrameImage
        {
            get => this.frameImage;
            set => this.frameImage = value;
        }

        public Boolean ListTitle
        {
            get => this.listTitle;
            set => this.listTitle = value;
        }

        public Boolean NoCallFunction
        {
            get => this.noCallFunction;
            set => this.noCallFunction = value;
        }
    }
}
