using System.Collections.Generic;
using System.Linq;
using System.Windows;
using log4net;
using WinXYSDK;

namespace VellaLix.Module.WebSocket
{
    /// <summary>
    /// The annotation of the call's shared content. The engine keeps its state (started, stopped, what the others
    /// report). The lines drawn here go to the others through the access server, a piece a call, as
    /// AnnotationLineDrawed messages: the line's number (seq) and the drawer's uri (id, which the server sets) name
    /// the line, its first point carries its colour and width, its last one width 0 and the drawer's id of the line
    /// (cid), which the receiver acknowledges (AnnotationNotifyLineRecved). A clear goes to the others as
    /// AnnotationAllLinesCleared.
    /// </summary>
    public class AnnotationMgr
    {
        private static ILog log = LogManager.GetLogger(typeof(AnnotationMgr).Name);

        private readonly AccessMgr mAccessMgr;
        private readonly global::WinXYSDK.WinXYSDK mSdk;
        private bool mClearOnStart;
        private int mLineSeq;

        public AnnotationMgr(AccessMgr accessMgr, global::WinXYSDK.WinXYSDK sdk)
        {
            mAccessMgr = accessMgr;
            mSdk = sdk;
        }

        /// <summary>
        /// Whether starting an annotation clears the others' lines of the last one.
        /// </summary>
        public void SetStartAnnotationWithClear(bool clear)
        {
            mClearOnStart = clear;
        }

        public void startAnnotation(int callIndex)
        {
            if (mClearOnStart)
            {
                clearAnnotation();
            }
            mSdk.startAnnotation(callIndex);
        }

        public void stopAnnotation(int callIndex)
        {
            mSdk.stopAnnotation(callIndex);
        }

        public void updateAnnotation(AnnotationStateInfoManaged info, bool openBySelf)
        {
            mSdk.updateAnnotation(info, openBySelf);
        }

        public void startAnnotationDrawing(string rgbaColor, int width, List<Point> points, string lineId)
        {
            mLineSeq++;
            List<WhiteboardPoint> line = toLine(points);
            if (line.Count > 0)
            {
                line[0].c = rgbaColor;
                line[0].w = width;
            }
            sendLine(line, null);
        }

        /// <summary>
        /// More points of the current line; with lineEnds, its last ones, and lineId is the drawer's id of it.
        /// </summary>
        public void continueAnnotationDrawing(List<Point> points, bool lineEnds, string lineId)
        {
            List<WhiteboardPoint> line = toLine(points);
            if (lineEnds && line.Count > 0)
            {
                line[line.Count - 1].w = 0;
            }
            sendLine(line, lineEnds && !string.IsNullOrEmpty(lineId) ? lineId : null);
        }

        public void clearAnnotation()
        {
            mAccessMgr.send("AnnotationAllLinesCleared", null);
        }

        /// <summary>
        /// Acknowledges a line of the others, which shows now in the content sent.
        /// </summary>
        public void notifyAnnotationRecved(string cid)
        {
            mAccessMgr.send("AnnotationNotifyLineRecved", new { data = new NotifyRecvedCommandMetaData { cid = cid } });
        }

        private void sendLine(List<WhiteboardPoint> line, string cid)
        {
            DrawLineResponseData data = new DrawLineResponseData { seq = mLineSeq, cid = cid, p = line };
            if (!mAccessMgr.send("AnnotationLineDrawed", new { data }))
            {
                log.Warn("sendLine, no access server connection, line " + mLineSeq + " dropped");
            }
        }

        internal static List<WhiteboardPoint> toLine(List<Point> points)
        {
            return (points ?? new List<Point>()).Select(p => new WhiteboardPoint { x = p.X, y = p.Y }).ToList();
        }
    }
}
