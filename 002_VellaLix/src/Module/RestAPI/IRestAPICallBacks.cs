using System.Collections.Generic;
using VellaLix.Service.Types;

namespace VellaLix.Module.RestAPI
{
    /// <summary>
    /// The results of the REST jobs, as RestAPI hands them on.
    /// </summary>
    public interface IRestAPICallBacks
    {
        void onRestCallUrlInfo(CallInfoType type, CallUrlInfoResponse urlInfo, RestAPIResults result);
        void onRestMeetingUserUrlInfo(CallUrlInfoResponse urlInfo, RestAPIResults result);
        void onRestShareConferenceInfo(ShareConferenceInfoResponse result);
        void onRestValidatePasswordResult(RestAPIResults result);
        void onRestNemoNumberChanged(string number, RestAPIResults result);
        void onRestUserDeviceListChanged(List<UserDevice> devices, RestAPIResults result);
        void onRestCloudMeetingListChanged(List<CloudMeetingRoom> rooms, RestAPIResults result);
        void onRestCloudMeetingConfigResult(CloudMeetingRoom config, RestAPIResults result);
        void onRestUpgradeEvent(VersionResponse version, RestAPIResults result);
        void onRestEnterpriseContactsResult(EntContResponse enterpriseContacts, RestAPIResults result);
        void onRestRecordAuthResult(RecordAuthor recordAuthor, RestAPIResults result);
        void onRestChargeStorageResult(ChargeStorage chargeStorage, RestAPIResults result);
        void onRestSaveDisplayName(RestAPIResults result, bool isManualSet);
        void onRestReportConnectionTestResponse(RestAPIResults result);
    }
}
