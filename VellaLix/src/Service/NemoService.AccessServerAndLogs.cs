using System;
using System.Collections.Generic;
using System.Windows;
using WinXYSDK;
using VellaLix.Module.Log;
using VellaLix.Module.WebSocket;

namespace VellaLix.Service
{
    /// <summary>
    /// The access server's connection, the whiteboard, the annotation and the log upload: each goes to its manager,
    /// which reports to the observer through its callback interface.
    /// </summary>
    public partial class NemoService
    {
        private readonly AccessMgr mAccessMgr;
        private readonly AnnotationMgr mAnnotationMgr;
        private readonly WhiteboardMgr mWhiteboardMgr;
        private readonly LogUploader mLogUploader;

        #region access server
        /// <summary>
        /// Connects to the access server: to address, or with null to the one configured.
        /// </summary>
        public void accessServerConnect(string address)
        {
            mAccessMgr.connect(address);
        }

        public void accessServerDisconnect()
        {
            mAccessMgr.disconnect();
        }
        #endregion

        #region whiteboard and annotation
        public void setWhiteBordUrlPrefix(string prefix)
        {
            mWhiteboardMgr.setWhiteBordUrlPrefix(prefix);
        }

        public void startWhiteboard(int callIndex, string type)
        {
            mWhiteboardMgr.startWhiteboard(callIndex, type);
        }

        /// <summary>
        /// A whole line drawn on the whiteboard, for the others.
        /// </summary>
        public void drawWhiteboardLine(string rgbaColor, int width, List<Point> points)
        {
            mWhiteboardMgr.drawLine(rgbaColor, width, points);
        }

        public void clearWhiteboard()
        {
            mWhiteboardMgr.clearLines();
        }

        public void SetStartAnnotationWithClear(bool clear)
        {
            mAnnotationMgr.SetStartAnnotationWithClear(clear);
        }

        public void startAnnotation(int callIndex)
        {
            mAnnotationMgr.startAnnotation(callIndex);
        }

        public void stopAnnotation(int callIndex)
        {
            mAnnotationMgr.stopAnnotation(callIndex);
        }

        public void updateAnnotation(AnnotationStateInfoManaged info, bool openBySelf)
        {
            mAnnotationMgr.updateAnnotation(info, openBySelf);
        }

        public void startAnnotationDrawing(string rgbaColor, int width, List<Point> points, string lineId)
        {
            mAnnotationMgr.startAnnotationDrawing(rgbaColor, width, points, lineId);
        }

        public void continueAnnotationDrawing(List<Point> points, bool lineEnds, string lineId)
        {
            mAnnotationMgr.continueAnnotationDrawing(points, lineEnds, lineId);
        }

        public void clearAnnotation()
        {
            mAnnotationMgr.clearAnnotation();
        }

        public void notifyAnnotationRecved(string cid)
        {
            mAnnotationMgr.notifyAnnotationRecved(cid);
        }
        #endregion

        #region log upload
        /// <summary>
        /// Uploads the client's log folder with the user's comment.
        /// </summary>
        public void restUploadLog(string comment)
        {
            mLogUploader.uploadLog(comment);
        }

        /// <summary>
        /// Uploads an audio dump folder; type names the LogType it goes as (LogType_AudioRecord when it names none).
        /// </summary>
        public void restUploadAudioEnhancement(string path, string type)
        {
            LogType logType;
            mLogUploader.uploadAudioDump(path, Enum.TryParse(type, out logType) ? logType : LogType.LogType_AudioRecord);
        }

        public void logMgrUpdateLogServer()
        {
            mLogUploader.updateLogServer();
        }
        #endregion
    }
}
