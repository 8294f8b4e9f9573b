using System.Collections.Generic;
using System.Windows;
using log4net;

namespace VellaLix.Module.WebSocket
{
    /// <summary>
    /// The whiteboard of the call. The engine shares it and reports its state; opening it here opens it for the
    /// others too (a WhiteboardOpened message through the access server, with the address of its page), and when
    /// its content stops it is closed here and for the others (WhiteboardClosed). The lines drawn here go to the
    /// others, and theirs come back, through the access server as WhiteboardLineDrawed messages (a line's first point
    /// carries its colour and width, its last one width 0); a clear goes as WhiteboardAllLinesCleared.
    /// </summary>
    public class WhiteboardMgr
    {
        private static ILog log = LogManager.GetLogger(typeof(WhiteboardMgr).Name);
        // the whiteboard's canvas, in the units of its lines
        private const int WIDTH = 1920;
        private const int HEIGHT = 1080;

        private readonly AccessMgr mAccessMgr;
        private readonly global::WinXYSDK.WinXYSDK mSdk;
        private readonly IWhiteboardMgrCallbacks mCallbacks;
        private string mUrlPrefix = string.Empty;
        private bool mOpen;

        public WhiteboardMgr(AccessMgr accessMgr, global::WinXYSDK.WinXYSDK sdk, IWhiteboardMgrCallbacks callbacks)
        {
            mAccessMgr = accessMgr;
            mSdk = sdk;
            mCallbacks = callbacks;
        }

        /// <summary>
        /// The address of the whiteboard page, from the server config.
        /// </summary>
        public void setWhiteBordUrlPrefix(string prefix)
        {
            mUrlPrefix = prefix ?? string.Empty;
        }

        public void startWhiteboard(int callIndex, string type)
        {
            log.Info("startWhiteboard, call " + callIndex + ", type " + type);
            mSdk.startWhiteboard(callIndex, type);
            mOpen = true;
            mAccessMgr.send("WhiteboardOpened", new { width = WIDTH, height = HEIGHT, url = mUrlPrefix });
            mCallbacks?.onWhiteboardOpened(WIDTH, HEIGHT);
        }

        /// <summary>
        /// The call's content stopped: an open whiteboard closes.
        /// </summary>
        public void stopWhiteboard()
        {
            if (!mOpen)
            {
                return;
            }
            mOpen = false;
            mAccessMgr.send("WhiteboardClosed", null);
            mCallbacks?.onWhiteboardClosed();
        }

        public void drawLine(string rgbaColor, int width, List<Point> points)
        {
            List<WhiteboardPoint> line = AnnotationMgr.toLine(points);
            line[0].c = rgbaColor;
            line[0].w = width;
            line[line.Count - 1].w = 0;
            mAccessMgr.send("WhiteboardLineDrawed", new { data = new DrawLineResponseData { p = line } });
        }

        public void clearLines()
        {
            mAccessMgr.send("WhiteboardAllLinesCleared", null);
        }
    }
}
