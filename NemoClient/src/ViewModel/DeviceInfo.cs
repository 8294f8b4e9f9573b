/*
 * A value-like description of a contact or device: id, name, number, portrait url, device type,
 * password and whether a password is needed. The first constructor stores strings as given except
 * the password. The other two replace every null string with an empty one, and the third derives
 * the device type from a number-type text. Equals and GetHashCode compare all seven fields. Clone
 * goes through the null-replacing constructor.
 */
using System;

namespace NemoClient.ViewModel
{
    public class DeviceInfo
    {
        public String Id { get; set; }
        public String DisplayName { get; set; }
        public String Number { get; set; }
        public String PortrailUrl { get; set; }
        public String Password { get; set; }
        public Boolean NeedPassword { get; set; }
        public EDeviceType Type { get; set; }

        /// <summary>
        /// Only a null password becomes empty here. A null Id, DisplayName, Number or PortrailUrl
        /// is kept, and Equals and GetHashCode call methods on those four, so they must be non-null
        /// when compared or hashed.
        /// </summary>
        public DeviceInfo(String id,
                          String displayName,
                          String number,
                          String url,
                          EDeviceType type,
                          String password)
        {
            this.Id = id;
            this.DisplayName = displayName;
            this.Number = number;
            this.PortrailUrl = url;
            this.Type = type;
            this.Password = password == null ? String.Empty : password;
            this.NeedPassword = false;
        }

        public DeviceInfo(String id,
                          String displayName,
                          String number,
                          String url,
                          EDeviceType type,
                          String password,
                          Boolean needPassword)
        {
            this.Id = id == null ? String.Empty : id;
            this.DisplayName = displayName == null ? String.Empty : displayName;
            this.Number = number == null ? String.Empty : number;
            this.PortrailUrl = url == null ? String.Empty : url;
            this.Type = type;
            this.Password = password == null ? String.Empty : password;
            this.NeedPassword = needPassword;
        }


        /// <summary>
        /// Maps numberType to a device type with case-sensitive matching. "CONFERENCE" or "CONFNO"
        /// gives a cloud meeting room; "H323", "APP", "NEMO", "BRUCE" and "TVBOX" give their own
        /// types. null, or any other text such as "nemo" in lower case, leaves EDTUnknown.
        /// </summary>
        public DeviceInfo(String id,
                  String displayName,
                  String number,
                  String url,
                  String numberType,
                  String password,
                  Boolean needPassword)
        {
            this.Id = id == null ? String.Empty : id;
            this.DisplayName = displayName == null ? String.Empty : displayName;
            this.Number = number == null ? String.Empty : number;
            this.PortrailUrl = url == null ? String.Empty : url;
            this.Password = password == null ? String.Empty : password;
            this.NeedPassword = needPassword;

            this.Type = EDeviceType.EDTUnknown;
            if ("CONFERENCE".Equals(numberType) || ("CONFNO".Equals(numberType)))
                this.Type = EDeviceType.EDTCloudMeetingRoom;
            else if ("H323".Equals(numberType))
                this.Type = EDeviceType.EDTH323;
            else if ("APP".Equals(numberType))
                this.Type = EDeviceType.EDTAPP;
            else if ("NEMO".Equals(numberType))
                this.Type = EDeviceType.EDTNemo;
            else if ("BRUCE".Equals(numberType))
                this.Type = EDeviceType.EDTBRUCE;
            else if ("TVBOX".Equals(numberType))
                this.Type = EDeviceType.EDTTVBOX;
        }

        /// <summary>
        /// The string comparisons are ordinal and case-sensitive, and the password takes part. Two
        /// entries that differ only in the NeedPassword flag are therefore unequal.
        /// </summary>
        public override Boolean Equals(Object obj)
        {
            if (obj == null)
            {
                return false;
            }

            DeviceInfo di = obj as DeviceInfo;

            if (di == null)
            {
                return false;
            }

            return this.Id.Equals(di.Id)
                && this.DisplayName.Equals(di.DisplayName)
                && this.Number.Equals(di.Number)
                && this.PortrailUrl.Equals(di.PortrailUrl)
                && this.Type == di.Type
                && this.Password.Equals(di.Password)
                && this.NeedPassword == di.NeedPassword;
        }

        /// <summary>
        /// The copy has every null string replaced by an empty one, because it is built through the
        /// seven-argument constructor.
        /// </summary>
        public DeviceInfo Clone()
        {
            return new DeviceInfo(this.Id,
                                  this.DisplayName,
                                  this.Number,
                                  this.PortrailUrl,
                                  this.Type,
                                  this.Password,
                                  this.NeedPassword);
        }

        /// <summary>
        /// XOR of the field hashes, so objects that are equal by Equals get the same value. Swapped
        /// strings collide: Id "a" with DisplayName "b" hashes like Id "b" with DisplayName "a".
        /// Since the setters are public, changing a field of an instance stored in a hash set
        /// changes its hash.
        /// </summary>
        public override int GetHashCode()
        {
            return this.Id.GetHashCode()
                 ^ this.DisplayName.GetHashCode()
                 ^ this.Number.GetHashCode()
                 ^ this.PortrailUrl.GetHashCode()
                 ^ (int)this.Type
                 ^ this.Password.GetHashCode()
                 ^ (this.NeedPassword ? 1 : 0);
        }
    }
}
