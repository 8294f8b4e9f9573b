// Stand-in for IHTMLDocument2 of the MSHTML interop assembly (Microsoft.mshtml.dll): only the member the
// client uses, called through IDispatch by its DISPID (Windows SDK mshtmdid.h).
using System.Runtime.InteropServices;

namespace mshtml
{
    [ComImport, Guid("332C4425-26CB-11D0-B483-00C04FD90119"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IHTMLDocument2
    {
        [DispId(1004)]
        IHTMLElement body { get; }
    }
}
