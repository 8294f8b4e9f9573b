/*
 * Describes the remote party of a call: id, name, number, portrait url, device type, call type and
 * four flags. Both constructors load the "imageDefaulContact104" resource from the running WPF
 * Application as the starting Image. They therefore need Application.Current, and the key must
 * resolve to a BitmapImage. ToString gives a text for logs in which null strings appear as "null".
 */
using System;
using System.Windows.Media.Imaging;

namespace NemoClient.ViewModel
{
    public class CallPeerInfo
    {
        public String Id { get; set; }
        public String DisplayName { get; set; }
        public String Number { get; set; }
        public String PortrailUrl { get; set; }
        public EDeviceType DevType { get; set; }
        public CallType Calltype { get; set; }
        public Boolean ContentOnly { get; set; }
        public Boolean CallFromNemo { get; set; }
        public Boolean ConferenceCall { get; set; }
        public Boolean GroupCall { get; set; }
        /// <summary>
        /// A public field, not a property, so WPF data binding cannot target it.
        /// </summary>
        public BitmapImage Image = null;

        /// <summary>
        /// Strings start empty, the device type starts unknown and the call type starts as
        /// CALL_NONE. GroupCall is not assigned and keeps its default, false.
        /// </summary>
        public CallPeerInfo()
        {
            this.Id = String.Empty;
            this.DisplayName = String.Empty;
            this.Number = String.Empty;
            this.PortrailUrl = String.Empty;
            this.DevType = EDeviceType.EDTUnknown;
            this.Calltype = CallType.CALL_NONE;
            this.CallFromNemo = false;
            this.ConferenceCall = false;
            this.ContentOnly = false;
            // FindResource throws if the key is not found, and the cast throws if the resource is
            // not a BitmapImage.
            this.Image = (BitmapImage)System.Windows.Application.Current.FindResource("imageDefaulContact104");
        }

        /// <summary>
        /// Strings are stored exactly as given, null included, which is why ToString guards each
        /// one. ConferenceCall and ContentOnly are always reset to false here, and GroupCall stays
        /// false.
        /// </summary>
        public CallPeerInfo(String Id,
                            String displayName,
                            String number,
                            String url,
                            EDeviceType type,
                            CallType direction,
                            Boolean isCallFromNemo = false)
        {
            this.Id = Id;
            this.DisplayName = displayName;
            this.Number = number;
            this.PortrailUrl = url;
            this.DevType = type;
            this.Calltype = direction;
            this.CallFromNemo = isCallFromNemo;
            this.ConferenceCall = false;
            this.ContentOnly = false;
            this.Image = (BitmapImage)System.Windows.Application.Current.FindResource("imageDefaulContact104");
        }
        
        /// <summary>
        /// GroupCall is not part of this text.
        /// </summary>
        public override string ToString()
        {
            return "CallPeerInfo: Id: " + (this.Id == null ? "null" : this.Id)
                + ", DisplayName: " + (this.DisplayName == null ? "null" : this.DisplayName)
                + ", Number: " + (this.Number == null ? "null" : this.Number)
                + ", PortrailUrl: " + (this.PortrailUrl == null ? "null" : PortrailUrl)
                + ", DevType: " + this.DevType.ToString()
                + ", Calltype: " + this.Calltype.ToString()
                + ", CallFromNemo: " + this.CallFromNemo.ToString()
                + ", ConferenceCall: " + this.ConferenceCall.ToString()
                + ", ContentOnly: " + this.ContentOnly.ToString();
        }
    }
}
