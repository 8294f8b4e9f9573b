/*
 * Starts and stops the client as a single-instance WPF application. OnStartup installs a native
 * crash handler, makes sure the log directory exists, loads the language resources and then takes
 * a named mutex. The first instance creates the NemoService, turns a command-line scheme URL into
 * login or join state on the AppUIState singleton, and starts the named pipe, TCP socket and UI
 * state. A later launch instead brings the running instance's window forward, forwards its URL or
 * a double-click notice over the named pipe, and exits. IsTokenLogin extracts token-login
 * parameters from a URL and, when they are valid, pushes them into the service and AppUIState;
 * OnExit releases the services started at launch.
 */
using log4net;
using NemoClient.Common;
using NemoClient.View.Utils;
using NemoClient.ViewModel;
using VellaLix.Service;
using VellaLix.Service.RestAPI;
using VellaLix.Service.Types;
using VellaLix.Utils;
using VellaLix.Utils.Common;
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Text;
using System.Threading;
using System.Windows;
using System.Collections.Specialized;
using UICommons.Base;
using GalaSoft.MvvmLight.Threading;
namespace NemoClient
{
    public partial class App : Application
    {
        /// <summary>
        /// Substring looked for with IndexOf in the first command-line argument; any argument
        /// containing it is treated as a scheme call, and a second instance forwards only such
        /// arguments over the named pipe.
        /// </summary>
        private const string ANONYMOUS_KEYWORD = "torrera";
        /// <summary>
        /// Named mutex created in OnStartup with initial ownership; it is kept as a field so the
        /// first instance holds a reference to it for its whole lifetime, and later launches detect
        /// it.
        /// </summary>
        private Mutex mutex;

        private static readonly ILog log = LogManager.GetLogger(typeof(App).Name);

