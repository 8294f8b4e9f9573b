using System;
using System.Collections.Generic;
using VellaLix.Service.Types;
using VellaLix.Utils.Common;

namespace VellaLix.Service
{
    /// <summary>
    /// The store's members. The Sync and plain reads return; dbGetLoginUserList, dbGetLoginUser and
    /// dbGetCallRecordInfoList answer through IDatabaseMgrCallbacks on the service's worker thread. A stored
    /// password is kept as the caller gives it, protected by PasswordProtection.protect.
    /// </summary>
    public partial class NemoService
    {
        public List<DBLoginUserInfo> dbSyncGetLoginUserList()
        {
            return mDbMgr.read(d => d.loginUsers);
        }

        public void dbGetLoginUserList()
        {
            mHandler.postAction(() => mDbCallbacks?.onDBGetLoginUserListResult(dbSyncGetLoginUserList()));
        }

        /// <summary>
        /// Answers with the stored account of that userID, when there is one.
        /// </summary>
        public void dbGetLoginUser(string userID)
        {
            mHandler.postAction(() =>
            {
                DBLoginUserInfo userInfo = mDbMgr.read(d => d.loginUsers.Find(u => u.userID == userID));
                if (userInfo != null)
                {
                    mDbCallbacks?.onDBGetLoginUserResult(userInfo);
                }
            });
        }

        /// <summary>
        /// Adds the account, or replaces the entry of the same userID. Its password is kept as given (protected
        /// by the caller).
        /// </summary>
        public void dbUpdateLoginUser(DBLoginUserInfo userInfo)
        {
            mDbMgr.write(d =>
            {
                d.loginUsers.RemoveAll(u => u.userID == userInfo.userID);
                d.loginUsers.Add(userInfo);
            });
        }

        public void dbDeleteLoginUser(string userID)
        {
            mDbMgr.write(d => d.loginUsers.RemoveAll(u => u.userID == userID));
        }

        public void dbClearAllLoginUser()
        {
            mDbMgr.write(d => d.loginUsers.Clear());
        }

        /// <summary>
        /// The saved login reply of the account whose name and password match (passwords compared unprotected).
        /// </summary>
        public DBUserLoginAutoInfo getUserAutoLoginInfo(string userName, string password)
        {
            string plain = PasswordProtection.unprotect(password ?? string.Empty);
            return mDbMgr.read(d => d.loginAutoInfos.Find(a => a.userName == userName
                && PasswordProtection.unprotect(a.password ?? string.Empty) == plain));
        }

        public void updateOrAddUserAutoLoginInfo(string userName, string password, DateTime startTime, string loginResponseInfo)
        {
            mDbMgr.write(d =>
            {
                d.loginAutoInfos.RemoveAll(a => a.userName == userName);
                d.loginAutoInfos.Add(new DBUserLoginAutoInfo { userName = userName, password = password, startTime = startTime, loginResponseInfo = loginResponseInfo });
            });
        }

        public void DelteAllUserLoginAutoInfo()
        {
            mDbMgr.write(d => d.loginAutoInfos.Clear());
        }

        public DBAddressInfo dbGetServerAddress()
        {
            return mDbMgr.read(d => d.serverAddress);
        }

        public void dbUpdateServerAddress(DBAddressInfo addressInfo)
        {
            mDbMgr.write(d => d.serverAddress = addressInfo);
        }

        public DBServerRouteConfig dbGetServerRouteInfo()
        {
            return mDbMgr.read(d => d.serverRoute);
        }

        public void dbDeleteServerRouteInfo()
        {
            mDbMgr.write(d => d.serverRoute = new DBServerRouteConfig());
        }

        /// <summary>
        /// The proxy settings as JSON text (DBProxyInfo).
        /// </summary>
        public string dbGetProxyInfo()
        {
            return mDbMgr.read(d => d.proxyInfo);
        }

        public void dbUpdateProxyInfo(string proxyInfo)
        {
            mDbMgr.write(d => d.proxyInfo = proxyInfo);
        }

