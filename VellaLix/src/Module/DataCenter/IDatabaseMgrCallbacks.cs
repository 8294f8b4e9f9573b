using System.Collections.Generic;
using VellaLix.Service.Types;

namespace VellaLix.Module.DataCenter
{
    /// <summary>
    /// The answers of the store's asynchronous reads, given on the service's worker thread.
    /// </summary>
    public interface IDatabaseMgrCallbacks
    {
        void onDBGetLoginUserListResult(List<DBLoginUserInfo> userList);
        void onDBGetLoginUserResult(DBLoginUserInfo userInfo);
        void onDBGetCallRecordInfoListResult(List<DBCallRecordInfo> callRecordList);
    }
}
