using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using log4net;
using VellaLix.Module.RestAPI;
using VellaLix.Utils.Common;

namespace VellaLix.Module.Log
{
    /// <summary>
    /// Uploads the client's logs: packs a folder (the log folder beside the store, with the user's comment, or an
    /// audio dump folder) into one zip and posts it as a multipart form to the log server of the server config, or
    /// to the REST server without one. It runs on the HTTP worker thread and reports its progress (packing is the
    /// first 90 %) and its result; an uploaded audio dump folder is deleted.
    /// </summary>
    public class LogUploader
    {
        private static ILog log = LogManager.GetLogger(typeof(LogUploader).Name);
        private const string LOG_FOLDER = "log";
        private const string COMMENT_FILE = "comment.txt";
        private const int UPLOAD_TIMEOUT_MS = 120000;
        private const int UPLOAD_FAILED = -1;

        private readonly ILogUploaderCallbacks mCallbacks;
        private readonly RestUris mUris;
        private readonly string mLogDir;
        private string mLogServer;

        public LogUploader(ILogUploaderCallbacks callbacks, RestUris uris, string appPath)
        {
            mCallbacks = callbacks;
            mUris = uris;
            mLogDir = Path.Combine(appPath, LOG_FOLDER);
        }

        /// <summary>
        /// Takes the log server of the current server config.
        /// </summary>
        public void updateLogServer()
        {
            mLogServer = mUris.mServerCofig?.logServer;
            log.Info("updateLogServer: " + mLogServer);
        }

        public void uploadLog(string comment)
        {
            upload(LogType.LogType_Log, mLogDir, comment, false);
        }

        public void uploadAudioDump(string path, LogType type)
        {
            upload(type, path, null, true);
        }

        private void upload(LogType type, string folder, string comment, bool deleteWhenDone)
        {
            HttpConnector.postRunAction(() =>
            {
                bool result = false;
                try
                {
                    mCallbacks?.onLogUploadProgress(type, 0);
                    using (MemoryStream zip = pack(type, folder, comment))
                    {
                        Uri url = mUris.getUploadLogUrl(mLogServer, type.ToString());
                        Dictionary<string, MemoryStream> data = new Dictionary<string, MemoryStream>
                        {
                            { type + "_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".zip", zip }
                        };
                        result = HttpConnector.HttpPostData(url.ToString(), url.PathAndQuery, UPLOAD_TIMEOUT_MS, data, string.Empty);
                    }
                    if (result)
                    {
                        mCallbacks?.onLogUploadProgress(type, 100);
                        if (deleteWhenDone)
                        {
                            Directory.Delete(folder, true);
                        }
                    }
                }
                catch (Exception e)
                {
                    log.Warn("upload " + type + " failed", e);
                }
                log.Info("upload " + type + ": " + result);
                mCallbacks?.onLogUploadResult(type, result, result ? 0 : UPLOAD_FAILED);
            });
        }

        /// <summary>
        /// The zip of the folder's files (by their path in it) and the comment; the files are read as they are,
        /// while the logger goes on writing.
        /// </summary>
        private MemoryStream pack(LogType type, string folder, string comment)
        {
            string[] files = Directory.Exists(folder) ? Directory.GetFiles(folder, "*", SearchOption.AllDirectories) : new string[0];
            MemoryStream zip = new MemoryStream();
            using (ZipArchive archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
            {
                if (!string.IsNullOrEmpty(comment))
                {
                    using (Stream entry = archive.CreateEntry(COMMENT_FILE).Open())
                    {
                        byte[] bytes = Encoding.UTF8.GetBytes(comment);
                        entry.Write(bytes, 0, bytes.Length);
                    }
                }
                for (int i = 0; i < files.Length; i++)
                {
                    string name = files[i].Substring(folder.Length).TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar).Replace('\\', '/');
                    using (Stream source = new FileStream(files[i], FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                    using (Stream entry = archive.CreateEntry(name).Open())
                    {
                        source.CopyTo(entry);
                    }
                    mCallbacks?.onLogUploadProgress(type, 90 * (i + 1) / files.Length);
                }
            }
            zip.Position = 0;
            return zip;
        }
    }
}
