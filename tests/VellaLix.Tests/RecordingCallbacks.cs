using System.Collections.Concurrent;
using System.Collections.Generic;
using VellaLix.Module.RestAPI;
using VellaLix.Service.Types;
using Xunit;

namespace VellaLix.Tests
{
    /// <summary>
    /// Test helper: an IRestAPICallBacks that records each call with its arguments.
    /// </summary>
    public class RecordingCallbacks : IRestAPICallBacks
    {
        private readonly BlockingCollection<KeyValuePair<string, object[]>> mCalls = new BlockingCollection<KeyValuePair<string, object[]>>();

        /// <summary>The arguments of the next call, which must be the named one.</summary>
        public object[] Next(string name)
        {
            KeyValuePair<string, object[]> call;
            Assert.True(mCalls.TryTake(out call, 10000), "no callback, expected " + name);
            Assert.Equal(name, call.Key);
            return call.Value;
        }

        public bool HasMore(int waitMs)
        {
            KeyValuePair<string, object[]> call;
            return mCalls.TryTake(out call, waitMs);
        }

        private void Add(string name, params object[] args)
        {
            mCalls.Add(new KeyValuePair<string, object[]>(name, args));
        }

        public void onRestCallUrlInfo(CallInfoType type, CallUrlInfoResponse urlInfo, RestAPIResults result) { Add("onRestCallUrlInfo", type, urlInfo, result); }
        public void onRestMeetingUserUrlInfo(CallUrlInfoResponse urlInfo, RestAPIResults result) { Add("onRestMeetingUserUrlInfo", urlInfo, result); }
        public void onRestShareConferenceInfo(ShareConferenceInfoResponse result) { Add("onRestShareConferenceInfo", result); }
        public void onRestValidatePasswordResult(RestAPIResults result) { Add("onRestValidatePasswordResult", result); }
        public void onRestNemoNumberChanged(string number, RestAPIResults result) { Add("onRestNemoNumberChanged", number, result); }
        public void onRestUserDeviceListChanged(List<UserDevice> devices, RestAPIResults result) { Add("onRestUserDeviceListChanged", devices, result); }
        public void onRestCloudMeetingListChanged(List<CloudMeetingRoom> rooms, RestAPIResults result) { Add("onRestCloudMeetingListChanged", rooms, result); }
        public void onRestCloudMeetingConfigResult(CloudMeetingRoom config, RestAPIResults result) { Add("onRestCloudMeetingConfigResult", config, result); }
        public void onRestUpgradeEvent(VersionResponse version, RestAPIResults result) { Add("onRestUpgradeEvent", version, result); }
        public void onRestEnterpriseContactsResult(EntContResponse enterpriseContacts, RestAPIResults result) { Add("onRestEnterpriseContactsResult", enterpriseContacts, result); }
        public void onRestRecordAuthResult(RecordAuthor recordAuthor, RestAPIResults result) { Add("onRestRecordAuthResult", recordAuthor, result); }
        public void onRestChargeStorageResult(ChargeStorage chargeStorage, RestAPIResults result) { Add("onRestChargeStorageResult", chargeStorage, result); }
        public void onRestSaveDisplayName(RestAPIResults result, bool isManualSet) { Add("onRestSaveDisplayName", result, isManualSet); }
        public void onRestReportConnectionTestResponse(RestAPIResults result) { Add("onRestReportConnectionTestResponse", result); }
    }
}
