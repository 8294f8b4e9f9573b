using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using log4net;
using VellaLix.Utils.Common;
using VellaLix.Module.RestAPI;

namespace VellaLix.Module.DataCenter
{
    /// <summary>
    /// The local store: one JSON file under the app data path it is given. Each table is a list in StoreData;
    /// every change is written through.
    /// </summary>
    public class DatabaseMgr
    {
        private class StoreData
        {
            public List<EnterpriseContactVersion> entConVersions { get; set; } = new List<EnterpriseContactVersion>();
            public List<EntContResponse> entConInfos { get; set; } = new List<EntContResponse>();
        }

        private static ILog log = LogManager.GetLogger(typeof(DatabaseMgr).Name);
        private const string DB_FILE_NAME = "store.json";

        private readonly object mLock = new object();
        private readonly string mDbFile;
        private StoreData mData;

        public DatabaseMgr(string dataPath)
        {
            Directory.CreateDirectory(dataPath);
            mDbFile = Path.Combine(dataPath, DB_FILE_NAME);
            mData = load();
        }

        public EnterpriseContactVersion getContactsVersion(string userId)
        {
            lock (mLock)
            {
                return mData.entConVersions.Find(v => v.userID == userId);
            }
        }

        public void clearAllEntConVer()
        {
            lock (mLock)
            {
                mData.entConVersions.Clear();
                save();
            }
        }

        public void clearAllEntConInfo()
        {
            lock (mLock)
            {
                mData.entConInfos.Clear();
                save();
            }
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
                    log.Warn("load, unreadable store, starting empty: " + mDbFile);
                }
            }
            catch (Exception e)
            {
                log.Warn("load, failed to read " + mDbFile, e);
            }
            return new StoreData();
        }

        private void save()
        {
            File.WriteAllText(mDbFile, JsonUtil.toJson(mData), Encoding.UTF8);
        }
    }
}
