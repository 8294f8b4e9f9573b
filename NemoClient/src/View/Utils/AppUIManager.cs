using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using log4net;
using Newtonsoft.Json;
using NemoClient.View.Windows;
using VellaLix.Service.Types;
using VellaLix.Utils;
using VellaLix.Utils.Common;

namespace NemoClient.View.Utils
{
    public class AppUIManager
    {
        /// <summary>
        /// Lazy&lt;T&gt; built from a factory defaults to thread-safe creation, so concurrent first
        /// callers of GetManager still get a single instance and the constructor runs once.
        /// </summary>
        private static readonly Lazy<AppUIManager> Lazy = new Lazy<AppUIManager>(() => new AppUIManager());
        private static readonly ILog Log = LogManager.GetLogger("AppUIManager");
        public const string ShareTypeWechat = "wx";
        public const string ServiceProtocolVmeeting = "http://www.partner-a.example/videoagreement.html";
        public const string ServiceProtocolUrlTorrera = "https://cloud.vendor.example/client/agreement";
        public const string PrivacyPolicyUrlTorrera = "https://cloud.vendor.example/privacy/agreement";
        public const string DownloadUrlTorrera = "http://www.vendor.example/download";
        private const string DownloadWebsiteVmeeting = "http://www.partner-a.example/videoconference/product.html";
        private const string DownloadWebsiteCAS = "http://portal.partner-b.example";
        private const string DownloadWebsiteRYT = "http://cloud.partner-c.example";
        private const string DownloadWebsiteRF = "http://www.partner-d.example/xiazaizhongxin.html?tdsourcetag=s_pcqq_aiomsg";

        /// <summary>
        /// The first call runs the constructor, so branding and flags reflect the custom key as it
        /// is at that moment; later changes to the key are only seen by the static helpers that
        /// read it directly.
        /// </summary>
        public static AppUIManager GetManager() { return Lazy.Value; }

        /// <summary>
        /// Null and empty keys both count as the standard build; any other value, even one not
        /// handled by the switch below, makes this true.
        /// </summary>
        public static bool IsCustomApp() { return !String.IsNullOrEmpty(VersionUtil.CustomerizedKey); }

        #region 变量

        /// <summary>
        /// Set by InitCustomKeyRes; every branch assigns it, so it is never left unset after
        /// construction.
        /// </summary>
        public string BusinessName { get; private set; }

        public System.Windows.Media.Imaging.BitmapImage LoginLogo { get; private set; }

        public System.Windows.Media.Imaging.BitmapImage MainSmallLogo { get; private set; }

        /// <summary>
        /// Only some custom keys and the default branch assign a splash image; for the rest it
        /// stays null and consumers must handle that.
        /// </summary>
        public System.Windows.Media.Imaging.BitmapImage SplashLogo { get; private set; }

        /// <summary>
        /// Assigned only in the default branch and one custom branch, so it is null for every other
        /// custom key.
        /// </summary>
        public string ServiceProtocolName { get; private set; }

        public string Copyright
        {
            get;
            set;
        }

        /// <summary>
        /// Fixed to true by InitFunConfig whatever the key is.
        /// </summary>
        public bool IsCheckAllowAnonymousCall
        {
            get;
            private set;
        }

        public System.Windows.Visibility LoginMenuSetServerVisible { get; private set; }

        public System.Windows.Visibility LoginMenuSetProxyVisible { get; private set; }

        public System.Windows.Visibility PhoneVerifyLoginVisible { get; private set; }

        public System.Windows.Visibility LoginForgotPwdVisible { get; private set; }

        public System.Windows.Visibility RegisterVisible { get; private set; }

        public System.Windows.Visibility LoginJoinMeetingVisible { get; private set; }

        public System.Windows.Visibility OtherLoginVisible { get; private set; }

        public System.Windows.Visibility CheckUpdateVisible { get; private set; }

        /// <summary>
        /// The initializer gives Collapsed before InitFunConfig runs, and InitFunConfig assigns
        /// Collapsed again.
        /// </summary>
        public System.Windows.Visibility ScanQrJoinMeetingVisible { get; private set; } = System.Windows.Visibility.Collapsed;

