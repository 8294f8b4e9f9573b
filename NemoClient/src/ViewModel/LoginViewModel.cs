/*
 * Backs the login window as a WPF view model. It holds the bound fields for the password,
 * verification-code, two-step, QR-code, third-platform, enterprise-domain and registration flows,
 * and turns user actions into requests on the object returned by
 * NemoServiceFactory.getNemoService(). Results come back through public callbacks such as
 * onLoginResult, onGetLoginUserListResult, onLoginQRinfoResult and onEnterpriseDomainResponse,
 * which update LoginState, the error texts and the saved-user list. RealLoginMode decides which
 * set of fields a login reads, so it must be set before LoginExecute or the verify-code command
 * runs. The saved-user list lives in UsersInfo, newest first, and changes to it are written back
 * through the service's db methods, with passwords passed through PasswordProtection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Configuration;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using log4net;
using NemoClient.View;
using NemoClient.View.Utils;
using VellaLix.Module.RestAPI;
using VellaLix.Service;
using VellaLix.Service.Types;
using VellaLix.Utils;
using VellaLix.Utils.Common;
using VellaLix.Utils.http;
using UICommons.Base;
using UICommons.Model;

namespace NemoClient.ViewModel
{
    /// <summary>
    /// Most string setters below ignore null and unchanged values, so assigning null never clears a
    /// field; assign string.Empty to clear one. Many setters also start other work, such as button
    /// checks, database writes or timers, so assigning a property is not always a plain store.
    /// </summary>
    public class LoginViewModel : ViewModelBase
    {
        /// <summary>
        /// Delay in milliseconds for a one-shot reset: 5000 ms after LoginState becomes
        /// E_LOGIN_FAIL_UNKNOWN, the state goes back to E_LOGIN_INIT unless another state change
        /// stops the timer first.
        /// </summary>
        private const int FAILURE_CLEAN_INTERVAL = 5000;
        private static ILog log = LogManager.GetLogger("LoginViewModel");
        /// <summary>
        /// onGetLoginUserListResult keeps the newest 32 stored users, which are positions 0 to 31
        /// after sorting by date, and deletes every later record from the database.
        /// </summary>
        private const int MAX_USER_HISTORY_COUNT = 32;

        /// <summary>
        /// Set by RegisterExecute to ForgotPassword or Register, according to IsForgotStat, just
        /// before a verification code is requested.
        /// </summary>
        public VerifyCodeSource RealVerifyCodeSource { get; set; }
        /// <summary>
        /// The two values ResetPwdSource takes. VerityCodeExecute sets the forgot value before it
        /// asks for a password change.
        /// </summary>
        public const int ResetPwdSourceForgot = 0;
        public const int ResetPwdSourcePwdPolicy = 1;

        public int ResetPwdSource { get; set; } = ResetPwdSourceForgot;

        private RelayCommand<MouseEventArgs> titleBar_MouseMove;
        public RelayCommand<MouseEventArgs> TitleBar_MouseMove
        {
            get
            {
                // Built once and cached. DragMove is called only while the left button is held,
                // because WPF's Window.DragMove throws when the left button is not pressed.
                return titleBar_MouseMove ?? (titleBar_MouseMove = new RelayCommand<MouseEventArgs>((e) =>
                {
                    if (MouseButtonState.Pressed == e.LeftButton)
                    {
                        ((Window)(AppUIState.getIntance().LoginWindow)).DragMove();
                    }
                }));
            }
        }
        /// <summary>
        /// Static, so every instance shares one QR-status polling timer. onLoginQRinfoResult
        /// creates and starts it, OnRestQRloginSuccessful stops it, and InitLogin stops it and
        /// drops it so that a fresh one is built next time.
        /// </summary>
        private static System.Windows.Threading.DispatcherTimer timer;

        #region Regex

        /// <summary>
        /// Matches a run of digits that does not start with zero. "1380" matches, while "0138",
        /// "abc" and "+1-5" do not. The UserName setter copies matching values into
        /// TwoStepVerifyPhone.
        /// </summary>
        Regex NumbeRegex = new Regex(@"^[1-9][0-9]*$");
        /// <summary>
        /// Splits a stored user ID of the form prefix-number. For "+44-700", group 1 is "+44" and
        /// group 2 is "700". Spaces around the whole value are allowed, but none are allowed inside
        /// it.
        /// </summary>
        Regex userNameRex = new Regex(@"^\s*(\+\d+)\-(\d+)\s*$");

        #endregion Regex

        #region Properties

        /// <summary>
        /// Starts false. StartResendTimer keeps it false during the countdown, and
        /// ReGetVerificationCodeTimerEvent sets it true when the countdown ends.
        /// </summary>
        private bool mResendVerificationCodeBtnEnable;

        private string validCodeText = string.Empty;
        private string userName = string.Empty;
        private string password = string.Empty;
        private bool storePassword = false;
        private bool autoLogin = false;

        private ObservableCollection<UserLoginInfo> usersInfo = new ObservableCollection<UserLoginInfo>();
        private UserLoginInfo currentUsersInfo = new UserLoginInfo();

        /// <summary>
        /// Starts at E_LOGIN_INIT. The LoginState setter is the only place the failure-reset timer
        /// is armed or stopped.
        /// </summary>
        private ELoginState mLoginState = ELoginState.E_LOGIN_INIT;
        private string mLoginErrorText = string.Empty;
        /// <summary>
        /// Null whenever no reset is pending. A non-null value blocks startFailureStartTimer from
        /// arming a second timer.
        /// </summary>
        private Timer failureCleanTimer = null;

        /// <summary>
        /// Field initializers run before this body, and one of them fills mAnonymousName through
        /// getDisplayName. InitCountryCodeList runs first so that the pickers and
        /// TwoStepVerifyCountryCode hold entries before any later TwoStepVerifyPhone or
        /// AnonymousPhone assignment reads their Code.
        /// </summary>
        public LoginViewModel()
        {
            InitCountryCodeList();
            LoginBackgroungimage = Res.GetBitmapImage("imgLoginBackgroud");
            // AppUtils.s_IsPub selects one of two fixed margins: a top offset of 52 when set and
            // 42 otherwise.
            mAnoBtnMargin = AppUtils.s_IsPub ? mPubBtnMargin : mPriBtnMargin;
            LoginLogo = AppUIManager.GetManager().LoginLogo;
            VendorSeiviceAggment = AppUIManager.GetManager().ServiceProtocolName;
            SplashBusinessLogo = AppUIManager.GetManager().SplashLogo;
            MenuSetServerVisible = AppUIManager.GetManager().LoginMenuSetServerVisible;
            MenuSetProxyVisible = AppUIManager.GetManager().LoginMenuSetProxyVisible;
            RegisterAccountVisible = AppUIManager.GetManager().RegisterVisible;
            PhoneVerifyLoginVisible = AppUIManager.GetManager().PhoneVerifyLoginVisible;
            ForgotPwdVisible = AppUIManager.GetManager().LoginForgotPwdVisible;
            OtherLoginVisible = AppUIManager.GetManager().OtherLoginVisible;
            JoinMeetingVisible = AppUIManager.GetManager().LoginJoinMeetingVisible;
            // The divider shows only when both neighbours show. Two Visible values give Visible,
            // and two Collapsed values, or one of each, give Collapsed.
            if (OtherLoginVisible == JoinMeetingVisible && OtherLoginVisible == Visibility.Visible)
            {
                OtherLoginJoinMeetingDividerVisible = Visibility.Visible;
            }
            else
            {
                OtherLoginJoinMeetingDividerVisible = Visibility.Collapsed;
            }
            // In password enhancement mode the registration hint is reloaded from the
            // "inputPasswordEnhancementHint2" resource.
            if (VersionUtil.PasswordEnhancementMode)
            {
                mRegisterPasswordHint = Res.GetString("inputPasswordEnhancementHint2");
            }
        }

        /// <summary>
        /// A null assignment is ignored, so the image loaded by the field initializer stays in
        /// place until a non-null image arrives.
        /// </summary>
        public BitmapImage LoginLogo
        {
            get { return this.mloginLogo; }
            set
            {
                if ((null != value))
                {
                    this.mloginLogo = value;
                    RaisePropertyChanged("LoginLogo");
                }
            }
        }

        public BitmapImage SplashBusinessLogo
        {
            get { return this.splashLogo; }
            set
            {
                if ((null != value))
                {
                    this.splashLogo = value;
                    RaisePropertyChanged("SplashBusinessLogo");
                }
            }
        }

        private bool mIsAutoLogin;
        private Thickness mAnoBtnMargin;

        /// <summary>
        /// Like the logos, a null image is ignored and the previous background stays.
        /// </summary>
        public BitmapImage LoginBackgroungimage
        {
            get { return loginbackimage; }
            set
            {
                if (value != null)
                {
                    loginbackimage = value;
                    RaisePropertyChanged("LoginBackgroungimage");
                }
            }
        }

        public string VendorSeiviceAggment
        {
            get { return this.mVendorSeiviceAggment; }
            set
            {
                if (null != value)
                {
                    this.mVendorSeiviceAggment = value;
                    RaisePropertyChanged("VendorSeiviceAggment");
                }
            }
        }

        /// <summary>
        /// Picks at most one automatic login path for CurrentUsersInfo: token records, then
        /// account-password records with a stored password, then QR scan login. Returns true only
        /// when one of these paths was started. The password path also needs a non-empty stored
        /// password, and the scan path needs tickets.
        /// </summary>
        public Boolean triggerAutoLogin()
        {
            bool ret = false;
            // The pending auto-login action is cleared before anything else, so this runs at most
            // once per action that AppUIState recorded.
            AppUIState.getIntance().mActionAutoLogin = null;

            log.Info(string.Format("triggerAutoLogin----CurrentUsersInfo AutoLogin:{0}", CurrentUsersInfo.AutoLogin));
            // Token records always take this path and return true, even when TokenAutoLogin finds
            // no cached response and sends nothing.
            if (CurrentUsersInfo.AccountType == (int)AccountType.TOKEN)
            {
                ret = true;
                TokenAutoLogin();
            }
            else if (CurrentUsersInfo.AutoLogin && CurrentUsersInfo.StorePassword
                    && CurrentUsersInfo.Name.Length > 0 && !AppUIState.getIntance().mAnonymousLogin
                    && AppUIState.getIntance().LatestVersionUrl.Length <= 0
                    && !AppUIState.getIntance().IsSchemeCallAutoLogin
                    && !AppUIState.mIsLoginSuccessed)
            {
                // This point is reached only when the record has auto-login and a stored password,
                // a non-empty name, no anonymous login, an empty LatestVersionUrl, no scheme-call
                // auto login and no successful login so far, according to
                // AppUIState.mIsLoginSuccessed.
                log.Info(string.Format("auto login for user :{0},pwd Length:{1}",
                    LogUtil.Base64Log(CurrentUsersInfo.Name), CurrentUsersInfo?.Password?.Length));
                // An empty stored password sends nothing and leaves ret false, so the caller sees
                // that no login started.
                if (CurrentUsersInfo.Password.Length > 0)
                {
                    LoginExecute();
                    ret = true;
                    AppUIState.getIntance().UpdateCustomerConfig();
                }
            }
            else if (CurrentUsersInfo.AutoLogin)
            {
                // Records that have auto-login but fail the password-path checks fall through to
                // scan login. This assignment loads the stored QR config through the property
                // getter when it has not been read yet.
                if (QRscanloginConfig == null)
                {
                    QRscanloginConfig = JsonUtil.toObject(NemoServiceFactory.getNemoService()?.dbGetQRloginConfig(),
                        typeof(DBQRloginConfig)) as DBQRloginConfig;
                }
                // Scan login needs the loaded config to be in scan mode with auto-login on.
                // Missing tickets are logged, and ret stays false.
                if (qrAutoconfig != null && qrAutoconfig.isScanLoginMode && qrAutoconfig.autoLogin)
                {
                    log.Info("auto login for ScanLoginMode");
                    log.Info("auto scan login data:" + JsonUtil.toJson(qrAutoconfig.tickets));
                    if (qrAutoconfig.tickets != null)
                    {
                        NemoServiceFactory.getNemoService()?.RestCheckAutoScanLogin(qrAutoconfig.tickets);
                        ret = true;
                        AppUIState.getIntance().UpdateCustomerConfig();
                    }
                    else
                    {
                        log.Error("triggerAutoLogin：config.tickets is null");
                    }
                }
                else
                {
                    log.Error("triggerAutoLogin Error----QRscanloginConfig:" + JsonUtil.toJson(QRscanloginConfig));
                }
            }
            // True means a request went out through the token, password or scan path, or that the
            // token path was tried.
            return ret;
        }

        private static string mDisplayName = string.Empty;
        /// <summary>
        /// Static because it feeds the mAnonymousName field initializer. It falls back to the
        /// Windows user name when the proxy display name is null or empty.
        /// </summary>
        private static string getDisplayName()
        {
            mDisplayName = AppUIState.getIntance().ProxyInfo.displayName;
            return string.IsNullOrEmpty(mDisplayName) ? Environment.UserName : mDisplayName;
        }

        public string AnonymousNumber
        {
            get { return mAnonymousNumber; }
            set
            {
                this.mAnonymousNumber = value;
                RaisePropertyChanged("AnonymousNumber");
            }
        }

        /// <summary>
        /// Initialized once per instance from getDisplayName, so it reflects the proxy display name
        /// that exists at construction time.
        /// </summary>
        public String mAnonymousName = getDisplayName();
        public String mAnonymousNumber = string.Empty;

        public string AnonymousName
        {
            get { return mAnonymousName; }
            set
            {
                // Each accepted change is written into AppUIState.ProxyInfo and saved through
                // dbUpdateProxyInfo, so the name persists across runs.
                if (null != value && !value.Equals(mAnonymousName))
                {
                    this.mAnonymousName = value;
                    AppUIState.getIntance().ProxyInfo.displayName = value;
                    NemoServiceFactory.getNemoService()?.dbUpdateProxyInfo(JsonUtil.toJson(AppUIState.getIntance().ProxyInfo));
                    RaisePropertyChanged("AnonymousName");
                }
            }
        }

        public string UserName
        {
            get { return userName; }
            set
            {
                // After a change the login button state is recomputed. The new name is then
                // mirrored into the two-step account field and, when it matches NumbeRegex, into
                // the two-step phone field.
                if (null != value && !value.Equals(userName))
                {
                    this.userName = value;
                    RaisePropertyChanged("UserName");
                    CheckLoginButtonEnable();
                    TwoStepVerifyLoginAccount = userName;
                    if (NumbeRegex.IsMatch(value))
                    {
                        // Setting TwoStepVerifyPhone also rebuilds
                        // TwoStepVerifyPhoneWithCountryCode from the current
                        // TwoStepVerifyCountryCode.
                        TwoStepVerifyPhone = value;
                    }
                }
            }
        }

        public string ValidCodeText
        {
            get { return this.validCodeText; }
            set
            {
                if (null != value && !value.Equals(validCodeText))
                {
                    this.validCodeText = value;
                    RaisePropertyChanged("ValidCodeText");
                }
            }
        }

        public string Password
        {
            get { return this.password; }
            set
            {
                // Like UserName, an accepted change rechecks whether the login button can be
                // enabled.
                if (null != value && !value.Equals(password))
                {
                    this.password = value;

                    RaisePropertyChanged("Password");
                    CheckLoginButtonEnable();
                }
            }
        }

        private String mPrivateServerAddress = "";

        /// <summary>
        /// LoginExecute refreshes this from AppUIState before every login. SaveServerAddress writes
        /// it back when it differs.
        /// </summary>
        public String PrivateServerAddress
        {
            get { return this.mPrivateServerAddress; }
            set
            {
                this.mPrivateServerAddress = value;
                RaisePropertyChanged("PrivateServerAddress");
            }
        }

        public bool StorePassword
        {
            get { return storePassword; }
            set
            {
                // Only a real change has effects.
                if (value != storePassword)
                {
                    storePassword = value;
                    RaisePropertyChanged("StorePassword");
                    // Turning storage off clears mIsAutoLogin directly, without raising
                    // IsAutoLogin and without updating the QR config or the current record, which
                    // the IsAutoLogin setter would do.
                    if (storePassword == false)
                    {
                        mIsAutoLogin = false;
                    }
                }
            }
        }

        public bool IsAutoLogin
        {
            get { return mIsAutoLogin; }
            set
            {
                // Changes flow in one direction: auto-login on forces StorePassword on, but
                // auto-login off leaves StorePassword as it was.
                if (value != mIsAutoLogin)
                {
                    mIsAutoLogin = value;
                    RaisePropertyChanged("IsAutoLogin");
                    if (mIsAutoLogin)
                    {
                        StorePassword = true;
                    }
                    // The field is used here, not QRscanloginConfig, so the database is not read;
                    // the QR config is updated only if it has already been loaded.
                    if (qrAutoconfig != null)
                    {
                        qrAutoconfig.autoLogin = mIsAutoLogin;
                    }
                    if (currentUsersInfo != null)
                    {
                        currentUsersInfo.AutoLogin = mIsAutoLogin;
                    }
                }
            }
        }

        /// <summary>
        /// Set in the constructor from AppUtils.s_IsPub to one of the two margins declared below.
        /// </summary>
        public Thickness AnoBtnMargin
        {
            get { return mAnoBtnMargin; }
            set
            {
                mAnoBtnMargin = value;
                RaisePropertyChanged("AnoBtnMargin");
            }
        }

        private Thickness mPriBtnMargin = new Thickness(0, 42, 0, 0);
        private Thickness mPubBtnMargin = new Thickness(0, 52, 0, 0);

        /// <summary>
        /// Read-only, and no change notification is raised, so bindings see the DataManager value
        /// as it was when they first read it.
        /// </summary>
        public string BusinessName
        {
            get { return DataManager.GetInstance().BusinessName; }
        }

        public string LoginErrorText
        {
            get { return mLoginErrorText; }
            set
            {
                if (null != value && !value.Equals(mLoginErrorText))
                {
                    this.mLoginErrorText = value;
                    RaisePropertyChanged("LoginErrorText");
                }
            }
        }

        /// <summary>
        /// Replacing the whole collection raises a change notification. updateUserList and
        /// ThirdPlatformResult-style self-assignment rely on this to refresh bindings.
        /// </summary>
        public ObservableCollection<UserLoginInfo> UsersInfo
        {
            get { return usersInfo; }
            set
            {
                usersInfo = value;
                RaisePropertyChanged("UsersInfo");
            }
        }

        public UserLoginInfo CurrentUsersInfo
        {
            get { return currentUsersInfo; }
            set
            {
                // Null is ignored. Any other record becomes the current one, is shared with
                // AppUIState.LoginUserInfo, and fills the form fields.
                if (null != value)
                {
                    currentUsersInfo = value;
                    AppUIState.getIntance().LoginUserInfo = value;
                    RaisePropertyChanged("CurrentUsersInfo");
                    // The order matters. IsAutoLogin is applied before StorePassword, so a record
                    // with AutoLogin but without StorePassword ends with StorePassword false, and
                    // that step also clears mIsAutoLogin.
                    UserName = currentUsersInfo.Name;
                    IsAutoLogin = currentUsersInfo.AutoLogin;
                    StorePassword = currentUsersInfo.StorePassword;
                    // The QRscanloginConfig getter loads the stored config from the database the
                    // first time it is read, so this line can trigger a database read.
                    QRscanloginConfig.autoLogin = currentUsersInfo.AutoLogin;
                    // The password is taken from the record only when storage is on after the
                    // steps above. Otherwise the field is emptied so that a previous user's
                    // password is not left behind.
                    if (StorePassword)
                    {
                        Password = currentUsersInfo.Password;
                    }
                    else
                    {
                        Password = "";
                    }
                }
            }
        }

        /// <summary>
        /// Selects the first entry whose Name equals username, using exact, case-sensitive
        /// comparison, and returns true. Returns false and leaves CurrentUsersInfo unchanged when
        /// no entry matches or the list is empty.
        /// </summary>
        public bool UpdateCurrentUsersInfo(string username)
        {
            foreach (var item in UsersInfo)
            {
                if (!string.IsNullOrEmpty(item.Name) && item.Name.Equals(username))
                {
                    CurrentUsersInfo = item;
                    return true;
                }
            }
            return false;
        }

        #endregion Properties

        #region Login

        public ELoginState LoginState
        {
            get { return mLoginState; }
            set
            {
                // Setting the same state again does nothing, so the failure timer is not re-armed
                // by a repeated E_LOGIN_FAIL_UNKNOWN.
                if (value != mLoginState)
                {
                    mLoginState = value;
                    RaisePropertyChanged("LoginState");
                    // Only the unknown-failure state starts the five-second reset. The
                    // FAIL_USER_PASSWORD and FAIL_NOT_ENTERPRISE states stay on screen until
                    // another change.
                    if (mLoginState == ELoginState.E_LOGIN_FAIL_UNKNOWN)
                    {
                        startFailureStartTimer();
                    }
                    else if (mLoginState == ELoginState.E_LOGIN_LOGING || mLoginState == ELoginState.E_LOGIN_INIT)
                    {
                        stopFailureStartTimer();
                    }
                }
            }
        }

        /// <summary>
        /// Logs in a token record by reusing its cached login response. Without a cached response
        /// it only logs an error and leaves LoginState unchanged.
        /// </summary>
        private void TokenAutoLogin()
        {
            log.Info("TokenAutoLogin start");
            // For token records onLoginResult stored the profile displayName as Name and the
            // userId as Password, so these two values are the lookup key for the cached response.
            setLoginRep(CurrentUsersInfo.Name, CurrentUsersInfo.Password);
            log.Info(string.Format("TokenAutoLogin, loginRep:{0}", _loginRep == null));
            if (_loginRep != null)
            {
                LoginState = ELoginState.E_LOGIN_LOGING;
                AppUIState.getIntance().mAnonymousLogin = false;
                // Token logins turn off password-expiry handling. The password and verify-code
                // paths turn it on.
                AppUIState.getIntance().mLocalSetting.isNeedHandlePwdExpire = false;
                NemoServiceFactory.getNemoService()?.restLogin(CurrentUsersInfo.Name, CurrentUsersInfo.Password, _loginRep);
            }
            else
            {
                log.Error("TokenAutoLogin login response is null!");
            }
        }

        /// <summary>
        /// Logs in the account that was just registered, using the given password. The overload
        /// without a parameter uses mRegisterPassword instead.
        /// </summary>
        public void LoginByRegister(string passwd)
        {
            RealLoginMode = LoginType.AccountPasswordLogin;
            UserName = mRegisterAccount;
            Password = passwd;
            LoginExecute();
        }

        public void LoginByRegister()
        {
            RealLoginMode = LoginType.AccountPasswordLogin;
            UserName = mRegisterAccount;
            Password = mRegisterPassword;
            LoginExecute();
        }

        /// <summary>
        /// The mode is set first because LoginExecute chooses which fields to read from
        /// RealLoginMode. The account fields are left as they are.
        /// </summary>
        public void LoginByResetPwd(LoginType type, string pwd)
        {
            RealLoginMode = type;
            Password = pwd;
            LoginExecute();
        }

        /// <summary>
        /// Sends a password login for the current RealLoginMode, with the current server address
        /// applied first. Bad input fails locally with a dialog. Otherwise the request goes out
        /// with a cached response when the auto-login checks pass, or with null. The result arrives
        /// later through onLoginResult.
        /// </summary>
        public void LoginExecute()
        {
            // The address is pushed to the service before the request so that a server changed in
            // settings is used for this login.
            PrivateServerAddress = AppUIState.getIntance().AddressInfo.mServerAddress;
            NemoServiceFactory.getNemoService()?.setServerAddress(AppUIState.getIntance().AddressInfo);
            log.Info(string.Format("LoginExecute, RealLoginMode:{0}", RealLoginMode));

            string account = string.Empty;
            string pwd = string.Empty;
            // Only the two password modes fill account and pwd. Any other mode leaves account
            // empty, so the length check below turns it into a local failure.
            if (RealLoginMode == LoginType.AccountPasswordLogin)
            {
                account = UserName;
                pwd = Password;
            }
            if (RealLoginMode == LoginType.TwoStepVerifyPasswordLogin)
            {
                account = TwoStepVerifyPhoneWithCountryCode;
                pwd = TwoStepVerifyPassword;
            }
            log.Info("Login with " + LogUtil.Base64Log(account));
            log.Debug("exeAccount:" + account);

            // A password longer than 16 characters, or an empty account, fails locally: a
            // 17-character password is rejected, while one of 16 goes through. A null account or
            // password makes the lifted comparison false, so a null value does not count here.
            if (pwd?.Length > 16 || account?.Length <= 0)
            {
                // Scheme-triggered auto logins fail silently, with no state change and no dialog.
                if (!AppUIState.getIntance().IsSchemeCallAutoLogin)
                {
                    log.Warn("password length is error");
                    LoginState = ELoginState.E_LOGIN_FAIL_USER_PASSWORD;
                    new UserPasswordErrorWindow().ShowDialog();
                }
            }
            else
            {
                log.Warn("---loginExecute normal---");
                LoginState = ELoginState.E_LOGIN_LOGING;
                AppUIState.getIntance().mAnonymousLogin = false;
                // When auto-login is off, _loginRep is not refreshed here. The reuse check below
                // also needs IsAutoLogin, so an old value is not sent in that case.
                if (IsAutoLogin)
                {
                    setLoginRep(account, pwd);
                }
                AppUIState.getIntance().mLocalSetting.isNeedHandlePwdExpire = true;
                // A cached response is reused only for plain account-password logins with
                // auto-login on, no recorded logout in the QR config, and no earlier successful
                // login in this process.
                if (RealLoginMode == LoginType.AccountPasswordLogin && IsAutoLogin && LoginRep != null
                    && !QRscanloginConfig.haveLogout && !AppUIState.mIsLoginSuccessed)
                {
                    log.Info("loginAuto with lastResponse!");
                    NemoServiceFactory.getNemoService()?.restLogin(account, pwd, LoginRep);
                }
                else
                {
                    NemoServiceFactory.getNemoService()?.restLogin(account, pwd, null);
                }
            }
            // The password is handed to AppUIState even when the local check above failed.
            AppUIState.getIntance().LoginPassword = pwd;
        }

        private bool CanLogin()
        {
            return true;
        }

        /// <summary>
        /// Each read builds a new command, and CanLogin always allows it, so the button's enabled
        /// state comes from LoginButtonEnable instead.
        /// </summary>
        public ICommand Login
        {
            get
            {
                return new RelayCommand(LoginExecute, CanLogin);
            }
        }

        public ICommand SaveAddressInfo
        {
            get
            {
                // Cached on first use, unlike the Login command.
                return saveAddress ?? (saveAddress = new RelayCommand(SaveServerAddress));
            }
        }

        private void SaveServerAddress()
        {
            // The address is saved only when it changed. Both the server address and the display
            // address take the typed value, which is then saved to the database and applied to the
            // service.
            if (PrivateServerAddress != AppUIState.getIntance().AddressInfo.mServerAddress)
            {
                AppUIState.getIntance().AddressInfo.mServerAddress = PrivateServerAddress;
                AppUIState.getIntance().AddressInfo.mDisplayAddress = PrivateServerAddress;
                NemoServiceFactory.getNemoService()?.dbUpdateServerAddress(AppUIState.getIntance().AddressInfo);
                NemoServiceFactory.getNemoService()?.setServerAddress(AppUIState.getIntance().AddressInfo);
            }
        }

        /// <summary>
        /// Third-party logins are repeated by opening the platform URL in the default browser, but
        /// only for an absolute http or https URL. Every other login repeats LoginExecute with the
        /// current fields.
        /// </summary>
        public void reLogin()
        {
            if (AppUIState.getIntance().IsThirdAuth)
            {
                if (IsWebUrl(CurrentPlatform.url))
                {
                    System.Diagnostics.Process.Start(CurrentPlatform.url);
                }
                else
                {
                    log.Error("reLogin: third platform url is not a web address");
                }
            }
            else
            {
                LoginExecute();
            }
        }

        /// <summary>
        /// The result arrives through a separate callback; this method only starts the database
        /// query for UserName.
        /// </summary>
        public void GetCallRecordInfoList()
        {
            NemoServiceFactory.getNemoService()?.dbGetCallRecordInfoList(UserName);
        }

        /// <summary>
        /// Handles the answer to any login request. Success builds the saved record, moves it to
        /// the top of the history, saves it and starts the follow-up queries, then returns true.
        /// Failure maps the error code to a state, an error text or a verify-code status, and
        /// returns false.
        /// </summary>
        public bool onLoginResult(RestAPIResults err, object resp = null)
        {
            if (err == RestAPIResults.NoError)
            {
                // After a successful code-based two-step login the two-step inputs are cleared and
                // the country picker goes back to the first entry, so the next attempt starts
                // empty.
                if (RealLoginMode == LoginType.TwoStepVerifyVerifyCodeLogin)
                {
                    TwoStepVerifyPhone = string.Empty;
                    TwoStepVerifyLoginAccount = string.Empty;
                    TwoStepVerifyCountryCode = CountryCodeList.ElementAt(0);
                    TwoStepVerifyPhoneWithCountryCode = string.Empty;
                    TwoStepVerifyVerifyCode = string.Empty;
                }
                LoginState = ELoginState.E_LOGIN_SUCCUSS;

                UserLoginInfo loginInfo = new UserLoginInfo();
                // Treated as a token login when AppUIState says so or when the current record is a
                // token record.
                if (AppUIState.getIntance().isTokenLogin
                    || (CurrentUsersInfo != null && CurrentUsersInfo.AccountType == (int)AccountType.TOKEN))
                {
                    LoginResponse loginResponse = resp as LoginResponse;
                    loginInfo.AccountType = (int)AccountType.TOKEN;
                    // When a LoginResponse is present, the record's name and password come from
                    // the profile's displayName and userId. Without one, the previous record's
                    // values are kept.
                    loginInfo.Name = loginResponse == null ? CurrentUsersInfo.Name : loginResponse.userProfile?.displayName;
                    loginInfo.Password = loginResponse == null ? CurrentUsersInfo.Password : loginResponse.userProfile?.userId;
                    loginInfo.StorePassword = true;
                    loginInfo.AutoLogin = true;
                }
                else
                {
                    loginInfo.Name = UserName;
                    loginInfo.StorePassword = StorePassword;
                    loginInfo.AutoLogin = mIsAutoLogin;
                    loginInfo.Password = Password;
                }
                // Ticks of the local time are stored as the date, and onGetLoginUserListResult
                // sorts on this value to put the newest record first.
                loginInfo.LoginDate = DateTime.Now.Ticks;
                AppUIState.getIntance().LoginUserInfo = loginInfo;
                // updateUserList moves this record to the top of the list, sets UserName and
                // writes the record to the database.
                updateUserList(loginInfo);
                // The Password field is cleared only after the record is built, so a password that
                // is not stored still reaches the record and updateUserList first.
                if (!loginInfo.StorePassword)
                {
                    Password = string.Empty;
                }
                GetCallRecordInfoList();
                NemoServiceFactory.getNemoService()?.dbGetLoginUser(loginInfo.Name);
                // Stops and resets the verify-code countdown so that it does not keep running
                // after login.
                VerifyTimerInit();
                return true;
            }

            RestAPIExecptionResponse execptionResponse = null;
            HttpResponse httpResponse = resp as HttpResponse;
            // The two-step hint is shown for every failure, before the error code is examined.
            TwoStepVerifyTokenErrorHintVisible = Visibility.Visible;
            // The body is parsed as UTF-8 JSON only when the response carries data. Otherwise
            // execptionResponse stays null, and HandleErrorCodeTwoStepVerify accepts that.
            if (httpResponse != null && httpResponse.hasData())
            {
                execptionResponse = JsonUtil.toObject<RestAPIExecptionResponse>(Encoding.UTF8.GetString(httpResponse.Data));
            }

            // These branches fill loginErrorTipText, while later branches fill LoginErrorText. The
            // two are separate bound properties.
            if (err == RestAPIResults.E_RESULT_PASSWORD_EXPIRED)
            {
                LoginState = ELoginState.E_LOGIN_FAIL_USER_PASSWORD;
                loginErrorTipText = (string)Application.Current.FindResource("PasswdExpiredTxt");
            }
            else if (err == RestAPIResults.E_RESULT_USER_PASSWORD_ERROR)
            {
                LoginState = ELoginState.E_LOGIN_FAIL_USER_PASSWORD;
                loginErrorTipText = (string)Application.Current.FindResource("UserPasswordErrorTitle");
            }
            else if (err == RestAPIResults.E_RESULT_USER_NOT_EXIST)
            {
                LoginState = ELoginState.E_LOGIN_FAIL_USER_PASSWORD;
                loginErrorTipText = (string)Application.Current.FindResource("UserPasswordErrorTitle");
            }
            else if (err == RestAPIResults.E_RESULT_ERROR_2018)
            {
                LoginState = ELoginState.E_LOGIN_FAIL_NOT_ENTERPRISE;
                loginErrorTipText = (string)Application.Current.FindResource("loginFailureBy2018");
            }
            else if (err == RestAPIResults.E_RESULT_ERROR_1000004)
            {
                LoginState = ELoginState.E_LOGIN_FAIL_UNKNOWN;
                loginErrorTipText = Res.GetString("loginFailureBy1000004");
            }
            else if (err == RestAPIResults.E_RESULT_ERROR_4103)
            {
                // For the four customization keys listed, a dialog is shown and LoginState stays
                // unchanged. Every other key shows the 4103 tip.
                switch (VersionUtil.CustomerizedKey)
                {
                    case "renledex":
                    case "Welratix":
                    case "melmerix":
                    case "ouc":
                        new UserPasswordErrorWindow().ShowDialog();
                        break;
                    default:
                        LoginState = ELoginState.E_LOGIN_FAIL_NOT_ENTERPRISE;
                        loginErrorTipText = (string)Application.Current.FindResource("loginFailureBy4103");
                        break;
                }
            }
            else if (err == RestAPIResults.E_RESULT_ERROR_4104)
            {
                // Same split as for 4103, with a different tip resource.
                switch (VersionUtil.CustomerizedKey)
                {
                    case "renledex":
                    case "Welratix":
                    case "melmerix":
                    case "ouc":
                        new UserPasswordErrorWindow().ShowDialog();
                        break;
                    default:
                        LoginState = ELoginState.E_LOGIN_FAIL_NOT_ENTERPRISE;
                        loginErrorTipText = (string)Application.Current.FindResource("loginFailureBy4104New");
                        break;
                }
            }
            else if (err == RestAPIResults.E_RESULT_ERROR_2009)
            {
                LoginState = ELoginState.E_LOGIN_FAIL_NOT_ENTERPRISE;
                loginErrorTipText = (string)Application.Current.FindResource("loginFailureBy2009");
            }
            else if (err == RestAPIResults.E_RESULT_VERSION_TOO_LOW)
            {
                // From here on, failures use FAIL_UNKNOWN, which also starts the five-second reset
                // back to the initial state.
                LoginState = ELoginState.E_LOGIN_FAIL_UNKNOWN;
                LoginErrorText = (string)Application.Current.FindResource("versionTooLowTip");
            }
            else if (err == RestAPIResults.E_RESULT_ERROR_2024)
            {
                LoginState = ELoginState.E_LOGIN_FAIL_UNKNOWN;
                LoginErrorText = (string)Application.Current.FindResource("loginFailureBy2024");
            }
            else if (err == RestAPIResults.E_RESULT_REFRESH_TOKEN_EXPIRED)
            {
                LoginState = ELoginState.E_LOGIN_FAIL_UNKNOWN;
                LoginErrorText = (string)Application.Current.FindResource("RefreshtokenExpired");
            }
            else if (err == RestAPIResults.E_RESULT_REFRESH_TOKEN_INVALID)
            {
                LoginState = ELoginState.E_LOGIN_FAIL_UNKNOWN;
                LoginErrorText = (string)Application.Current.FindResource("RefreshtokenExpired");
            }
            else if (err == RestAPIResults.E_RESULT_VERIFY_CODE_EXPIRED)
            {
                // Verify-code failures change only the code status and its tip, not LoginState.
                VerifyCodeStatus = VerifyCodeStatus.Expired;
                VerifyCodeErrorTip = (string)Application.Current.TryFindResource("verifycodeExpired");
            }
            else if (err == RestAPIResults.E_RESULT_VERIFY_CODE_ERROR)
            {
                VerifyCodeStatus = VerifyCodeStatus.VerifyCodeError;
                VerifyCodeErrorTip = (string)Application.Current.TryFindResource("verifycodeError");
            }
            else if (err == RestAPIResults.E_RESULT_CELLPHONE_INVALID)
            {
                VerifyCodeStatus = VerifyCodeStatus.VerifyCodeError;
                VerifyCodeErrorTip = (string)Application.Current.TryFindResource("TBCellphoneInputErrorHint");
            }
            else if (err == RestAPIResults.E_RESULT_VERIFY_CODE_SEND_MAX)
            {
                VerifyCodeStatus = VerifyCodeStatus.VerifyCodeError;
                VerifyCodeErrorTip = (string)Application.Current.TryFindResource("VerifyCodeSendMaxPer24H");
            }
            else if (err == RestAPIResults.E_RESULT_TOKEN_EXPIRED)
            {
                LoginState = ELoginState.E_LOGIN_FAIL_UNKNOWN;
                LoginErrorText = (string)Application.Current.FindResource("RefreshtokenExpired");
            }
            else if (err == RestAPIResults.E_403_2035_MaxRequestTimes)
            {
                // Only logged; no state or text changes.
                log.Info("Error Code :E_403_2035_MaxRequestTimes");
            }
            else if (err == RestAPIResults.E_RESULT_PASSWORD_POLICY)
            {
            }
            else if (err == RestAPIResults.E_RESULT_NEED_TWO_STEP_VERIFY)
            {
                // HandleErrorCodeTwoStepVerify resets the state and fills the two-step fields from
                // the server response. The account is then copied from UserName.
                log.Info(string.Format("onLoginResult, Error Code :{0}", err));
                HandleErrorCodeTwoStepVerify(execptionResponse);
                TwoStepVerifyLoginAccount = UserName;
            }
            else if (err == RestAPIResults.E_RESULT_TWO_STEP_VERIFY_BIND_PHONE || err == RestAPIResults.E_RESULT_TWO_STEP_VERIFY_CODE_ERROR)
            {
                // Returns to the initial state without an error text, so the form can be used
                // again.
                LoginState = ELoginState.E_LOGIN_INIT;
                log.Info(string.Format("onLoginResult, Error Code :{0}", err));
            }
            else if (err == RestAPIResults.E_RESULT_ACCOUNT_LOCKED)
            {
                // The locked-account message is shown through the verify-code tip, not the login
                // error text.
                VerifyCodeStatus = VerifyCodeStatus.VerifyCodeError;
                VerifyCodeErrorTip = (string)Application.Current.TryFindResource("TBUserRegisterInLockedDays");
            }
            else
            {
                // Any code not listed above, including new ones, is shown as a timeout.
                LoginState = ELoginState.E_LOGIN_FAIL_UNKNOWN;
                LoginErrorText = (string)Application.Current.FindResource("loginFailureByTimeout");
            }
            // Every failure path returns false, including codes that change nothing on screen.
            return false;
        }

        public void ValidCodeError()
        {
            LoginState = ELoginState.E_LOGIN_FAIL_UNKNOWN;
            LoginErrorText = (string)Application.Current.FindResource("LOGIN_VALID_CODE_ERROR");
        }

        /// <summary>
        /// Both cases set FAIL_UNKNOWN, which starts the five-second reset. A failed call also sets
        /// the verify-code error and its tip.
        /// </summary>
        public void AnonCallFailed(bool isLoginFailed)
        {
            LoginState = ELoginState.E_LOGIN_FAIL_UNKNOWN;
            if (isLoginFailed)
            {
                LoginErrorText = (string)Application.Current.FindResource("anonLoginFailHint");
            }
            else
            {
                LoginErrorText = (string)Application.Current.FindResource("anonCallFailHint");
                VerifyCodeStatus = VerifyCodeStatus.VerifyCodeError;
                VerifyCodeErrorTip = (string)Application.Current.TryFindResource("anonCallFailHint");
            }
        }

        /// <summary>
        /// Resets the form and shows the kickout dialog without blocking, placed above other
        /// windows and given focus.
        /// </summary>
        public void onTickout()
        {
            LoginState = ELoginState.E_LOGIN_INIT;
            KickoutDialog dialog = new KickoutDialog();
            dialog.Show();
            dialog.Topmost = true;
            dialog.Activate();
        }

        /// <summary>
        /// Resets the form for the given saved record: clears the code field, returns to the
        /// initial state, stops QR polling and reloads the cached login response.
        /// </summary>
        public void InitLogin(UserLoginInfo info)
        {
            ValidCodeText = "";
            LoginState = ELoginState.E_LOGIN_INIT;
            // StorePassword is set first so the checks below read the new value. mIsAutoLogin is
            // taken from the record only when storage is on; otherwise it keeps its current value.
            StorePassword = info.StorePassword;
            if (StorePassword)
            {
                mIsAutoLogin = info.AutoLogin;
            }
            // The name is filled only when a non-empty password is stored. Otherwise UserName
            // keeps whatever it held and only the password is emptied.
            if (info.Password.Length > 0 && StorePassword)
            {
                UserName = info.Name;
                Password = info.Password.Trim();
            }
            else
            {
                Password = "";
            }
            LoginQRInfoQuerySuccessful = false;
            // The static polling timer is stopped and dropped, so onLoginQRinfoResult builds a new
            // one on the next QR request.
            timer?.Stop();
            timer = null;
            // The raw stored password is used here, not the trimmed copy placed in Password.
            setLoginRep(info.Name, info.Password);
        }

        /// <summary>
        /// Moves the given record to the top of UsersInfo, replacing older entries for the same
        /// name, and writes it to the database. Null records and records with an empty name are
        /// ignored.
        /// </summary>
        public void updateUserList(UserLoginInfo current)
        {
            if (current == null || string.IsNullOrEmpty(current.Name))
            {
                return;
            }

            ObservableCollection<UserLoginInfo> users = UsersInfo;
            // The loop walks backwards so that RemoveAt does not shift entries that have not been
            // checked yet.
            for (int i = UsersInfo.Count - 1; i >= 0; i--)
            {
                UserLoginInfo item = UsersInfo.ElementAt(i);
                if (item.Name.Equals(current.Name))
                {
                    users.RemoveAt(i);
                }
                else
                {
                    // Entries containing both '+' and '-' are also removed when their text from
                    // the dash onward, dash included, equals the new name. For example, "+44-700"
                    // is compared as "-700".
                    int dashIndex = item.Name.IndexOf("-");
                    if (item.Name.IndexOf("+") != -1 && dashIndex != -1 && item.Name.Substring(dashIndex).Equals(current.Name))
                    {
                        users.RemoveAt(i);
                    }
                }
            }
            // users refers to the same collection, so this self-assignment only raises the
            // UsersInfo change notification.
            UsersInfo = users;
            // Inserting at index 0 keeps the list ordered newest first.
            UsersInfo.Insert(0, current);
            UserName = current.Name;

            DBLoginUserInfo loginInfo = new DBLoginUserInfo();
            loginInfo.userID = current.Name;
            loginInfo.storePassword = current.StorePassword;
            loginInfo.autoLogin = current.AutoLogin;
            loginInfo.date = current.LoginDate;
            loginInfo.accountType = current.AccountType;
            // A password is written only for records that store it, after passing through
            // PasswordProtection.protect. Other records are saved with an empty password.
            if (current.StorePassword)
            {
                loginInfo.password = PasswordProtection.protect(current.Password);
            }
            else
            {
                loginInfo.password = string.Empty;
            }
            NemoServiceFactory.getNemoService()?.dbUpdateLoginUser(loginInfo);
        }

        /// <summary>
        /// Rebuilds UsersInfo from the database records, newest first and without duplicate names.
        /// Records beyond the first 32 are deleted, and the newest entry becomes the current one.
        /// When AppUIState.isLxLogin is set, the list is left untouched.
        /// </summary>
        public void onGetLoginUserListResult(List<DBLoginUserInfo> userList)
        {
            if (AppUIState.getIntance().isLxLogin)
            {
                return;
            }

            UsersInfo.Clear();
            // The copy is sorted so that the caller's list keeps its order. Comparing y to x gives
            // a descending order by date.
            List<DBLoginUserInfo> sortedList = new List<DBLoginUserInfo>(userList);
            sortedList.Sort((x, y) => y.date.CompareTo(x.date));

            for (int i = 0; i < sortedList.Count; i++)
            {
                DBLoginUserInfo dbUser = sortedList.ElementAt(i);
                // The index counts sorted positions, including records skipped below as
                // duplicates, so the cap applies to database records, not to shown entries.
                if (i < MAX_USER_HISTORY_COUNT)
                {
                    try
                    {
                        string userId = dbUser.userID.Trim();
                        string name = string.Empty;
                        // The prefix is stripped before use. "+44-700" is listed as "700", while
                        // "alice" or "+44 700" are kept as they are.
                        Match match = userNameRex.Match(userId);
                        if (match.Success)
                        {
                            name = match.Groups[2].Value;
                        }
                        else
                        {
                            name = userId;
                        }

                        // After stripping, two records can share a name. Only the first, which is
                        // the newer one, is kept.
                        bool exists = false;
                        foreach (var item in UsersInfo)
                        {
                            if (item.Name.Equals(name))
                            {
                                exists = true;
                                break;
                            }
                        }
                        if (exists)
                        {
                            continue;
                        }

                        string pwd = string.Empty;
                        if (dbUser.storePassword)
                        {
                            // Stored passwords are turned back with PasswordProtection.unprotect
                            // after trimming.
                            pwd = PasswordProtection.unprotect(dbUser.password.Trim());
                        }
                        UserLoginInfo info = new UserLoginInfo(name, pwd, dbUser.storePassword, dbUser.autoLogin, "", dbUser.date);
                        info.AccountType = dbUser.accountType;
                        UsersInfo.Add(info);
                    }
                    catch (Exception ex)
                    {
                        // A record that fails to parse is skipped with a warning, and the rest of
                        // the list still loads.
                        log.Warn("fail to parser user info " + ex.Message);
                    }
                }
                else
                {
                    log.Info("remove user history for " + dbUser.userID);
                    // Records past the cap are deleted from the database here. They are not shown.
                    NemoServiceFactory.getNemoService()?.dbDeleteLoginUser(dbUser.userID);
                }
            }

            if (UsersInfo.Count > 0)
            {
                // The newest entry becomes current, and the CurrentUsersInfo setter fills the
                // name, password and check boxes from it.
                CurrentUsersInfo = usersInfo.ElementAt(0);
            }
            else
            {
                CurrentUsersInfo = new UserLoginInfo();
            }
        }

        /// <summary>
        /// Removes one history entry by index, picks a new current entry when the removed one was
        /// current, then rewrites the whole login-user table from the remaining list. An index
        /// outside the list is logged and ignored.
        /// </summary>
        public void DeleteHistory(int index)
        {
            log.Warn("DeleteHistory to delete " + index.ToString());
            if (index < 0 || index >= usersInfo.Count)
            {
                log.Warn("DeleteHistory index out of size " + index.ToString());
                return;
            }

            // Checked before removal, because the indexes shift afterwards.
            bool isCurrent = index == UsersInfo.IndexOf(CurrentUsersInfo);
            UsersInfo.RemoveAt(index);
            if (isCurrent)
            {
                // With [A, B, C], removing current B at index 1 leaves [A, C], and C becomes
                // current. Removing current C at index 2 leaves [A, B], and since the index is
                // past the end, B becomes current.
                if (UsersInfo.Count == 0)
                {
                    CurrentUsersInfo = new UserLoginInfo();
                }
                else if (UsersInfo.Count > index)
                {
                    CurrentUsersInfo = UsersInfo.ElementAt(index);
                }
                else if (index > 0)
                {
                    CurrentUsersInfo = UsersInfo.ElementAt(index - 1);
                }
                else
                {
                    CurrentUsersInfo = UsersInfo.ElementAt(0);
                }
            }

            // The table is cleared and every remaining entry is written again, so the database
            // matches UsersInfo after the delete.
            NemoServiceFactory.getNemoService()?.dbClearAllLoginUser();
            foreach (var item in UsersInfo)
            {
                DBLoginUserInfo loginInfo = new DBLoginUserInfo();
                loginInfo.userID = item.Name;
                loginInfo.autoLogin = item.AutoLogin;
                loginInfo.storePassword = item.StorePassword;
                loginInfo.accountType = item.AccountType;
                if (item.StorePassword)
                {
                    loginInfo.password = PasswordProtection.protect(item.Password);
                }
                else
                {
                    loginInfo.password = string.Empty;
                }
                NemoServiceFactory.getNemoService()?.dbUpdateLoginUser(loginInfo);
            }
        }

        /// <summary>
        /// Arms a one-shot five-second timer unless one is already pending.
        /// </summary>
        private void startFailureStartTimer()
        {
            if (failureCleanTimer == null)
            {
                failureCleanTimer = new Timer();
                failureCleanTimer.Elapsed += new ElapsedEventHandler(OnTimedFailureCleanEvent);
                failureCleanTimer.Interval = FAILURE_CLEAN_INTERVAL;
                // AutoReset false makes the timer fire once.
                failureCleanTimer.AutoReset = false;
                failureCleanTimer.Enabled = true;
                failureCleanTimer.Start();
            }
        }

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, so this state change and its
        /// PropertyChanged come from that thread. Setting INIT also calls stopFailureStartTimer,
        /// which disposes the timer and sets the field to null, so the next failure can arm a new
        /// one.
        /// </summary>
        private void OnTimedFailureCleanEvent(object source, ElapsedEventArgs e)
        {
            LoginState = ELoginState.E_LOGIN_INIT;
        }

        private void stopFailureStartTimer()
        {
            if (failureCleanTimer != null)
            {
                failureCleanTimer.Stop();
                // Close releases the timer. Setting the field to null afterwards lets
                // startFailureStartTimer create a new one.
                failureCleanTimer.Close();
                failureCleanTimer = null;
            }
        }

        #endregion Login

        #region Visibility

        private bool isLoginBottomServerAddressShow;

        public bool IsLoginBottomServerAddressShow
        {
            get { return isLoginBottomServerAddressShow; }
            set {
                isLoginBottomServerAddressShow = value;
                RaisePropertyChanged("IsLoginBottomServerAddressShow");
            }
        }

        private Visibility mRegisterAccountVisible = Visibility.Visible;

        private ICommand saveAddress;

        private Visibility forgotPwdVisible = Visibility.Visible;

        private Visibility otherLoginJoinMeetingDividerVisible;
        private Visibility menuSetServerVisible = Visibility.Visible;
        private Visibility menuSetProxyVisible = Visibility.Visible;
        private Visibility phoneVerifyLoginVisible = Visibility.Visible;
        private Visibility otherLoginVisible = Visibility.Visible;
        private Visibility joinMeetingVisible = Visibility.Visible;

        private Visibility mForgotPasswordPbVisible = Visibility.Visible;

        private Visibility mForgotPasswordTbVisible = Visibility.Collapsed;
        /// <summary>
        /// Starts with the "hide" icon, which matches isShowForgotPasswordContent being false.
        /// </summary>
        private ImageSource mForgotPasswordShowIcon = Res.GetBitmapImage("IconContentHide");
        private bool isShowForgotPasswordContent = false;

        public Visibility RegisterAccountVisible
        {
            get { return mRegisterAccountVisible; }
            set
            {
                mRegisterAccountVisible = value;
                RaisePropertyChanged("RegisterAccountVisible");
            }
        }

        public Visibility ForgotPwdVisible
        {
            get { return forgotPwdVisible; }
            set
            {
                forgotPwdVisible = value;
                RaisePropertyChanged("ForgotPwdVisible");
            }
        }

        public Visibility MenuSetServerVisible
        {
            get { return menuSetServerVisible; }
            set
            {
                menuSetServerVisible = value;
                RaisePropertyChanged("MenuSetServerVisible");
            }
        }

        public Visibility MenuSetProxyVisible
        {
            get { return menuSetProxyVisible; }
            set
            {
                menuSetProxyVisible = value;
                RaisePropertyChanged("MenuSetProxyVisible");
            }
        }

        public Visibility PhoneVerifyLoginVisible
        {
            get { return phoneVerifyLoginVisible; }
            set
            {
                phoneVerifyLoginVisible = value;
                RaisePropertyChanged("PhoneVerifyLoginVisible");
            }
        }

        public Visibility OtherLoginVisible
        {
            get { return otherLoginVisible; }
            set
            {
                otherLoginVisible = value;
                RaisePropertyChanged("OtherLoginVisible");
            }
        }

        public Visibility OtherLoginJoinMeetingDividerVisible
        {
            get { return otherLoginJoinMeetingDividerVisible; }
            set
            {
                otherLoginJoinMeetingDividerVisible = value;
                RaisePropertyChanged("OtherLoginJoinMeetingDividerVisible");
            }
        }

        public Visibility JoinMeetingVisible
        {
            get { return joinMeetingVisible; }
            set
            {
                joinMeetingVisible = value;
                RaisePropertyChanged("JoinMeetingVisible");
            }
        }
        #endregion Visibility

        private string platName;
        private string thirdDisplayname;
        private NameValueCollection nvc;
        private ThirdPlatform currentPlat = new ThirdPlatform();
        private ObservableCollection<ThirdPlatform> thirdPlatCollection = new ObservableCollection<ThirdPlatform>();

        private ImageSource qrloginImage;
        private bool querySuccess;
        private LoginQRInfo qrCodeInfo;
        private bool scanMode = false;
        private DBQRloginConfig qrAutoconfig;
        private RelayCommand<MouseEventArgs> borderBar_MouseMove;

        private bool enableLoginButton = false;

        #region reset login view error field

        private string mLoginErrorTip;

        /// <summary>
        /// Separate from LoginErrorText. onLoginResult writes password, enterprise and policy
        /// failures here, and other failures to LoginErrorText.
        /// </summary>
        public string loginErrorTipText
        {
            get { return mLoginErrorTip; }

            set
            {
                if (value != null && !value.Equals(mLoginErrorTip))
                {
                    mLoginErrorTip = value;
                    RaisePropertyChanged("loginErrorTipText");
                }
            }
        }

        #endregion reset login view error field

        #region enterprise server SSO

        /// <summary>
        /// Assumed connected until UpdateNetworkState reports otherwise.
        /// </summary>
        private bool connect = true;

        private String enterpriseDomain = String.Empty;

        private bool remeberDomain = false;

        private bool btnContinueEnable = false;

        private double btnContinueOpacity = 1;

        private Visibility errorHintvisible = Visibility.Collapsed;

        public bool isNetWorkConnected
        {
            get { return connect; }
            set
            {
                connect = value;
                RaisePropertyChanged("isNetWorkConnected");
            }
        }

        public void UpdateNetworkState(bool connected)
        {
            isNetWorkConnected = connected;
        }

        #endregion enterprise server SSO

        #region Two Step Verify Login
        private Visibility mTwoStepVerifyTokenErrorHintVisible = Visibility.Collapsed;
        /// <summary>
        /// The default two-step hint text is loaded once when the instance is built.
        /// </summary>
        private string mTwoStepVerifyTokenErrorHint = Res.GetString("TBVerificationCodeInputErrorHint");
        private CountryCode mTwoStepVerifyCountryCode;
        private string mTwoStepVerifyLoginAccount;
        private string mTwoStepVerifyPhone;
        private string mTwoStepVerifyPassword;
        private string mTwoStepVerifyVerifyCode;

        /// <summary>
        /// The server gives the account as "code-number", for example "+86-138..."; the two parts
        /// fill the country picker and the phone field. A code missing from CountryCodeList falls
        /// back to the first entry.
        /// </summary>
        private void HandleErrorCodeTwoStepVerify(RestAPIExecptionResponse execptionResponse)
        {
            LoginState = ELoginState.E_LOGIN_INIT; //set login state to init mode
            // A null response or detail leaves the two-step fields untouched. An account without
            // '-' also changes nothing apart from the state reset above.
            if (execptionResponse?.detail != null)
            {
                if (execptionResponse.detail.account.Contains('-'))
                {
                    // The combined value set here is rebuilt by the TwoStepVerifyPhone setter
                    // below.
                    TwoStepVerifyPhoneWithCountryCode = execptionResponse.detail.account;
                    string[] accountInfo = execptionResponse.detail.account.Split('-');
                    if (accountInfo.Length >= 2)
                    {
                        // The country code is set before the phone because the TwoStepVerifyPhone
                        // setter builds TwoStepVerifyPhoneWithCountryCode from
                        // TwoStepVerifyCountryCode.Code. For "+1-55-66" the code is "+1", the
                        // phone is "55", and the combined value becomes "+1-55".
                        TwoStepVerifyCountryCode = FindCountryCode(accountInfo[0]);
                        TwoStepVerifyPhone = accountInfo[1];
                    }
                    else
                    {
                        TwoStepVerifyCountryCode = CountryCodeList[0];
                        TwoStepVerifyPhone = string.Empty;
                    }
                }
            }
        }

        public CountryCode TwoStepVerifyCountryCode
        {
            set
            {
                mTwoStepVerifyCountryCode = value;
                RaisePropertyChanged(nameof(TwoStepVerifyCountryCode));
            }
            get
            {
                return mTwoStepVerifyCountryCode;
            }
        }

        public string TwoStepVerifyLoginAccount
        {
            set
            {
                mTwoStepVerifyLoginAccount = value;
                RaisePropertyChanged(nameof(TwoStepVerifyLoginAccount));
            }
            get
            {
                return mTwoStepVerifyLoginAccount;
            }
        }

        public string TwoStepVerifyPhone
        {
            set
            {
                mTwoStepVerifyPhone = value;
                // The combined value is rebuilt from whatever country code is current. Changing
                // the country code later does not rebuild it.
                TwoStepVerifyPhoneWithCountryCode = TwoStepVerifyCountryCode.Code + "-" + value;
                RaisePropertyChanged(nameof(TwoStepVerifyPhone));
            }
            get
            {
                return mTwoStepVerifyPhone;
            }
        }
        /// <summary>
        /// A plain auto-property with no change notification. LoginExecute and
        /// ExecuteVerifyCodeLogin read it as the account.
        /// </summary>
        public string TwoStepVerifyPhoneWithCountryCode { set; get; }

        public string TwoStepVerifyPassword
        {
            set
            {
                mTwoStepVerifyPassword = value;
                RaisePropertyChanged(nameof(TwoStepVerifyPassword));
            }
            get
            {
                return mTwoStepVerifyPassword;
            }
        }

        public string TwoStepVerifyVerifyCode
        {
            set
            {
                mTwoStepVerifyVerifyCode = value;
                RaisePropertyChanged(nameof(TwoStepVerifyVerifyCode));
            }
            get
            {
                return mTwoStepVerifyVerifyCode;
            }
        }

        public Visibility TwoStepVerifyTokenErrorHintVisible
        {
            set
            {
                mTwoStepVerifyTokenErrorHintVisible = value;
                RaisePropertyChanged(nameof(TwoStepVerifyTokenErrorHintVisible));
            }
            get
            {
                return mTwoStepVerifyTokenErrorHintVisible;
            }
        }

        public string TwoStepVerifyTokenErrorHint
        {
            set
            {
                mTwoStepVerifyTokenErrorHint = value;
                RaisePropertyChanged(nameof(TwoStepVerifyTokenErrorHint));
            }
            get
            {
                return mTwoStepVerifyTokenErrorHint;
            }
        }
        #endregion

        private CountryCode countryCode;

        public CountryCode SelectCountryCode
        {
            set
            {
                // LoginCountryCodeCode follows the selection. A null selection gives a null code.
                countryCode = value;
                LoginCountryCodeCode = value?.Code;
                RaisePropertyChanged(nameof(SelectCountryCode));
            }
            get
            {
                return countryCode;
            }
        }

        private string loginCountryCodeCode;

        public string LoginCountryCodeCode
        {
            set
            {
                loginCountryCodeCode = value;
                RaisePropertyChanged(nameof(LoginCountryCodeCode));
            }
            get
            {
                return loginCountryCodeCode;
            }
        }

        private string anonyPhone = string.Empty;
        private string anonymousVerify = string.Empty;

        public string AnonymousPhone
        {
            get { return anonyPhone; }
            set
            {
                if (null != value && !value.Equals(anonyPhone))
                {
                    this.anonyPhone = value;
                    RaisePropertyChanged("AnonymousPhone");
                    // The combined account uses SelectCountryCode, while the mirrored
                    // TwoStepVerifyPhone uses TwoStepVerifyCountryCode, so the two combined values
                    // can differ.
                    AnonymousPhoneWithCountryCode = SelectCountryCode.Code + "-" + anonyPhone;
                    TwoStepVerifyPhone = value;
                    CheckLoginButtonEnable();
                }
            }
        }

        public string AnonymousPhoneWithCountryCode { set; get; }

        public string AnonyMousVerifyCode
        {
            get { return anonymousVerify; }
            set
            {
                if (null != value && !value.Equals(anonymousVerify))
                {
                    this.anonymousVerify = value;
                    RaisePropertyChanged("AnonyMousVerifyCode");
                    CheckLoginButtonEnable();
                }
            }
        }

        private bool sendedCode;

        public bool HaveSendedVerifyCode
        {
            get { return sendedCode; }
            set
            {
                // Clearing the flag restores the plain "send" text. Setting it leaves the text to
                // the countdown.
                if (!value.Equals(sendedCode))
                {
                    sendedCode = value;
                    RaisePropertyChanged("HaveSendedVerifyCode");
                    if (!sendedCode)
                    {
                        ReSendText = (string)Application.Current.TryFindResource("sendVerifycode");
                    }
                }
            }
        }

        private VerifyCodeStatus codeStatus = VerifyCodeStatus.InitStatus;

        public VerifyCodeStatus VerifyCodeStatus
        {
            get { return codeStatus; }
            set
            {
                // Only a real change has effects. Entering StartSending starts a one-second
                // countdown from 60.
                if (!value.Equals(codeStatus))
                {
                    codeStatus = value;
                    RaisePropertyChanged("VerifyCodeStatus");
                    if (codeStatus == VerifyCodeStatus.StartSending)
                    {
                        // A timer that is still running is reused. A stopped or missing one is
                        // replaced by a new DispatcherTimer with a one-second tick.
                        if (verifyCodetimer == null || !verifyCodetimer.IsEnabled)
                        {
                            verifyCodetimer = new DispatcherTimer()
                            {
                                Interval = TimeSpan.FromSeconds(1)
                            };
                        }
                        // The count is reset and the text drawn before the timer starts, so the
                        // first tick shows 59.
                        VerifyCodeTimerCount = 60;
                        GainString();
                        verifyCodetimer.Start();

                        // Each tick lowers the count by one and redraws the text. At zero
                        // VerifyTimerInit stops the timer and restores the initial status.
                        verifyCodetimer.Tick += (object sender, EventArgs args) =>
                        {
                            VerifyCodeTimerCount--;
                            GainString();

                            if (VerifyCodeTimerCount <= 0)
                            {
                                VerifyTimerInit();
                            }
                        };
                    }
                }
            }
        }

        /// <summary>
        /// Public and shared with the VerifyCodeStatus setter and VerifyTimerInit, which create,
        /// start and stop it.
        /// </summary>
        public DispatcherTimer verifyCodetimer = null;

        /// <summary>
        /// Stops the countdown and resets the status and count. Clearing HaveSendedVerifyCode
        /// restores the "send" text.
        /// </summary>
        private void VerifyTimerInit()
        {
            if (verifyCodetimer != null)
            {
                verifyCodetimer.Stop();
            }

            VerifyCodeStatus = VerifyCodeStatus.InitStatus;
            VerifyCodeTimerCount = 60;
            HaveSendedVerifyCode = false;
        }

        /// <summary>
        /// Returns both the login state and the code status to their starting values, which cancels
        /// any pending failure reset.
        /// </summary>
        public void InitCodeStatus()
        {
            LoginState = ELoginState.E_LOGIN_INIT;
            VerifyCodeStatus = VerifyCodeStatus.InitStatus;
        }

        /// <summary>
        /// Puts the count before the resource text, or after it when AppUtils.slanguage is exactly
        /// "EN". With a count of 45 the result is "45s" plus the text, or the text plus "45s" for
        /// English.
        /// </summary>
        private void GainString()
        {
            String view = (String)Application.Current.TryFindResource("reSendVerifycode");
            ReSendText = (VerifyCodeTimerCount.ToString() + "s") + view;
            if (AppUtils.slanguage.Equals("EN"))
            {
                ReSendText = view + VerifyCodeTimerCount.ToString() + "s";
            }
        }

        private int count;

        public int VerifyCodeTimerCount
        {
            get { return count; }
            set
            {
                if (value != count)
                {
                    count = value;
                    RaisePropertyChanged("VerifyCodeTimerCount");
                }
            }
        }

        /// <summary>
        /// Loaded from the application resources when the instance is created. CurrentLanguage and
        /// HaveSendedVerifyCode reload it later.
        /// </summary>
        private string sendingText = (string)Application.Current.TryFindResource("sendVerifycode");

        public string ReSendText
        {
            get { return this.sendingText; }
            set
            {
                if (!value.Equals(sendingText))
                {
                    this.sendingText = value;
                    RaisePropertyChanged("ReSendText");
                }
            }
        }

        private ICommand verifyCode;

        public ICommand VerifyCodeLogin
        {
            get
            {
                // Cached on first use. The command parameter is the LoginType to use.
                return verifyCode
                    ?? (verifyCode = new RelayCommand<LoginType>(ExecuteVerifyCodeLogin));
            }
        }

        /// <summary>
        /// Sends a verification-code login for the given type. Anonymous logins send a display
        /// name, and account or two-step code logins send an empty one. Password, scan and plain
        /// anonymous types return at once. The request is sent only when both the account and the
        /// code are present.
        /// </summary>
        private void ExecuteVerifyCodeLogin(LoginType ltype)
        {
            RealLoginMode = ltype;
            string name = string.Empty;
            switch (ltype)
            {
                case LoginType.AnonymousVerifyCodeLogin:
                    // A blank or whitespace-only anonymous name is sent as "PC-Anony".
                    name = (string.IsNullOrWhiteSpace(AnonymousName) ? "PC-Anony" : AnonymousName);
                    break;
                case LoginType.TwoStepVerifyVerifyCodeLogin:
                case LoginType.AccountVerifyCodeLogin:
                    name = "";
                    break;
                case LoginType.AccountPasswordLogin:
                case LoginType.TwoStepVerifyPasswordLogin:
                case LoginType.ScanQRCodeLogin:
                case LoginType.AnonymousLogin:
                    return;
            }
            log.Info(string.Format("call ExecuteVerifyCodeLogin  para:AnonymousPhone:{0},AnonyMousVerifyCode:{1},type:{2},name:{3}",
            AnonymousPhoneWithCountryCode, AnonyMousVerifyCode, ltype, name));
            string account = string.Empty;
            string verifyCode = string.Empty;
            // Two-step logins read the two-step fields. Every other type reads the anonymous phone
            // and code fields.
            if (RealLoginMode == LoginType.TwoStepVerifyVerifyCodeLogin)
            {
                account = TwoStepVerifyPhoneWithCountryCode;
                verifyCode = TwoStepVerifyVerifyCode;
            }
            else
            {
                account = AnonymousPhoneWithCountryCode;
                verifyCode = AnonyMousVerifyCode;
            }
            
            // An empty account or an empty code sends nothing.
            if (!string.IsNullOrEmpty(account) && !string.IsNullOrEmpty(verifyCode))
            {
                AppUIState.getIntance().mAnonymousLogin = false;
                AppUIState.getIntance().mLocalSetting.isNeedHandlePwdExpire = true;
                NemoServiceFactory.getNemoService()?.restVerifyCodeLogin(account, verifyCode, name);
            }
            else
            {
                // An error is shown only for account code logins where a code was typed, which
                // means the phone part is missing.
                if (RealLoginMode == LoginType.AccountVerifyCodeLogin && !string.IsNullOrEmpty(AnonyMousVerifyCode))
                {
                    VerifyCodeStatus = VerifyCodeStatus.VerifyCodeError;
                    VerifyCodeErrorTip = (string)Application.Current.TryFindResource("inputVerifyCodeHint");
                }
            }
        }

        private string verifyCodeTip = (string)Application.Current.TryFindResource("TBVerificationCodeInputErrorHint");

        public string VerifyCodeErrorTip
        {
            get { return verifyCodeTip; }
            set
            {
                if (null != value && !value.Equals(verifyCodeTip))
                {
                    verifyCodeTip = value;
                    RaisePropertyChanged("VerifyCodeErrorTip");
                }
            }
        }

        #region RestAccount Operation

        private ICommand updateAccountLoginMode;

        public ICommand AccountLoginMode
        {
            get
            {
                return updateAccountLoginMode
                    ?? (updateAccountLoginMode = new RelayCommand<bool>(ActionAccountLoginModeCmd));
            }
        }

        /// <summary>
        /// Switches between password and code login only when the requested mode differs from the
        /// current one. For example, true while in AccountVerifyCodeLogin resets the code status,
        /// switches to AccountPasswordLogin and rechecks the button.
        /// </summary>
        private void ActionAccountLoginModeCmd(bool isAccountPsw)
        {
            log.Info(string.Format("ActionAccountLoginModeCmd,RealLoginMode:{0}", RealLoginMode));
            if (isAccountPsw != ((RealLoginMode == LoginType.AccountPasswordLogin)? true : false))
            {
                InitCodeStatus();
                RealLoginMode = ((isAccountPsw) ? LoginType.AccountPasswordLogin : LoginType.AccountVerifyCodeLogin);

                CheckLoginButtonEnable();
            }
        }

        private LoginType loginMode;
        private BitmapImage loginbackimage;

        /// <summary>
        /// Setting the same mode again raises nothing.
        /// </summary>
        public LoginType RealLoginMode
        {
            get { return this.loginMode; }
            set
            {
                if (value != this.loginMode)
                {
                    this.loginMode = value;
                    RaisePropertyChanged("RealLoginMode");
                }
            }
        }

        #endregion RestAccount Operation

        /// <summary>
        /// If the typed name no longer matches the selected record when the drop-down closes,
        /// reassigning the same record runs its setter again and restores the name and password
        /// from it.
        /// </summary>
        public void onDropClosed()
        {
            if (!UserName.Equals(CurrentUsersInfo.Name))
            {
                CurrentUsersInfo = CurrentUsersInfo;
            }
        }

        private ObservableCollection<CountryCode> mCountryCodeList = new ObservableCollection<CountryCode>();

        public ObservableCollection<CountryCode> CountryCodeList
        {
            get { return mCountryCodeList; }
            set
            {
                if (value != null)
                {
                    mCountryCodeList = value;
                    RaisePropertyChanged("CountryCodeList");
                }
            }
        }

        /// <summary>
        /// Matching uses string.Equals, so it is exact and case-sensitive. The list must hold at
        /// least one entry, or the fallback index throws when nothing matches.
        /// </summary>
        public CountryCode FindCountryCode(string code)
        {
            // A code no entry has gives the first entry.
            return CountryCodeList.FirstOrDefault(tempCountry => tempCountry.Code.Equals(code)) ?? CountryCodeList[0];
        }

        private CountryCode mSelectedCountryCode = new CountryCode();

        public CountryCode SelectedCountryCode
        {
            get { return mSelectedCountryCode; }
            set
            {
                if (value != null)
                {
                    mSelectedCountryCode = value;
                    RaisePropertyChanged("SelectedCountryCode");
                }
            }
        }

        /// <summary>
        /// Fills CountryCodeList from the "CountryCodes" string-array resource and selects a
        /// default entry in all three pickers.
        /// </summary>
        private void InitCountryCodeList()
        {
            var countryCodeList = (string[])Application.Current.FindResource("CountryCodes");
            foreach (var item in countryCodeList)
            {
                // Each resource string is split on commas, and the first two parts go to the
                // CountryCode constructor. A string without a comma throws here.
                var splits = item.Split(',');
                var countryCode = new CountryCode(splits[0], splits[1]);
                CountryCodeList.Add(countryCode);
            }
            // Position 42 is the default for all three pickers, so the resource must hold at least
            // 43 entries.
            SelectCountryCode = CountryCodeList.ElementAt(42);
            SelectedCountryCode = CountryCodeList.ElementAt(42);
            TwoStepVerifyCountryCode = CountryCodeList.ElementAt(42);
        }

        private BitmapImage mloginLogo = Res.GetBitmapImage("imgLoginLogo");

        private BitmapImage splashLogo = Res.GetBitmapImage("imgLoginLogoSplash");

        private string mVendorSeiviceAggment = Res.GetString("torreraProtol");

        /// <summary>
        /// Counts down from 60 in ReGetVerificationCodeTimerEvent, while
        /// mResendVerificationCodeTime holds the text shown.
        /// </summary>
        private int mCountdown = 60;
        private string mResendVerificationCodeTime = "(60s)";

        private DispatcherTimer mResendVertifyCodeTimer = null;

        public string ResendVerificationCodeTime
        {
            get { return mResendVerificationCodeTime; }
            set
            {
                if (null != value && !value.Equals(mResendVerificationCodeTime))
                {
                    this.mResendVerificationCodeTime = value;
                    RaisePropertyChanged("ResendVerificationCodeTime");
                }
            }
        }

        public bool ResendVerificationCodeBtnEnable
        {
            get { return mResendVerificationCodeBtnEnable; }
            set
            {
                if (!value.Equals(mResendVerificationCodeBtnEnable))
                {
                    this.mResendVerificationCodeBtnEnable = value;
                    RaisePropertyChanged("ResendVerificationCodeBtnEnable");
                }
            }
        }

        /// <summary>
        /// Replaces any running resend timer, disables the resend button and starts a new 60-second
        /// countdown at one tick per second.
        /// </summary>
        public void StartResendTimer()
        {
            if (mResendVertifyCodeTimer != null)
            {
                mResendVertifyCodeTimer.Stop();
                mResendVertifyCodeTimer = null;
            }

            ResendVerificationCodeBtnEnable = false;

            mCountdown = 60;
            ResendVerificationCodeTime = "(60s)";

            mResendVertifyCodeTimer = new DispatcherTimer();
            mResendVertifyCodeTimer.Interval = new TimeSpan(0, 0, 0, 0, 1000);
            mResendVertifyCodeTimer.Tick += new EventHandler(ReGetVerificationCodeTimerEvent);
            mResendVertifyCodeTimer.Start();
        }

        private void ReGetVerificationCodeTimerEvent(object sender, EventArgs e)
        {
            // The current value is shown and then decremented. The first tick shows "(60s)" and
            // the sixtieth shows "(1s)"; the count then reaches 0, the timer stops, the text
            // empties and the button is enabled again.
            ResendVerificationCodeTime = "(" + (mCountdown--) + "s)";
            if (mCountdown <= 0)
            {
                mResendVertifyCodeTimer.Stop();
                mResendVertifyCodeTimer = null;

                ResendVerificationCodeTime = "";
                ResendVerificationCodeBtnEnable = true;
            }
        }

        // retrieve customer password
        private string mRegisterCellphone = string.Empty;

        private string mForgotPassword = string.Empty;

        private string mRegisterName = string.Empty;
        private string mRegisterPassword = string.Empty;

        private string mRegisterAccount = string.Empty;

        private string mRegisterEmail = string.Empty;
        private string mRegisterVerificationCode = string.Empty;
        private string mRegisterVerificationCodeHint = string.Empty;
        private string mRegisterPasswordHint = Res.GetString("inputPasswordEnhancementHint2");
        /// <summary>
        /// Chooses the forgot-password path over registration in RegisterExecute and
        /// VerityCodeExecute.
        /// </summary>
        public bool IsForgotStat = false;

        public string RegisterCellphone
        {
            get { return mRegisterCellphone; }
            set
            {
                if (null != value && !value.Equals(mRegisterCellphone))
                {
                    this.mRegisterCellphone = value;
                    RaisePropertyChanged("RegisterCellphone");
                }
            }
        }

        public string ForgotPassword
        {
            get { return mForgotPassword; }
            set
            {
                if (null != value && !value.Equals(mForgotPassword))
                {
                    this.mForgotPassword = value;
                    RaisePropertyChanged("ForgotPassword");
                }
            }
        }

        public Visibility ForgotPasswordPbVisible
        {
            get { return mForgotPasswordPbVisible; }
            set
            {
                mForgotPasswordPbVisible = value;
                RaisePropertyChanged("ForgotPasswordPbVisible");
            }
        }

        public Visibility ForgotPasswordTbVisible
        {
            get { return mForgotPasswordTbVisible; }
            set
            {
                mForgotPasswordTbVisible = value;
                RaisePropertyChanged("ForgotPasswordTbVisible");
            }
        }

        public ImageSource ForgotPasswordShowIcon
        {
            get { return mForgotPasswordShowIcon; }
            set
            {
                mForgotPasswordShowIcon = value;
                RaisePropertyChanged("ForgotPasswordShowIcon");
            }
        }

        /// <summary>
        /// Each call flips between a masked and a plain view of the forgotten password and swaps
        /// the eye icon to match.
        /// </summary>
        public void UpdateForgotPasswordShowStatus()
        {
            isShowForgotPasswordContent = !isShowForgotPasswordContent;
            ForgotPasswordPbVisible = isShowForgotPasswordContent ? Visibility.Collapsed : Visibility.Visible;
            ForgotPasswordTbVisible = isShowForgotPasswordContent ? Visibility.Visible : Visibility.Collapsed;
            ForgotPasswordShowIcon = isShowForgotPasswordContent ? Res.GetBitmapImage("IconContentShow") : Res.GetBitmapImage("IconContentHide");
        }

        public string RegisterName
        {
            get { return mRegisterName; }
            set
            {
                if (null != value && !value.Equals(mRegisterName))
                {
                    this.mRegisterName = value;
                    RaisePropertyChanged("RegisterName");
                }
            }
        }

        public string RegisterPassword
        {
            get { return mRegisterPassword; }
            set
            {
                if (null != value && !value.Equals(mRegisterPassword))
                {
                    this.mRegisterPassword = value;
                    RaisePropertyChanged("RegisterPassword");
                }
            }
        }

        //密码安全强化
        public string RegisterPasswordHint
        {
            get { return mRegisterPasswordHint; }
            set
            {
                if (null != value && !value.Equals(mRegisterPasswordHint))
                {
                    this.mRegisterPasswordHint = value;
                    RaisePropertyChanged("RegisterPasswordHint");
                }
            }
        }

        public string RegisterAccount
        {
            get { return mRegisterAccount; }
            set
            {
                if (null != value && !value.Equals(mRegisterAccount))
                {
                    this.mRegisterAccount = value;
                    // The hint is rebuilt around the new account. RegisterInfoClear clears the
                    // hint after the account for this reason.
                    RegisterVerificationCodeHint = (string)Application.Current.FindResource("TextVerifyCodeHint1")
                                    + value + (string)Application.Current.FindResource("TextVerifyCodeHint2");
                    RaisePropertyChanged("RegisterAccount");
                }
            }
        }

        public string RegisterEmailInfo
        {
            get { return mRegisterEmail; }
            set
            {
                if (null != value && !value.Equals(mRegisterEmail))
                {
                    this.mRegisterEmail = value;
                    RaisePropertyChanged("RegisterEmailInfo");
                }
            }
        }

        public string RegisterVerificationCode
        {
            get { return mRegisterVerificationCode; }
            set
            {
                if (null != value && !value.Equals(mRegisterVerificationCode))
                {
                    this.mRegisterVerificationCode = value;
                    RaisePropertyChanged("RegisterVerificationCode");
                }
            }
        }

        public string RegisterVerificationCodeHint
        {
            get { return mRegisterVerificationCodeHint; }
            set
            {
                if (null != value && !value.Equals(mRegisterVerificationCodeHint))
                {
                    this.mRegisterVerificationCodeHint = value;
                    RaisePropertyChanged("RegisterVerificationCodeHint");
                }
            }
        }

        /// <summary>
        /// Builds the account as code-number from the selected country and the typed phone, then
        /// requests a verification code for either the forgot-password flow or the registration
        /// flow. A phone that is not all digits sends nothing.
        /// </summary>
        private void RegisterExecute()
        {
            log.Info("===register===: mRegisterCellphone: " + mRegisterCellphone);
            // Any run of digits passes, including ones with a leading zero. An empty value, or one
            // containing spaces or '+', fails.
            if (Regex.IsMatch(mRegisterCellphone, @"^[0-9]\d*$") &&
                mRegisterCellphone.Length > 0)
            {
                RegisterAccount = mSelectedCountryCode.Code + "-" + mRegisterCellphone;
                if (IsForgotStat)
                {
                    RealVerifyCodeSource = VerifyCodeSource.ForgotPassword;
                    // The second argument is false on the forgot-password path and true for
                    // registration.
                    NemoServiceFactory.getNemoService()?.restVerficationCode(mRegisterAccount, false);
                }
                else
                {
                    RealVerifyCodeSource = VerifyCodeSource.Register;
                    NemoServiceFactory.getNemoService()?.restVerficationCode(mRegisterAccount,true);
                }
            }
        }

        private bool CanRegister()
        {
            return true;
        }

        public ICommand Register
        {
            get
            {
                // Each read builds a new command, and CanRegister always allows it.
                return new RelayCommand(RegisterExecute, CanRegister);
            }
        }

        /// <summary>
        /// Checks the typed code and, for the forgot-password path, the new password. It then
        /// either requests the password change or asks the server to verify the code. Invalid input
        /// returns without any message.
        /// </summary>
        private void VerityCodeExecute()
        {
            log.Info("===VerityCodeExecute===: verficationCode:" + this.mRegisterVerificationCode);
            if (IsForgotStat)
            {
                // The forgot-password path needs a code and a password of 6 to 16 characters. A
                // 5-character password or a 17-character one returns at once.
                if (mRegisterVerificationCode.Length <= 0 || mForgotPassword.Length < 6 || mForgotPassword.Length > 16)
                {
                    return;
                }

                if (!UICommons.Base.Utils.CheckPasswordRules(mForgotPassword, DataManager.GetInstance().IsStrongPasswordMode))
                {
                    return;
                }
            }
            else if (mRegisterVerificationCode.Length <= 0)
            {
                return;
            }

            if (IsForgotStat)
            {
                ResetPwdSource = ResetPwdSourceForgot;

                // The old password is sent empty. The account and code identify the user instead.
                NemoServiceFactory.getNemoService()?.restModifyPassword(
                    "", mForgotPassword,
                    RegisterAccount, RegisterVerificationCode);
            }
            else
            {
                NemoServiceFactory.getNemoService()?.restVerifyVerficationCode(RegisterAccount, RegisterVerificationCode);
            }
        }

        private bool CanVerityCode()
        {
            return true;
        }

        public ICommand VerityCode
        {
            get
            {
                return new RelayCommand(VerityCodeExecute, CanVerityCode);
            }
        }

        /// <summary>
        /// Sends the collected registration fields as they stand, with no checks of its own.
        /// </summary>
        public void RegisterAccountFuc()
        {
            NemoServiceFactory.getNemoService()?.restRegisterAccountCode(
                mRegisterAccount, mRegisterName, mRegisterPassword, mRegisterEmail, mRegisterVerificationCode);
        }

        /// <summary>
        /// Validates the name, password and email, then asks the server to check the email format.
        /// isRegisteringBeforeLogin is set before the request. Invalid input returns without any
        /// message.
        /// </summary>
        private void RegisterUserInfoExecute()
        {
            log.Info("===RegisterUserInfoExecute===: mRegisterName: " + this.mRegisterName
                + ", Email:" + this.mRegisterEmail);

            // Names containing any of the listed punctuation characters, or a tab or line break,
            // are rejected. For example, "a-b" or "x@y" fails.
            bool isInvalidName = Regex.IsMatch(mRegisterName, @"[\;\:\,\=\-\(\)\@\#*\\\r\n\t\]\[\}\{]+");
            if ((mRegisterName.Length <= 0) ||
                (mRegisterPassword.Length <= 0) ||
                (mRegisterEmail.Length <= 0) || isInvalidName)
            {
                return;
            }

            if (!UICommons.Base.Utils.CheckPasswordRules(mRegisterPassword, DataManager.GetInstance().IsStrongPasswordMode))
            {
                return;
            }

            // The email bytes are taken with Encoding.Default and sent as Base64.
            byte[] bytes = System.Text.Encoding.Default.GetBytes(mRegisterEmail);
            String emailBase64 = Convert.ToBase64String(bytes);
            AppUIState.getIntance().isRegisteringBeforeLogin = true;
            // check whether register for the true login
            NemoServiceFactory.getNemoService()?.restCheckRegisterFormat(0, emailBase64);
        }

        private bool CanRegisterUserInfo()
        {
            return true;
        }

        public ICommand RegisterUserInfo
        {
            get
            {
                return new RelayCommand(RegisterUserInfoExecute, CanRegisterUserInfo);
            }
        }

        /// <summary>
        /// The account is cleared before the hint, because clearing the account rebuilds the hint
        /// from the two resource strings; the later line then empties it.
        /// </summary>
        public void RegisterInfoClear()
        {
            RegisterAccount = string.Empty;
            RegisterCellphone = string.Empty;
            RegisterName = string.Empty;
            RegisterPassword = string.Empty;
            RegisterEmailInfo = string.Empty;
            RegisterVerificationCode = string.Empty;
            RegisterVerificationCodeHint = string.Empty;
            ForgotPassword = string.Empty;
        }

        #region Third Platform
        public string PlatformName
        {
            set
            {
                if (null != value && !value.Equals(platName))
                {
                    this.platName = value;
                    RaisePropertyChanged("PlatformName");
                }
            }
            get
            {
                return platName;
            }
        }

        public string ThirdLoginDisplayname
        {
            set
            {
                if (null != value && !value.Equals(thirdDisplayname))
                {
                    this.thirdDisplayname = value;
                    RaisePropertyChanged("ThirdLoginDisplayname");
                }
            }
            get
            {
                return thirdDisplayname;
            }
        }

        public ThirdPlatform CurrentPlatform
        {
            set
            {
                // A platform with the same platformName as the current one is ignored, so
                // reselecting it raises nothing.
                if (value != null && !value.platformName.Equals(currentPlat.platformName))
                {
                    this.currentPlat = value;
                    RaisePropertyChanged("CurrentPlatform");
                }
            }
            get
            {
                return currentPlat;
            }
        }

        public ObservableCollection<ThirdPlatform> ThirdPlatformCollection
        {
            get
            {
                return thirdPlatCollection;
            }
            set {
                this.thirdPlatCollection = value;
                RaisePropertyChanged("ThirdPlatformCollection");
            }
        }

        /// <summary>
        /// Every entry with a matching platformName is assigned in turn, so the last match in the
        /// collection wins.
        /// </summary>
        internal void UpdateCurrentPlatformInfo(ThirdPlatform text)
        {
            foreach (var item in ThirdPlatformCollection)
            {
                if (item.platformName.Equals(text.platformName))
                {
                    CurrentPlatform = item;
                }
            }
        }

        public void GetThirdPlatform()
        {
            NemoServiceFactory.getNemoService()?.restGetThirdPlatform();
        }
        /// <summary>
        /// Refills ThirdPlatformCollection from a JSON response. With no response it uses a single
        /// entry read from the application settings. Parse errors are only logged, which leaves the
        /// list empty or partly filled.
        /// </summary>
        internal void ThirdPlatformResult(object response)
        {
            try
            {
                ThirdPlatformCollection.Clear();
                if (response == null)
                {
                    ThirdPlatform platform = new ThirdPlatform();
                    // The "platformCode", "platformName" and "url" keys come from the
                    // application's configuration appSettings section.
                    platform.platformCode = ConfigurationManager.AppSettings["platformCode"];
                    platform.platformName = ConfigurationManager.AppSettings["platformName"];
                    platform.url = ConfigurationManager.AppSettings["url"];
                    ThirdPlatformCollection.Add(platform);
                    // Assigning the collection to itself raises the ThirdPlatformCollection change
                    // notification after the in-place edits.
                    ThirdPlatformCollection = ThirdPlatformCollection;
                    return;
                }
                string resp = response as string;

                ThirdPlatform ThirdPlatform = new ThirdPlatform();
                // An unparsable body or a missing data list leaves the collection empty.
                ThirdPlatformResponse platResponse = JsonUtil.toObject(resp, typeof(ThirdPlatformResponse)) as ThirdPlatformResponse;
                if (platResponse != null)
                {
                    if (platResponse.data != null)
                    {
                        foreach (var item in platResponse.data)
                        {
                            ThirdPlatformCollection.Add(item);
                        }
                    }

                }
                ThirdPlatformCollection = ThirdPlatformCollection;
            }
            catch (Exception e)
            {
                log.Info(string.Format("error in ThirdPlatformResult:{0}", e));
            }
        }

        /// <summary>
        /// Parses the callback URL into name-value pairs and sends the third-party login with its
        /// type, code and personId. The display name is kept for the view. A URL that cannot be
        /// parsed returns the form to the initial state.
        /// </summary>
        public void ThirdLogin(string url)
        {
            log.Warn("---loginExecute normal---");
            LoginState = ELoginState.E_LOGIN_LOGING;

            AppUIState.getIntance().mAnonymousLogin = false;

            string type = string.Empty;
            try
            {
                nvc = AppUtils.ParseUrl(url,out type);
            }
            catch (Exception)
            {
                log.Error("ThirdLogin---------- parseUrl error - url : " + url);
                LoginState = ELoginState.E_LOGIN_INIT;
                return;
            }

            string platformCode = string.Empty;
            string code = string.Empty;
            string personId = string.Empty;

            // Reached only when ParseUrl succeeded, so nvc holds the values of this url.
            platformCode = nvc.Get("type");
            code = nvc.Get("code");
            personId = nvc.Get("personId");
            ThirdLoginDisplayname = nvc.Get("displayName");

            // Third-party logins turn password-expiry handling off.
            AppUIState.getIntance().mLocalSetting.isNeedHandlePwdExpire = false;
            NemoServiceFactory.getNemoService()?.restThirdLogin(platformCode, code, personId);
        }
        #endregion
        /// <summary>
        /// Replaces the whole history with the single given record and makes it current.
        /// </summary>
        public void onLoginUserResult(UserLoginInfo UsersInfolx)
        {
            ObservableCollection<UserLoginInfo> usersinfoLoginxo = new ObservableCollection<UserLoginInfo>();
            usersinfoLoginxo.Add(UsersInfolx);
            UsersInfo = usersinfoLoginxo;
            log.Info("set CurrentUsersInfo:" + JsonUtil.toJson(UsersInfo));
            CurrentUsersInfo = UsersInfolx;
        }
        public ImageSource QRLoginImage
        {
            get
            {
                return qrloginImage;
            }
            set
            {
                this.qrloginImage = value;
                RaisePropertyChanged("QRLoginImage");
            }
        }

        public bool LoginQRInfoQuerySuccessful
        {
            get { return querySuccess; }
            set
            {
                this.querySuccess = value;
                RaisePropertyChanged("LoginQRInfoQuerySuccessful");
            }
        }

        /// <summary>
        /// No change notification. onLoginQRinfoResult sets it before rendering the code.
        /// </summary>
        public LoginQRInfo LoginQRCodeInfo
        {
            get
            {
                return qrCodeInfo;
            }
            set
            {
                qrCodeInfo = value;
            }
        }

        /// <summary>
        /// On success, stores the QR info with its arrival time and lifetime, renders it, and
        /// starts the shared two-second poll for its status. On failure, shows an error code image
        /// and sets FAIL_UNKNOWN.
        /// </summary>
        public void onLoginQRinfoResult(LoginQRInfo buf, RestAPIResults result)
        {
            if ((buf != null) && result == RestAPIResults.NoError)
            {
                LoginQRCodeInfo = buf;
                LoginQRCodeInfo.storedTime = DateTime.Now;
                // The lifetime is copied from expires, and storedTime marks its start.
                LoginQRCodeInfo.storeDuration = LoginQRCodeInfo.expires;
                LoginQRInfoQuerySuccessful = true;

                log.Info(string.Format("onLoginQRinfoResult:{0}", buf));

                QRLoginImage = DataManager.GetInstance().CreateQrCode(LoginQRCodeInfo.content, false, 20);

                // The timer is created once and shared through the static field, and each tick
                // asks the service for the QR status.
                if (timer == null)
                {
                    timer = new DispatcherTimer()
                    {
                        Interval = TimeSpan.FromMilliseconds(2000)
                    };
                    timer.Tick += (s, arg) =>
                    {
                        NemoServiceFactory.getNemoService()?.getLoginQRcodeStatus();
                    };
                }

                // Starts the timer only when it is stopped, so repeated results do not restart a
                // poll that is already running.
                if (!timer.IsEnabled)
                {
                    timer.Start();
                }
            }
            else
            {
                // The code image for the fixed error text is shown so that the view does not keep
                // an old code. FAIL_UNKNOWN also arms the five-second reset.
                LoginQRInfoQuerySuccessful = false;
                QRLoginImage = DataManager.GetInstance().CreateQrCode("qrcode error", false, 20);
                LoginState = ELoginState.E_LOGIN_FAIL_UNKNOWN;
                LoginErrorText = (String)Application.Current.TryFindResource("networkconnectionError");
            }
        }

        /// <summary>
        /// Reacts to a polled QR status. Codes 201, 202, 205 and any code not listed change
        /// nothing. Errors and a null status are ignored.
        /// </summary>
        public void onLoginQRCodeStatus(LoginQRstatus lqr, RestAPIResults result)
        {
            if (result == RestAPIResults.NoError)
            {
                if (lqr != null)
                {
                    switch (lqr.code)
                    {
                        case 201:
                            break;
                        case 202:
                            break;
                        case 203:
                            // Polling stops and the code is marked as no longer valid.
                            LoginQRInfoQuerySuccessful = false;
                            OnRestQRloginSuccessful();
                            break;
                        case 204:
                            AppUIState.getIntance().mLocalSetting.isNeedHandlePwdExpire = false;
                            // Sends the QR login, stops polling, then requests fresh QR info,
                            // which restarts polling through onLoginQRinfoResult.
                            NemoServiceFactory.getNemoService()?.QRLogin();
                            OnRestQRloginSuccessful();
                            NemoServiceFactory.getNemoService()?.getLoginQRInfo();
                            break;
                        case 205:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Stops polling but keeps the timer, so onLoginQRinfoResult can start it again.
        /// </summary>
        public void OnRestQRloginSuccessful()
        {
            if (timer != null && timer.IsEnabled)
            {
                timer.Stop();
            }
        }

        public bool isScanMode
        {
            get
            {
                return this.scanMode;
            }
            set
            {
                this.scanMode = value;
                RaisePropertyChanged("isScanMode");
            }
        }

        public DBQRloginConfig QRscanloginConfig
        {
            get
            {
                // Loaded lazily from the database JSON on first read. A missing or unparsable
                // value gives a new default config, so the getter does not return null.
                if (qrAutoconfig == null)
                {
                    qrAutoconfig = JsonUtil.toObject(NemoServiceFactory.getNemoService()?.dbGetQRloginConfig(),
                        typeof(DBQRloginConfig)) as DBQRloginConfig;
                    if (qrAutoconfig == null)
                    {
                        qrAutoconfig = new DBQRloginConfig();
                    }
                    // Scan mode is switched off on each fresh load, whatever was stored.
                    qrAutoconfig.isScanLoginMode = false;
                }
                return qrAutoconfig;
            }
            set
            {
                if (value != null)
                {
                    // The new config's autoLogin is copied into mIsAutoLogin and the current
                    // record without raising IsAutoLogin.
                    qrAutoconfig = value;

                    mIsAutoLogin = qrAutoconfig.autoLogin;
                    currentUsersInfo.AutoLogin = qrAutoconfig.autoLogin;
                }
            }
        }

        public void updateQRloginConfig(DBQRloginConfig config)
        {
            // Reading the property first loads the stored config if needed, and the setter then
            // replaces it. A null config is ignored by the setter.
            if (QRscanloginConfig != null)
            {
                QRscanloginConfig = config;
            }
        }

        public RelayCommand<MouseEventArgs> BorderBar_MouseMove
        {
            get
            {
                return borderBar_MouseMove ?? (borderBar_MouseMove = new RelayCommand<MouseEventArgs>((e) =>
                {
                    if (e.LeftButton == MouseButtonState.Pressed)
                    {
                        // Marking the event handled stops it from reaching parent handlers while
                        // the left button is held over the border.
                        e.Handled = true;
                    }
                }));
            }
        }

        public bool LoginButtonEnable
        {
            get { return this.enableLoginButton; }
            set
            {
                // Always raises, even when the value is unchanged.
                enableLoginButton = value;
                RaisePropertyChanged("LoginButtonEnable");
            }
        }

        // Login Enable Logic
        private void CheckLoginButtonEnable()
        {
            // Only the two account modes are checked, using the backing fields. For example, name
            // "a" with an empty password disables the button. Other modes leave the button as it
            // is.
            if (loginMode == LoginType.AccountPasswordLogin)
            {
                if (string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(password))
                {
                    LoginButtonEnable = false;
                }
                if (!string.IsNullOrEmpty(userName) && !string.IsNullOrEmpty(password))
                {
                    LoginButtonEnable = true;
                }
            }
            else if (loginMode == LoginType.AccountVerifyCodeLogin)
            {
                if (string.IsNullOrEmpty(anonymousVerify) || string.IsNullOrEmpty(anonyPhone))
                {
                    LoginButtonEnable = false;
                }
                if (!string.IsNullOrEmpty(anonymousVerify) && !string.IsNullOrEmpty(anonyPhone))
                {
                    LoginButtonEnable = true;
                }
            }
        }

        /// <summary>
        /// Writes the current record to the database. It writes nothing when the name or the
        /// password is blank, even for records that do not store a password.
        /// </summary>
        public void SaveDBLoginUserInfo()
        {
            DBLoginUserInfo loginInfo = new DBLoginUserInfo();
            loginInfo.userID = CurrentUsersInfo.Name;
            loginInfo.storePassword = CurrentUsersInfo.StorePassword;
            loginInfo.autoLogin = CurrentUsersInfo.AutoLogin;
            loginInfo.date = CurrentUsersInfo.LoginDate;
            loginInfo.accountType = CurrentUsersInfo.AccountType;
            if (string.IsNullOrWhiteSpace(loginInfo.userID) ||
                string.IsNullOrWhiteSpace(CurrentUsersInfo.Password))
            {
                return;
            }

            if (CurrentUsersInfo.StorePassword)
            {
                loginInfo.password = PasswordProtection.protect(CurrentUsersInfo.Password);
            }
            else
            {
                loginInfo.password = string.Empty;
            }
            NemoServiceFactory.getNemoService()?.dbUpdateLoginUser(loginInfo);
        }

        private ICommand continueSSO;

        public string EnterpriseDomain
        {
            get { return enterpriseDomain; }
            set
            {
                if (null != value)
                {
                    this.enterpriseDomain = value;
                    // A non-empty domain enables the continue button at full opacity. An empty one
                    // disables it and dims it to 0.3.
                    if (enterpriseDomain.Length > 0)
                    {
                        BtnContinueEnable = true;
                        BtnContinueOpacity = 1;
                    }
                    else
                    {
                        BtnContinueEnable = false;
                        BtnContinueOpacity = 0.3;
                    }
                    RaisePropertyChanged("EnterpriseDomain");
                }
            }
        }

        public bool RemeberDomain
        {
            get { return remeberDomain; }
            set {
                remeberDomain = value;
                RaisePropertyChanged("RemeberDomain");
            }
        }

        public bool BtnContinueEnable
        {
            get { return btnContinueEnable; }
            set
            {
                btnContinueEnable = value;
                RaisePropertyChanged("BtnContinueEnable");
            }
        }

        public double BtnContinueOpacity
        {
            get { return btnContinueOpacity; }
            set
            {
                btnContinueOpacity = value;
                RaisePropertyChanged("BtnContinueOpacity");
            }
        }

        public Visibility ErrorHintvisible
        {
            get { return errorHintvisible; }
            set
            {
                errorHintvisible = value;
                RaisePropertyChanged("ErrorHintvisible");
            }
        }

        /// <summary>
        /// Saves the typed domain together with the remember flag.
        /// </summary>
        public void SaveEnterpriseDomain()
        {
            DBEnterpriseDomain Domain = new DBEnterpriseDomain(enterpriseDomain, remeberDomain);

            NemoServiceFactory.getNemoService()?.dbUpdateEnterpriseDomain(Domain);
        }

        public ICommand ContinueSSO
        {
            get
            {
                return continueSSO ?? (continueSSO = new RelayCommand(ContinueServerSSO));
            }
        }

        /// <summary>
        /// The answer arrives in onEnterpriseDomainResponse.
        /// </summary>
        private void ContinueServerSSO()
        {
            NemoServiceFactory.getNemoService()?.getLdapEnterpriseDomain(EnterpriseDomain);
        }

        /// <summary>
        /// Handles the enterprise-domain lookup. An error, a missing body or missing data shows the
        /// hint. Otherwise the hint is hidden and the current SSO step of the login window decides
        /// what happens next.
        /// </summary>
        public void onEnterpriseDomainResponse(string buf, RestAPIResults result)
        {
            if (buf == null || result != RestAPIResults.NoError)
            {
                ErrorHintvisible = Visibility.Visible;
                return;
            }
            LDAPResponse domainResponse = JsonUtil.toObject(buf, typeof(LDAPResponse)) as LDAPResponse;
            if (domainResponse == null || domainResponse.data == null)
            {
                ErrorHintvisible = Visibility.Visible;
                return;
            }
            ErrorHintvisible = Visibility.Collapsed;

            if (AppUIState.getIntance().LoginWindow.CurrentSSOStep == LoginWindow.SSOLoginStep.step2)
            {
                // In step2 the returned URL is opened in the default browser only if it is an
                // absolute http or https address, and the domain is saved after that.
                if (!IsWebUrl(domainResponse.data.returnUrl))
                {
                    log.Error("onEnterpriseDomainResponse: returnUrl is not a web address");
                    ErrorHintvisible = Visibility.Visible;
                    return;
                }
                System.Diagnostics.Process.Start(domainResponse.data.returnUrl);
                SaveEnterpriseDomain();
            }
            else if (AppUIState.getIntance().LoginWindow.CurrentSSOStep == LoginWindow.SSOLoginStep.step3)
            {
                // In step3 the window moves to step2, and the domain field takes the value the
                // server returned.
                AppUIState.getIntance().LoginWindow.CurrentSSOStep = LoginWindow.SSOLoginStep.step2;
                EnterpriseDomain = domainResponse.data.domain;
            }
        }

        private static bool IsWebUrl(string url)
        {
            Uri uri;
            return Uri.TryCreate(url, UriKind.Absolute, out uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }

        private ICommand RegisterAndLogin;

        public ICommand RegisterAndLoginDone
        {
            get
            {
                return RegisterAndLogin ?? (RegisterAndLogin = new RelayCommand(RegisterLogin));
            }
        }

        private string lauguage;
        /// <summary>
        /// On a language change the resend text is redrawn in the new language: the plain "send"
        /// text if no code was sent, or the countdown text otherwise.
        /// </summary>
        public string CurrentLanguage
        {
            get { return this.lauguage; }
            set
            {
                if (null != value && !value.Equals(lauguage))
                {
                    this.lauguage = value;
                    RaisePropertyChanged("CurrentLanguage");
                    if (!sendedCode)
                    {
                        ReSendText = (string)Application.Current.TryFindResource("sendVerifycode");
                    }
                    else
                    {
                        GainString();
                    }
                }
            }
        }

        public string mAnonymousNewUserDisplayname = string.Empty;
        public string AnonymousNewUserDisplayname
        {
            get
            {
                return mAnonymousNewUserDisplayname;
            }
            set
            {
                mAnonymousNewUserDisplayname = value;
                RaisePropertyChanged("AnonymousNewUserDisplayname");
            }
        }

        private string mAnonymousNewUserPassword = string.Empty;
        public string AnonymousNewUserPassword
        {
            get
            {
                return mAnonymousNewUserPassword;
            }
            set
            {
                mAnonymousNewUserPassword = value;
                RaisePropertyChanged("AnonymousNewUserPassword");
            }
        }

        /// <summary>
        /// For anonymous code logins the new-user name and password are cleared first, so empty
        /// values are sent. The anonymous display name is always sent.
        /// </summary>
        private void RegisterLogin()
        {
            if (RealLoginMode == LoginType.AnonymousVerifyCodeLogin)
            {
                AnonymousNewUserDisplayname = string.Empty;
                AnonymousNewUserPassword = string.Empty;
            }

            AppUIState.getIntance().mLocalSetting.isNeedHandlePwdExpire = true;

            NemoServiceFactory.getNemoService()?.RestRegisterAndLoginSetInfo(mAnonymousNewUserDisplayname,
                mAnonymousNewUserPassword, AnonymousName);
        }

        /// <summary>
        /// Holds the cached login response found by setLoginRep. LoginExecute and TokenAutoLogin
        /// pass it to restLogin.
        /// </summary>
        private LoginResponse _loginRep = null;

        public LoginResponse LoginRep
        {
            get
            {
                return _loginRep;

            }
            set
            {
                _loginRep = value;
            }
        }

        /// <summary>
        /// Looks up the cached login response stored for this user and password. It keeps the
        /// response only when it is at most 15 days old and parses, and it unprotects its security
        /// key.
        /// </summary>
        private void setLoginRep(string username, string pwd)
        {
            log.Info("loginAuto getUserAutoLoginInfo!");
            // Cleared first, so every early return leaves no cached response.
            _loginRep = null;
            if (string.IsNullOrWhiteSpace(username) || string.IsNullOrWhiteSpace(pwd))
            {
                return;
            }
            // The password goes through PasswordProtection.protect before the lookup, so the
            // stored key must have been made the same way.
            var loginAutoInfo = NemoServiceFactory.getNemoService()?.getUserAutoLoginInfo(username, PasswordProtection.protect(pwd));
            if (loginAutoInfo != null && !string.IsNullOrWhiteSpace(loginAutoInfo.loginResponseInfo))
            {
                // The age limit is 15 days. A response from 16 days ago is dropped, while one from
                // 14 days ago is reused.
                if ((DateTime.Now - loginAutoInfo.startTime).TotalSeconds > new TimeSpan(15, 0, 0, 0).TotalSeconds)
                {
                    return;
                }

                LoginResponse rep = JsonUtil.toObject(loginAutoInfo.loginResponseInfo, typeof(LoginResponse)) as LoginResponse;
                if (rep != null)
                {
                    // The security key is stored protected and is turned back with unprotect
                    // before use.
                    rep.securityKey = PasswordProtection.unprotect(rep.securityKey);
                    _loginRep = rep;
                }
            }
        }
    }
}
