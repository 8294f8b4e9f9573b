// Stand-in for IHTMLElement of the MSHTML interop assembly (Microsoft.mshtml.dll): only the member the
// client uses, called through IDispatch by its DISPID (Windows SDK mshtmdid.h).
using System.Runtime.InteropServices;

namespace mshtml
{
    [ComImport, Guid("3050F1FF-98B5-11CF-BB82-00AA00BDCE0B"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IHTMLElement
    {
        [DispId(-2147418038)]
        IHTMLStyle style { get; }
    }
}
