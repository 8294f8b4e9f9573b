// Stand-in for PropVariant of the Windows API Code Pack (Microsoft.WindowsAPICodePack.dll), which the package
// registry does not serve: a PROPVARIANT holding a string, laid out as the shell's property store reads it.
using System;
using System.Runtime.InteropServices;

namespace MS.WindowsAPICodePack.Internal
{
    [StructLayout(LayoutKind.Explicit)]
    public sealed class PropVariant : IDisposable
    {
        private const ushort VT_LPWSTR = 31;

        [FieldOffset(0)]
        private ushort valueType;

        [FieldOffset(8)]
        private IntPtr ptr;

        public PropVariant(string value)
        {
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }
            valueType = VT_LPWSTR;
            ptr = Marshal.StringToCoTaskMemUni(value);
        }

        public void Dispose()
        {
            if (ptr != IntPtr.Zero)
            {
                Marshal.FreeCoTaskMem(ptr);
                ptr = IntPtr.Zero;
                valueType = 0;
            }
            GC.SuppressFinalize(this);
        }

        ~PropVariant()
        {
            Dispose();
        }
    }
}
