/*
 * Loads the whole store once, in the constructor, and keeps it in memory; every later access goes
 * through one lock. read runs a selector on the live data and returns a copy made by a JSON round
 * trip. write runs a change on the live data, writes the whole store to the file, then replaces
 * the in-memory data with what that JSON parses back to. If the file is missing, parses to null or
 * throws while loading, the store starts empty instead of failing. The contacts-version helpers
 * are thin wrappers over read and write.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using log4net;
using VellaLix.Utils.Common;
using VellaLix.Module.RestAPI;
using VellaLix.Service.Types;

namespace VellaLix.Module.DataCenter
{
    /// <summary>
    /// The local store: one JSON file under the app data path it is given. Each table is a member of StoreData;
    /// every change is written through, and a read hands out a copy.
    /// </summary>
    public class DatabaseMgr
    {
        public class StoreData
        {
            public List<EnterpriseContactVersion> entConVersions { get; set; } = new List<EnterpriseContactVersion>();
            public List<EntContResponse> entConInfos { get; set; } = new List<EntContResponse>();
            public List<DBLoginUserInfo> loginUsers { get; set; } = new List<DBLoginUserInfo>();
            public List<DBUserLoginAutoInfo> loginAutoInfos { get; set; } = new List<DBUserLoginAutoInfo>();
            public DBAddressInfo serverAddress { get; set; }
            public DBServerRouteConfig serverRoute { get; set; } = new DBServerRouteConfig();
            public string proxyInfo { get; set; }
            public List<DBAppSettingsInfo> appSettings { get; set; } = new List<DBAppSettingsInfo>();
            public DBCustomerInfo customerConfig { get; set; }
            public DBQRloginConfig qrLoginConfig { get; set; }
            public Dictionary<string, List<DBCallRecordInfo>> callRecords { get; set; } = new Dictionary<string, List<DBCallRecordInfo>>();
            public DBAutoRecallInfo autoRecallInfo { get; set; }
            public DBEnterpriseDomain enterpriseDomain { get; set; }
            public Dictionary<string, string> commonStrings { get; set; } = new Dictionary<string, string>();
            public string annotateInfo { get; set; }
            /// <summary>
            /// A newly created store starts with this flag on.
            /// </summary>
            public bool enteringTone { get; set; } = true;
            public List<string> firstExperienceUsers { get; set; } = new List<string>();
        }

        private static ILog log = LogManager.GetLogger(typeof(DatabaseMgr).Name);
        private const string DB_FILE_NAME = "store.json";

        /// <summary>
        /// Guards both mData and the file, so a write and its reparse are never interleaved with a
        /// read.
        /// </summary>
        private readonly object mLock = new object();
        private readonly string mDbFile;
        /// <summary>
        /// Not readonly because each write swaps in a freshly parsed instance.
        /// </summary>
        private StoreData mData;

        public DatabaseMgr(string dataPath)
        {
            // Creating an existing directory does nothing, so the folder is there before the first
            // write needs it.
            Directory.CreateDirectory(dataPath);
            mDbFile = Path.Combine(dataPath, DB_FILE_NAME);
            mData = load();
        }

        /// <summary>
        /// A copy of what reader picks from the store, so that changing it changes nothing stored.
        /// </summary>
        public T read<T>(Func<StoreData, T> reader)
        {
            lock (mLock)
            {
                // Serializing and then parsing gives the caller an object graph that shares
                // nothing with mData, so changes the caller makes never reach the store.
                return JsonUtil.toObject<T>(JsonUtil.toJson(reader(mData)));
            }
        }

        /// <summary>
        /// Applies writer to the store and writes the store out; the store keeps no reference to the objects
        /// writer put in.
        /// </summary>
        public void write(Action<StoreData> writer)
        {
            lock (mLock)
            {
                writer(mData);
                // The whole store is serialized on every change, so a write costs time in
                // proportion to the total data, not to the part that changed.
                string json = JsonUtil.toJson(mData);
                File.WriteAllText(mDbFile, json, Encoding.UTF8);
                // Parsing back the written text drops any references the writer passed in, so the
                // memory copy matches the file exactly. If WriteAllText throws, this line is
                // skipped and writer's change remains in mData.
                mData = JsonUtil.toObject<StoreData>(json);
            }
        }

        public EnterpriseContactVersion getContactsVersion(string userId)
        {
            // Find returns the first entry with a matching userID, or null if there is none.
            return read(d => d.entConVersions.Find(v => v.userID == userId));
        }

        public void clearAllEntConVer()
        {
            write(d => d.entConVersions.Clear());
        }

        public void clearAllEntConInfo()
        {
            write(d => d.entConInfos.Clear());
        }

        private StoreData load()
        {
            try
            {
                if (File.Exists(mDbFile))
                {
                    StoreData data = JsonUtil.toObject<StoreData>(File.ReadAllText(mDbFile, Encoding.UTF8));
                    if (data != null)
                    {
                        return data;
                    }
                    // The file exists but parsed to null, so it is logged and an empty store is
                    // used.
                    log.Warn("load, unreadable store, starting empty: " + mDbFile);
                }
            }
            catch (Exception e)
            {
                log.Warn("load, failed to read " + mDbFile, e);
            }
            // Reached when there is no file, when it parsed to null, or when reading or parsing
            // threw.
            return new StoreData();
        }
    }
}
