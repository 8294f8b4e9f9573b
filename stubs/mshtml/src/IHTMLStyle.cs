// Stand-in for IHTMLStyle of the MSHTML interop assembly (Microsoft.mshtml.dll): only the member the
// client uses, called through IDispatch by its DISPID (Windows SDK mshtmdid.h).
using System.Runtime.InteropServices;

namespace mshtml
{
    [ComImport, Guid("3050F25E-98B5-11CF-BB82-00AA00BDCE0B"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IHTMLStyle
    {
        [DispId(-2147413102)]
        string overflow { get; set; }
    }
}
