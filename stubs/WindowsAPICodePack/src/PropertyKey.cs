// Stand-in for PropertyKey of the Windows API Code Pack (Microsoft.WindowsAPICodePack.dll): a PROPERTYKEY,
// the format id and property id that name a shell property.
using System;
using System.Runtime.InteropServices;

namespace Microsoft.WindowsAPICodePack.Shell.PropertySystem
{
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct PropertyKey
    {
        private Guid formatId;
        private int propertyId;

        public PropertyKey(Guid formatId, int propertyId)
        {
            this.formatId = formatId;
            this.propertyId = propertyId;
        }
    }
}