        public string ServiceProtocolUrl { get; private set; }

        public string PrivacyPolicyUrl { get; private set; }

        public System.Windows.Visibility ServiceProtocolVisible { get; private set; }

        public System.Windows.Visibility PrivacyPolicyVisible { get; private set; }

        public System.Windows.Visibility CopyrightVisible { get; private set; }

        public bool IsShowLive { get; private set; }

        public bool IsShowScheduleMeeting { get; private set; }

        public System.Windows.Visibility ScheduleMeetingVisible { get; private set; }

        public System.Windows.Visibility ScheduleMeetingShareVisible { get; private set; }

        public System.Windows.Visibility VideoFilePublicShareVisible { get; private set; }

        public System.Windows.Visibility VideoFilePublishWxShareVisible { get; private set; }

        public System.Windows.Visibility MeetingInviteUrlVisible { get; private set; }

        /// <summary>
        /// Always false after InitFunConfig; no shown branch sets it to true.
        /// </summary>
        public bool IsShowProtocolPrivacyWindow { get; private set; }

        public System.Windows.Visibility DownloadPhoneAppVisible { get; private set; }

        public System.Windows.Visibility UserGuideVisible { get; private set; }

        public System.Windows.Visibility EmailOperateVisible { get; private set; }

        public System.Windows.Visibility EmailInfoVisible { get; private set; }

        public System.Windows.Visibility EmailVerifyVisible { get; private set; }

        public System.Windows.Visibility FeedbackServiceInfoVisible { get; private set; }

        public System.Windows.Visibility DownloadUrlVisible { get; private set; }

        public string DownloadUrl { get; private set; }

        /// <summary>
        /// Computed by ServerManager once during InitFunConfig and cached here until InitFunConfig
        /// is called again.
        /// </summary>
        public string VideoPublicShareParam { get; private set; }

        public string ScheduleShareParam { get; private set; }

        #endregion


        /// <summary>
        /// Branding is loaded before feature flags; both read only the static custom key, so the
        /// instance is fully populated before Lazy hands it out.
        /// </summary>
        private AppUIManager()
        {
            InitCustomKeyRes();
            InitFunConfig();
        }

        /// <summary>
        /// Public so it can be run again to recompute every flag; each run overwrites all the
        /// values it sets and, for custom builds, repeats the ServerManager update, while branding
        /// from InitCustomKeyRes is left as is.
        /// </summary>
        public void InitFunConfig()
        {

            IsShowProtocolPrivacyWindow = false;
            LoginMenuSetProxyVisible = GetLoginMenuSetProxyVisible();
            LoginMenuSetServerVisible = GetLoginMenuSetServerVisible();
            IsCheckAllowAnonymousCall = true;

            // Flags passed a literal to BoolToVisibility are the same for every key; only the ones
            // using a Get... helper depend on the custom key.
            PhoneVerifyLoginVisible = BoolToVisibility(false);
            RegisterVisible = GetRegisterVisible();
            LoginForgotPwdVisible = BoolToVisibility(false);
            LoginJoinMeetingVisible = BoolToVisibility(true);
            OtherLoginVisible = BoolToVisibility(false);
            CheckUpdateVisible = GetCheckUpdateVisible();
            CopyrightVisible = GetCopyrightVisible();

            ServiceProtocolVisible = BoolToVisibility(false);
            ServiceProtocolUrl = GetServiceProtocolUrl();

            PrivacyPolicyVisible = BoolToVisibility(false);
            PrivacyPolicyUrl = GetPrivacyPolicyUrl();

            ScanQrJoinMeetingVisible = BoolToVisibility(false);

            IsShowLive = IsLiveShow();

            // The bool is kept alongside ScheduleMeetingVisible, which is derived from it on the
            // next line, so code-behind and bindings see the same decision.
            IsShowScheduleMeeting = IsScheduleMeetingShow();
            ScheduleMeetingVisible = BoolToVisibility(IsShowScheduleMeeting);
            ScheduleMeetingShareVisible = BoolToVisibility(false);
            // IsInviteTextPhoneJoinMeetingShow reads AppUIState here, so the share text is fixed
            // to the address state present at initialization; a later partition change needs
            // another InitFunConfig call to take effect.
            ScheduleShareParam = ServerManager.GetManager().GetScheduleShareParam(false, IsInviteTextPhoneJoinMeetingShow());

            VideoFilePublicShareVisible = BoolToVisibility(true);
            VideoFilePublishWxShareVisible = BoolToVisibility(false);
            // Public share parameter for my-folder video files, also fetched once and cached.
            VideoPublicShareParam = ServerManager.GetManager().GetMyFolderPublicShareParam(true);

            MeetingInviteUrlVisible = GetMeetingInviteUrlVisible();

            DownloadPhoneAppVisible = BoolToVisibility(false);
            UserGuideVisible = BoolToVisibility(false);

            EmailInfoVisible = GetEmailInfoVisible();
            EmailOperateVisible = GetEmailOperateVisible();
            EmailVerifyVisible = GetVerifyEmailVisible();
            FeedbackServiceInfoVisible = GetFeedbackServiceInfoVisible();
            DownloadUrlVisible = BoolToVisibility(false);
            DownloadUrl = GetDownloadUrl();

            // Logs every public constant of AppFunConfigData as JSON together with the custom-app
            // result, so the effective build configuration shows up in the log.
            Log.Info(string.Format("funConfig:{0}, isCustomApp:{1}", JsonUtil.toJson(GetConstFieldInfos(typeof(AppFunConfigData))), IsCustomApp()));
            // Only custom builds switch ServerManager to the custom server list, mark it as a
            // custom version and enable the websocket proxy; standard builds leave ServerManager
            // untouched here.
            if (IsCustomApp())
            {
                ServerManager.GetManager().UpdateAppFunConfig(false, AppFunConfigData.CustomServers, false, true, true);
                ServerManager.GetManager().IsCustomVersion = true;
                ServerManager.GetManager().IsUseWsProxy = true;
            }
        }

