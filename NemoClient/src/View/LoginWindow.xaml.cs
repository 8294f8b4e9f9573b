/*
 * Runs the login window's code-behind: it picks title, logo and protocol text from
 * VersionUtil.CustomerizedKey, and it moves between the account, QR scan, anonymous join, phone
 * verification, registration, forgot-password, SSO and two-step verification panels by toggling
 * their Visibility. User actions go to the shared LoginViewModel commands or to INemoService
 * requests, and the public on... methods take the REST results back, either moving the panels
 * forward or showing hint texts. State is spread over the view model, the AppUIState and
 * DataManager singletons, the static QR expiry timer and the backing field of CurrentSSOStep. The
 * constructor sets branding and the first captcha. OnLoaded runs any automatic anonymous join or
 * login and then InitLoginPage, and Show repeats the page setup each time the hidden window is
 * shown again.
 */
using log4net;
using Microsoft.WindowsAPICodePack.Shell.PropertySystem;
using MS.WindowsAPICodePack.Internal;
using NemoClient.Locator;
using NemoClient.View.Common;
using NemoClient.View.Login;
using NemoClient.View.PopupWindows;
using NemoClient.View.Utils;
using NemoClient.ViewModel;
using VellaLix.Module.RestAPI;
using VellaLix.Service;
using VellaLix.Service.Types;
using VellaLix.Utils.Common;
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace NemoClient.View
{
    /// <summary>
    /// LoginWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LoginWindow : UICommons.Base.OWindow
    {
        /// <summary>
        /// Logger named after the class's simple name; the login, anonymous-call, QR and
        /// third-party paths all write their trace lines here.
        /// </summary>
        private static ILog log = LogManager.GetLogger(typeof(LoginWindow).Name);
        /// <summary>
        /// Levels of the single sign-on screens. The CurrentSSOStep setter compares values with the
        /// greater-than operator, so the declared order, step0 lowest up to step3 highest, is what
        /// defines going back; reordering the members would change which assignments trigger a step
        /// back.
        /// </summary>
        public enum SSOLoginStep
        {
            step0,
            step1,
            step2,
            step3
        }
        // url
        private string RegisterWebsiteLorlelia = "http://portal.example/home/register.html";
        private string FindpswWebsiteLorlelia = "http://account.example/findpwd.html";
        private string ServiceAgreementLorlelia = "http://www.portal.example/videoagreement.html";
        /// <summary>
        /// AppUserModel ID that InstallShortcut writes into the Start-menu shortcut's property
        /// store.
        /// </summary>
        private string APP_ID = "app.vendor.example";
        /// <summary>
        /// Lets the anonymous join button skip phone verification once. A triple right-click on
        /// that button sets it; it is cleared when a direct join runs in AnonymousPhoneCalll_Click
        /// or when the anonymous join panel stops being visible.
        /// </summary>
        public bool JumpOverVerify { get; set; } = false;

        // login
        private UICommons.Base.Utils.ValidCode mValidCode;
        /// <summary>
        /// Static, so one QR expiry timer is shared by every LoginWindow instance; CheckQRcodeInfo
        /// stores a new timer here each time it runs, and Button_Click stops or restarts it when
        /// switching login modes.
        /// </summary>
        private static System.Windows.Threading.DispatcherTimer timer;
        /// <summary>
        /// Filled by LoginWindow_LocationChanged with the first child named Popup, found again on
        /// each move of the window.
        /// </summary>
        private Popup myPopup = null;
        private NameValueCollection nvc = null;
        /// <summary>
        /// Reset dialog opened by ShowResetPasswordWindow; onRestChangedPasswordResult closes it
        /// after a successful change if it is still open.
        /// </summary>
        private ResetPasswordWindow mResetPasswordWindow;
        /// <summary>
        /// True from just before the reset dialog opens until the dialog reports action 0; read
        /// through IsResetPwdWindowShow.
        /// </summary>
        private bool mIsResetPwdWindowShow = false;
        private SSOLoginStep currentSSOStep = SSOLoginStep.step0;
        public SSOLoginStep CurrentSSOStep {
            get { return currentSSOStep; }
            // Assigning a lower step first runs ChangeCurrentSSOStep, which hides the current
            // step's panels and shows the previous ones, then stores the new value. Example: at
            // step2, ThirdLoginCancelBtn_Click assigns step1; since step2 is greater, the step2
            // case runs (domain panel hidden, mode selection shown) before step1 is stored. It
            // goes back one level only, so from step3 to step1 only the step3 case runs. An equal
            // or higher value is just stored, and the caller sets the panels itself.
            set {
                if (currentSSOStep > value) ChangeCurrentSSOStep();
                currentSSOStep = value;
            }
        }
        /// <summary>
        /// Binds the window to the shared LoginViewModel from the locator, then sets the title,
        /// logo, protocol text and whether the QR grid or the main grid is shown, according to
        /// VersionUtil.CustomerizedKey. The first key tested, and any key not listed, keeps the
        /// XAML defaults apart from the cleared title text. Afterwards it shows the captcha row
        /// when password enhancement mode is on, and it draws the first captcha.
        /// </summary>
        public LoginWindow()
        {
            InitializeComponent();
            DataContext = ViewModelLocator.Instance.LoginVM;
            // The history combo's template part is looked up in OnLoaded, after the templates have
            // been applied.
            this.Loaded += OnLoaded;
            tbTitle.Text = "";
            // Each branch compares the key exactly, including letter case, so a key that differs
            // only in case falls through to the defaults.
            if (!VersionUtil.CustomerizedKey.Equals("torrera"))
            {
                if (VersionUtil.CustomerizedKey.Equals("lanvonor"))
                {
                    Title = Application.Current.FindResource("CUSTOM_YSX_TITLE") as string;
                    grid_qrcodeLogin.Visibility = Visibility.Collapsed;
                    gridMain.Visibility = Visibility.Visible;
                }
                else if (VersionUtil.CustomerizedKey.Equals("lorlelia"))
                {
                    Title = Application.Current.FindResource("CUSTOM_LORLELIA_TITLE") as string;
                    grid_qrcodeLogin.Visibility = Visibility.Collapsed;
                    gridMain.Visibility = Visibility.Visible;
                    tbx_Protocol.SetResourceReference(TextBlock.TextProperty, "CUSTOM_LORLELIA_PROTOCOL");
                }
                else if (VersionUtil.CustomerizedKey.Equals("valsaza"))
                {
                    Title = Application.Current.FindResource("CUSTOM_VALSAZA_TITLE") as string;
                    ServiceAgreementSP.Visibility = Visibility.Hidden;
                    grid_qrcodeLogin.Visibility = Visibility.Visible;
                    gridMain.Visibility = Visibility.Collapsed;
                    RegisterTextBlock.Visibility = Visibility.Collapsed;
                    // These branches read images from the view model, which is why DataContext is
                    // assigned before this block.
                    Img_splash_logo.Source = (DataContext as LoginViewModel).LoginLogo;
                    tbx_Protocol.SetResourceReference(TextBlock.TextProperty, "CUSTOM_VALSAZA_PROTOCOL");
                }
                else if (VersionUtil.CustomerizedKey.Equals("mitaro"))
                {
                    Title = Application.Current.FindResource("CUSTOM_MITARO_TITLE") as string;
                    grid_qrcodeLogin.Visibility = Visibility.Collapsed;
                    gridMain.Visibility = Visibility.Visible;
                    tbx_Protocol.SetResourceReference(TextBlock.TextProperty, "CUSTOM_MITARO_PROTOCOL");
                }
                else if (VersionUtil.CustomerizedKey.Equals("synoto"))
                {
                    Title = Application.Current.FindResource("CUSTOM_FENROBEX_TITILE") as string;
                    grid_qrcodeLogin.Visibility = Visibility.Visible;
                    gridMain.Visibility = Visibility.Collapsed;
                    Img_splash_logo.Source = Application.Current.FindResource("imgRYTLinkLogoBig") as System.Windows.Media.Imaging.BitmapImage;
                    tbx_Protocol.SetResourceReference(TextBlock.TextProperty, "CUSTOM_FENROBEX_PROTOCOL");
                }
                else if (VersionUtil.CustomerizedKey.Equals("renledex"))
                {
                    Title = Application.Current.FindResource("custom_MeltaToOnline_titile") as string;
                    Img_splash_logo.Source = (DataContext as LoginViewModel).SplashBusinessLogo;
                }
                else if (VersionUtil.CustomerizedKey.Equals("Welratix"))
                {
                    Title = Application.Current.FindResource("custom_WelraTix_hlj_titile") as string;
                    Img_splash_logo.Source = (DataContext as LoginViewModel).SplashBusinessLogo;
                }
                else if (VersionUtil.CustomerizedKey.Equals("melmerix"))
                {
                    Title = Application.Current.FindResource("custom_melmerix") as string;
                    Img_splash_logo.Source = (DataContext as LoginViewModel).SplashBusinessLogo;
                }
                else if (VersionUtil.CustomerizedKey.Equals("ouc"))
                {
                    Title = Application.Current.FindResource("custom_ouc") as string;
                    Img_splash_logo.Source = (DataContext as LoginViewModel).SplashBusinessLogo;
                }
            }
            // Password enhancement mode shows the captcha row, moves the login button down 10
            // units to make room, and shows the password rule hints on the register and reset
            // pages.
            if (VersionUtil.PasswordEnhancementMode)
            {
                ValidCodeGrid.Visibility = Visibility.Visible;
                NormalLoginButton.Margin = new Thickness(0, 10, 0, 0);
                tbRegisterPasswordEnhansmentHint.Visibility = Visibility.Visible;
                tbResetPasswordEnhansmentHint.Visibility = Visibility.Visible;
            }
            // A captcha is created in every mode, so NormalAccountPasswordLogin can read CheckCode
            // even where the captcha row is hidden.
            mValidCode = new UICommons.Base.Utils.ValidCode(4, UICommons.Base.Utils.ValidCode.CodeType.Alphas);
            ValidCodeImage.Source = BitmapFrame.Create(mValidCode.CreateCheckCodeImage());
        }
        /// <summary>
        /// Runs when the window first loads. It turns off IME input in the history combo, opens the
        /// anonymous join page when the app was started into one, logs in automatically for the
        /// add-in and scheme-call launches, asks for QR login info on builds that are not
        /// private-cloud, and then picks the start page through InitLoginPage. The direct anonymous
        /// join and the automatic login are skipped while AppUIState.isPrivacing is set.
        /// </summary>
        protected void OnLoaded(object sender, RoutedEventArgs e)
        {
            log.Info(string.Format("loginWindow loaded...isPrivacing,{0}", AppUIState.isPrivacing));
            // disable IME Y0
            ControlTemplate template = this.comboUserHistory.Template;
            // FindName on a control template only finds the part after the template is applied, so
            // the result can be null and is checked before the IME property is set.
            TextBox textBox = (TextBox)template.FindName("PART_EditableTextBox", this.comboUserHistory);
            if (textBox != null)
            {
                textBox.SetValue(System.Windows.Input.InputMethod.IsInputMethodEnabledProperty, false);
            }
            // Anonymous launch: shows the join panel and restores the mute check boxes from
            // DataManager, so an earlier choice carries over.
            if (AppUIState.getIntance().mAnonymousLogin)
            {
                ToAnonymousLoginFirstStep();
                cbMicControl.IsChecked = DataManager.GetInstance().InCallMicMute;
                cbCameraControl.IsChecked = DataManager.GetInstance().InCallVideoMute;
                if (!AppUIState.isPrivacing)
                {
                    // straightly meeting Call,then no notify again
                    if (AppUIState.getIntance().StraightJoinAnonMeeting && !AnonymousCallNotify())
                    {
                        AnonymousCall_Click(null, null);
                    }
                }
            }
            // Launches from the add-in or a scheme call log in at once, through the same handler
            // as the login button called with null arguments.
            if ((AppUIState.getIntance().IsOutlookAddin || AppUIState.getIntance().IsSchemeCallAutoLogin)
                && !AppUIState.isPrivacing)
            {
                NormalLogin_Click(null, null);
            }
            // Private-cloud builds drop the registration link and skip the QR info request; for
            // the others the null-conditional call skips the request when the factory returns no
            // service.
            if (VersionUtil.IsPrivateCloudVersion())
            {
                RegisterTextBlock.Visibility = Visibility.Collapsed;
            }
            else
            {
                INemoService _nemoService = NemoServiceFactory.getNemoService();
                _nemoService?.getLoginQRInfo();
            }
            InitLoginPage();
            this.LocationChanged += LoginWindow_LocationChanged;
        }
        /// <summary>
        /// Chooses the start page from the saved QR login setting. Scan mode starts a fresh expiry
        /// timer and shows the QR page; otherwise the account page is shown, unless a third-party
        /// authorization is in progress, in which case the panels are left as they are. Called from
        /// OnLoaded, from Show and after a successful login result.
        /// </summary>
        private void InitLoginPage()
        {
            DBQRloginConfig dBQRloginConfig = (DataContext as LoginViewModel).QRscanloginConfig;
            if (dBQRloginConfig != null && dBQRloginConfig.isScanLoginMode)
            {
                CheckQRcodeInfo();
                ScanQRCodeLoginInit();
            }
            else
            {
                if (!AppUIState.getIntance().IsThirdAuth) AccountloginInit();
            }
        }
        /// <summary>
        /// implement the syncing movement between the opening popup window and the loginwindow,or the popup window will change the origin position while loginwindow is moving
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LoginWindow_LocationChanged(object sender, EventArgs e)
        {
            DependencyObject comboUserHistoryTemplate = this.comboUserHistory;
            // The whole window is searched on every move; when no Popup with that name exists, or
            // the combo has no parent window, nothing is nudged.
            myPopup = AppUtils.FindChild<Popup>(this, "Popup").FirstOrDefault();
            Window parentWindow = Window.GetWindow(comboUserHistoryTemplate);
            if (parentWindow != null)
            {
                if (myPopup != null)
                {
                    var offset = myPopup.HorizontalOffset;
                    // move a little to implement the move
                    myPopup.HorizontalOffset = offset + 1;
                    // and then back
                    myPopup.HorizontalOffset = offset;
                }
            }
        }
        /// <summary>
        /// Creates the Start-menu shortcut only when the file is missing. Returns true when it
        /// created one and false when one already existed, so repeated calls leave an existing
        /// shortcut untouched.
        /// </summary>
        private bool TryCreateShortcut()
        {
            // Per-user roaming application data folder plus the Start Menu Programs path, with a
            // fixed shortcut file name.
            String shortcutPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + @"\Microsoft\Windows\Start Menu\Programs\TORRERA.lnk";

            if (!System.IO.File.Exists(shortcutPath))
            {
                InstallShortcut(shortcutPath);
                return true;
            }
            else
                return false;
        }
        /// <summary>
        /// Builds a shell link through the COM interfaces in ShellHelpers: the target is the
        /// running executable with no arguments, the AppUserModel ID property is set to APP_ID, and
        /// the link is saved to shortcutPath. Every returned HRESULT is passed to
        /// ErrorHelper.VerifySucceeded.
        /// </summary>
        private void InstallShortcut(String shortcutPath)
        {
            // Find the path to the current executable
            String exePath = System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName;
            ShellHelpers.IShellLinkW newShortcut = (ShellHelpers.IShellLinkW)new ShellHelpers.CShellLink();

            // Create a shortcut to the executable
            ShellHelpers.ErrorHelper.VerifySucceeded(newShortcut.SetPath(exePath));
            ShellHelpers.ErrorHelper.VerifySucceeded(newShortcut.SetArguments(""));

            // Open the shortcut property store, set the AppUserModelId property
            ShellHelpers.IPropertyStore newShortcutProperties = (ShellHelpers.IPropertyStore)newShortcut;

            // PropVariant is disposable; the using block releases it once the property store has
            // taken and committed the value.
            using (PropVariant appId = new PropVariant(APP_ID))
            {
                PropertyKey appUserModelIdKey = SystemProperties.System.AppUserModel.ID;
                ShellHelpers.ErrorHelper.VerifySucceeded(newShortcutProperties.SetValue(ref appUserModelIdKey, appId));
                // Commit comes before the IPersistFile save below, so the ID is part of what gets
                // written to disk.
                ShellHelpers.ErrorHelper.VerifySucceeded(newShortcutProperties.Commit());
            }

            // Commit the shortcut to disk
            ShellHelpers.IPersistFile newShortcutSave = (ShellHelpers.IPersistFile)newShortcut;

            ShellHelpers.ErrorHelper.VerifySucceeded(newShortcutSave.Save(shortcutPath, true));
        }
        /// <summary>
        /// the function of entry anonymous call with url
        /// </summary>
        /// <param name="url"></param>
        public void unLoginAnonymousCall(string url)
        {
            log.Info("unLoginAnonymousCall called with Parameters:" + url);
            
            if (AppUtils.s_IsPub)
            {
                AppUIState.getIntance().SchemeCall(url, true, true);
            }
            else
            {
               AppUIState.getIntance().SchemeCall(url, false, true);
            }
        }
        /// <summary>
        /// StartAnonymousCall_Click
        /// </summary>
        public void StartAnonymousCall_Click()
        {
            AppUIState.getIntance().mActionAutoLogin = null;
            log.Debug("StartAnonymousCall_Click :" + AppUIState.getIntance().mAnonCodeStr);
            if (!String.IsNullOrEmpty(AppUIState.getIntance().mAnonCodeStr))
            {
                // disable IME Y0
                ControlTemplate template = this.comboUserHistory.Template;
                TextBox textBox = (TextBox)template.FindName("PART_EditableTextBox", this.comboUserHistory);
                if (textBox != null)
                {
                    textBox.SetValue(System.Windows.Input.InputMethod.IsInputMethodEnabledProperty, false);
                }
                if (AppUIState.getIntance().mAnonymousLogin)
                {
                    grid_qrcodeLogin.Visibility = Visibility.Collapsed;
                    gridMain.Visibility = Visibility.Visible;
                    cbMicControl.IsChecked = DataManager.GetInstance().InCallMicMute;
                    cbCameraControl.IsChecked = DataManager.GetInstance().InCallVideoMute;
                    AnonymousCallNotify();
                }
            }
        }
        /// <summary>
        /// Makes the window visible and rebuilds the page before calling the base Show. The
        /// more-menu and minimize buttons are hidden while PageFrame is visible, that is while a
        /// two-step verification page is on screen, and shown otherwise. In scan mode the QR info
        /// is requested again.
        /// </summary>
        public void Show()
        {
            this.Visibility = Visibility.Visible;
            MoreMenuSp.Visibility = PageFrame.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
            BtnMainMin1.Visibility = PageFrame.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
            log.Debug("Show Login window");
            InitLoginPage();
            if (AppUIState.getIntance().mAnonymousLogin)
            {
                log.Debug(string.Format("Show Login window,AppUIState.getIntance().mAnonymousLogin:{0}", AppUIState.getIntance().mAnonymousLogin));
                ToAnonymousLoginFirstStep();
            }
            // 登录窗打开时，重新获取二维码
            if ((DataContext as LoginViewModel).QRscanloginConfig.isScanLoginMode)
            {
                INemoService _nemoService = NemoServiceFactory.getNemoService();
                _nemoService?.getLoginQRInfo();
            }
            base.Show();
        }
        // Network error interface remains after logging is successful
        // Details: since login is called also in other views, the network error should be shown by other dependent parts
        // Aim: That login view only controls the operation effect after success and failure,
        // and other parts are responsible for the user interface displayed by each result.
        public void onLoginResult(RestAPIResults err = 0)
        {
            LoginViewModel vm = (LoginViewModel)DataContext;
            if (err == RestAPIResults.NoError)
            {
                InitLoginPage();
            }
            else if (err == RestAPIResults.TWOSTEP_VERIFY)
            {
                if (vm.RealLoginMode == LoginType.AccountVerifyCodeLogin)
                {
                    ToSetRegisterAndLoginInfo();
                }
                else if (vm.RealLoginMode == LoginType.AnonymousVerifyCodeLogin)
                {
                    //验证码登陆,跳转到注册并且登录界面
                    if (vm.RegisterAndLoginDone.CanExecute(null))
                        vm.RegisterAndLoginDone.Execute(null);
                }
            }
            else if (err == RestAPIResults.E_RESULT_NEED_TWO_STEP_VERIFY)
            {
                if (vm.RealLoginMode == LoginType.AccountPasswordLogin)
                {
                    vm.TwoStepVerifyLoginAccount = vm.UserName;
                    ToTwoStepPhoneCodeVerifyPage();
                }
                else if (vm.RealLoginMode == LoginType.AccountVerifyCodeLogin)
                {
                    vm.TwoStepVerifyPhone = vm.AnonymousPhone;
                    vm.TwoStepVerifyCountryCode = vm.SelectCountryCode;
                    ToTwoStepPasswordVerifyPage();
                }
                else
                {
                    log.Info(string.Format("onLoginResult, current RealLoginMode:{0}, error:{1}", vm.RealLoginMode, err));
                }
            }
            else if (err == RestAPIResults.E_RESULT_PASSWORD_POLICY || err == RestAPIResults.E_RESULT_PASSWORD_EXPIRED)
            {
                // The account depends on the mode: the user name for the password-based modes, the
                // phone with country code for the code-based modes. Example: a
                // TwoStepVerifyPasswordLogin that hits password expiry uses
                // AnonymousPhoneWithCountryCode and marks the source PasswordExpired. Any other
                // mode leaves the account empty and sends no request.
                string account = string.Empty;
                if (vm.RealLoginMode == LoginType.AccountPasswordLogin || vm.RealLoginMode == LoginType.TwoStepVerifyVerifyCodeLogin)
                {
                    account = vm.UserName;
                }
                if (vm.RealLoginMode == LoginType.AccountVerifyCodeLogin || vm.RealLoginMode == LoginType.TwoStepVerifyPasswordLogin)
                {
                    account = vm.AnonymousPhoneWithCountryCode;
                }
                if (!string.IsNullOrEmpty(account))
                {
                    if (err == RestAPIResults.E_RESULT_PASSWORD_POLICY)
                    {
                        AppUIState.getIntance().EnhancePwdConfigSource = EnhancePwdConfigSource.PasswordPolicy;
                    }
                    if (err == RestAPIResults.E_RESULT_PASSWORD_EXPIRED)
                    {
                        AppUIState.getIntance().EnhancePwdConfigSource = EnhancePwdConfigSource.PasswordExpired;
                    }
                    INemoService _nemoService = NemoServiceFactory.getNemoService();
                    _nemoService?.restEnhancePasswordConfig(account);
                }
            }
            ValidCodeImage_MouseLeftButtonUp(null, null);
        }
        /// <summary>
        /// Also called directly with null arguments to renew the captcha; it builds a new
        /// four-letter code and replaces the image, so the previous CheckCode no longer counts.
        /// </summary>
        private void ValidCodeImage_MouseLeftButtonUp(object sender, EventArgs e)
        {
            mValidCode = new UICommons.Base.Utils.ValidCode(4, UICommons.Base.Utils.ValidCode.CodeType.Alphas);
            ValidCodeImage.Source = BitmapFrame.Create(mValidCode.CreateCheckCodeImage());
        }

        /// <summary>
        /// 会议方anonmous调用通知结果
        /// </summary>
        /// <returns></returns>
        public bool AnonymousCallNotify()
        {
            bool bRet = false;

            LoginViewModel lViewModel = (LoginViewModel)DataContext;

            log.Info("---trace---: AnonymousCallNotify");
            string retAddr = StringHandle.AnalysisCommon(AppUIState.getIntance().mAnonFulllStr, "addr=");
            // A bad Base64 addr raises FormatException, which is logged; the server address then
            // stays as it was and the rest of the launch string is still used.
            if (retAddr != null && retAddr.Length > 0)
            {
                try
                {
                    byte[] bytes = Convert.FromBase64String(retAddr);
                    UTF8Encoding utf8Decode = new UTF8Encoding(false);
                    string str = utf8Decode.GetString(bytes);
                    AppUIState.getIntance().AddressInfo.mServerAddress = str;

                    INemoService _nemoService = NemoServiceFactory.getNemoService();
                    _nemoService?.setServerAddress(AppUIState.getIntance().AddressInfo);
                }
                catch (FormatException ex)
                {
                    log.Warn("AnonymousCallNotify invalid addr: " + ex.Message);
                }
            }
            // Without code= in the string, the number already in the text box is kept.
            if (AppUIState.getIntance().mAnonFulllStr.IndexOf("code=") > -1)
            {
                String retCode = StringHandle.AnalysisCommon(AppUIState.getIntance().mAnonFulllStr, "code=");
                CallNumberTB.Text = retCode;
            }
            // The view model first gets the text box values; a displayName from the launch string
            // overrides the name below.
            lViewModel.AnonymousNumber = CallNumberTB.Text;
            lViewModel.AnonymousName = DisplayNameTB.Text;
            gridAnonymousConference.Visibility = Visibility.Visible;
            gridNormalLogin.Visibility = Visibility.Collapsed;
            AccountModeButton.Visibility = Visibility.Collapsed;
            QRcodeModeButton.Visibility = Visibility.Collapsed;

            string name = StringHandle.AnalysisCommon(AppUIState.getIntance().mAnonFulllStr, "displayName=");
            if (name != null && name.Length > 0)
            {
                try
                {
                    // The name is tried as Base64 first, then as URL-encoded text, else used as
                    // given. A decoding failure is logged and leaves the name taken from the text
                    // box.
                    if (AppUtils.IsBase64Formatted(name))
                    {
                        lViewModel.AnonymousName = AppUtils.Base64ToString(name);
                    }
                    else if (AppUtils.IsUrlEncode(name))
                    {
                        lViewModel.AnonymousName = AppUtils.UrlDecode2String(name);
                    }
                    else
                    {
                        lViewModel.AnonymousName = name;
                    }
                    log.Info("AnonymousCallNotify name: " + name + ", base64:" + DisplayNameTB.Text + "===");
                }
                catch (Exception ex)
                {
                    log.Info("AnonymousCallNotify exception: " + ex.ToString());
                }
            }
            // Writes the chosen name back to the box, because AnonymousCall_Click reads the text
            // boxes rather than the view model.
            DisplayNameTB.Text = lViewModel.AnonymousName;
            AnonymousCall_Click(null, null);
            bRet = true;

            return bRet;
        }
        /// <summary>
        /// Copies the current server address into the view model and decides whether the server
        /// address row under the login button is shown. Builds that are not public show it and give
        /// the button a 20-unit top margin; public builds hide it, and one customization key still
        /// gets the margin. The saved enterprise domain and its remember flag are loaded when the
        /// service returns one.
        /// </summary>
        public void InitLoginWindow()
        {
            LoginViewModel loginVM = DataContext as LoginViewModel;
            loginVM.PrivateServerAddress = AppUIState.getIntance().AddressInfo.mServerAddress;
            if (!AppUtils.s_IsPub)
            {
                loginVM.IsLoginBottomServerAddressShow = true;
                NormalLoginButton.Margin = new Thickness(0, 20, 0, 0);
            }
            else if (VersionUtil.CustomerizedKey.Equals("valsaza"))
            {
                loginVM.IsLoginBottomServerAddressShow = false;
                NormalLoginButton.Margin = new Thickness(0, 20, 0, 0);
            }
            else
            {
                loginVM.IsLoginBottomServerAddressShow = false;
            }
            // init enterprise domain info UUM-81240
            DBEnterpriseDomain enterpriseDomain = NemoServiceFactory.getNemoService()?.getEnterpriseDomain();
            if (enterpriseDomain != null)
            {
                loginVM.EnterpriseDomain = enterpriseDomain.Domain;
                loginVM.RemeberDomain = enterpriseDomain.RememberDomain;
            }
        }
        /// <summary>
        /// Saves the login user data, the enterprise domain and the QR login setting through the
        /// view model and the service, then hides the window and removes it from the taskbar.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            // 保存用户数据库
            (DataContext as LoginViewModel).SaveDBLoginUserInfo();
            //保存企业域名信息
            (DataContext as LoginViewModel).SaveEnterpriseDomain();
            INemoService _nemoService = NemoServiceFactory.getNemoService();
            _nemoService?.updateQRloginConfig((DataContext as LoginViewModel).QRscanloginConfig);
            ShowInTaskbar = false;
            Visibility = Visibility.Hidden;
        }
        /// <summary>
        /// Dragging starts only while the left button is down and the pointer's Y position, taken
        /// relative to the element under it, is below the window's Top plus 80.
        /// </summary>
        private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed
                && e.GetPosition(e.OriginalSource as FrameworkElement).Y < this.Top + 80)
            {
                this.DragMove();
            }
        }

        /// <summary>
        /// The close button hides the window instead of closing it, so the same instance and its
        /// view model state stay available to Show.
        /// </summary>
        private void BtnMainClose_Click(object sender, RoutedEventArgs e)
        {
            this.ShowInTaskbar = false;
            this.Visibility = Visibility.Hidden;
        }

        private void BtnMainMinimize_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }
        // delete data in combobox
        // https://stackoverflow.com/questions/7269408/delete-item-in-combobox-in-silverlight
        // UUM-54304 Login window remove history relevant area
        private void listItem_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            int index = (this.comboUserHistory.Items.IndexOf(button.DataContext));
            (DataContext as LoginViewModel).DeleteHistory(index);
        }

        private void comboUserHistory_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void cbCountryCode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Unchecks the menu toggle, then shows the about dialog as a modal window owned by this
        /// one.
        /// </summary>
        private void tbAbout_MouseUp(object sender, MouseButtonEventArgs e)
        {
            tbMenu.IsChecked = false;
            AboutWindow aboutWindow = new AboutWindow();
            aboutWindow.Owner = this;
            aboutWindow.ShowDialog();
        }

        /// <summary>
        /// Same pattern for the server settings dialog, which is centred on this window.
        /// </summary>
        private void tbServer_MouseUp(object sender, MouseButtonEventArgs e)
        {
            tbMenu.IsChecked = false;
            ServerSetWindow serverSetWindow = new ServerSetWindow();
            serverSetWindow.Owner = this;
            serverSetWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            serverSetWindow.ShowDialog();
        }

        private void tbProxy_MouseUp(object sender, MouseButtonEventArgs e)
        {
            AppUIState.getIntance().OpenProxySetWindow();
        }

        private void register_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            RegisterAccount();
        }

        /// <summary>
        /// Opens the forgot-password form inside the register grid; it does nothing while a login
        /// is in progress. The two-step password page's forget link uses it too, so it also hides
        /// PageFrame and the bottom function row along with the login panels.
        /// </summary>
        private void forgetPassword_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // UUM-54410 error interface appears after clicking the Set Parameter function during login
            if (((LoginViewModel)DataContext).LoginState == ELoginState.E_LOGIN_LOGING) return;
            tbMenu.IsChecked = false;
            grid_qrcodeLogin.Visibility = Visibility.Collapsed;
            gridMain.Visibility = Visibility.Visible;
            PageFrame.Visibility = Visibility.Collapsed;
            SetRegisterStatus(true);
            QRcodeModeButton.Visibility = Visibility.Collapsed;
            AccountModeButton.Visibility = Visibility.Collapsed;
            gridAnonymousConference.Visibility = Visibility.Collapsed;
            gridAnonymousVerifyPhone.Visibility = Visibility.Collapsed;
            LoginBottomFunctionGrid.Visibility = Visibility.Collapsed;
            Keyboard.ClearFocus();
        }

        private void comboUserHistory_DropDownClosed(object sender, EventArgs e)
        {
            (DataContext as LoginViewModel).onDropClosed();
        }

        /// <summary>
        /// Login button handler, also called from the Enter key and from the automatic login in
        /// OnLoaded. A mode of AccountVerifyCodeLogin stays as it is and sends the phone code
        /// login; any other mode, ScanQRCodeLogin included, is reset to AccountPasswordLogin and
        /// sends a password login.
        /// </summary>
        public void NormalLogin_Click(object sender, RoutedEventArgs e)
        {
            var viewModel = DataContext as LoginViewModel;
            var currentMode = viewModel.RealLoginMode;
            if (LoginType.AccountVerifyCodeLogin == currentMode)
            {
                viewModel.RealLoginMode = LoginType.AccountVerifyCodeLogin;
                PhoneVerifyCodeLogin();
            }
            else
            {
                viewModel.RealLoginMode = LoginType.AccountPasswordLogin;
                NormalAccountPasswordLogin();
            }
        }

        /// <summary>
        /// Runs the view model's VerifyCodeLogin command with the current RealLoginMode as its
        /// parameter; the login button of the SMS verification page calls it as well.
        /// </summary>
        private void PhoneVerifyCodeLogin()
        {
            var viewModel = DataContext as LoginViewModel;
            if (viewModel.VerifyCodeLogin.CanExecute(null))
            {
                viewModel.VerifyCodeLogin.Execute(viewModel.RealLoginMode);
            }
        }

        /// <summary>
        /// Password login path, and the login action of the two-step password page. It clears code
        /// errors and the third-party flag, then for one customization key compares the typed
        /// captcha with CheckCode, ignoring case: abcd against ABCD passes, while a mismatch draws
        /// a new captcha and reports the error without sending anything. Otherwise it clears the
        /// anonymous fields, calls reLogin and asks DataManager for the business name.
        /// </summary>
        private void NormalAccountPasswordLogin()
        {
            var viewModel = DataContext as LoginViewModel;
            InitErrorCodeStatus();
            ResetThirdAuthData();
            log.Info("---trace---:　NormalLogin_Click ValidCodeTB: " + ValidCodeTB.Text + ", mValidCode:" + mValidCode.CheckCode);
            if (VersionUtil.CustomerizedKey.Equals("lanvonor") && ValidCodeTB.Text.ToUpper() != mValidCode.CheckCode.ToUpper())
            {
                ValidCodeImage_MouseLeftButtonUp(null, null);
                (DataContext as LoginViewModel).ValidCodeError();
            }
            else
            {
                ResetAnnoymousData(viewModel);
                viewModel.reLogin();
                DataManager.GetInstance().GetBusunessName();
            }
        }

        private void ResetThirdAuthData()
        {
            AppUIState.getIntance().IsThirdAuth = false;
        }

        /// <summary>
        /// Clears every anonymous-join value in AppUIState and the view model: the phone-call flag,
        /// the launch string, the code, the number and the name.
        /// </summary>
        private void ResetAnnoymousData(LoginViewModel viewModel)
        {
            AppUIState.getIntance().AnonymousPhoneCall = false;
            AppUIState.getIntance().mAnonFulllStr = string.Empty;
            AppUIState.getIntance().mAnonCodeStr = string.Empty;
            viewModel.AnonymousNumber = string.Empty;
            viewModel.AnonymousName = string.Empty;
        }

        private void AnonymousLogin_MouseLeftButtonUp(object sender, EventArgs e)
        {
            // UUM-54410 error interface appears after clicking the Set Parameter function during login
            if (((LoginViewModel)DataContext).LoginState == ELoginState.E_LOGIN_LOGING) return;
            CallNumberTB.Focus();
            tbTitle.Text = Application.Current.FindResource("anonymousCall") as string;
            gridAnonymousConference.Visibility = Visibility.Visible;
            gridNormalLogin.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Shows the join-meeting spinner only when the window is loaded and visible; otherwise the
        /// call has no effect.
        /// </summary>
        public void ShowLoaing()
        {
            if (IsLoaded && Visibility == Visibility.Visible)
            {
                this.uc_loading.Loading(Application.Current.FindResource("JoinMeeting") as string);
                this.uc_loading.Visibility = Visibility.Visible;
            }
        }
        public void HideLoading()
        {
            this.uc_loading.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Checks the call number and display name and starts an anonymous join. When both are
        /// empty, the empty-number message wins. The mute choices are saved to DataManager and the
        /// anonymous flags are set, and then the service call is either LXLogin, with the token and
        /// path from AppUIState.nvc when isLxLogin is set, or restAnonymousLogin with the name.
        /// </summary>
        private void AnonymousCall_Click(object sender, EventArgs e)
        {
            log.Info("AnonymousCall_Click begin ");
            string callNumber = CallNumberTB.Text;
            string displayName = DisplayNameTB.Text;
            if (displayName.Length <= 0 || callNumber.Length <= 0)
            {
                log.Info("AnonymousCall_Click, displayname or callNumber is null ");
                ((LoginViewModel)DataContext).LoginState = ELoginState.E_LOGIN_FAIL_UNKNOWN;
                if (!(callNumber.Length > 0))
                    ((LoginViewModel)DataContext).LoginErrorText =
                        Application.Current.FindResource("anonCallNumberIsNull") as string;
                else
                    ((LoginViewModel)DataContext).LoginErrorText =
                        Application.Current.FindResource("anonCallNameIsNull") as string;
            }
            else
            {
                // Rejects any of ; : , = - ( ) @ # * \ ] [ } { or a carriage return, line feed or
                // tab anywhere in either field. Example: the name Ann-Li fails on the hyphen while
                // Ann Li passes; the number 12 34 passes because a space is not in the set.
                bool isMatch = Regex.IsMatch(displayName, "[\\;\\:\\,\\=\\-\\(\\)\\@\\#*\\\\\\r\\n\\t\\]\\[\\}\\{]+");
                isMatch |= Regex.IsMatch(callNumber, "[\\;\\:\\,\\=\\-\\(\\)\\@\\#*\\\\\\r\\n\\t\\]\\[\\}\\{]+");
                if (isMatch)
                {
                    log.Info("AnonymousCall_Click, displayname or callNumber is not valid ");
                    ((LoginViewModel)DataContext).LoginState = ELoginState.E_LOGIN_FAIL_UNKNOWN;
                    ((LoginViewModel)DataContext).LoginErrorText =
                        Application.Current.FindResource("displayIllegalCharHint") as string;
                }
                else
                {
                    DataManager.GetInstance().InCallVideoMute = cbCameraControl.IsChecked.Value;
                    DataManager.GetInstance().InCallMicMute = cbMicControl.IsChecked.Value;
                    AppUIState.getIntance().mAnonymousLogin = true;
                    AppUIState.getIntance().mAnonymousCall = true;
                    AppUIState.getIntance().mAnonCodeStr = callNumber;
                    if (AppUIState.getIntance().isLxLogin)
                    {
                        INemoService _nemoService = NemoServiceFactory.getNemoService();
                        _nemoService?.LXLogin(AppUIState.getIntance().nvc.Get("loginToken"), AppUIState.getIntance().nvc.Get("loginPath"));
                    }
                    else
                    {
                        INemoService _nemoService = NemoServiceFactory.getNemoService();
                        _nemoService?.restAnonymousLogin(displayName);
                    }
                    ShowLoaing();
                }
            }
        }

        /// <summary>
        /// set normal login visibility
        /// </summary>
        public void SetRegisterStatus(bool isForgot = false)
        {
            ((LoginViewModel)DataContext).IsForgotStat = isForgot;
            this.rowLoginErrorHintGrid.Height = new GridLength(0);
            gridNormalLogin.Visibility = Visibility.Collapsed;
            gridRegister.Visibility = Visibility.Visible;
            
            if (isForgot)
            {
                tbTitle.Text = Application.Current.FindResource("forgotPasswdTitle") as string;
                ServiceAgreementSP.Visibility = Visibility.Collapsed;
                ForgotPasswordVerifyBtn.Visibility = Visibility.Visible;
                ForgotPasswordInput.Visibility = Visibility.Visible;
                RegisterVerifyBtn.Visibility = Visibility.Collapsed;
            }
            else
            {
                tbTitle.Text = Application.Current.FindResource("registerTitle") as string;
                ServiceAgreementSP.Visibility = Visibility.Visible;
                ForgotPasswordVerifyBtn.Visibility = Visibility.Collapsed;
                ForgotPasswordInput.Visibility = Visibility.Collapsed;
                RegisterVerifyBtn.Visibility = Visibility.Visible;
            }
        }
        /// <summary>
        /// Handles a password change result from two flows. ResetPwdSource holds the value passed
        /// to ShowResetPasswordWindow, stored when the dialog reports action 1, and the value 1
        /// selects the dialog branch. There, success closes the dialog if it is open and logs in
        /// again with the new password: in two-step password mode when that mode is active, and as
        /// a password login otherwise. Failures in that branch change nothing here. Any other
        /// source is the forgot-password form: success logs in and returns to the login page,
        /// FORMAT_ERROR marks the code, and any other failure marks the new password.
        /// </summary>
        public void onRestChangedPasswordResult(RestAPIResults result)
        {
            LoginViewModel loginVM = (LoginViewModel)DataContext;
            if (loginVM.ResetPwdSource == 1)
            {
                if (result == RestAPIResults.NoError)
                {
                    if (mResetPasswordWindow != null && !mResetPasswordWindow.IsClosed)
                    {
                        mResetPasswordWindow.Close();
                    }
                    if (loginVM.RealLoginMode == LoginType.TwoStepVerifyPasswordLogin)
                    {
                        loginVM.TwoStepVerifyPassword = AppUIState.getIntance().LoginPassword;
                        loginVM.LoginByResetPwd(loginVM.RealLoginMode, AppUIState.getIntance().LoginPassword);
                    }
                    else
                    {
                        loginVM.LoginByResetPwd(LoginType.AccountPasswordLogin, AppUIState.getIntance().LoginPassword);
                    }
                }
            }
            else
            {
                if (result == RestAPIResults.NoError)
                {
                    //修改成功直接登录
                    loginVM.LoginByRegister(AppUIState.getIntance().LoginPassword);
                    Step1PrevBtn_Click(null, null);
                }
                else
                {
                    if (result == RestAPIResults.FORMAT_ERROR)
                    {
                        tbVerificationCodeInputErrorHint.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        tbVerificationCodeInputErrorHint.Visibility = Visibility.Collapsed;
                        tbResetPasswdInputErrorHint.Visibility = Visibility.Visible;
                    }
                }
            }
        }
        /// <summary>
        /// Receives whether the enhanced password rules apply. It acts only during forgot password,
        /// where it sets the matching hint, moves from step 1 to step 2 and starts the resend
        /// countdown.
        /// </summary>
        public void ShowForgotPwdInputNewPwdView(bool enhance)
        {
            LoginViewModel loginVM = (LoginViewModel)DataContext;
            if (loginVM.RealVerifyCodeSource == VerifyCodeSource.ForgotPassword)
            {
                loginVM.RegisterPasswordHint = enhance ?
                    NemoClient.View.Utils.Res.GetString("StrongPwdRuleHintForChangePwd") :
                    NemoClient.View.Utils.Res.GetString("inputPasswordEnhancementHint2");
                RegisterStep1.Visibility = Visibility.Collapsed;
                RegisterStep2.Visibility = Visibility.Visible;
                ((LoginViewModel)DataContext).StartResendTimer();
            }
        }
        /// <summary>
        /// Result of a verification code request. On success with the register grid visible, forgot
        /// password first requests the enhanced password settings for the account, tagged
        /// ForgotPwd, while registration moves straight to step 2 and starts the countdown. On
        /// failure the phone hint shows a text chosen by the result code: NoResponse uses the
        /// network error text, and codes with no text of their own keep whatever text the hint
        /// already had.
        /// </summary>
        public void onRestGetVerificationCodeResult(RestAPIResults result)
        {
            LoginViewModel loginVM = (LoginViewModel)DataContext;
            if (result == RestAPIResults.NoError)
            {
                if (this.gridRegister.Visibility == Visibility.Visible)
                {
                    // jump to input new password page for forgot password
                    if (loginVM.RealVerifyCodeSource == VerifyCodeSource.ForgotPassword)
                    {
                        AppUIState.getIntance().EnhancePwdConfigSource = EnhancePwdConfigSource.ForgotPwd;
                        INemoService _nemoService = NemoServiceFactory.getNemoService();
                        _nemoService?.restEnhancePasswordConfig(loginVM.RegisterAccount);
                    }
                    else
                    {
                        RegisterStep1.Visibility = Visibility.Collapsed;
                        RegisterStep2.Visibility = Visibility.Visible;
                        ((LoginViewModel)DataContext).StartResendTimer();
                    }
                    return;
                }
                else
                {
                    if (loginVM.RealVerifyCodeSource == VerifyCodeSource.VerifyCodeLogin)
                    {
                        log.Warn("onRestGetVerificationCodeResult, not handle this code!");
                    }
                }
            }
            else
            {
                if (result == RestAPIResults.E_RESULT_USER_NOT_EXIST)
                    this.tbCellphoneInputErrorHint.Text = Application.Current.FindResource("TBCellphoneInputErrorHint") as string;
                else if (result == RestAPIResults.ACCOUNT_ALREADY_EXIST)
                    this.tbCellphoneInputErrorHint.Text = Application.Current.FindResource("TBVerificationCodeErrorAlreadyExistedHint") as string;
                else if (result == RestAPIResults.NULL)
                    this.tbCellphoneInputErrorHint.Text = Application.Current.FindResource("TBVerificationCodeErrorNumberNullHint") as string;
                else if (result == RestAPIResults.APPROACH_TODAY_LIMIT)
                    this.tbCellphoneInputErrorHint.Text = Application.Current.FindResource("TBVerificationCodeErrorNotRegisteredHint") as string;
                else if (result == RestAPIResults.APPROACH_LIMIT || result == RestAPIResults.APPROACH_SMSLIMIT)
                    this.tbCellphoneInputErrorHint.Text = Application.Current.FindResource("TBVerificationCodeErrorMaxTimesHint") as string;
                else if (result == RestAPIResults.E_RESULT_ACCOUNT_LOCKED)
                {
                    this.tbCellphoneInputErrorHint.Text = NemoClient.View.Utils.Res.GetString("TBUserRegisterInLockedDays");
                }
                if (result == RestAPIResults.NoResponse)
                {
                    this.tbCellphoneInputErrorHint.Text =
                    Application.Current.FindResource("NetworkTestErrorDefault") as string;
                }
                this.tbCellphoneInputErrorHint.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Moves registration from step 2 to step 3 when the code is accepted; otherwise it shows
        /// the code hint and stays on step 2.
        /// </summary>
        public void onRestVerifyVerificationCodeResult(RestAPIResults result)
        {
            if (result == RestAPIResults.NoError)
            {
                RegisterStep2.Visibility = Visibility.Collapsed;
                RegisterStep3.Visibility = Visibility.Visible;
            }
            else
            {
                tbVerificationCodeInputErrorHint.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// On success logs in with the new account and returns to the login page; otherwise it
        /// shows the password hint for a format error, or the email hint with a text that matches
        /// the failure.
        /// </summary>
        public void onRestRegisterResult(RestAPIResults result)
        {
            if (result == RestAPIResults.NoError)
            {
                // 调用登陆接口
                ((LoginViewModel)DataContext).LoginByRegister();
                Step1PrevBtn_Click(null, null);
            }
            else
            {
                if (result == RestAPIResults.PWD_FORMAT_ERROR)
                { tbRegisterPasswordErrorHint.Visibility = Visibility.Visible; }
                else if (result == RestAPIResults.ACCOUNT_ALREADY_EXIST)
                {
                    tbEmailInputErrorHint.Text = Application.Current.FindResource("TBEmailExistErrorHint") as string;
                    tbEmailInputErrorHint.Visibility = Visibility.Visible;
                }
                else if (result == RestAPIResults.E_RESULT_ACCOUNT_LOCKED)
                {
                    tbEmailInputErrorHint.Text = NemoClient.View.Utils.Res.GetString("TBUserRegisterInLockedDays");
                    tbEmailInputErrorHint.Visibility = Visibility.Visible;
                }
                else
                {
                    tbEmailInputErrorHint.Text = Application.Current.FindResource("TBEmailInputErrorHint") as string;
                    tbEmailInputErrorHint.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// A passed format check goes on to the actual registration; a failure shows the generic
        /// email hint.
        /// </summary>
        public void onRestCheckRegisterFormatResult(RestAPIResults result)
        {
            if (result == RestAPIResults.NoError)
            {
                ((LoginViewModel)DataContext).RegisterAccountFuc();
            }
            else
            {
                tbEmailInputErrorHint.Text = Application.Current.FindResource("TBEmailInputErrorHint") as string;
                tbEmailInputErrorHint.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Only updates the phone hint: ^[0-9]\d*$ needs one or more digits and nothing else, so
        /// 13800 passes while an empty box or +86 1 fails.
        /// </summary>
        private void Step1NextBtn_Click(object sender, RoutedEventArgs e)
        {
            bool isMatch = Regex.IsMatch(tbRegisterCellphone.Text, "^[0-9]\\d*$");
            if (!isMatch)
            {
                tbCellphoneInputErrorHint.Visibility = Visibility.Visible;
            }
            else
            {
                tbCellphoneInputErrorHint.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Leaves registration or forgot password and restores the login page. All register steps
        /// and hints are reset, the error row gets its 24-unit height back and the view model
        /// clears the form. The saved scan setting picks the QR grid or the account grid, but while
        /// a login is in progress the account grid is forced.
        /// </summary>
        private void Step1PrevBtn_Click(object sender, RoutedEventArgs e)
        {
            tbTitle.Text = string.Empty;
            RegisterStep1.Visibility = Visibility.Visible;
            RegisterStep2.Visibility = Visibility.Collapsed;
            RegisterStep3.Visibility = Visibility.Collapsed;
            this.rowLoginErrorHintGrid.Height = new GridLength(24);
            gridNormalLogin.Visibility = Visibility.Visible;
            gridRegister.Visibility = Visibility.Collapsed;
            tbCellphoneInputErrorHint.Visibility = Visibility.Collapsed;
            tbVerificationCodeInputErrorHint.Visibility = Visibility.Collapsed;
            tbResetPasswdInputErrorHint.Visibility = Visibility.Collapsed;
            tbRegisterNameErrorHint.Visibility = Visibility.Collapsed;
            tbRegisterPasswordErrorHint.Visibility = Visibility.Collapsed;
            tbEmailInputErrorHint.Visibility = Visibility.Collapsed;
            ((LoginViewModel)DataContext).RegisterInfoClear();

            bool isScan = (DataContext as LoginViewModel).QRscanloginConfig.isScanLoginMode;
            grid_qrcodeLogin.Visibility = isScan ? Visibility.Visible : Visibility.Collapsed;
            gridMain.Visibility = Visibility.Collapsed;
            gridAccountlogin.Visibility = isScan ? Visibility.Collapsed : Visibility.Visible;

            LoginBottomFunctionGrid.Visibility = Visibility.Visible;
            if (((DataContext as LoginViewModel).LoginState == ELoginState.E_LOGIN_LOGING))
            {
                grid_qrcodeLogin.Visibility = Visibility.Collapsed;
                gridAccountlogin.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Same digits-only rule for the verification code; the length test covers an empty box,
        /// which the pattern also rejects.
        /// </summary>
        private void Step2NextBtn_Click(object sender, RoutedEventArgs e)
        {
            bool isMatch = Regex.IsMatch(tbRegisterVerificationCode.Text, "^[0-9]\\d*$");
            if (tbRegisterVerificationCode.Text.Length <= 0 || !isMatch)
            {
                tbVerificationCodeInputErrorHint.Visibility = Visibility.Visible;
            }
            else
            {
                tbVerificationCodeInputErrorHint.Visibility = Visibility.Collapsed;
            }
        }

        private void Step2PrevBtn_Click(object sender, RoutedEventArgs e)
        {
            RegisterStep1.Visibility = Visibility.Visible;
            RegisterStep2.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Checks the register form in order and stops at the first failure. The name must be
        /// non-empty and free of the characters rejected in AnonymousCall_Click, the password must
        /// pass CheckPasswordRules under the current strong mode, and the email must be non-empty.
        /// Hints for the fields after the failing one keep their earlier state.
        /// </summary>
        private void Step3CompleteBtn_Click(object sender, RoutedEventArgs e)
        {
            bool isMatch = Regex.IsMatch(tbRegisterName.Text, "[\\;\\:\\,\\=\\-\\(\\)\\@\\#*\\\\\\r\\n\\t\\]\\[\\}\\{]+")
                || tbRegisterName.Text.Length <= 0;
            if (isMatch)
            {
                tbRegisterNameErrorHint.Visibility = Visibility.Visible;
            }
            else
            {
                tbRegisterNameErrorHint.Visibility = Visibility.Collapsed;
                var passwordStrength = UICommons.Base.Utils.CheckPasswordRules(tbRegisterPassword.Text, DataManager.GetInstance().IsStrongPasswordMode);
                if (!passwordStrength)
                {
                    tbRegisterPasswordErrorHint.Visibility = Visibility.Visible;
                }
                else
                {
                    tbRegisterPasswordErrorHint.Visibility = Visibility.Collapsed;
                    isMatch = tbRegisterEmail.Text.Length <= 0;
                    if (isMatch)
                    {
                        tbEmailInputErrorHint.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        tbEmailInputErrorHint.Visibility = Visibility.Collapsed;
                    }
                }
            }
        }

        private void Step3PrevBtn_Click(object sender, RoutedEventArgs e)
        {
            RegisterStep2.Visibility = Visibility.Visible;
            RegisterStep3.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Forgot-password check: the code must be digits only, then the password must pass the
        /// rules. Both hints are cleared only when both checks pass, and a code failure leaves the
        /// password hint as it was.
        /// </summary>
        private void ResetPasswordBtn_Click(object sender, RoutedEventArgs e)
        {
            bool isMatch = Regex.IsMatch(tbRegisterVerificationCode.Text, "^[0-9]\\d*$");
            if (tbRegisterVerificationCode.Text.Length <= 0 || !isMatch)
            {
                tbVerificationCodeInputErrorHint.Visibility = Visibility.Visible;
            }
            else if (!UICommons.Base.Utils.CheckPasswordRules(ForgotPwdPb.Password, DataManager.GetInstance().IsStrongPasswordMode))
            {
                tbResetPasswdInputErrorHint.Visibility = Visibility.Visible;
            }
            else
            {
                tbResetPasswdInputErrorHint.Visibility = Visibility.Collapsed;
                tbVerificationCodeInputErrorHint.Visibility = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// Opens the service protocol address from AppUIManager with the shell's default handler; a
        /// failure to start it is only logged.
        /// </summary>
        private void TorreraProtocol_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Open Torrera user policy page according to UUM-78493
            try
            {
                System.Diagnostics.Process.Start(AppUIManager.GetManager().ServiceProtocolUrl);
            }
            catch (Exception ex)
            {
                log.Warn("fail to open forgetPassword url " + ex.Message);
            }
        }

        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
        }

        /// <summary>
        /// Window.DragMove throws unless the left button is down, hence the check before calling
        /// it.
        /// </summary>
        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (Mouse.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }
        /// <summary>
        /// Blocks typed characters that are not digits by marking the input handled: the pattern
        /// matches any run of non-digits, so a or - is dropped and 5 gets through.
        /// Step1NextBtn_Click still checks the whole text.
        /// </summary>
        private void tbRegisterCellphone_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex("[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);
        }

        /// <summary>
        /// Runs on every edit of the user name. UpdateCurrentUsersInfo loads the remember-password
        /// and auto-login data for the typed name, and when it returns false, IsAutoLogin is set to
        /// true.
        /// </summary>
        private void comboUserHistory_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            //[UUM-38400]Explanation: Clear password field while password is in storage mode before different changed
            if ((DataContext as LoginViewModel).StorePassword)
            {
                passwordBox.Password = "";
            }

            //[UUM-38400]Explanation: Update current user's remember-password and auto-login info
            var result = (DataContext as LoginViewModel).UpdateCurrentUsersInfo(comboUserHistory.Text);

            //[UUM-38841]Explanation: update login status of enterpriseDB and userDB
            if (!result)
            {
                (DataContext as LoginViewModel).IsAutoLogin = true;
            }
        }

        /// <summary>
        /// PasswordBox.Password is not a dependency property and cannot be bound, so every change
        /// is copied into the view model here.
        /// </summary>
        private void passwordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            (DataContext as LoginViewModel).Password = passwordBox.Password;
        }

        /// <summary>
        /// Enter in the password box moves focus to the login button and then logs in, as if the
        /// button had been clicked.
        /// </summary>
        private void passwordBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                this.NormalLoginBtn.Focus();
                NormalLogin_Click(sender, e);
            }
        }

        /// <summary>
        /// A double right-click on the menu toggles whether the server setting entry is visible.
        /// </summary>
        private void tbMenu_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                LoginViewModel vm = this.DataContext as LoginViewModel;
                if (vm.MenuSetServerVisible == Visibility.Visible)
                {
                    vm.MenuSetServerVisible = Visibility.Collapsed;
                }
                else
                {
                    vm.MenuSetServerVisible = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Opens the selected platform's address in the default browser and shows a wait spinner;
        /// with no platform selected, or an empty address, nothing happens.
        /// </summary>
        private void ThirdLoginContinueBtn_Click(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty((DataContext as LoginViewModel).CurrentPlatform?.url))
            {
                System.Diagnostics.Process.Start((DataContext as LoginViewModel).CurrentPlatform.url);
                this.uc_loading.Loading(Application.Current.FindResource("pleasewait") as string);
            }
        }

        /// <summary>
        /// Returns from the third-party page to mode selection. Assigning step1 makes the setter
        /// step back first whenever the current step is higher.
        /// </summary>
        private void ThirdLoginCancelBtn_Click(object sender, RoutedEventArgs e)
        {
            gridThirdLogin.Visibility = Visibility.Collapsed;
            gridMain.Visibility = Visibility.Collapsed;
            gridOtherLoginMode.Visibility = Visibility.Visible;
            stkpSelectLoginMode.Visibility = Visibility.Visible;
            CurrentSSOStep = SSOLoginStep.step1;
        }

        /// <summary>
        /// Enters the other-account area at step1 from the login page. The setter does not step
        /// back for a higher value, so the panel changes are made here by hand.
        /// </summary>
        private void tbThirdLogin_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            gridNormalLogin.Visibility = Visibility.Collapsed;
            gridAccountlogin.Visibility = Visibility.Collapsed;
            AccountModeButton.Visibility = Visibility.Collapsed;
            (DataContext as LoginViewModel).RegisterAccountVisible = Visibility.Collapsed;
            gridOthoerAccount.Visibility = Visibility.Visible;
            stkpSelectLoginMode.Visibility = Visibility.Visible;
            CurrentSSOStep = SSOLoginStep.step1;
            System.Windows.Input.Keyboard.ClearFocus();
        }

        /// <summary>
        /// Passes the platform list reply on to the view model; the result code is not used here.
        /// </summary>
        public void onRestThirdPlatformResult(object response, RestAPIResults result)
        {
            (DataContext as LoginViewModel).ThirdPlatformResult(response);
        }

        private void comboPlatformName_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // AddedItems is empty when the selection is cleared, so nothing is updated then.
            if (e.AddedItems.Count == 0) return;
            ThirdPlatform item = e.AddedItems[0] as ThirdPlatform;

            (DataContext as LoginViewModel).UpdateCurrentPlatformInfo(item);
        }
        /// <summary>
        /// Receives a third-party login callback URL. It clears the anonymous launch data in
        /// AppUIState and in the view model, then passes the URL to ThirdLogin.
        /// </summary>
        public void ThirdAuthLoginCall(string url)
        {
            log.Info("---ThirdAuthLoginCall---" + url);
            AppUIState.getIntance().mAnonFulllStr = String.Empty;
            AppUIState.getIntance().mAnonCodeStr = String.Empty;
            (DataContext as LoginViewModel).AnonymousNumber = String.Empty;
            (DataContext as LoginViewModel).AnonymousName = String.Empty;
            (DataContext as LoginViewModel).ThirdLogin(url);
        }

        /// <summary>
        /// 扫码登录按钮点击时间
        /// OnClick
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (QRcodeModeButton.Visibility == Visibility.Visible)
            {
                ToAccountModeLogin();
                if (timer != null)
                {
                    timer.Stop();
                }
            }
            else
            {
                if (timer == null)
                {
                    CheckQRcodeInfo();
                }
                // CheckQRcodeInfo already starts any new timer, so this check only matters for an
                // existing timer that was stopped.
                if (!timer.IsEnabled)
                {
                    timer.Start();
                }

                ToQRModeLogin();
                if ((DataContext as LoginViewModel)?.LoginQRInfoQuerySuccessful == false)
                {
                    INemoService _nemoService = NemoServiceFactory.getNemoService();
                    _nemoService?.getLoginQRInfo();
                }
            }
            (DataContext as LoginViewModel).QRscanloginConfig.isScanLoginMode = (DataContext as LoginViewModel).isScanMode;
            INemoService _nemoService1 = NemoServiceFactory.getNemoService();
            _nemoService1?.updateQRloginConfig((DataContext as LoginViewModel).QRscanloginConfig);
        }

        /// <summary>
        /// Switches from the login page to the anonymous join panel, hiding the mode buttons, the
        /// join link itself and the register link, and clearing error state.
        /// </summary>
        private void tbJoinMeeting_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            grid_qrcodeLogin.Visibility = Visibility.Collapsed;
            gridMain.Visibility = Visibility.Collapsed;
            gridNormalLogin.Visibility = Visibility.Collapsed;
            gridAnonymousConference.Visibility = Visibility.Visible;
            AccountModeButton.Visibility = Visibility.Collapsed;
            QRcodeModeButton.Visibility = Visibility.Collapsed;
            JoinMeetingErrorHintTb.Visibility = Visibility.Collapsed;
            tbJoinMeeting.Visibility = Visibility.Collapsed;
            (DataContext as LoginViewModel).RegisterAccountVisible = Visibility.Collapsed;
            Keyboard.ClearFocus();
            InitErrorCodeStatus();
        }

        private void NormalLoginregister_Click(object sender, RoutedEventArgs e)
        {
            RegisterAccount();
        }
        /// <summary>
        /// Refresh button: asks the service for new QR login info.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            INemoService _nemoService = NemoServiceFactory.getNemoService();
            _nemoService?.getLoginQRInfo();
        }
        /// <summary>
        /// Creates a timer that runs nb every 5 seconds and stores it in the shared static field.
        /// </summary>
        private void CheckQRcodeInfo()
        {
            timer = new System.Windows.Threading.DispatcherTimer();
            timer.Interval = TimeSpan.FromMilliseconds(5000);
            timer.Start();
            timer.Tick += nb;//等于时间到了执行的事件。
        }
        /// <summary>
        /// 二维码有效期检查定时器事件
        /// OnTick
        /// </summary>
        /// <param name="s"></param>
        /// <param name="arg"></param>
        private void nb(object s, EventArgs arg)
        {
            LoginViewModel loginVM = (LoginViewModel)DataContext;
            LoginQRInfo QRInfo = loginVM?.LoginQRCodeInfo;
            if (QRInfo != null)
            {
                double? waitTime = (DateTime.Now - QRInfo?.storedTime)?.TotalSeconds;
                long? refreshTime = QRInfo?.storeDuration - 5 > 0 ? QRInfo?.storeDuration - 5 : QRInfo?.storeDuration;

                if ((waitTime - refreshTime) > 0)
                {
                    //刷新轮询查询锁定状态
                    loginVM.LoginQRInfoQuerySuccessful = false;
                }
            }
        }
        ///UUM-79275
        private void buttonCertifiBodyLogin_Click(object sender, RoutedEventArgs e)
        {
            gridNormalLogin.Visibility = Visibility.Collapsed;
            gridOtherLoginMode.Visibility = Visibility.Collapsed;
            stkpSelectLoginMode.Visibility = Visibility.Collapsed;
            gridMain.Visibility = Visibility.Visible;
            gridThirdLogin.Visibility = Visibility.Visible;
            (DataContext as LoginViewModel).GetThirdPlatform();
            QRcodeModeButton.Visibility = Visibility.Collapsed;
            AccountModeButton.Visibility = Visibility.Collapsed;
            (DataContext as LoginViewModel).RegisterAccountVisible = Visibility.Collapsed;
        }
        ///UUM-79275
        private void buttonSSOLogin_Click(object sender, RoutedEventArgs e)
        {
            stkpSelectLoginMode.Visibility = Visibility.Collapsed;
            stkpSSOLoginWidthDomain.Visibility = Visibility.Visible;
            tbLoginHint.SetResourceReference(TextBlock.TextProperty, "SSOLoginHint");
            CurrentSSOStep = SSOLoginStep.step2;
        }
        ///UUM-79275
        private void tbEnterpriseDomain_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (tbEnterpriseDomain.Text.Length > 0)
            {
                btnContinue.IsEnabled = true;
                btnContinue.Opacity = 1;
            }
            else
            {
                btnContinue.IsEnabled = false;
                btnContinue.Opacity = 0.3;
            }
        }
        ///UUM-79275
        private void borderGetBack_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            //这里由buttonGetback要处理，需要focus到另外的地方来退出ime模式 TAPD 41668508
            borderGetBack.Focus();
            // Going back is the same one-level step as the back button.
            ChangeCurrentSSOStep();
        }
        /// <summary>
        /// Goes back exactly one SSO step. From step1 it returns to the account login page at
        /// step0, from step2 to mode selection at step1, and from step3 it restores the domain
        /// input at step2 with its hint texts and an empty domain. It writes the backing field, not
        /// the property, so the setter is not entered again. At step0 no case matches and nothing
        /// happens.
        /// </summary>
        private void ChangeCurrentSSOStep()
        {
            switch (CurrentSSOStep)
            {
                case SSOLoginStep.step1:
                    gridOthoerAccount.Visibility = Visibility.Collapsed;
                    stkpSelectLoginMode.Visibility = Visibility.Collapsed;
                    gridAccountlogin.Visibility = Visibility.Visible;
                    gridNormalLogin.Visibility = Visibility.Visible;
                    LoginBottomFunctionGrid.Visibility = Visibility.Collapsed;
                    currentSSOStep = SSOLoginStep.step0;
                    break;
                case SSOLoginStep.step2:
                    stkpSSOLoginWidthDomain.Visibility = Visibility.Collapsed;
                    stkpSelectLoginMode.Visibility = Visibility.Visible;
                    tbLoginHint.SetResourceReference(TextBlock.TextProperty, "OtherAccoutLoginHint");
                    currentSSOStep = SSOLoginStep.step1;
                    break;
                case SSOLoginStep.step3:
                    gridManageEntDomain.Visibility = Visibility.Visible;
                    tbLoginHint.SetResourceReference(TextBlock.TextProperty, "SSOLoginHint");
                    tbPlaceHolder.SetResourceReference(TextBlock.TextProperty, "EntDomainPlaceHolder");
                    (DataContext as LoginViewModel).EnterpriseDomain = string.Empty;
                    tbEntInfoInputErrorHint.SetResourceReference(TextBlock.TextProperty, "SearchEntDomainErrorHint");
                    tbEntInfoInputErrorHint.Visibility = Visibility.Collapsed;
                    currentSSOStep = SSOLoginStep.step2;
                    break;
            }
        }
        ///UUM-79275
        private void btnGetBack_Click(object sender, RoutedEventArgs e)
        {
            ChangeCurrentSSOStep();
        }
        ///UUM-79275
        private void tbSearchMyEntDomain_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            //这里由buttonGetback要处理，需要focus到另外的地方来退出ime模式 TAPD 41668508
            virtualBtn.Focus();
            gridManageEntDomain.Visibility = Visibility.Collapsed;
            tbLoginHint.SetResourceReference(TextBlock.TextProperty, "SearchEntDomainLoginHint");
            tbPlaceHolder.SetResourceReference(TextBlock.TextProperty, "EntEmailPlaceHolder");
            tbEntInfoInputErrorHint.SetResourceReference(TextBlock.TextProperty, "NotFoundMatchDomainErrorHint");
            tbEntInfoInputErrorHint.Visibility = Visibility.Collapsed;
            (DataContext as LoginViewModel).EnterpriseDomain = string.Empty;
            currentSSOStep = SSOLoginStep.step3;

        }

        /// <summary>
        /// Forwards the enterprise domain lookup reply and its result to the view model.
        /// </summary>
        public void onEnterpriseDomainResponse(string buf, RestAPIResults result)
        {
            (DataContext as LoginViewModel).onEnterpriseDomainResponse(buf, result);
        }

        /// <summary>
        /// // UUM-89652 单点登录页面，光标在下面时，直接通过滚轴下滚，文字会出现偏移
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>

        private void stkpSSOLoginWidthDomain_MouseMove(object sender, MouseEventArgs e)
        {
            // Marking the move handled stops it from bubbling to the ancestors of this panel.
            e.Handled = true;
        }

        private void tbgoBack_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            AccountloginInit(true);
        }

        private void anRegister_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            RegisterAccount();
        }

        /// <summary>
        /// Join button of the anonymous panel. When AppUIManager requires the check, the service is
        /// asked whether this number may be joined anonymously. The callback is moved to the UI
        /// thread, where an allowed result joins directly and a refusal shows the hint, with the
        /// text key chosen by customization key. Without that check, JumpOverVerify or a
        /// private-cloud build joins directly; otherwise the mute choices are saved and the phone
        /// verification page opens with AnonymousPhoneCall set.
        /// </summary>
        private void AnonymousPhoneCalll_Click(object sender, RoutedEventArgs e)
        {
            if (AppUIManager.GetManager().IsCheckAllowAnonymousCall)
            {
                INemoService _nemoService = NemoServiceFactory.getNemoService();
                _nemoService.restCheckCusClientAnonymousCall(CallNumberTB.Text, (bool isAllowSkip) =>
                {
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (isAllowSkip)
                        {
                            JumpOverVerify = false;
                            AppUIState.getIntance().EnterMeetingtype = ParticipateMeetingEnum.LoginJoinMeeting;
                            AppUIState.getIntance().AnonymousPhoneCall = false;
                            AnonymousCall_Click(null, null);
                        }
                        else
                        {
                            this.JoinMeetingErrorHintTb.Visibility = Visibility.Visible;
                            this.JoinMeetingErrorHintTb.Text = NemoClient.View.Utils.Res.GetString(VersionUtil.CustomerizedKey == "lorlevio" ? "NotAllowAnonymousCallHintLorlevio" : "NotAllowAnonymousCallHint");
                        }
                    }));
                });
                // Returning here keeps the paths below from running while the check is pending.
                return;
            }

            if (JumpOverVerify || VersionUtil.IsPrivateCloudVersion())
            {
                JumpOverVerify = false;
                AppUIState.getIntance().EnterMeetingtype = ParticipateMeetingEnum.LoginJoinMeeting;
                AppUIState.getIntance().AnonymousPhoneCall = false;
                AnonymousCall_Click(null, null);
            }
            else
            {
                AppUIState.getIntance().EnterMeetingtype = ParticipateMeetingEnum.LoginJoinMeeting;
                DataManager.GetInstance().InCallVideoMute = cbCameraControl.IsChecked.Value;
                DataManager.GetInstance().InCallMicMute = cbMicControl.IsChecked.Value;
                AppUIState.getIntance().AnonymousPhoneCall = true;
                AnonymousVerifyPhoneStep();
            }
        }

        /// <summary>
        /// Null selections are ignored, so clearing the combo keeps the last country code in the
        /// view model.
        /// </summary>
        private void comboCountryCode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (comboCountryCode.SelectedItem != null)
            {
                (DataContext as LoginViewModel).SelectCountryCode = comboCountryCode.SelectedItem as CountryCode;
            }
        }

        /// <summary>
        /// Requests an SMS code for the phone with its country code. An empty phone sets the error
        /// state and tip. While a send is in progress, or once a code has been sent, the click is
        /// ignored. The recorded source, anonymous login when AnonymousPhoneCall is set and code
        /// login otherwise, decides where the success popup appears.
        /// </summary>
        private void tbSendVerifyCdode_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            LoginViewModel loginVM = (LoginViewModel)DataContext;
            var phone = loginVM.AnonymousPhoneWithCountryCode;
            if (string.IsNullOrEmpty(phone))
            {
                loginVM.VerifyCodeStatus = VerifyCodeStatus.VerifyCodeError;
                loginVM.VerifyCodeErrorTip = Application.Current.TryFindResource("PhoneNumberEmpty") as string;
                return;
            }

            if (loginVM.VerifyCodeStatus == VerifyCodeStatus.StartSending || loginVM.HaveSendedVerifyCode)
            {
                return;
            }
            loginVM.RealVerifyCodeSource = AppUIState.getIntance().AnonymousPhoneCall ? VerifyCodeSource.AnonymousLogin : VerifyCodeSource.VerifyCodeLogin;
            INemoService _nemoService = NemoServiceFactory.getNemoService();
            _nemoService?.restAnonymousVerficationCode(phone);
        }

        /// <summary>
        /// Submits the anonymous phone code; the command gets AnonymousVerifyCodeLogin as its
        /// parameter whatever RealLoginMode holds.
        /// </summary>
        private void VerifyCodeBtn_Click(object sender, RoutedEventArgs e)
        {
            var viewModel = DataContext as LoginViewModel;
            if (viewModel.VerifyCodeLogin.CanExecute(null))
            {
                viewModel.VerifyCodeLogin.Execute(LoginType.AnonymousVerifyCodeLogin);
            }
        }

        /// <summary>
        /// A triple right-click skips phone verification and joins as a plain anonymous call.
        /// </summary>
        private void VerifyCodeBtn_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 3)
            {
                AppUIState.getIntance().AnonymousPhoneCall = false;
                AnonymousCall_Click(null, null);
            }
        }

        private void LoginanonyVerifyPhone_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            AccountloginInit(true);
        }

        /// <summary>
        /// Back from phone verification to the anonymous join panel, with the code errors reset.
        /// </summary>
        private void tbgoBackVerifyPhone_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            gridAnonymousConference.Visibility = Visibility.Visible;
            gridAnonymousVerifyPhone.Visibility = Visibility.Collapsed;
            InitErrorCodeStatus();
        }
        /// <summary>
        /// Resets the view model's code error state; most page switches call it.
        /// </summary>
        private void InitErrorCodeStatus()
        {
            LoginViewModel loginVM = (LoginViewModel)DataContext;
            loginVM.InitCodeStatus();
        }

        /// <summary>
        /// On success it marks the code as sent, enters the sending state and shows a short popup
        /// near the field that matches RealVerifyCodeSource: the two-step page frame, the account
        /// login code box, or the anonymous code box. The boxes are looked up by name in the visual
        /// tree, and if none is found no popup appears. Failures go to the view model's
        /// onLoginResult.
        /// </summary>
        public void onRestGetAnonymousVerficationCodeResult(RestAPIResults result)
        {
            LoginViewModel loginVM = (LoginViewModel)DataContext;
            if (result == RestAPIResults.NoError)
            {
                (DataContext as LoginViewModel).HaveSendedVerifyCode = true;
                (DataContext as LoginViewModel).VerifyCodeStatus = VerifyCodeStatus.StartSending;

                string autoupaterror = Application.Current.TryFindResource("verifycodeSendSuccessful") as string;

                FrameworkElement frameElement = null;
                if (loginVM.RealVerifyCodeSource == VerifyCodeSource.TwoStepVerify)
                {
                    frameElement = PageFrame;
                }
                else if (loginVM.RealVerifyCodeSource == VerifyCodeSource.VerifyCodeLogin)
                {
                    frameElement = AppUtils.FindChild<System.Windows.Controls.TextBox>(this, "VerificationcodeTBAccountLogin")?.FirstOrDefault();
                }
                else
                {
                    frameElement = AppUtils.FindChild<System.Windows.Controls.TextBox>(this, "VerificationcodeTB")?.FirstOrDefault();
                }
                if (frameElement != null)
                {
                    AppUIState.getIntance().popupNotify(autoupaterror, frameElement, 250, 3000, null, 14, 0.8);
                }
            }
            else
            {
                (DataContext as LoginViewModel).onLoginResult(result);
            }
        }

        /// <summary>
        /// Same rule as the anonymous country combo: a null selection keeps the previous code.
        /// </summary>
        private void comboCountryCodeAccountLogin_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (comboCountryCodeAccountLogin.SelectedItem != null)
            {
                (DataContext as LoginViewModel).SelectCountryCode = comboCountryCodeAccountLogin.SelectedItem as CountryCode;
            }
        }
        /// <summary>
        /// A triple right-click sets JumpOverVerify so that the next join skips phone verification,
        /// and shows a popup next to the name box.
        /// </summary>
        private void AnonymousPhoneCalll_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 3)
            {
                JumpOverVerify = true;
                FrameworkElement frameElement = AppUtils.FindChild<System.Windows.Controls.TextBox>(this, "DisplayNameTB")?.FirstOrDefault();
                if (frameElement != null)
                {
                    AppUIState.getIntance().popupNotify("点击立即加入会议", frameElement, 250, 3000, null, 14, 0.8);
                }
            }
        }

        /// <summary>
        /// Hiding the join panel drops the skip flag, so it lasts only while this panel stays
        /// visible.
        /// </summary>
        private void gridAnonymousConference_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue == false)
            {
                JumpOverVerify = false;
            }
        }

        /// <summary>
        /// Back from the register-and-login details to the phone verification panel.
        /// </summary>
        private void tbgoBackPersonalInfo_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

            gridRegisterAndLoginInfo.Visibility = Visibility.Collapsed;
            gridAnonymousVerifyPhone.Visibility = Visibility.Visible;
            InitErrorCodeStatus();
        }

        /// <summary>
        /// Shows only the phone verification panel among the login grids, and sets the register
        /// link's visibility from AppUIManager.
        /// </summary>
        private void AnonymousVerifyPhoneStep()
        {
            gridAnonymousVerifyPhone.Visibility = Visibility.Visible;
            grid_qrcodeLogin.Visibility = Visibility.Collapsed;
            gridAccountlogin.Visibility = Visibility.Collapsed;
            AccountModeButton.Visibility = Visibility.Collapsed;
            QRcodeModeButton.Visibility = Visibility.Collapsed;
            gridAnonymousConference.Visibility = Visibility.Collapsed;
            gridNormalLogin.Visibility = Visibility.Collapsed;
            gridMain.Visibility = Visibility.Collapsed;
            (DataContext as LoginViewModel).RegisterAccountVisible = AppUIManager.GetManager().RegisterVisible;
            InitErrorCodeStatus();
        }
        #region 布局跳转
        //1、匿名呼入登录方式界面
        private void ToAnonymousLoginFirstStep()
        {
            grid_qrcodeLogin.Visibility = Visibility.Collapsed;
            gridAccountlogin.Visibility = Visibility.Collapsed;
            gridNormalLogin.Visibility = Visibility.Collapsed;
            AccountModeButton.Visibility = Visibility.Collapsed;
            QRcodeModeButton.Visibility = Visibility.Collapsed;
            gridMain.Visibility = Visibility.Collapsed;
            gridAnonymousConference.Visibility = Visibility.Visible;
            gridAnonymousVerifyPhone.Visibility = Visibility.Collapsed;
        }
        //2、扫码页面
        private void ScanQRCodeLoginInit()
        {
            grid_qrcodeLogin.Visibility = Visibility.Visible;
            gridAccountlogin.Visibility = Visibility.Collapsed;
            AccountModeButton.Visibility = Visibility.Collapsed;
            QRcodeModeButton.Visibility = Visibility.Collapsed;
            gridAnonymousVerifyPhone.Visibility = Visibility.Collapsed;
            gridMain.Visibility = Visibility.Collapsed;
            PageFrame.Visibility = Visibility.Collapsed;
            gridRegisterAndLoginInfo.Visibility = Visibility.Collapsed;
        }
        //3、账号登录页面
        private void AccountloginInit(bool needNotCall = false)
        {
            grid_qrcodeLogin.Visibility = Visibility.Collapsed;
            gridAccountlogin.Visibility = Visibility.Visible;
            AccountModeButton.Visibility = Visibility.Collapsed;
            QRcodeModeButton.Visibility = Visibility.Collapsed;
            gridMain.Visibility = Visibility.Collapsed;
            gridAnonymousConference.Visibility = Visibility.Collapsed;
            JoinMeetingErrorHintTb.Visibility = Visibility.Collapsed;
            tbJoinMeeting.Visibility = AppUIManager.GetManager().LoginJoinMeetingVisible;
            gridNormalLogin.Visibility = Visibility.Visible;
            gridAnonymousVerifyPhone.Visibility = Visibility.Collapsed;
            PageFrame.Visibility = Visibility.Collapsed;
            (DataContext as LoginViewModel).RegisterAccountVisible = AppUIManager.GetManager().RegisterVisible;
            gridAnonymousVerifyPhone.Visibility = Visibility.Collapsed;
            gridRegisterAndLoginInfo.Visibility = Visibility.Collapsed;
            InitErrorCodeStatus();
            if (needNotCall)
            {
                AppUIState.getIntance().AnonymousPhoneCall = false;
            }
        }
        //6、注册界面
        private void RegisterAccount()
        {
            if ((DataContext as LoginViewModel).LoginState == ELoginState.E_LOGIN_LOGING) return;
            tbMenu.IsChecked = false;
            grid_qrcodeLogin.Visibility = Visibility.Collapsed;
            gridAccountlogin.Visibility = Visibility.Collapsed;
            gridMain.Visibility = Visibility.Visible;
            SetRegisterStatus();
            QRcodeModeButton.Visibility = Visibility.Collapsed;
            AccountModeButton.Visibility = Visibility.Collapsed;
            gridAnonymousVerifyPhone.Visibility = Visibility.Collapsed;
            gridAnonymousConference.Visibility = Visibility.Collapsed;
            gridRegisterAndLoginInfo.Visibility = Visibility.Collapsed;
            PageFrame.Visibility = Visibility.Collapsed;
        }
        //4、二维码登录
        private void ToQRModeLogin()
        {
            grid_qrcodeLogin.Visibility = Visibility.Visible;
            gridMain.Visibility = Visibility.Collapsed;
            gridAccountlogin.Visibility = Visibility.Collapsed;
            AccountModeButton.Visibility = Visibility.Collapsed;
            QRcodeModeButton.Visibility = Visibility.Collapsed;
            gridRegisterAndLoginInfo.Visibility = Visibility.Collapsed;
            PageFrame.Visibility = Visibility.Collapsed;
            (DataContext as LoginViewModel).isScanMode = true;
            (DataContext as LoginViewModel).RealLoginMode = LoginType.ScanQRCodeLogin;
        }
        //账号登录1
        private void ToAccountModeLogin()
        {
            grid_qrcodeLogin.Visibility = Visibility.Collapsed;
            gridMain.Visibility = Visibility.Collapsed;
            gridAccountlogin.Visibility = Visibility.Visible;
            AccountModeButton.Visibility = Visibility.Collapsed;
            QRcodeModeButton.Visibility = Visibility.Collapsed;
            (DataContext as LoginViewModel).isScanMode = false;
            (DataContext as LoginViewModel).RealLoginMode = LoginType.AccountPasswordLogin;
            gridRegisterAndLoginInfo.Visibility = Visibility.Collapsed;
            InitErrorCodeStatus();
            PageFrame.Visibility = Visibility.Collapsed;
        }
        //账号登录2
        private void ToSetRegisterAndLoginInfo()
        {
            gridAnonymousVerifyPhone.Visibility = Visibility.Collapsed;
            gridRegisterAndLoginInfo.Visibility = Visibility.Visible;
            gridAccountlogin.Visibility = Visibility.Collapsed;
            PageFrame.Visibility = Visibility.Collapsed;
        }

        //7、短信验证码验证
        private void ToTwoStepPhoneCodeVerifyPage()
        {
            gridAnonymousVerifyPhone.Visibility = Visibility.Collapsed;
            gridRegisterAndLoginInfo.Visibility = Visibility.Collapsed;
            gridAccountlogin.Visibility = Visibility.Collapsed;
            PageFrame.Visibility = Visibility.Visible;
            PhoneCodeVerifyPage page = new PhoneCodeVerifyPage();
            MoreMenuSp.Visibility = Visibility.Collapsed;
            BtnMainMin1.Visibility = Visibility.Collapsed;
            page.BackTb.MouseLeftButtonDown += TwoStepVerifySmsCodeBackTb_MouseLeftButtonDown;
            page.LoginBtnClickedEvent += PhoneVerifyCodeLogin;
            PageFrame.NavigationService.Navigate(page);
        }
        //9、返回账号登录
        private void TwoStepVerifySmsCodeBackTb_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            MoreMenuSp.Visibility = Visibility.Visible;
            BtnMainMin1.Visibility = Visibility.Visible;
            ToAccountModeLogin();
            LoginViewModel viewModel = (LoginViewModel)DataContext;
            viewModel.RealLoginMode = LoginType.AccountPasswordLogin;
        }
        //8、密码验证
        private void ToTwoStepPasswordVerifyPage()
        {
            gridAnonymousVerifyPhone.Visibility = Visibility.Collapsed;
            gridRegisterAndLoginInfo.Visibility = Visibility.Collapsed;
            gridAccountlogin.Visibility = Visibility.Collapsed;
            PageFrame.Visibility = Visibility.Visible;
            MoreMenuSp.Visibility = Visibility.Collapsed;
            BtnMainMin1.Visibility = Visibility.Collapsed;
            PasswordVerifyPage page = new PasswordVerifyPage();
            page.BackTb.MouseLeftButtonDown += TwoStepVerifyPwdBackTb_MouseLeftButtonDown;
            MoreMenuSp.Visibility = Visibility.Collapsed;
            page.ForgetPasswordTb.MouseLeftButtonDown += forgetPassword_MouseLeftButtonUp;
            page.LoginBtnClickedEvent += NormalAccountPasswordLogin;
            PageFrame.NavigationService.Navigate(page);
        }

        //返回登录界面
        private void TwoStepVerifyPwdBackTb_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            gridAnonymousVerifyPhone.Visibility = Visibility.Collapsed;
            gridRegisterAndLoginInfo.Visibility = Visibility.Collapsed;
            gridAccountlogin.Visibility = Visibility.Visible;
            MoreMenuSp.Visibility = Visibility.Visible;
            BtnMainMin1.Visibility = Visibility.Visible;
            LoginViewModel viewModel = (LoginViewModel)DataContext;
            viewModel.TwoStepVerifyTokenErrorHintVisible = Visibility.Collapsed;
            InitErrorCodeStatus();
            viewModel.RealLoginMode = LoginType.AccountVerifyCodeLogin;
            PageFrame.Visibility = Visibility.Collapsed;
        }
        #endregion

        //显示重置窗口
        public void ShowResetPasswordWindow(int resetPwdSource, bool enhacnePwd, bool isPwdExpired)
        {
            // The same view model object that the constructor assigned as DataContext.
            LoginViewModel viewModel = ViewModelLocator.Instance.LoginVM;
            string pwd = string.Empty;
            string account = viewModel.UserName;
            if (viewModel.RealLoginMode == LoginType.AccountPasswordLogin)
            {
                pwd = viewModel.Password;
            }
            if(viewModel.RealLoginMode == LoginType.AccountVerifyCodeLogin)
            {
                pwd = viewModel.AnonyMousVerifyCode;
                account = viewModel.AnonymousPhoneWithCountryCode;
            }
            if(viewModel.RealLoginMode == LoginType.TwoStepVerifyPasswordLogin)
            {
                pwd = viewModel.TwoStepVerifyPassword;
                account = viewModel.TwoStepVerifyPhoneWithCountryCode;
            }
            ResetPasswordMode mode = enhacnePwd ? ResetPasswordMode.Strong : ResetPasswordMode.Normal;
            mResetPasswordWindow = new ResetPasswordWindow(mode, viewModel.RealLoginMode, account, pwd, isPwdExpired)
            {
                Owner = this,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            // Action 1 stores resetPwdSource, so onRestChangedPasswordResult takes the dialog
            // branch when that value is 1; action 0 clears the shown flag. Other values are
            // ignored.
            mResetPasswordWindow.ResetAction += (int actionType) =>
            {
                if (actionType == 1)
                {
                    viewModel.ResetPwdSource = resetPwdSource;
                }
                if (actionType == 0)
                {
                    mIsResetPwdWindowShow = false;
                }
            };
            mIsResetPwdWindowShow = true;
            mResetPasswordWindow.ShowDialog();
        }
        public bool IsResetPwdWindowShow
        {
            get { return mIsResetPwdWindowShow; }
        }
        private void ForgotPwdPb_PasswordChanged(object sender, RoutedEventArgs e)
        {
            (DataContext as LoginViewModel).ForgotPassword = ForgotPwdPb.Password;
        }

        private void ShowForgotPwdBtn_OnClick(object sender, RoutedEventArgs e)
        {
            LoginViewModel loginVM = (LoginViewModel)DataContext;
            loginVM.UpdateForgotPasswordShowStatus();
        }

        /// <summary>
        /// 匿名呼入登陆页会议界面，关闭摄像头勾选按钮
        /// </summary>
        /// <returns>true：已勾选，false：未勾选 </returns>
        public bool DisableCameraChecked()
        {
            return cbCameraControl?.IsChecked ?? false;
        }
        /// <summary>
        /// 匿名呼入登陆页会议界面，关闭麦克风勾选按钮
        /// </summary>
        /// <returns></returns>
        public bool DisableMicChecked()
        {
            return cbMicControl?.IsChecked ?? false;
        }
    }



}