        /// <summary>
        /// Native crash handler imported with the C calling convention and UTF-16 strings;
        /// OnStartup calls it first, passing the log directory and false for removeAeDebugger.
        /// </summary>
        [DllImport("WinXYSDK.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        static extern void setup_crash_handler(string appPath, Boolean removeAeDebugger);

        /// <summary>
        /// Teardown follows the first-instance setup in OnStartup: pipe and socket listeners, tray
        /// icon and expiry hint, browser proxy, then the service, before the base WPF exit
        /// handling.
        /// </summary>
        protected override void OnExit(ExitEventArgs e)
        {
            AppNamedPipes.GetInstance().UnInit();
            TcpSocket.GetInstance().UnInit();
            AppUIState.getIntance().NotifyIconDelete();
            AppUIState.getIntance().UpdatePwdWillExpireHintForExit();

            NemoClient.View.Utils.AppUtils.ClearWebbrowserProxy();
            
            // The factory result is used with ?. so exit still completes when no service was
            // created.
            NemoService nemoService = NemoServiceFactory.getNemoService();
            nemoService?.shutdown();
            base.OnExit(e);
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            // The crash handler is registered with the log directory before CheckLogPath makes
            // sure that directory exists, and the language resources are loaded before any window
            // is created.
            string logpath = AppPathUtils.GetLogDir();
            setup_crash_handler(logpath, false);
            CheckLogPath(logpath);
            SetLanguageDictionary();
            // The handler only logs; the process still terminates after an unhandled exception.
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
            // MvvmLight's DispatcherHelper captures the dispatcher of the calling thread, so it
            // has to run here on the UI thread before anything marshals work through it.
            DispatcherHelper.Initialize();
            DataManager.GetInstance().BusinessName = AppUIManager.GetManager().BusinessName;
            // Fixed build tag, only written to the startup log line together with the software
            // version.
            String verStr = "prd";
            ServerManager.GetManager().Init(true);
            log.Info($"OnStartup version is {verStr} {VersionUtil.getSoftwareVersion()}");

            string processName = Process.GetCurrentProcess().ProcessName;
            log.Info("process name " + processName);

            bool ret;
            // Private-cloud builds use a different mutex name, so each build kind is
            // single-instance on its own.
            string uniqueName = VersionUtil.IsPrivateCloudVersion() ? "com.evsalio.windows.app.mutext.private" : "com.evsalio.windows.app.mutext";
            // ret is true only when this call created the mutex, meaning no other process holds
            // one of that name; it decides between full startup and handing off to the running
            // instance.
            mutex = new Mutex(true, uniqueName, out ret);
            if (ret)
            {
                log.Info("This is a new session");
                
                string appPath = AppPathUtils.GetAppDataPath();
                AppUIManager.GetManager().InitFunConfig();
                // The service must exist before the scheme handling below, which reads the saved
                // login users and may configure the service through IsTokenLogin.
                NemoServiceFactory.createNemoService(AppUIState.getIntance(), appPath, false);
                if (e.Args.Length > 0)
                {
                    // Only the first argument is examined; the raw URL is stored on AppUIState
                    // before any branch so later code can read it.
                    var args = $"{e.Args[0]}";
                    // May be null when the service is missing; the auto-login check further down
                    // tests for a null or empty list.
                    var appUserInfoList = NemoServiceFactory.getNemoService()?.dbSyncGetLoginUserList();

                    AppUIState.getIntance().mSchemeCallURLStr = args;
                    log.Info("---anonymous call--- start Args: " + UrlForLog(args));
                    // Checked before the generic keyword branch because this prefix also contains
                    // the keyword; a URL matching it is handled only as a token login, never by
                    // the keyword branch.
                    if (args.IndexOf("torrera://wxworklocal") > -1)
                    {
                        if (IsTokenLogin(args))
                        {
                            AppUIState.getIntance().LinkTokenLoginStart(args);
                        }
                        else
                        {
                            log.Warn("param is not support token login");
                        }
                    } 
                    else if (args.IndexOf(ANONYMOUS_KEYWORD) > -1)
                    {
                        // Join links are tried as token logins first; IsTokenLogin also records
                        // its result in AppUIState.isTokenLogin and, when valid, passes the token
                        // to the service.
                        if (args.IndexOf("torrera://joinMeeting") > -1)
                        {
                            if (IsTokenLogin(args))
                            {
                                AppUIState.getIntance().LinkTokenLoginStart(args);
                            }
                            else
                            {
                                // The branches below read AppUIState.nvc and netSniffUserinfo;
                                // each needs the URL to be longer than the bare join prefix, so
                                // that prefix with nothing after it triggers none of them.
                                AppUIState.getIntance().SetLXSniffInfo(args);
                                if (args.Length > "torrera://joinMeeting".Length && AppUIState.getIntance().IsOnlineStartup)
                                {
                                    log.Info("$SchemeCall in online startup");
                                    AppUIState.getIntance().IsOnlineStartup = false;
                                    // Returns early, so on this path the named pipe, TCP socket
                                    // and AppUIState.init calls at the end of the first-instance
                                    // block are not reached.
                                    AppUIState.getIntance().SchemeCall(args, true, false);
                                    return;
                                }
                                else if (
                                    args.Length > "torrera://joinMeeting".Length &&
                                    ! string.IsNullOrEmpty(AppUIState.getIntance().nvc.Get("username")) &&
                                    ! string.IsNullOrEmpty(AppUIState.getIntance().nvc.Get("userpwd"))
                                    )
                                {
                                    // Credential branch: when nvc holds both username and userpwd,
                                    // a stored sniff result, if present, is applied as the login
                                    // result before the join is requested.
                                    AppUIState.getIntance().isLxLogin = true;
                                    if(AppUIState.getIntance().netSniffUserinfo != null)
                                    {
                                        log.Info($"LX login info:{JsonUtil.toJson(AppUIState.getIntance().netSniffUserinfo)}");
                                        AppUIState.getIntance().onLoginUserResult(AppUIState.getIntance().netSniffUserinfo);
                                        AppUIState.getIntance().SchemeCall(args, true, false);
                                        AppUIState.getIntance().IsSchemeCallAutoLogin = true;
                                    }                              
                                } 
                                else if (args.Length > "torrera://joinMeeting".Length && 
                                    (!string.IsNullOrEmpty(AppUIState.getIntance().nvc.Get("loginToken")) && 
                                    !string.IsNullOrEmpty(AppUIState.getIntance().nvc.Get("loginPath"))))
                                {
                                    // Token branch: loginToken and loginPath in nvc mark the
                                    // session as an anonymous token login and request the join
                                    // with the last SchemeCall flag set to true.
                                    log.Info("LX login verify token");
                                    AppUIState.getIntance().isLxLogin = true;
                                    AppUIState.getIntance().mAnonymousLogin = true;
                                    AppUIState.getIntance().SchemeCall(args, true, true);
                                }
                                else if (args.Length > "torrera://joinMeeting".Length)
                                {
                                    // && binds tighter than ||, so auto-login applies when the
                                    // first saved user has accountType 1, or has a non-empty
                                    // password and userID with storePassword set; e.g. accountType
                                    // 0 with password and userID but storePassword false falls
                                    // through to the direct SchemeCall.
                                    if(
                                        appUserInfoList != null &&
                                        appUserInfoList.Count > 0 &&
                                        (appUserInfoList[0].accountType == 1 || (!string.IsNullOrEmpty(appUserInfoList[0].password) && !string.IsNullOrEmpty(appUserInfoList[0].userID)) && appUserInfoList[0].storePassword)
                                    ) {
                                        log.Info($"Scheme call IsSchemeCallAutoLogin");
                                        // Only flags auto-login; no join is requested in this
                                        // branch.
                                        AppUIState.getIntance().IsSchemeCallAutoLogin = true;
                                    }
                                    else
                                    {
                                        log.Info($"Scheme call CallScheme:{UrlForLog(args)}");
                                        AppUIState.getIntance().SchemeCall(args, true, true);
                                    }
                                }
                            }
                        }
                        else if (args.Contains("torrera://OutlookAddin"))
                        {
                            log.Info($"start by OutlookAddin");
                            // Outlook add-in launches only set a flag; no join is requested at
                            // startup.
                            AppUIState.getIntance().IsOutlookAddin = true;
                        }
                        else
                        {
                            // Any other URL containing the keyword, private-scheme join links
                            // included, is stored whole as an anonymous login request.
                            AppUIState.getIntance().mAnonymousLogin = true;
                            AppUIState.getIntance().mAnonFulllStr = args;
                        }
                    }

                    // Tested separately from the branches above, so a private-scheme join link is
                    // both stored as an anonymous request (it contains the keyword but neither
                    // public prefix) and handled here.
                    if (args.IndexOf("torrera-private://joinMeeting") > -1)
                    {
                        // Same online-startup shortcut as for the public join link, with the same
                        // early return that skips the initialisation below.
                        if (args.Length > "torrera-private://joinMeeting".Length && AppUIState.getIntance().IsOnlineStartup)
                        {
                            AppUIState.getIntance().IsOnlineStartup = false;
                            AppUIState.getIntance().SchemeCall(args, true, false);
                            return;
                        }
                        else if (!args.Equals("torrera-private://joinMeeting"))
                        {
                            // Reached for any longer private link when not in online startup; the
                            // bare private prefix alone is ignored.
                            AppUIState.getIntance().SchemeCall(args, true, true);
                        }
                    }
                }

                // Pipe and socket listeners start after the scheme URL has been recorded, and
                // AppUIState.init runs last.
                AppNamedPipes.GetInstance().Init();
                TcpSocket.GetInstance().Init();
                AppUIState.getIntance().init();
            }
            else
            {
                // Second instance: the first other process with the same name has its main window
                // brought forward and shown, then the loop stops.
                Process current = Process.GetCurrentProcess();
                var otherApp = Process.GetProcessesByName(current.ProcessName);
                foreach (Process process in otherApp)
                {
                    if (process.Id != current.Id)
                    {
                        Win32.SetForegroundWindow(process.MainWindowHandle);
                        NativeMethods.ShowMainWindow(process.MainWindowHandle);
                        break;
                    }
                }

                if (e.Args.Length > 0)
                {
                    var args = $"{e.Args[0]}";
                    log.Info("---anonymous call--- Args: " + UrlForLog(args));
                    // Only arguments containing the keyword are forwarded; others are logged and
                    // dropped.
                    if (args.IndexOf(ANONYMOUS_KEYWORD) > -1)
                    {
                        AppNamedPipes.GetInstance().SendData($"{args}");
                    }
                }
                else
                {
                    log.Info("---named pipe--- send double click icon event ");
                    // With no arguments the running instance is told the user launched the app
                    // again.
                    AppNamedPipes.GetInstance().SendData("DOUBLE_CLICK_ICON");
                }

                // Waits one second, then ends this process with exit code 1 without finishing WPF
                // startup.
                Thread.Sleep(1000);
                System.Environment.Exit(1);
            }
        }

        private static string UrlForLog(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return url;
            }
            int queryIndex = url.IndexOf('?');
            return queryIndex < 0 ? url : url.Substring(0, queryIndex);
        }

        /// <summary>
        /// Collects loginType, loginPath, loginToken, number, accessServer and withMcuDetect from
        /// the query of a join link or from the Base64 JSON "param" value of the other prefix, then
        /// judges validity; a URL with neither prefix leaves every value empty and returns false.
        /// </summary>
        public static bool IsTokenLogin(string url)
        {
            string decodedurl;
            NameValueCollection nvc = AppUtils.ParseUrl(url, out decodedurl);

            var loginType = "";
            var loginToken = "";
            var loginPath = "";
            var number = "";
            var accessServer = "";
            var withMcuDetect = false;

            if (url.StartsWith("torrera://joinMeeting"))
            {
                loginType = nvc.Get("loginType");
                loginPath = nvc.Get("loginPath");
                loginToken = nvc.Get("loginToken");
                number = nvc.Get("number");
                accessServer = nvc.Get("accessServer");
                try
                {
                    // bool.Parse throws on a missing or non-boolean value; the exception is logged
                    // and withMcuDetect stays false.
                    withMcuDetect = bool.Parse(nvc.Get("withMcuDetect"));
                }
                catch (Exception ex)
                {
                    log.Error($"IsTokenLogin, e:{ex.Message}");
                }
            }

            if (url.StartsWith("torrera://wxworklocal"))
            {
                LinkTokenLogin t = null;
                try
                {
                    // A missing, non-Base64 or non-JSON param is logged and leaves t null, so
                    // every value stays empty and the result is false.
                    var paramStr = Encoding.UTF8.GetString(Convert.FromBase64String(nvc.Get("param")));
                    t = JsonUtil.toObject<LinkTokenLogin>(paramStr);
                }
                catch (Exception ex)
                {
                    log.Error($"IsTokenLogin, e:{ex.Message}");
                }
                if (t != null)
                {
                    loginToken = t.loginToken;
                    loginPath = t.loginPath;
                    loginType = t.loginType;
                    accessServer = t.accessServer;
                    withMcuDetect = t.withMcuDetect;
                }
            }
            
            // Valid needs a non-empty token and path, loginType exactly "login" and no meeting
            // number; e.g. loginType=login&loginPath=p&loginToken=t passes, adding number=123
            // fails. The other prefix never sets number, so there only the first three checks
            // matter.
            var valid = !string.IsNullOrEmpty(loginToken) && !string.IsNullOrEmpty(loginPath) && !string.IsNullOrEmpty(loginType) && loginType == "login" && string.IsNullOrEmpty(number);

            // Written even when false, so a failed check clears an earlier token-login flag.
            AppUIState.getIntance().isTokenLogin = valid;
            log.Info(string.Format("IsTokenLogin: {0}, url:{1}", valid, LogUtil.Base64Log(url)));
            if (valid) {
                NemoServiceFactory.getNemoService()?.SetLoginPath(loginPath, loginToken, withMcuDetect);
                // An access server in the link replaces both the connect and display address,
                // creating AddressInfo if absent, and is applied to the service and saved to its
                // database.
                if (!string.IsNullOrEmpty(accessServer))
                {
                    if (AppUIState.getIntance().AddressInfo == null)
                    {
                        AppUIState.getIntance().AddressInfo = new DBAddressInfo();
                    }
                    AppUIState.getIntance().AddressInfo.mServerAddress = accessServer;
                    AppUIState.getIntance().AddressInfo.mDisplayAddress = accessServer;
                    NemoServiceFactory.getNemoService()?.setServerAddress(AppUIState.getIntance().AddressInfo);
                    NemoServiceFactory.getNemoService()?.dbUpdateServerAddress(AppUIState.getIntance().AddressInfo);
                    log.Info($"LinkTokenLoginStart set server address: {LogUtil.Base64Log(JsonUtil.toJson(AppUIState.getIntance().AddressInfo))}");
                }

                // An existing LinkTokenLoginParam is updated in place rather than replaced, so
                // holders of that object see the new values.
                if (AppUIState.getIntance().LinkTokenLoginParam == null)
                {
                    AppUIState.getIntance().LinkTokenLoginParam = new LinkTokenLogin
                    {
                        loginType = loginType,
                        loginPath = loginPath,
                        loginToken = loginToken,
                        accessServer = accessServer,
                        withMcuDetect = withMcuDetect
                    };
                }
                else
                {
                    AppUIState.getIntance().LinkTokenLoginParam.loginType = loginType;
                    AppUIState.getIntance().LinkTokenLoginParam.loginPath = loginPath;
                    AppUIState.getIntance().LinkTokenLoginParam.loginToken = loginToken;
                    AppUIState.getIntance().LinkTokenLoginParam.accessServer = accessServer;
                    AppUIState.getIntance().LinkTokenLoginParam.withMcuDetect = withMcuDetect;
                }
            }
            return valid;
        }

        void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            log.Error("app crash " + e.ExceptionObject.ToString());
        }