        /// <summary>
        /// Collects compile-time constants: IsLiteral is true for const fields, and the !IsInitOnly
        /// check drops static readonly ones. FlattenHierarchy adds public static members inherited
        /// from base types. A Type can be passed because Type implements IReflect.
        /// </summary>
        private static List<FieldInfo> GetConstFieldInfos(IReflect type)
        {
            return type.GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.FlattenHierarchy)
                   .Where(fi => fi.IsLiteral && !fi.IsInitOnly).ToList();
        }

        /// <summary>
        /// Switch on a string matches case-sensitively, so a key differing only in case, an unknown
        /// key, an empty key or null all fall into the default branch and get the standard
        /// branding. Branches differ in which properties they assign; any property a branch skips
        /// keeps its previous value, which is null on first construction.
        /// </summary>
        private void InitCustomKeyRes()
        {
            Log.Info("Current custom key:" + VersionUtil.CustomerizedKey);
            switch (VersionUtil.CustomerizedKey)
            {
                case "chongqingmobile":
                    BusinessName = Res.GetString("CUSTOM_YSX_TITLE");
                    LoginLogo = Res.GetBitmapImage("imgYSXLogoBig");
                    MainSmallLogo = Res.GetBitmapImage("imgYSXLogoSmall");
                    break;
                case "vmeeting":
                    BusinessName = Res.GetString("CUSTOM_VMEETING_TITLE");
                    LoginLogo = Res.GetBitmapImage("imgVmeetingLogoBig");
                    MainSmallLogo = Res.GetBitmapImage("imgVmeetingLogoSmall");
                    Copyright = Res.GetString("CUSTOM_VMEETING_COPY_RIGHT");
                    break;
                case "rflink":
                    BusinessName = Res.GetString("CUSTOM_RFLINK_TITLE");
                    LoginLogo = Res.GetBitmapImage("imgRFLinkLogoBig");
                    MainSmallLogo = Res.GetBitmapImage("imgRFLinkLogoSmall");
                    ServiceProtocolName = Res.GetString("CUSTOM_RFLINK_PROTOCOL");
                    Copyright = Res.GetString("CUSTOM_RFLINK_COPY_RIGHT");
                    break;
                case "caslink":
                    BusinessName = Res.GetString("CUSTOM_CASLINK_TITLE");
                    LoginLogo = Res.GetBitmapImage("imgCASLinkLogoBig");
                    MainSmallLogo = Res.GetBitmapImage("imgCASLinkLogoSmall");
                    Copyright = Res.GetString("CUSTOM_CASLINK_COPY_RIGHT");
                    break;
                case "rongexpress":
                    BusinessName = Res.GetString("CUSTOM_RONGYUNTONG_TITILE");
                    LoginLogo = Res.GetBitmapImage("imgRYTLinkLogoBig");
                    MainSmallLogo = Res.GetBitmapImage("imgRYTLinkLogoSmall");
                    Copyright = Res.GetString("CUSTOM_RONGYUNTONG_COPYRIGHT");
                    break;
                case "zylink":
                    BusinessName = Res.GetString("custom_ChinaMobileOnline_titile");
                    LoginLogo = Res.GetBitmapImage("imgCmoLinkLogoBusiness");
                    SplashLogo = Res.GetBitmapImage("imgCmoLinkLogoSplash");
                    MainSmallLogo = Res.GetBitmapImage("imgCmoLinkLogoSmall");
                    Copyright = Res.GetString("custom_ChinaMobileOnline_copyright");
                    break;
                case "Chinafire":
                    BusinessName = Res.GetString("custom_ChinaFire_hlj_titile");
                    LoginLogo = Res.GetBitmapImage("imgChinaFireBusinesslogo");
                    SplashLogo = Res.GetBitmapImage("imgChinaFireSplashLogo");
                    MainSmallLogo = Res.GetBitmapImage("imgChinaFireTitlelogo");
                    break;
                case "ndrc":
                    BusinessName = Res.GetString("custom_ndrc");
                    LoginLogo = Res.GetBitmapImage("imgndrcBusinesslogo");
                    SplashLogo = Res.GetBitmapImage("imgndrcSplashLogo");
                    MainSmallLogo = Res.GetBitmapImage("imgndrcTitlelogo");
                    Copyright = Res.GetString("custom_ndrc_copyright");
                    break;

                case "ouc":
                    BusinessName = Res.GetString("custom_ouc");
                    LoginLogo = Res.GetBitmapImage("imgoucloginlogo");
                    SplashLogo = Res.GetBitmapImage("imgoucSplashLogo");
                    MainSmallLogo = Res.GetBitmapImage("imgoucTitlelogo");
                    Copyright = Res.GetString("custom_ouc_copyright");
                    break;

                default:
                    BusinessName = Res.GetString("UserWindowTitle");
                    LoginLogo = Res.GetBitmapImage("imgLoginLogo");
                    SplashLogo = Res.GetBitmapImage("imgLoginLogoSplash");
                    MainSmallLogo = Res.GetBitmapImage("imgTitleLogo");
                    ServiceProtocolName = Res.GetString("torreraProtol");
                    Copyright = Res.GetString("copyRight");
                    break;
            }
        }

