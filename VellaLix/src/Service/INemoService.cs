/*
 * Declares a subset of the service's entry points: the server address, the token, QR and anonymous
 * logins, the password-policy and verification-code requests, soft signing and network-change
 * notices, so callers can depend on these alone.
 */
using System;
using VellaLix.Module.RestAPI;
using VellaLix.Service.Types;
using WinXYSDK;

namespace VellaLix.Service
{
    /// <summary>
    /// The members of NemoService that the client calls through this interface.
    /// </summary>
    public interface INemoService
    {
        void setServerAddress(DBAddressInfo addressInfo);
        void LXLogin(string loginToken, string loginPath);
        void getLoginQRInfo();
        void updateQRloginConfig(DBQRloginConfig config);
        void restAnonymousLogin(string displayName);
        void restAnonymousVerficationCode(string phone);
        void restEnhancePasswordConfig(string account);
        /// <summary>
        /// The answer comes back through resultAction instead of an observer callback.
        /// </summary>
        void restCheckCusClientAnonymousCall(string callNumber, Action<bool> resultAction);
        void restSoftSign(SignVo vo);
        void notifyNetworkChanged(string localIp, NetworkTypeManaged type, string reason);
    }
}
