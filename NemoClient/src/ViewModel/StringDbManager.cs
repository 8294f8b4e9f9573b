/*
 * Reads and writes per-account settings and account status as JSON text in the client's string
 * database. The key is a prefix plus the account identity; for example, identity "abc" is stored
 * under "LocalSetting_abc". A lazily created single instance caches the last loaded LocalSetting
 * and reuses it while the same identity is requested. Loading a stored setting also copies its
 * camera and microphone mute choices into DataManager. Both update methods write through to the
 * database at once without touching the cache.
 */
using System;
using log4net;
using VellaLix.Module.RestAPI;
using VellaLix.Service;
using VellaLix.Service.Types;
using VellaLix.Utils.Common;

namespace NemoClient.ViewModel
{
    /// <summary>
    /// 名称：本地配置Db的数据操作类
    /// </summary>
    public class StringDbManager
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(StringDbManager).Name);

        /// <summary>
        /// Checks once outside and once inside the lock, so only the first callers pay for locking
        /// and a single instance is created.
        /// </summary>
        public static StringDbManager GetInstance()
        {
            if (mInstance == null)
            {
                lock (obj)
                {
                    if (mInstance == null)
                    {
                        mInstance = new StringDbManager();
                    }
                }
            }

            return mInstance;
        }

        private const String PrefixLocalSetting = "LocalSetting_";
        private static StringDbManager mInstance = null;
        private static volatile object obj = new object();
        private LocalSetting localSetting = null;

        private StringDbManager()
        {
        }

        /// <summary>
        /// 获取本地配置
        /// </summary>
        /// <param name="indentity"></param>
        /// <returns></returns>
        public LocalSetting GetLocalSetting(string indentity)
        {
            if (String.IsNullOrEmpty(indentity))
            {
                log.Error("account is null");
                // An empty identity gets a fresh LocalSetting that is not cached.
                return new LocalSetting(); ;
            }

            // Reloads only when nothing is cached or the identity changed. Asking for the same
            // account twice returns the same object, so changes a caller makes to it are seen by
            // later callers.
            if (localSetting == null || indentity != localSetting?.account)
            {
                localSetting = LocalSetting.DefaultSetting();
                // If the service is unavailable, dbValue is null and the default setting is kept.
                string dbValue = NemoServiceFactory.getNemoService()?.dbGetCommonStringInfo(PrefixLocalSetting + indentity);
                if (!String.IsNullOrEmpty(dbValue))
                {
                    localSetting = JsonUtil.toObject<LocalSetting>(dbValue);

                    // The mute states are pushed only when a stored setting was found; defaults
                    // leave DataManager unchanged.
                    DataManager.GetInstance().InCallVideoMute = localSetting.isCallDisableCamera;
                    DataManager.GetInstance().InCallMicMute = localSetting.isCallDisableMicrophone;
                }
            }
           
            return localSetting;
        }

        /// <summary>
        /// 更新本地配置
        /// </summary>
        public void UpdateLocalSetting()
        {
            // Uses the logged-in identity and the setting held in AppUIState. With no login
            // response, the identity passed is null.
            UpdateLocalSetting(AppUIState.getIntance().mLoginResponse?.indentity, AppUIState.getIntance().mLocalSetting);
        }
        

        /// <summary>
        /// 更新本地配置
        /// </summary>
        /// <param name="indentity"></param>
        /// <param name="localSetting"></param>
        public void UpdateLocalSetting(string indentity, LocalSetting localSetting)
        {
            // Writes the account onto the caller's object before it is serialized. The cache in
            // GetLocalSetting is not replaced, so a different object written for the cached
            // identity is not returned there until the cache reloads.
            localSetting.account = indentity;
            NemoServiceFactory.getNemoService().dbUpdateCommonStringInfo(PrefixLocalSetting + indentity, JsonUtil.toJson(localSetting));
        }

        private const String PrefixAccountStatus = "AccountStatus_";

        /// <summary>
        /// 获取账户状态
        /// </summary>
        /// <param name="indentity"></param>
        /// <returns></returns>
        public AccountStatus GetAccountStatus(string indentity)
        {
            string dbValue = NemoServiceFactory.getNemoService()?.dbGetCommonStringInfo(PrefixAccountStatus + indentity);
            if (String.IsNullOrEmpty(dbValue))
            {
                // null means nothing is stored for this identity, or the service is unavailable.
                return null;
            }
            return JsonUtil.toObject<AccountStatus>(dbValue);
        }

        /// <summary>
        /// 更新账户状态
        /// </summary>
        /// <param name="indentity"></param>
        /// <param name="status"></param>
        public void UpdateAccountStatus(string indentity, AccountStatus status)
        {
            // Overwrites any status already stored under the same key.
            NemoServiceFactory.getNemoService().dbUpdateCommonStringInfo(PrefixAccountStatus + indentity, JsonUtil.toJson(status));
        }
    }
}