        public string GetDisplayVersion() { return VersionUtil.GetDisplayVersion(); }

        /// <summary>
        /// Hidden for two specific custom keys; every other key, including the standard build,
        /// shows the server setting menu.
        /// </summary>
        private static Visibility GetLoginMenuSetServerVisible()
        {
            if ("zylink".Equals(VersionUtil.CustomerizedKey) || "ndrc".Equals(VersionUtil.CustomerizedKey))
            {
                return System.Windows.Visibility.Collapsed;
            }

            return BoolToVisibility(true);
        }

        /// <summary>
        /// Uses the same two keys as the server menu, so proxy and server settings are shown or
        /// hidden together.
        /// </summary>
        private static Visibility GetLoginMenuSetProxyVisible()
        {
            if ("zylink".Equals(VersionUtil.CustomerizedKey)  || "ndrc".Equals(VersionUtil.CustomerizedKey))
            {
                return System.Windows.Visibility.Collapsed;
            }

            return BoolToVisibility(true);
        }

        /// <summary>
        /// Registration is visible only in the standard build. Every custom key gets Collapsed,
        /// whether it is listed in the switch or falls through to BoolToVisibility(false).
        /// </summary>
        private static Visibility GetRegisterVisible()
        {
            if (!IsCustomApp())
                return System.Windows.Visibility.Visible;

            switch (VersionUtil.CustomerizedKey)
            {
                case "rflink":
                case "rongexpress":
                case "zylink":
                case "Chinafire":
                case "ndrc":
                case "ouc":
                    return System.Windows.Visibility.Collapsed;
            }
            return BoolToVisibility(false);
        }

