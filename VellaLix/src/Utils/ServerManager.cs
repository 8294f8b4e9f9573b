using System.Collections.Generic;
using log4net;
using VellaLix.Utils.Common;

namespace VellaLix.Utils
{
    /// <summary>
    /// The servers this build talks to by default: the business host and its ports, the zone
    /// host, and a customer build's preset server list. The address the user sets is kept in
    /// the local store, not here.
    /// </summary>
    public class ServerManager
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(ServerManager).Name);
        private static readonly ServerManager mInstance = new ServerManager();

        private const string PrdZoneHost = "zone.torrera.com";
        private const string DevZoneHost = "dev.torrera.com";
        private const int DefaultHttpPort = 80;
        private const int DefaultHttpsPort = 443;

        private bool mShowCustomVersion = false;

        private ServerManager()
        {
            CustomServers = new List<CustomServer>();
            IsPrdEnv = true;
            ZoneHost = PrdZoneHost;
        }

        public static ServerManager GetManager()
        {
            return mInstance;
        }

        /// <summary>
        /// A build counts as a customer build when it carries a customer key.
        /// </summary>
        public static bool IsCustomApp()
        {
            return !string.IsNullOrEmpty(VersionUtil.CustomerizedKey);
        }

        /// <summary>
        /// True in the production environment, false in the development one.
        /// </summary>
        public bool IsPrdEnv { get; private set; }

        /// <summary>
        /// The host that hands out each user's zone domain.
        /// </summary>
        public string ZoneHost { get; private set; }

        public bool IsCustomVersion { get; set; }

        public bool IsUseWsProxy { get; set; }

        /// <summary>
        /// True when the customer build's preset servers replace the zone host.
        /// </summary>
        public bool IsCustomServer { get; private set; }

        public List<CustomServer> CustomServers { get; private set; }

        /// <summary>
        /// Whether the server list shows the servers' names rather than their hosts.
        /// </summary>
        public bool IsShowCustomServerName { get; private set; }

        public bool ServerPortEditable { get; private set; } = true;

        public void Init(bool isPrdEnv)
        {
            IsPrdEnv = isPrdEnv;
            ZoneHost = isPrdEnv ? PrdZoneHost : DevZoneHost;
            log.Info(string.Format("Init isPrdEnv:{0}, zone host:{1}", isPrdEnv, ZoneHost));
        }

        /// <summary>
        /// Takes a customer build's server settings. customServers is the JSON list of its preset
        /// servers, e.g. [{"Name":"A","Host":"a.example","HttpPort":80,"HttpsPort":443}].
        /// </summary>
        public void UpdateAppFunConfig(bool isShowCustomServerName, string customServers, bool serverPortEditable, bool isCustomServer, bool isShowCustomVersion)
        {
            IsShowCustomServerName = isShowCustomServerName;
            ServerPortEditable = serverPortEditable;
            mShowCustomVersion = isShowCustomVersion;
            List<CustomServer> servers = string.IsNullOrEmpty(customServers) ? null : JsonUtil.toObject<List<CustomServer>>(customServers);
            CustomServers = servers ?? new List<CustomServer>();
            IsCustomServer = isCustomServer && CustomServers.Count > 0;
            log.Info(string.Format("UpdateAppFunConfig custom servers:{0}, isCustomServer:{1}", CustomServers.Count, IsCustomServer));
        }

        /// <summary>
        /// Whether the upgrade shows the server's display version instead of its version name.
        /// </summary>
        public bool IsShowCustomVersion()
        {
            return IsCustomVersion && mShowCustomVersion;
        }

        /// <summary>
        /// The default server: the first preset server of a customer build, else the zone host.
        /// </summary>
        public string GetBusinessHost()
        {
            return IsCustomServer ? CustomServers[0].Host : ZoneHost;
        }

        public int GetHttpPort()
        {
            return IsCustomServer ? CustomServers[0].HttpPort : DefaultHttpPort;
        }

        public int GetHttpsPort()
        {
            return IsCustomServer ? CustomServers[0].HttpsPort : DefaultHttpsPort;
        }

        /// <summary>
        /// Query text appended to the schedule page's url, telling it which share ways to offer.
        /// </summary>
        public string GetScheduleShareParam(bool showWxShare, bool showPhoneJoinMeeting)
        {
            return string.Format("&showWxShare={0}&showPhoneJoinMeeting={1}", showWxShare.ToString().ToLower(), showPhoneJoinMeeting.ToString().ToLower());
        }

        /// <summary>
        /// Query text appended to the folder page's url, telling it whether public share links
        /// are offered.
        /// </summary>
        public string GetMyFolderPublicShareParam(bool showPublicShare)
        {
            return string.Format("&showPublicShare={0}", showPublicShare.ToString().ToLower());
        }
    }
}