        /// <summary>
        /// The chosen devices of a settings set ("0" current, "1" the one before); a new set when none is kept.
        /// </summary>
        public DBAppSettingsInfo dbGetAppSettings(string userId)
        {
            return mDbMgr.read(d => d.appSettings.Find(s => s.userId == userId)) ?? new DBAppSettingsInfo { userId = userId };
        }

        public void dbUpdateAppSettings(DBAppSettingsInfo settings)
        {
            mDbMgr.write(d =>
            {
                d.appSettings.RemoveAll(s => s.userId == settings.userId);
                d.appSettings.Add(settings);
            });
        }

        /// <summary>
        /// The customer config as JSON text (DBCustomerInfo).
        /// </summary>
        public string dbGetCustomerConfig()
        {
            DBCustomerInfo customerInfo = mDbMgr.read(d => d.customerConfig);
            return customerInfo == null ? null : JsonUtil.toJson(customerInfo);
        }

        public void dbUpdateCustomerConfig(DBCustomerInfo customerInfo)
        {
            mDbMgr.write(d => d.customerConfig = customerInfo);
        }

        /// <summary>
        /// The QR-login config as JSON text (DBQRloginConfig).
        /// </summary>
        public string dbGetQRloginConfig()
        {
            DBQRloginConfig config = mDbMgr.read(d => d.qrLoginConfig);
            return config == null ? null : JsonUtil.toJson(config);
        }

        public void updateQRloginConfig(DBQRloginConfig config)
        {
            mDbMgr.write(d => d.qrLoginConfig = config);
        }

        public void dbGetCallRecordInfoList(string userName)
        {
            mHandler.postAction(() => mDbCallbacks?.onDBGetCallRecordInfoListResult(
                mDbMgr.read(d => d.callRecords.ContainsKey(userName ?? string.Empty) ? d.callRecords[userName] : new List<DBCallRecordInfo>())));
        }

        public DBAutoRecallInfo dbGetAutoRecallInfo()
        {
            return mDbMgr.read(d => d.autoRecallInfo);
        }

        public void dbUpdateAutoRecallInfo(DBAutoRecallInfo autoRecallInfo)
        {
            mDbMgr.write(d => d.autoRecallInfo = autoRecallInfo);
        }

        public string dbGetCommonStringInfo(string key)
        {
            return mDbMgr.read(d => d.commonStrings.ContainsKey(key) ? d.commonStrings[key] : null);
        }

        public void dbUpdateCommonStringInfo(string key, string value)
        {
            mDbMgr.write(d => d.commonStrings[key] = value);
        }

        public string getDbAnnotateInfo()
        {
            return mDbMgr.read(d => d.annotateInfo);
        }

        public void dbUpdateAnnotateInfo(string annotateInfo)
        {
            mDbMgr.write(d => d.annotateInfo = annotateInfo);
        }

        public bool getEnteringTone()
        {
            return mDbMgr.read(d => d.enteringTone);
        }

        public void dbUpdateEnteringTone(bool enable)
        {
            mDbMgr.write(d => d.enteringTone = enable);
        }

        public DBEnterpriseDomain getEnterpriseDomain()
        {
            return mDbMgr.read(d => d.enterpriseDomain);
        }

        public void dbUpdateEnterpriseDomain(DBEnterpriseDomain domain)
        {
            mDbMgr.write(d => d.enterpriseDomain = domain);
        }

        /// <summary>
        /// Whether the user has been through the first-use guide.
        /// </summary>
        public bool getUserFirstExperience(string userId)
        {
            return mDbMgr.read(d => d.firstExperienceUsers.Contains(userId));
        }

        public void AddUserFirstExperience(string userId)
        {
            mDbMgr.write(d =>
            {
                if (!d.firstExperienceUsers.Contains(userId))
                {
                    d.firstExperienceUsers.Add(userId);
                }
            });
        }
    }
}
