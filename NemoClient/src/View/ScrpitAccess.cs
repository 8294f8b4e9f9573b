using System.Runtime.InteropServices;

namespace NemoClient.View
{
    /// <summary>
    /// The object an H5 page reaches as window.external: each call is handed to the page that
    /// hosts the browser.
    /// </summary>
    [ComVisible(true)]
    public class ScrpitAccess
    {
        public IScriptInterOp InterOp { get; set; }

        public void PrintLog(object logStr)
        {
            InterOp?.PrintLog(logStr);
        }

        public void ScheduleMeetingResult(string dataStr)
        {
            InterOp?.ScheduleMeetingResult(dataStr);
        }

        public void messageFromH5(string msg)
        {
            InterOp?.messageFromH5(msg);
        }
    }
}
