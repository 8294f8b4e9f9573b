/*
 * Keeps a singleton table that maps error codes to per-language texts. Init loads the table and
 * its version from two files in the data folder, SetLanguage picks the language key and the
 * fallback text, GetErrorCodeNotifyText looks codes up, and DownloadErrorCodeFile replaces the
 * table after a fetch and writes both files back. Each read and write of the shared fields happens
 * under mLock, so lookups can run while a download is in progress.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using log4net;

namespace VellaLix.Utils.Common
{
    /// <summary>
    /// The texts shown for the server's error codes (e.g. "CHARGE:636"). The server config names a JSON file
    /// { "CODE": { "cn": text, "en": text, "tw": text }, ... } and its version; it is kept under the app data path.
    /// </summary>
    public class ErrorCode
    {
        public enum ErrorCodeLanguage
        {
            CHINESE,
            ENGLISH,
            TERITORY
        }

        private static ILog log = LogManager.GetLogger(typeof(ErrorCode).Name);
        /// <summary>
        /// Created once when the class is first used; GetInstance returns this same object on every
        /// call.
        /// </summary>
        private static readonly ErrorCode sInstance = new ErrorCode();
        private const string FILE_NAME = "errorcode.json";
        private const string VERSION_FILE_NAME = "errorcode.version";

        private readonly object mLock = new object();
        private Dictionary<string, Dictionary<string, string>> mTexts = new Dictionary<string, Dictionary<string, string>>();
        /// <summary>
        /// Set by Init; while it is empty, a download updates memory but writes no files.
        /// </summary>
        private string mDataPath = string.Empty;
        /// <summary>
        /// Version of the table now in mTexts; DownloadErrorCodeFile compares it with the version
        /// it is given to skip a refetch.
        /// </summary>
        private string mVersion = string.Empty;
        /// <summary>
        /// Language key into each code's inner dictionary: "cn", "en" or "tw"; it starts as "cn".
        /// </summary>
        private string mLanguage = "cn";
        private string mDefaultTips = string.Empty;

        public static ErrorCode GetInstance()
        {
            return sInstance;
        }

        public void Init(string dataPath)
        {
            lock (mLock)
            {
                mDataPath = dataPath;
                try
                {
                    string file = Path.Combine(dataPath, FILE_NAME);
                    string versionFile = Path.Combine(dataPath, VERSION_FILE_NAME);
                    // Loads only when both files exist; if only one does, the table and version
                    // keep their earlier values.
                    if (File.Exists(file) && File.Exists(versionFile))
                    {
                        // If parse yields null, the ?? keeps the earlier table, while the version
                        // is still read from its file.
                        mTexts = parse(File.ReadAllText(file, Encoding.UTF8)) ?? mTexts;
                        mVersion = File.ReadAllText(versionFile).Trim();
                    }
                }
                catch (Exception e)
                {
                    // A read or parse exception is only logged; mDataPath is already set by then.
                    log.Warn("Init, failed to read the error code file", e);
                }
            }
        }

        public void SetLanguage(ErrorCodeLanguage language, string defaultTips)
        {
            lock (mLock)
            {
                // ENGLISH maps to "en", TERITORY to "tw", and any other value to "cn".
                mLanguage = language == ErrorCodeLanguage.ENGLISH ? "en" : (language == ErrorCodeLanguage.TERITORY ? "tw" : "cn");
                mDefaultTips = defaultTips ?? string.Empty;
            }
        }

        /// <summary>
        /// The text for the code in the current language, or the default tip when the code or its text is unknown.
        /// </summary>
        public string GetErrorCodeNotifyText(string code)
        {
            lock (mLock)
            {
                Dictionary<string, string> texts;
                string text;
                // Example: with language "en", code "CHARGE:636" returns its "en" text; a null
                // code, an unknown code, a null inner map, a missing language or an empty text all
                // return mDefaultTips.
                if (code != null && mTexts.TryGetValue(code, out texts) && texts != null
                    && texts.TryGetValue(mLanguage, out text) && !string.IsNullOrEmpty(text))
                {
                    return text;
                }
                return mDefaultTips;
            }
        }

        /// <summary>
        /// Fetches the file in the background unless this version is already kept.
        /// </summary>
        public void DownloadErrorCodeFile(string link, string version)
        {
            // A null or empty link means nothing is fetched.
            if (string.IsNullOrEmpty(link))
            {
                return;
            }
            lock (mLock)
            {
                // Skips only when the version matches and a table is loaded; an empty table is
                // fetched again even if the version matches.
                if (version == mVersion && mTexts.Count > 0)
                {
                    return;
                }
            }
            HttpConnector.postRunAction(() =>
            {
                try
                {
                    HttpWebRequest req = HttpConnector.createWebRequest(link);
                    string content;
                    using (WebResponse resp = req.GetResponse())
                    using (StreamReader reader = new StreamReader(resp.GetResponseStream(), Encoding.UTF8))
                    {
                        content = reader.ReadToEnd();
                    }
                    Dictionary<string, Dictionary<string, string>> texts = parse(content);
                    // An unparsable reply leaves the current table, the version and the files
                    // untouched.
                    if (texts == null)
                    {
                        log.Warn("DownloadErrorCodeFile, unreadable file, version:" + version);
                        return;
                    }
                    lock (mLock)
                    {
                        // Table and version are replaced together under the lock, so a lookup sees
                        // either the old table or the new one, never a mix.
                        mTexts = texts;
                        mVersion = version ?? string.Empty;
                        if (!string.IsNullOrEmpty(mDataPath))
                        {
                            // Creates the folder if it is missing; the writes happen inside the
                            // lock, so lookups wait until they finish.
                            Directory.CreateDirectory(mDataPath);
                            File.WriteAllText(Path.Combine(mDataPath, FILE_NAME), content, Encoding.UTF8);
                            File.WriteAllText(Path.Combine(mDataPath, VERSION_FILE_NAME), mVersion);
                        }
                    }
                    log.Info("DownloadErrorCodeFile, version:" + version + ", codes:" + texts.Count);
                }
                catch (Exception e)
                {
                    // Network, parse and file errors are only logged; if a file write fails, the
                    // table in memory has already been replaced.
                    log.Warn("DownloadErrorCodeFile failed", e);
                }
            });
        }

        /// <summary>
        /// Expects JSON shaped as code, then language key, then text.
        /// </summary>
        private static Dictionary<string, Dictionary<string, string>> parse(string content)
        {
            return JsonUtil.toObject<Dictionary<string, Dictionary<string, string>>>(content);
        }
    }
}
