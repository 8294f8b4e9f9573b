using System;
using System.Reflection;
using System.Windows.Controls;
using log4net;
using NemoClient.View.Utils;

namespace NemoClient.View
{
    /// <summary>
    /// Zooms the pages of a WebBrowser to the screen's scale, so H5 pages are not drawn too small
    /// on a high-DPI screen.
    /// </summary>
    public static class WebBrowserZoomInvoker
    {
        private static ILog log = LogManager.GetLogger(typeof(WebBrowserZoomInvoker).Name);
        private const int OLECMDID_OPTICAL_ZOOM = 63;
        private const int OLECMDEXECOPT_DONTPROMPTUSER = 2;

        public static void AddZoomInvoker(WebBrowser webBrowser)
        {
            // Zoom is applied after every load. For example, a system scale of 1.25 gives 125
            // percent; any fraction of a percent is truncated.
            webBrowser.LoadCompleted += (s, e) => Zoom(webBrowser, (int)(AppUtils.GetSystemScale() * 100));
        }

        private static void Zoom(WebBrowser webBrowser, int percent)
        {
            try
            {
                // The underlying browser object is reached through a non-public property. If the
                // property is missing, nothing happens.
                PropertyInfo property = typeof(WebBrowser).GetProperty("AxIWebBrowser2", BindingFlags.Instance | BindingFlags.NonPublic);
                object axBrowser = property?.GetValue(webBrowser, null);
                axBrowser?.GetType().InvokeMember("ExecWB", BindingFlags.InvokeMethod, null, axBrowser,
                    new object[] { OLECMDID_OPTICAL_ZOOM, OLECMDEXECOPT_DONTPROMPTUSER, percent, IntPtr.Zero });
            }
            catch (Exception ex)
            {
                // A failed zoom is only logged, and the page stays at the browser's own zoom.
                log.Warn("zoom failed: " + ex.Message);
            }
        }
    }
}