        /// <summary>
        /// Chooses the UI language from a registry value under the current user's Classes key;
        /// builds with certain VersionUtil.CustomerizedKey values read it from their own subkey
        /// instead.
        /// </summary>
        private void SetLanguageDictionary()
        {
            ResourceDictionary language_dict = AppUIState.getIntance().mLanguageDict;
            ResourceDictionary country_code = AppUIState.getIntance().mCountryCode;
            ResourceDictionary app_basic_dict = AppUIState.getIntance().mAppBasicDict;
            var language = UICommons.Base.Utils.ReadRegedit(Microsoft.Win32.Registry.CurrentUser, @"SOFTWARE\Classes\torrera", "Language");
            if (VersionUtil.CustomerizedKey.Equals("zylink"))
            {
                language = UICommons.Base.Utils.ReadRegedit(Microsoft.Win32.Registry.CurrentUser, @"SOFTWARE\Classes\OLvideo", "Language");
            }
            else if (VersionUtil.CustomerizedKey.Equals("Welratix"))
            {
                language = UICommons.Base.Utils.ReadRegedit(Microsoft.Win32.Registry.CurrentUser, @"SOFTWARE\Classes\WelraTixClient", "Language");
            }
            else if (VersionUtil.CustomerizedKey.Equals("melmerix"))
            {
                language = UICommons.Base.Utils.ReadRegedit(Microsoft.Win32.Registry.CurrentUser, @"SOFTWARE\Classes\melmerix", "Language");
            }
            else if (VersionUtil.CustomerizedKey.Equals("ouc"))
            {
                language = UICommons.Base.Utils.ReadRegedit(Microsoft.Win32.Registry.CurrentUser, @"SOFTWARE\Classes\ouc", "Language");
            }

            // "zh-CN", "zh-Hans" and "1" select CN, "0" selects EN, "2" selects TW; a missing or
            // unknown value falls back to CN. Each case sets the resource URIs plus the language
            // code and H5 locale strings.
            switch(language)
            {
                case "zh-CN":
                case "zh-Hans":
                case "1":
                    language_dict.Source = LanguageUtil.GetDefaultStringUri("CN");
                    country_code.Source = LanguageUtil.GetCountryCodeUri("CN");
                    app_basic_dict.Source = LanguageUtil.GetAppBasicUri("CN");
                    AppUtils.slanguage = "CN";
                    AppUtils.sH5Locale = "zh-CN";
                    break;
                case "0":
                    language_dict.Source = LanguageUtil.GetDefaultStringUri("EN");
                    country_code.Source = LanguageUtil.GetCountryCodeUri("EN");
                    app_basic_dict.Source = LanguageUtil.GetAppBasicUri("EN");
                    AppUtils.slanguage = "EN";
                    AppUtils.sH5Locale = "en-US";
                    break;
                case "2":
                    language_dict.Source = LanguageUtil.GetDefaultStringUri("TW");
                    country_code.Source = LanguageUtil.GetCountryCodeUri("TW");
                    app_basic_dict.Source = LanguageUtil.GetAppBasicUri("TW");
                    AppUtils.slanguage = "TW";
                    AppUtils.sH5Locale = "zh-TW";
                    break;
                default:
                    language_dict.Source = LanguageUtil.GetDefaultStringUri("CN");
                    country_code.Source = LanguageUtil.GetCountryCodeUri("CN");
                    app_basic_dict.Source = LanguageUtil.GetAppBasicUri("CN");
                    AppUtils.slanguage = "CN";
                    AppUtils.sH5Locale = "zh-CN";
                    break;
            }
            // Merged into the application resources so XAML lookups find the strings; view-model
            // data is then refreshed for the chosen language.
            Resources.MergedDictionaries.Add(language_dict);
            Resources.MergedDictionaries.Add(country_code);
            AppUIState.getIntance().UpdataViewModelData(AppUtils.slanguage);
            
        }

        /// <summary>
        /// If a file sits at the log path it is deleted so the directory can be created; an
        /// existing directory is left alone.
        /// </summary>
        static private void CheckLogPath(string logpath)
        {
            if (!Directory.Exists(logpath))
            {
                if (File.Exists(logpath))
                {
                    File.Delete(logpath);
                }
                Directory.CreateDirectory(logpath);
            }
        }
    }
}
