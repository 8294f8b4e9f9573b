using System;
using VellaLix.Module.RestAPI;
using VellaLix.Service.Types;

namespace VellaLix.Service
{
    /// <summary>
    /// The members of NemoService that the client calls through this interface; each part of the service adds
    /// its own.
    /// </summary>
    public partial interface INemoService
    {
        void setServerAddress(DBAddressInfo addressInfo);
        void LXLogin(string loginToken, string loginPath);
        void getLoginQRInfo();
        void updateQRloginConfig(DBQRloginConfig config);
        void restAnonymousLogin(string displayName);
        void restAnonymousVerficationCode(string phone);
        void restEnhancePasswordConfig(string account);
        void restCheckCusClientAnonymousCall(string callNumber, Action<bool> resultAction);
        void restSoftSign(SignVo vo);
    }
}
