/*
 * Code-behind for a WPF settings page that shows and edits the general client options: display
 * name, email binding and verification, server address and ports, route choice, language,
 * auto-login and several call toggles. The constructor binds the page to the DataManager singleton
 * and hides controls by build key. InitAppSettingsInfo copies stored values into the controls, and
 * OnLoaded fills the route and language lists and requests route options. Most handlers write the
 * new value into AppUIState or DataManager and then forward it to the service from
 * NemoServiceFactory; the `?.` calls are skipped when that factory returns null. Email changes run
 * as a chain: a click sends a format check, onRestCheckRegisterFormatResult binds the email, and
 * onRestBindEmailResult opens the verify window.
 */
using log4net;
using Microsoft.Win32;
using NemoClient.Locator;
using NemoClient.View.Utils;
using NemoClient.ViewModel;
using VellaLix.Module.RestAPI;
using VellaLix.Service;
using VellaLix.Service.Types;
using VellaLix.Utils;
using VellaLix.Utils.Common;
using System;

using System.Linq;
using System.Text.RegularExpressions;

using UICommons.Base;
using UICommons.Model;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;

namespace NemoClient.View
{
    /// <summary>
    /// SettingsGeneralPage.xaml 的交互逻辑
    /// </summary>
    public partial class SettingsGeneralPage : Page
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(SettingsGeneralPage).Name);
        /// <summary>
        /// Profile received through onUserProfileChanged. It is kept apart from mUserProfile, and
        /// only its displayName is read, as the fallback in setDeskDisplayName.
        /// </summary>
        private UserProfile userProfile = new UserProfile();
        /// <summary>
        /// Captured from AppUIState in InitAppSettingsInfo. The auto-login and password handlers
        /// read and change this copy, so until InitAppSettingsInfo has run they work on the empty
        /// default instance.
        /// </summary>
        private UserLoginInfo mLoginUserInfo = new UserLoginInfo();
        /// <summary>
        /// Profile that the email flow updates and writes back into AppUIState after each
        /// successful step.
        /// </summary>
        private UserProfile mUserProfile = new UserProfile();
        /// <summary>
        /// Set to true by modifyEmail_Click and to false by verifyEmail_Click. It is read later,
        /// when the bind result arrives, to pick the mode of EmailVerifyWindow.
        /// </summary>
        private bool mIsModifyEmail = false;
        /// <summary>
        /// Counts mouse-ups on the server text block. It is reset on every load, and each fifth
        /// click reveals the hidden route panel.
        /// </summary>
        private int mServerTextBlockMouseUpCount = 0;
        public delegate void delLogoutClicked();
        /// <summary>
        /// Raised after the server address is applied or restored, and when the logout or proxy
        /// dialog is confirmed. The subscriber performs the actual logout.
        /// </summary>
        public event delLogoutClicked LogoutClicked;

        /// <summary>
        /// Route configuration last read from the local database by UpdateServerRouteSelected.
        /// </summary>
        private DBServerRouteConfig dbConfig;
        /// <summary>
        /// Server box text captured on focus, so that a non-domain edit can be rolled back on lost
        /// focus.
        /// </summary>
        private string oldServerAddress = string.Empty;
        public SettingsGeneralPage()
        {
            InitializeComponent();
            this.DataContext = DataManager.GetInstance();
            DataManager.GetInstance().SoftWareVersion = AppUtils.getVersionSpec();

            // The password change button is hidden for these two customer keys only.
            if (VersionUtil.CustomerizedKey.Equals("caslink")
                || VersionUtil.CustomerizedKey.Equals("rflink"))
            {
                ModifyPasswdBtn.Visibility = Visibility.Hidden;
            }

            // Under the "private" version spec the reset button and the route panel start hidden.
            // ServerTextBlockMouseUp can still reveal the route panel.
            if (AppUtils.getVersionSpec().Equals("private"))
            {
                btn_reset_default.Visibility = Visibility.Hidden;
                RouteStack.Visibility = Visibility.Hidden;
            }
            
            this.Loaded += new RoutedEventHandler(OnLoaded);
            this.Unloaded += new RoutedEventHandler(SettingsGeneralPage_Unloaded);
            // The server border gets its own view model instead of inheriting the DataManager
            // context set above.
            SetServerBorder.DataContext = new ServerViewModel();
        }

        private void SettingsGeneralPage_Unloaded(object sender, RoutedEventArgs e)
        {
        }
        /// <summary>
        /// Must run before the user interacts with the page, because it captures mLoginUserInfo and
        /// mUserProfile, which later handlers modify.
        /// </summary>
        public void InitAppSettingsInfo()
        {
            cbAutoAnswer.IsChecked = DataManager.GetInstance().ClientConfigs.enableAutoAnswer;
            cbCallNoDisturbance.IsChecked = DataManager.GetInstance().ClientConfigs.enableNotDisturbIncall;
            cbHostNoDisturbance.IsChecked = DataManager.GetInstance().ClientConfigs.enableNotDisturbInHosting;
            cbCallRecovery.IsChecked = DataManager.GetInstance().ClientConfigs.enableCallRecovery;

            mLoginUserInfo = AppUIState.getIntance().LoginUserInfo;
            cbShareAudio.IsChecked = AppUIState.getIntance().EnableContentAudio;
            cbAutoLogin.IsChecked = mLoginUserInfo.AutoLogin;
            if (!ServerManager.GetManager().IsPrdEnv)
            {
                // Outside production, the hint shows the real server address in parentheses. This
                // can differ from the displayed address, for example after cloudServer_Click maps
                // a business host.
                this.ServerAddrTb.Text = (string)Application.Current.FindResource("setServerAddressHint") + "(" + AppUIState.getIntance().AddressInfo.mServerAddress + ")";
            }
            this.tbServerAddress.Text = AppUIState.getIntance().AddressInfo.mDisplayAddress;
            this.tbHTTPport.Text = AppUIState.getIntance().AddressInfo.mHttpPort.ToString();
            this.tbHTTPsport.Text = AppUIState.getIntance().AddressInfo.mHttpsPort.ToString();
            this.DisplayNameTB.Text = AppUIState.getIntance().DisplayName;
            this.DisplayNameInputErrorHint.Visibility = Visibility.Hidden;
            cbEnteringTone.IsChecked = DataManager.GetInstance().EnableEnteringTone;
            cbShowToolbarIncall.IsChecked = DataManager.GetInstance().EnableShowToolbarIncall;
            mUserProfile = AppUIState.getIntance().UserProfile;
            this.tbEmail.Text = mUserProfile.email;
            // Four layouts follow. When AppUtils.s_IsPub is false, the email box is widened to
            // match the name box, disabled, and all three email buttons are hidden. When it is
            // true, an empty email shows only Set, an unverified email shows only Verify, and a
            // verified email shows only Modify.
            if (mUserProfile.email == null || mUserProfile.email.Length <= 0)
            {
                if (!AppUtils.s_IsPub)
                {
                    this.tbEmail.Width = this.DisplayNameTB.Width;
                    this.tbEmail.IsEnabled = false;
                    this.verifiedStatusTB.Visibility = Visibility.Visible;
                    this.verifiedStatusTB.Text = (string)Application.Current.FindResource("generalNotSet");
                    this.emailSetBtn.Visibility = Visibility.Hidden;
                    this.emailVerifyBtn.Visibility = Visibility.Hidden;
                    this.emailModifyBtn.Visibility = Visibility.Hidden;
                }
                else
                {
                    this.verifiedStatusTB.Visibility = Visibility.Visible;
                    this.verifiedStatusTB.Text = (string)Application.Current.FindResource("generalNotSet");
                    this.emailSetBtn.Visibility = Visibility.Visible;
                    this.emailVerifyBtn.Visibility = Visibility.Hidden;
                    this.emailModifyBtn.Visibility = Visibility.Hidden;
                }
            }
            else
            {
                if (!AppUtils.s_IsPub)
                {

                    this.tbEmail.Width = this.DisplayNameTB.Width;
                    this.tbEmail.IsEnabled = false;
                    this.verifiedStatusTB.Visibility = Visibility.Hidden;
                    this.emailModifyBtn.Visibility = Visibility.Hidden;
                    this.emailSetBtn.Visibility = Visibility.Hidden;
                    this.emailVerifyBtn.Visibility = Visibility.Hidden;
                }
                else
                {
                    if (!mUserProfile.validate)
                    {
                        this.verifiedStatusTB.Text = (string)Application.Current.FindResource("generalNotVerified");
                        this.emailModifyBtn.Visibility = Visibility.Hidden;
                        this.emailSetBtn.Visibility = Visibility.Hidden;
                        this.emailVerifyBtn.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        this.verifiedStatusTB.Text = (string)Application.Current.FindResource("generalVerified");
                        this.emailModifyBtn.Visibility = Visibility.Visible;
                        this.emailSetBtn.Visibility = Visibility.Hidden;
                        this.emailVerifyBtn.Visibility = Visibility.Hidden;
                    }
                }
            }

        }

        /// <summary>
        /// Callback for the restCheckRegisterFormat request sent by the modify and verify clicks.
        /// On success it binds whatever tbEmail holds now and moves the buttons to the unverified
        /// state before the bind result is known. Any other result shows the generic input error.
        /// </summary>
        public void onRestCheckRegisterFormatResult(RestAPIResults result)
        {
            if (result == RestAPIResults.NoError)
            {
                VellaLix.Service.NemoServiceFactory.getNemoService()?.restBindEmail(this.tbEmail.Text);
                this.verifiedStatusTB.Text = (string)Application.Current.FindResource("generalNotVerified");
                this.emailModifyBtn.Visibility = Visibility.Hidden;
                this.emailSetBtn.Visibility = Visibility.Hidden;
                this.emailVerifyBtn.Visibility = Visibility.Visible;
            }
            else
            {
                this.emailInputErrorHint.Text = (string)Application.Current.FindResource("TBEmailInputErrorHint");
                
            }
        }
        /// <summary>
        /// Callback for the bind request. On success the new email is stored in the profile, the
        /// main window is dimmed to 0.3, and a non-modal verify window opens over it. Among
        /// failures, only ACCOUNT_ALREADY_EXIST changes the hint; other errors leave the hint as it
        /// was.
        /// </summary>
        public void onRestBindEmailResult(RestAPIResults result)
        {
            if (result == RestAPIResults.NoError)
            {
                mUserProfile.email = this.tbEmail.Text;
                AppUIState.getIntance().UserProfile = mUserProfile;
                AppUIState.getIntance().SetMainWindowShadow(0.3);
                EmailVerifyWindow emailVerifyWindows = new EmailVerifyWindow(mIsModifyEmail);
                emailVerifyWindows.Owner = AppUIState.getIntance().MainControlWindow;
                emailVerifyWindows.Show();
            }
            else
            {
                if (result == RestAPIResults.ACCOUNT_ALREADY_EXIST)
                    this.emailInputErrorHint.Text = (string)Application.Current.FindResource("TBEmailExistErrorHint");
            }
        }
        /// <summary>
        /// Runs once the server confirms the email. It marks the cached profile as validated and
        /// switches the buttons to the verified layout.
        /// </summary>
        public void onAccessServerValidateMailSuccessed()
        {
            mUserProfile.validate = true;
            AppUIState.getIntance().UserProfile = mUserProfile;
            this.verifiedStatusTB.Text = (string)Application.Current.FindResource("generalVerified");
            this.emailModifyBtn.Visibility = Visibility.Visible;
            this.emailVerifyBtn.Visibility = Visibility.Hidden;
            this.emailSetBtn.Visibility = Visibility.Hidden;
        }
        public void onUserProfileChanged(UserProfile profile)
        {
            userProfile = profile;
            // Anonymous logins keep the profile but do not push its display name.
            if (!AppUIState.getIntance().mAnonymousLogin)
                setDeskDisplayName();
        }
        /// <summary>
        /// Only an exact empty string takes the profile's displayName as a fallback; a null name is
        /// passed on unchanged. The resulting name goes both to the REST service and to the local
        /// service. isManualSet is true only when the call comes from DisplayNameTB_LostFocus.
        /// </summary>
        private void setDeskDisplayName(bool isManualSet = false)
        {
            if (AppUIState.getIntance().DisplayName == string.Empty)
            {
                AppUIState.getIntance().DisplayName = userProfile.displayName;
            }
            this.DisplayNameTB.Text = AppUIState.getIntance().DisplayName;
            VellaLix.Service.NemoServiceFactory.getNemoService()?.restSetDisplayName(AppUIState.getIntance().DisplayName, isManualSet);
            VellaLix.Service.NemoServiceFactory.getNemoService()?.setDisplayName(AppUIState.getIntance().DisplayName);
        }
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
        }

        /// <summary>
        /// Validation runs only when the text differs from the stored name. If the name fails, the
        /// typed text stays in the box with the hint shown, and the stored name is not changed.
        /// </summary>
        private void DisplayNameTB_LostFocus(object sender, RoutedEventArgs e)
        {
            if (!DisplayNameTB.Text.Equals(AppUIState.getIntance().DisplayName))
            {
                string displayNamePatt = DisplayNameTB.Text;
                // Rejects a name that contains any of ; : , = - ( ) @ # * \ [ ] { }, a carriage
                // return, a line feed or a tab. For example, "A-B" fails here, while "Ann Lee"
                // passes.
                bool errorFound = System.Text.RegularExpressions.Regex.IsMatch(displayNamePatt, @"[\;\:\,\=\-\(\)\@\#*\\\r\n\t\]\[\}\{]+");
                string patt = @"[^ ]{1,}";
                // Also rejects a name with no character other than a space. For example, "   "
                // fails this second test.
                errorFound |= !System.Text.RegularExpressions.Regex.IsMatch(displayNamePatt, patt);
                if (errorFound)
                {
                    DisplayNameInputErrorHint.Visibility = Visibility.Visible;
                }
                else
                {
                    DisplayNameInputErrorHint.Visibility = Visibility.Hidden;
                    // The previous name is saved as history before it is overwritten.
                    AppUIState.getIntance().HistoryDisplayname = AppUIState.getIntance().DisplayName;
                    AppUIState.getIntance().DisplayName = displayNamePatt;
                    setDeskDisplayName(true);
                }
            }
        }

        /// <summary>
        /// Applies the typed server and ports, then forces a logout so the client reconnects. An
        /// empty box falls back to the business host, and non-numeric port text falls back to 80
        /// and 443. For example, "" and "abc" give the business host on HTTP port 80.
        /// </summary>
        private void cloudServer_Click(object sender, RoutedEventArgs e)
        {
            string server = tbServerAddress.Text;
            if (string.IsNullOrEmpty(server))
            {
                server = ServerManager.GetManager().GetBusinessHost();
            }

            int httpport;
            if (!int.TryParse(tbHTTPport.Text, out httpport))
            {
                httpport = 80;
            }
            int httpsport;
            if (!int.TryParse(tbHTTPsport.Text, out httpsport))
            {
                httpsport = 443;
            }
            // The comparison is case-insensitive, so "Host.Example" matches "host.example". For a
            // matching host, the display address is always the business host.
            if (server.ToLower().Equals(ServerManager.GetManager().GetBusinessHost().ToLower()))
            {
                if (server.ToLower().Equals("testdev.torrera.com") || server.ToLower().Equals("dev.torrera.com")) //需求写死特性
                {
                    AppUIState.getIntance().AddressInfo.isUserAssignDomain = true;
                    AppUIState.getIntance().AddressInfo.mServerAddress = server;
                } 
                else
                {
                    AppUIState.getIntance().AddressInfo.mServerAddress = ServerManager.GetManager().GetBusinessHost();
                    AppUIState.getIntance().AddressInfo.isUserAssignDomain = false;
                }
                AppUIState.getIntance().AddressInfo.mDisplayAddress = ServerManager.GetManager().GetBusinessHost();
            }
            else
            {
                // Any other host is stored as both the connect address and the display address,
                // and is flagged as user-assigned.
                AppUIState.getIntance().AddressInfo.mServerAddress = server;
                AppUIState.getIntance().AddressInfo.mDisplayAddress = server;
                AppUIState.getIntance().AddressInfo.isUserAssignDomain = true;
            }

            // Only non-numeric text falls back to a default port; any integer that TryParse
            // accepts is stored as typed.
            AppUIState.getIntance().AddressInfo.mHttpPort = httpport;
            AppUIState.getIntance().AddressInfo.mHttpsPort = httpsport;
            // The order is: persist to the database, apply to the service, raise the logout, then
            // reset the login window.
            VellaLix.Service.NemoServiceFactory.getNemoService()?.dbUpdateServerAddress(AppUIState.getIntance().AddressInfo);
            VellaLix.Service.NemoServiceFactory.getNemoService()?.setServerAddress(AppUIState.getIntance().AddressInfo);
            LogoutClicked?.Invoke();
            AppUIState.getIntance().LoginWindow.InitLoginWindow();

        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Restarts the five-click count each time the page is shown.
            mServerTextBlockMouseUpCount = 0;

            ServerRouteList.ItemsSource = AppUIState.getIntance().RouteItemList;

            // The route list is rebound on every load, but the language list is bound only the
            // first time.
            if (LanguageSelectList.ItemsSource == null)
            {
                LanguageSelectList.ItemsSource = AppUIState.getIntance().LanguageList;
            }
            String language = UICommons.Base.Utils.ReadRegedit(Registry.CurrentUser, "SOFTWARE\\Classes\\torrera", "Language");
            // The registry codes map "1" to item 0, "2" to item 1 and "0" to item 2, the inverse
            // of the language handler below. Any other value leaves the selection untouched.
            if (language.Equals("1"))
            {
                LanguageSelectList.SelectedIndex = 0;
            }
            else if (language.Equals("2"))
            {
                LanguageSelectList.SelectedIndex = 1;
            }
            else if (language.Equals("0"))
            {
                LanguageSelectList.SelectedIndex = 2;
            }

            VellaLix.Service.NemoServiceFactory.getNemoService()?.restGetRouteOptions();
        }

        /// <summary>
        /// Chooses the route list entry to select. The first source is a per-user site code saved
        /// in the local database and looked up by login name. The second is the current site path
        /// id from routeOptions, kept only if some RouteItem carries it. For example, with the list
        /// [default, A, B] and B's code, index 2 is selected; an unknown or missing code selects
        /// index 0.
        /// </summary>
        public void UpdateServerRouteSelected()
        {
            dbConfig = VellaLix.Service.NemoServiceFactory.getNemoService()?.dbGetServerRouteInfo();
            string locationOfSiteCode = null;
            try
            {
                if (dbConfig != null && dbConfig.mUserSelectedSiteCode.Count > 0 &&
                            AppUIState.getIntance().LoginUserInfo != null)  //删除本地服务器信息。
                {
                    // The saved route info is deleted before the lookup, so it is cleared even
                    // when the lookup throws.
                    VellaLix.Service.NemoServiceFactory.getNemoService()?.dbDeleteServerRouteInfo();
                    locationOfSiteCode = dbConfig.mUserSelectedSiteCode[AppUIState.getIntance().LoginUserInfo.Name];
                }
                else
                {
                    if (!string.IsNullOrEmpty(AppUIState.getIntance().routeOptions.currentSitePathId))
                    {
                        foreach (RouteItem item in AppUIState.getIntance().RouteItemList)
                        {
                            if (item.currentSitePathId.Equals(AppUIState.getIntance().routeOptions.currentSitePathId))
                            {
                                locationOfSiteCode = item.currentSitePathId;
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Any exception, such as a failed key lookup, falls through to the default entry.
                locationOfSiteCode = "";
            }

            if (string.IsNullOrEmpty(locationOfSiteCode))
            {
                ServerRouteList.SelectedIndex = 0;
            }
            else
            {
                bool isFound = false;
                int index = 0;
                foreach (RouteItem item in AppUIState.getIntance().RouteItemList)
                {
                    if (locationOfSiteCode.Equals(item.currentSitePathId))
                    {
                        ServerRouteList.SelectedIndex = index;
                        isFound = true;
                        break;
                    }
                    index++;
                }

                if (!isFound)
                {
                    ServerRouteList.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// Clicks 5, 10, 15 and so on reveal the route panel if it is hidden. Nothing on this page
        /// hides the panel again.
        /// </summary>
        private void ServerTextBlockMouseUp(object sender, MouseButtonEventArgs e)
        {
            mServerTextBlockMouseUpCount++;

            if (mServerTextBlockMouseUpCount % 5 == 0)
            {
                if (RouteStack.Visibility != Visibility.Visible)
                {
                    DBServerRouteConfig routeConfig = VellaLix.Service.NemoServiceFactory.getNemoService()?.dbGetServerRouteInfo();
                    RouteStack.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Applies the chosen route. Any saved per-user route is consumed first, the forced site is
        /// then cleared, and finally either the default route or the selected site path id is sent.
        /// </summary>
        private void RouteChangedEventHandle(object sender, SelectionChangedEventArgs e)
        {
            DBServerRouteConfig routeConfig = VellaLix.Service.NemoServiceFactory.getNemoService()?.dbGetServerRouteInfo();
            // A cleared selection gives -1 and is ignored. RouteItemList is indexed with the list
            // index because OnLoaded binds it as the ItemsSource.
            if (ServerRouteList.SelectedIndex >= 0 && ServerRouteList.SelectedIndex < ServerRouteList.Items.Count)
            {
                string locationOfSiteCode = "";
               
                if (routeConfig != null && routeConfig.mUserSelectedSiteCode.Count > 0)
                {
                    try
                    {
                        if (routeConfig.mUserSelectedSiteCode != null && AppUIState.getIntance().LoginUserInfo != null)  //删除本地服务器信息。
                        {
                            // The key here is CountryCode, a dash, then Name; for example, country
                            // code 86 and name 12345 give "86-12345".
                            locationOfSiteCode = routeConfig.mUserSelectedSiteCode[AppUIState.getIntance().LoginUserInfo.CountryCode + "-" + AppUIState.getIntance().LoginUserInfo.Name];

                            foreach (RouteItem item in AppUIState.getIntance().RouteItemList)
                            {
                                // Reselects the first item whose locationOfSiteCode matches that
                                // of the chosen item.
                                if (item.locationOfSiteCode.Equals(AppUIState.getIntance().RouteItemList[ServerRouteList.SelectedIndex].locationOfSiteCode))
                                {
                                    ServerRouteList.SelectedItem = item;
                                    break;
                                }
                            }

                            VellaLix.Service.NemoServiceFactory.getNemoService()?.dbDeleteServerRouteInfo();
                        }
                    }
                    catch (Exception exp)
                    {
                        // Errors while consuming the saved route are logged and do not stop the
                        // new route from being applied.
                        log.Error(exp);
                    }
                    finally { }
                }

                VellaLix.Service.NemoServiceFactory.getNemoService()?.SetJsonConfig("{\"forceSite\":\"\"}"); //删除设置的路由强制站点json
                // Index 0 is the default route entry and is applied with its own call rather than
                // by path id.
                if (ServerRouteList.SelectedIndex == 0)
                {
                    VellaLix.Service.NemoServiceFactory.getNemoService()?.restSetDefaultRouteOption();
                }
                else
                {
                    string tmpPosition = AppUIState.getIntance().RouteItemList[ServerRouteList.SelectedIndex].currentSitePathId;
                    VellaLix.Service.NemoServiceFactory.getNemoService()?.restSetRouteSelectedOption(AppUIState.getIntance().RouteItemList[ServerRouteList.SelectedIndex].currentSitePathId);
                }

                // Records the chosen route's display name for the network test data.
                NetTestData.GetInstance().CurrentServerRoute = AppUIState.getIntance().RouteItemList[ServerRouteList.SelectedIndex].displayName;
               
            }
        }

        /// <summary>
        /// Rebuilds the address from ServerManager defaults and keeps only hadReplaceDomain from
        /// the current address. It then refreshes the boxes, persists the address and raises
        /// LogoutClicked. Unlike cloudServer_Click, it does not reinitialize the login window.
        /// </summary>
        private void RestoreBtn_Click(object sender, RoutedEventArgs e)
        {
            DBAddressInfo addressInfo = new DBAddressInfo();
            string server = ServerManager.GetManager().GetBusinessHost();
            addressInfo.mHttpPort = ServerManager.GetManager().GetHttpPort();
            addressInfo.mHttpsPort = ServerManager.GetManager().GetHttpsPort();
            addressInfo.mDisplayAddress = server;
            addressInfo.isUserAssignDomain = false;
            addressInfo.hadReplaceDomain = AppUIState.getIntance().AddressInfo.hadReplaceDomain;
            // The dev and test hosts, and custom servers other than the zone host, connect
            // directly to the business host. All others apply the business host first and then
            // ask it for the zone domain, whose reply lands in the new address.
            if (server.Equals("dev.torrera.com") || server.Equals("testdev.torrera.com") || (ServerManager.IsCustomApp() && ServerManager.GetManager().IsCustomServer && server != "zone.torrera.com"))
            {
                addressInfo.mServerAddress = server;
            }
            else
            {
                addressInfo.mServerAddress = server;
                AppUIState.getIntance().AddressInfo = addressInfo;
                VellaLix.Service.NemoServiceFactory.getNemoService()?.setServerAddress(addressInfo);
                // The zone domain request uses the user name held by the login view model.
                var vm = ViewModelLocator.Instance.LoginVM;
                AppUIState.getIntance().GetRestZoneDomain(vm.UserName, false);
            }

            AppUIState.getIntance().AddressInfo = addressInfo;
            if (!ServerManager.GetManager().IsPrdEnv)
            {
                this.ServerAddrTb.Text = (string)Application.Current.FindResource("setServerAddressHint") + "(" + AppUIState.getIntance().AddressInfo.mServerAddress + ")";
            }
            // The text boxes show the display address and default ports, not the connect address.
            this.tbServerAddress.Text = addressInfo.mDisplayAddress;
            this.tbHTTPport.Text = addressInfo.mHttpPort.ToString();
            this.tbHTTPsport.Text = addressInfo.mHttpsPort.ToString();
            VellaLix.Service.NemoServiceFactory.getNemoService()?.dbUpdateServerAddress(addressInfo);
            VellaLix.Service.NemoServiceFactory.getNemoService()?.setServerAddress(addressInfo);
            LogoutClicked?.Invoke();
        }

        /// <summary>
        /// Each toggle handler casts IsChecked to bool, which assumes a two-state check box,
        /// because a null value would throw.
        /// </summary>
        private void cbShareAudio_Click(object sender, RoutedEventArgs e)
        {
            AppUIState.getIntance().EnableContentAudio = (bool)cbShareAudio.IsChecked;
        }
        private void cbAutoLogin_Click(object sender, RoutedEventArgs e)
        {
            // Turning auto-login on also forces the password to be stored. Turning it off leaves
            // StorePassword as it was.
            mLoginUserInfo.AutoLogin = (bool)cbAutoLogin.IsChecked;
            if (mLoginUserInfo.AutoLogin)
            {
                mLoginUserInfo.StorePassword = true;
                ViewModelLocator.Instance.LoginVM.IsAutoLogin = true;
            }
            else
            {
                ViewModelLocator.Instance.LoginVM.IsAutoLogin = false;
            }
            AppUIState.getIntance().LoginUserInfo = mLoginUserInfo;
            DBLoginUserInfo info = new DBLoginUserInfo();
            info.userID = mLoginUserInfo.Name;
            info.storePassword = mLoginUserInfo.StorePassword;
            info.autoLogin = mLoginUserInfo.AutoLogin;
            info.date = mLoginUserInfo.LoginDate;
            // The password is saved in its protected form only when StorePassword is set;
            // otherwise an empty string is written, which clears any earlier stored value.
            if (mLoginUserInfo.StorePassword)
            {
                info.password = PasswordProtection.protect(AppUIState.getIntance().LoginPassword);
            }
            else
            {
                info.password = string.Empty;
            }
            VellaLix.Service.NemoServiceFactory.getNemoService()?.dbUpdateLoginUser(info);
        }

        private void PasswordModifyBtn_Click(object sender, RoutedEventArgs e)
        {
            // Without a login name, nothing is requested.
            if (string.IsNullOrEmpty(mLoginUserInfo.Name))
            {
                log.Info("PasswordModifyBtn_Click, name is null");
                return;
            }
            // Records the settings page as the origin before requesting the enhanced password
            // configuration for this user.
            AppUIState.getIntance().EnhancePwdConfigSource = EnhancePwdConfigSource.SettingPage;
            VellaLix.Service.NemoServiceFactory.getNemoService()?.restEnhancePasswordConfig(mLoginUserInfo.Name);
        }

        private void SwitchAccountBtn_Click(object sender, RoutedEventArgs e)
        {
            AppUIState.getIntance().SetMainWindowShadow(0.3);
            LogoutWindow logoutWindow = new LogoutWindow();
            logoutWindow.YesClicked += new LogoutWindow.delYesClicked(LogoutDlgYesClicked);
            // The owner is set only once the main window is loaded. The dialog is non-modal, and
            // confirming it raises LogoutClicked.
            if (AppUIState.getIntance().MainControlWindow.IsLoaded)
                logoutWindow.Owner = AppUIState.getIntance().MainControlWindow;
            logoutWindow.Show();
        }

        private void LogoutDlgYesClicked()
        {
            LogoutClicked?.Invoke();
        }
        private void ProxyBtn_Click(object sender, RoutedEventArgs e)
        {
            AppUIState.getIntance().SetMainWindowShadow(0.3);
            ProxySetWindow proxySetWindow = AppUIState.getIntance().ProxySetWindow;
            proxySetWindow.Owner = AppUIState.getIntance().MainControlWindow;
            // The proxy window comes from shared state, so any earlier handler is removed first.
            // Confirming the dialog then raises LogoutClicked once.
            proxySetWindow.YesClicked -= LogoutDlgYesClicked;
            proxySetWindow.YesClicked += LogoutDlgYesClicked;
            // The shared window is opened through AppUIState rather than by calling Show here.
            AppUIState.getIntance().OpenProxySetWindow();
        }
        private void NetTestBtn_Click(object sender, RoutedEventArgs e)
        {
            AppUIState.getIntance().SetMainWindowShadow(0.3);
            // A new test window is created on each click.
            NetTestWindow netTestWindow = new NetTestWindow();
            netTestWindow.Owner = AppUIState.getIntance().MainControlWindow;
            netTestWindow.Show();
        }

        private void modifyEmail_Click(object sender, RoutedEventArgs e)
        {
            String email = this.tbEmail.Text;
            // The only checks are that the text is non-empty and contains "@". For example, "a@b"
            // passes and "ab" fails.
            if (email.Length <= 0 || email.IndexOf("@") == -1)
            {
                this.emailInputErrorHint.Text = (string)Application.Current.FindResource("TBEmailInputErrorHint");
            }
            else
            {
                this.emailInputErrorHint.Text = "";
                // An unchanged email sends nothing, though the error hint is still cleared.
                if ((mUserProfile.email == null) || (!mUserProfile.email.Equals(email)))
                {
                    // The email is encoded with the system default code page and then Base64. For
                    // example, "a@b" gives the bytes 61 40 62, which encode to "YUBi".
                    byte[] bytes = System.Text.Encoding.Default.GetBytes(email);
                    string base64String = Convert.ToBase64String(bytes);
                    mIsModifyEmail = true;
                    VellaLix.Service.NemoServiceFactory.getNemoService()?.restCheckRegisterFormat(0, base64String);
                }
                
            }
        }
        /// <summary>
        /// Unlike modify, this handler sends the check even when the email is unchanged, and it
        /// opens the verify window in non-modify mode.
        /// </summary>
        private void verifyEmail_Click(object sender, RoutedEventArgs e)
        {
            String email = this.tbEmail.Text;
            if (email.Length <= 0 || email.IndexOf("@") == -1)
            {
                this.emailInputErrorHint.Text = (string)Application.Current.FindResource("TBEmailInputErrorHint");
            }
            else
            {
                this.emailInputErrorHint.Text = "";
                byte[] bytes = System.Text.Encoding.Default.GetBytes(email);
                string base64String = Convert.ToBase64String(bytes);
                mIsModifyEmail = false;
                VellaLix.Service.NemoServiceFactory.getNemoService()?.restCheckRegisterFormat(0, base64String);
            }
        }
        private void cbAutoAnswer_Click(object sender, RoutedEventArgs e)
        {
            bool isAutoEnable = (bool)cbAutoAnswer.IsChecked;
            // Auto-answer is sent as the string "1" or "0", for example {"autoAnswer":"1"}. The
            // other toggles use the strings "true" and "false".
            String autoEnable = "{\"autoAnswer\":\"" + (isAutoEnable ? "1" : "0") + "\"}";
            // The local config is updated before the request and is not rolled back if the request
            // fails.
            DataManager.GetInstance().ClientConfigs.enableAutoAnswer = isAutoEnable;
            VellaLix.Service.NemoServiceFactory.getNemoService()?.restSetDeviceConfig(autoEnable);
        }

        private void cbCallNoDisturbance_Click(object sender, RoutedEventArgs e)
        {
            bool isDisturbEnable = (bool)cbCallNoDisturbance.IsChecked;
            // For example, checking the box sends {"noDisturbIncall":"true"}.
            String noDisturbance = "{\"noDisturbIncall\":\"" + (isDisturbEnable ? "true" : "false") + "\"}";
            DataManager.GetInstance().ClientConfigs.enableNotDisturbIncall = isDisturbEnable;
            VellaLix.Service.NemoServiceFactory.getNemoService()?.restSetDeviceConfig(noDisturbance);
        }

        private void cbCallRecovery_Click(object sender, RoutedEventArgs e)
        {
            bool isCallRecoveryEnable = (bool)cbCallRecovery.IsChecked;
            // Same pattern as the other toggles: cache the value locally, then send one JSON key.
            String callRecoveryConfig = "{\"enableCallRecovery\":\"" + (isCallRecoveryEnable ? "true" : "false") + "\"}";
            DataManager.GetInstance().ClientConfigs.enableCallRecovery = isCallRecoveryEnable;
            VellaLix.Service.NemoServiceFactory.getNemoService()?.restSetDeviceConfig(callRecoveryConfig);
        }

        private void border_MouseEnter(object sender, MouseEventArgs e)
        {
            // Meant only for Border senders, since `as` yields null for any other type.
            Border border = sender as Border;
            border.BorderBrush = (Brush)this.FindResource("DefaultBorderOverColor");
        }

        private void border_MouseLeave(object sender, MouseEventArgs e)
        {
            Border border = sender as Border;
            border.BorderBrush = (Brush)this.FindResource("defaultBorderBrush");
        }

        private void LanguageSelectList_OnSelectionChangedChangedEventHandle(object sender, SelectionChangedEventArgs e)
        {

            // A cleared selection gives -1 and is ignored.
            if (LanguageSelectList.SelectedIndex == -1)
            {
                return;
            }
            string mlanguage = null;
            if (LanguageSelectList.SelectedIndex == 0)
            {
                mlanguage = "1";
            }
            else if (LanguageSelectList.SelectedIndex == 1)
            {
                mlanguage = "2";
            }
            else if (LanguageSelectList.SelectedIndex == 2)
            {
                mlanguage = "0";
            }
            else
            {
                // Unexpected indexes fall back to code "1" and are logged.
                mlanguage = "1";
                log.Error("switch language  LanguageSelectIndex" + LanguageSelectList.SelectedIndex);
            }
            AppUIState.getIntance().SwitchLanguage(mlanguage);
            // Rereads the QR text from the resources of the newly switched language.
            DataManager.GetInstance().QRString = (string)Application.Current.TryFindResource("QRjoinMeeting");

            UpdateLangByManuel();
        }
        /// <summary>
        /// Refreshes text that was set directly rather than bound: route options are requested
        /// again, the email status is re-resolved in the new language, and the business name is
        /// reloaded.
        /// </summary>
        private void UpdateLangByManuel()
        {
            VellaLix.Service.NemoServiceFactory.getNemoService()?.restGetRouteOptions();
            mUserProfile = AppUIState.getIntance().UserProfile;
            if (mUserProfile.email == null || mUserProfile.email.Length <= 0)
            {
                this.verifiedStatusTB.Text = (string)Application.Current.FindResource("generalNotSet");
            }
            else
            {
                if (!mUserProfile.validate)
                {
                    this.verifiedStatusTB.Text = (string)Application.Current.FindResource("generalNotVerified");
                }
                else
                {
                    this.verifiedStatusTB.Text = (string)Application.Current.FindResource("generalVerified");
                }
            }

            NemoClient.ViewModel.DataManager.GetInstance().GetBusunessName();
        }

        private void cbHostNoDisturbance_Click(object sender, RoutedEventArgs e)
        {
            bool isHostDisturbEnable = (bool)cbHostNoDisturbance.IsChecked;
            // For example, unchecking the box sends {"noDisturbInHosting":"false"}.
            String noHostDisturbance = "{\"noDisturbInHosting\":\"" + (isHostDisturbEnable ? "true" : "false") + "\"}";
            DataManager.GetInstance().ClientConfigs.enableNotDisturbInHosting = isHostDisturbEnable;
            VellaLix.Service.NemoServiceFactory.getNemoService()?.restSetDeviceConfig(noHostDisturbance);
        }

        private void tbServerAddress_GotFocus(object sender, RoutedEventArgs e)
        {
            oldServerAddress = tbServerAddress.Text;
            tbServerValidate.Visibility = Visibility.Hidden;
        }
        /// <summary>
        /// Text that is not a domain reverts to the value captured on focus, and the error is
        /// shown. Valid text stays in the box but takes effect only through cloudServer_Click.
        /// </summary>
        private void tbServerAddress_LostFocus(object sender, RoutedEventArgs e)
        {
            if(!UICommons.Base.Utils.IsDomain(tbServerAddress.Text))
            {
                tbServerValidate.Visibility = Visibility.Visible;
                if (!ServerManager.GetManager().IsPrdEnv)
                {
                    this.ServerAddrTb.Text = (string)Application.Current.FindResource("setServerAddressHint") + "(" + AppUIState.getIntance().AddressInfo.mServerAddress + ")";
                }
                tbServerAddress.Text = oldServerAddress;
            }

        }
        /// <summary>
        /// Changes the box only; AppUIState is left untouched.
        /// </summary>
        public void ReloadDisplayname(string name)
        {
            DisplayNameTB.Text = name;
        }

        public void ResetText()
        {
            this.emailInputErrorHint.Text = "";
        }

        /// <summary>
        /// This toggle and the toolbar toggle below are stored only in DataManager, with no service
        /// call.
        /// </summary>
        private void cbEnteringTone_Click(object sender, RoutedEventArgs e)
        {
            bool isEnteringToneEnable = (bool)cbEnteringTone.IsChecked;
            DataManager.GetInstance().EnableEnteringTone = isEnteringToneEnable;
        }

        private void cbShowToolbarIncall_Click(object sender, RoutedEventArgs e)
        {
            bool isEnableShowToolbarIncall = (bool)cbShowToolbarIncall.IsChecked;
            DataManager.GetInstance().EnableShowToolbarIncall = isEnableShowToolbarIncall;
        }
    }
}