        private Visibility GetCopyrightVisible()
        {
            if ("Chinafire".Equals(VersionUtil.CustomerizedKey) || "rongexpress".Equals(VersionUtil.CustomerizedKey))
            {
                return System.Windows.Visibility.Collapsed;
            }
            return BoolToVisibility(true);
        }

        /// <summary>
        /// Update checks are hidden for four custom keys and shown for every other build.
        /// </summary>
        private static Visibility GetCheckUpdateVisible()
        {
            switch (VersionUtil.CustomerizedKey)
            {
                case "zylink":
                case "Chinafire":
                case "ndrc":
                case "ouc":
                    return System.Windows.Visibility.Collapsed;
            }
            return BoolToVisibility(true);
        }

        /// <summary>
        /// One custom key gets its own service agreement URL; every other key, including the
        /// standard build, uses the default agreement URL.
        /// </summary>
        private static string GetServiceProtocolUrl()
        {
            return VersionUtil.CustomerizedKey.Equals("vmeeting") ? ServiceProtocolVmeeting : ServiceProtocolUrlTorrera;
        }

        private static string GetPrivacyPolicyUrl()
        {
            return PrivacyPolicyUrlTorrera;
        }

        /// <summary>
        /// Live features are turned off for three custom keys and on otherwise; the result is
        /// stored in IsShowLive.
        /// </summary>
        private static bool IsLiveShow()
        {
            if ("rongexpress".Equals(VersionUtil.CustomerizedKey) || "zylink".Equals(VersionUtil.CustomerizedKey)  || "ndrc".Equals(VersionUtil.CustomerizedKey))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Scheduling is off for the same two keys that hide the server and proxy menus.
        /// </summary>
        private static bool IsScheduleMeetingShow()
        {
            if ("zylink".Equals(VersionUtil.CustomerizedKey) || "ndrc".Equals(VersionUtil.CustomerizedKey))
            {
                return false;
            }
            return true;
        }

        private static Visibility GetFeedbackServiceInfoVisible()
        {
            if ("zylink".Equals(VersionUtil.CustomerizedKey) || "Chinafire".Equals(VersionUtil.CustomerizedKey) || "ndrc".Equals(VersionUtil.CustomerizedKey) || "ouc".Equals(VersionUtil.CustomerizedKey))
            {
                return System.Windows.Visibility.Collapsed;
            }
            return BoolToVisibility(false);
        }

        /// <summary>
        /// Email info is hidden for three custom keys and shown for every other build.
        /// </summary>
        private static Visibility GetEmailInfoVisible()
        {
            if ("rongexpress".Equals(VersionUtil.CustomerizedKey) || "ndrc".Equals(VersionUtil.CustomerizedKey) || "ouc".Equals(VersionUtil.CustomerizedKey))
            {
                return System.Windows.Visibility.Collapsed;
            }
            return BoolToVisibility(true);
        }

        private static Visibility GetEmailOperateVisible()
        {
            return BoolToVisibility(false);
        }

        private static Visibility GetVerifyEmailVisible()
        {
            if ("zylink".Equals(VersionUtil.CustomerizedKey) || "Chinafire".Equals(VersionUtil.CustomerizedKey) || "ndrc".Equals(VersionUtil.CustomerizedKey) || "ouc".Equals(VersionUtil.CustomerizedKey))
            {
                return System.Windows.Visibility.Collapsed;
            }
            return BoolToVisibility(false);
        }

        /// <summary>
        /// Four custom keys point to their own download site; unknown keys and the standard build
        /// use DownloadUrlTorrera.
        /// </summary>
        private static string GetDownloadUrl()
        {
            switch (VersionUtil.CustomerizedKey)
            {
                case "vmeeting":
                    return DownloadWebsiteVmeeting;
                case "caslink":
                    return DownloadWebsiteCAS;
                case "rongexpress":
                    return DownloadWebsiteRYT;
                case "rflink":
                    return DownloadWebsiteRF;
                default:
                    return DownloadUrlTorrera;
            }
        }

        private static Visibility GetMeetingInviteUrlVisible()
        {
            if ("zylink".Equals(VersionUtil.CustomerizedKey) || "Chinafire".Equals(VersionUtil.CustomerizedKey) || "ndrc".Equals(VersionUtil.CustomerizedKey))
            {
                return System.Windows.Visibility.Collapsed;
            }
            return BoolToVisibility(false);
        }

        /// <summary>
        /// The ?? binds tighter than ?:, so the test is (enableApplySpeak ?? false); a missing
        /// enterprise config therefore gives Collapsed.
        /// </summary>
        public static System.Windows.Visibility GetApplySpeakVisible()
        {
            return AppUIState.getIntance().EnterpriseConfig?.enableApplySpeak ?? false
                ? Visibility.Visible
                : Visibility.Collapsed;
        }

        /// <summary>
        /// Requires a non-custom build whose user did not assign a domain and whose server address
        /// equals ServerManager's business host. If AddressInfo is null, the == false comparison
        /// fails, so the result is false.
        /// </summary>
        public static bool IsShowService188()
        {
            var isNotOem = AppUIState.getIntance().AddressInfo?.isUserAssignDomain == false && !IsCustomApp() &&
                           AppUIState.getIntance().AddressInfo?.mServerAddress == ServerManager.GetManager().GetBusinessHost();

            if (!isNotOem)
            {
                return false;
            }

            // Only an explicit "false" in any letter case hides it. Example: "False" lowers to
            // "false" and equals bool.FalseString lowered, giving false; null config, null value,
            // "true" or any other text gives true.
            return AppUIState.getIntance().EopCustomizedConfig?.showService188?.ToLower() != bool.FalseString.ToLower();
        }

        /// <summary>
        /// The first-use guide appears only before login and only when the Service188 test passes.
        /// </summary>
        public static bool IsShowFirstUseGuide()
        {
            return (!AppUIState.getIntance().IsUserLogined && IsShowService188());
        }

        /// <summary>
        /// Same non-OEM test as the first half of IsShowService188, without the enterprise
        /// override, so a server-side "false" does not affect this result.
        /// </summary>
        public static bool IsShowService288()
        {
            var isNotOem = AppUIState.getIntance().AddressInfo?.isUserAssignDomain == false && !IsCustomApp() &&
                           AppUIState.getIntance().AddressInfo?.mServerAddress == ServerManager.GetManager().GetBusinessHost();
            return isNotOem;
        }

        public static Visibility GetInviteMeetingShareVisible()
        {
            if ("zylink".Equals(VersionUtil.CustomerizedKey) || "Chinafire".Equals(VersionUtil.CustomerizedKey) || "ndrc".Equals(VersionUtil.CustomerizedKey))
            {
                return Visibility.Collapsed;
            }

            return Visibility.Collapsed;
        }

        public static Visibility GetWxShareVisible()
        {
            return IsHideWxShare() ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// The == true comparison turns a null config or null list into false, so a missing setting
        /// shows the share option.
        /// </summary>
        public static bool IsHideWxShare()
        {
            // ShareTypeWechat is the code looked up in the hide list.
            return AppUIState.getIntance().EopCustomizedConfig?.hideInviteTypeConfig?.Contains(ShareTypeWechat) == true;
        }

        /// <summary>
        /// True only when AppUtils.s_IsPub is set and the address is known to be in the default
        /// partition; a null AddressInfo gives false.
        /// </summary>
        public static bool IsInviteTextPhoneJoinMeetingShow()
        {
            return AppUtils.s_IsPub && AppUIState.getIntance().AddressInfo?.isInDefaultPartition == true;
        }

        #region 私有方法

        /// <summary>
        /// Maps false to Collapsed rather than Hidden, so hidden elements also give up their layout
        /// space.
        /// </summary>
        private static Visibility BoolToVisibility(bool isShow)
        {
            return isShow ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
        }
        #endregion
    }
}
