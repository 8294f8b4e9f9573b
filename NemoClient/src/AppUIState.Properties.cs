/*
 * Holds the client's UI-facing state as properties of the partial AppUIState class, mostly thin
 * accessors over fields declared elsewhere in the class. The setters for NetTestList and
 * SiteItemList turn raw site lists into display lists. They attach localized name prefixes and
 * order entries as: a default entry first, then the enterprise's own sites, then the public
 * ("default") sites. Other setters do work when a value changes: they release the local camera or
 * clean up the folders web view on navigation, push call mute flags to DataManager, request
 * missing user images for layout entries, and raise the watermark event. Many string setters store
 * an empty string in place of null.
 */
using log4net;
using NemoClient.Locator;
using NemoClient.View;
using NemoClient.ViewModel;
using VellaLix.Module.DataCenter;
using VellaLix.Module.Log;
using VellaLix.Module.RestAPI;
using VellaLix.Module.WebSocket;
using VellaLix.Service;
using VellaLix.Service.Types;
using VellaLix.Utils.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Web;
using System.Web.Script.Serialization;
using System.Windows;
using System.Windows.Forms;
using UICommons.Model;
using WinXYSDK;


namespace NemoClient {
  internal partial class AppUIState:INemoServiceObserver, INativeMediaCallbacks, ILogUploaderCallbacks, IRestAPICallBacks,
      IDatabaseMgrCallbacks, IAccessMgrCallbacks, IWinXYSDKCallbacks, IWhiteboardMgrCallbacks, IAnnotationMgrCallbacks, IWinNetToolCallbacks
  {
    /// <summary>
    /// Display list of network-test sites, filled only through the setter. The setter adds to the
    /// existing mNetTestList and never replaces it, so the getter returns the same collection
    /// instance that was already bound.
    /// </summary>
    public ObservableCollection<SitePath> NetTestList
    {
        get
        {
            return mNetTestList;
        }
        set
        {
            // A null or empty input leaves both the list and mNetTestServer unchanged.
            if (value == null || value.Count <= 0) return;

            int i = 1;

            foreach (SitePath site in value)
            {
                // This first pass handles only public sites (enterpriseid "default") and appends
                // them in input order. i counts only these sites, so the public sites are numbered
                // 1, 2, 3 and so on.
                if (!site.enterpriseid.Equals("default")) continue;

                // Known region codes are replaced by a localized region name looked up by resource
                // key. Any other name is kept and only given the numbered prefix, so "CHN" becomes
                // prefix + "1:" + the resource text, and "Foo" becomes prefix + "2:Foo".
                if (site.displayName.Equals("CHN"))
                {
                    site.displayName = App.Current.FindResource("公共线路") + i.ToString() + ":" + (string)App.Current.FindResource("中国");
                }
                else if (site.displayName.Equals("DEU"))
                {
                    site.displayName = App.Current.FindResource("公共线路") + i.ToString() + ":" + (string)App.Current.FindResource("欧洲");
                }
                else if (site.displayName.Equals("ARE"))
                {
                    site.displayName = App.Current.FindResource("公共线路") + i.ToString() + ":" + (string)App.Current.FindResource("中东");
                }
                else if (site.displayName.Equals("SGP"))
                {
                    site.displayName = App.Current.FindResource("公共线路") + i.ToString() + ":" + (string)App.Current.FindResource("新加坡");
                }
                else if (site.displayName.Equals("北美"))
                {
                    site.displayName = App.Current.FindResource("公共线路") + i.ToString() + ":" + (string)App.Current.FindResource("北美");
                }
                else if (site.displayName.Equals("USA"))
                {
                    site.displayName = App.Current.FindResource("公共线路") + i.ToString() + ":" + (string)App.Current.FindResource("美国");
                }
                else
                {
                    site.displayName = App.Current.FindResource("公共线路") + i.ToString() + ":" + site.displayName;
                }

                // Entries added here are marked isAdded. The enterprise's own sites inserted below
                // keep whatever isAdded value they already had.
                site.isAdded = true;

                mNetTestList.Add(site);

                i++;
            }

            // 反向
            var UserOriginalList = new List<SitePath>(value).FindAll(v => !v.enterpriseid.Equals("default"));
            // The enterprise's own sites are walked from last to first and each is inserted at
            // index 0, which keeps their input order ahead of the public sites. Example: input
            // [A(default), B(own), C(default), D(own)] gives [A, C] after the first pass. D is
            // inserted, then B, giving [B, D, A, C], where B is numbered "1:" and D "2:".
            if (UserOriginalList != null && UserOriginalList.Count > 0)
            {
                i = UserOriginalList.Count - 1;
                for (; i >= 0; i--)
                {
                    SitePath value1 = UserOriginalList.ElementAt(i);
                    if (value1.enterpriseid.Equals("default")) continue;
                    value1.displayName = App.Current.FindResource("自有线路") + string.Format("{0}:", i + 1) + value1.displayName;
                    mNetTestList.Insert(0, value1);
                }
            }

            // The localized "default" entry always ends up at index 0 and points at mTempServerip.
            // The full example list then becomes [default, B, D, A, C].
            mNetTestList.Insert(0, new SitePath() { displayName = (string)App.Current.FindResource("default"), locationOfSitecode = "", nettoolserver = mTempServerip });

            // Fetched from the service again on every set. The null-conditional means a missing
            // service leaves this null, and the lookup below then throws into the catch.
            mNetTestDBConfig = NemoServiceFactory.getNemoService()?.dbGetServerRouteInfo();

            try
            {
                foreach (SitePath temp in value)
                {
                    // Looks up the site code saved for the logged-in user by name and finds the
                    // first input site with that code. If none matches, mNetTestServer is not
                    // touched.
                    if (temp.locationOfSitecode == mNetTestDBConfig.mUserSelectedSiteCode[getIntance().LoginUserInfo.Name])
                    {
                        string sites = temp.nettoolserver;
                        string serverip = sites.Substring(0, sites.IndexOf(":"));
                        string serverport = sites.Substring((sites.IndexOf(":") + 1));
                        mNetTestServer.ip = serverip;
                        mNetTestServer.port = (ushort)int.Parse(serverport);
                        break;
                    }
                }
            }
            catch (Exception e )
            {
              // Any exception in the lookup or parse is logged here rather than thrown to the
              // caller, so binding the list still succeeds.
              log.Error("cant find key  mNetTestServer" + e);
            }

        }
    }


    /// <summary>
    /// Plain accessor. The list is normally rebuilt by the SiteItemList setter, which clears and
    /// refills the collection this field holds.
    /// </summary>
    public ObservableCollection<RouteItem> RouteItemList
    {
        get
        {
           return mRouteItemList;
        }

        set
        {
            mRouteItemList = value;
        }
    }


    /// <summary>
    /// The setter never stores value in mSiteItemList. Instead it rebuilds mRouteItemList, with one
    /// RouteItem per site path or one per path-less site. It also renames the public SiteItems in
    /// place.
    /// </summary>
    public ObservableCollection<SiteItem> SiteItemList
    {
        get
        {
            return mSiteItemList;
        }
        set
        {
            if (value == null || value.Count <= 0) return;

            int i = 1;

            string location = "";

            // Cleared only after the null/empty guard, so an empty input keeps the previous route
            // list.
            mRouteItemList.Clear();

            foreach (SiteItem site in value)
            {
                if (!site.enterpriseId.Equals("default")) continue;

                if (site.displayName.Equals("CHN"))
                {
                    site.displayName = App.Current.FindResource("公共线路") + i.ToString() + ":" + (string)App.Current.FindResource("中国");
                }
                else if (site.displayName.Equals("DEU"))
                {
                    site.displayName = App.Current.FindResource("公共线路") + i.ToString() + ":" + (string)App.Current.FindResource("欧洲");
                }
                else if (site.displayName.Equals("ARE"))
                {
                    site.displayName = App.Current.FindResource("公共线路") + i.ToString() + ":" + (string)App.Current.FindResource("中东");
                }
                else if (site.displayName.Equals("SGP"))
                {
                    site.displayName = App.Current.FindResource("公共线路") + i.ToString() + ":" + (string)App.Current.FindResource("新加坡");
                }
                else if (site.displayName.Equals("北美"))
                {
                    site.displayName = App.Current.FindResource("公共线路") + i.ToString() + ":" + (string)App.Current.FindResource("北美");
                }
                else if (site.displayName.Equals("USA"))
                {
                    site.displayName = App.Current.FindResource("公共线路") + i.ToString() + ":" + (string)App.Current.FindResource("美国");
                }
                else
                {
                    site.displayName = App.Current.FindResource("公共线路") + i.ToString() + ":" + site.displayName;
                }

                // A site with paths yields one route per path. Each route's name is the site's
                // numbered name plus a suffix chosen by network type: "0" selects one resource and
                // any other value selects the other.
                if(site.pathList.Count > 0)
                {
                    location = site.displayName;
                    foreach (var p in site.pathList)
                    {
                        RouteItem item = new RouteItem();
                        if(p.networkType.Equals("0"))
                        {
                            item.displayName = location + (string)App.Current.FindResource("内网");
                        } else
                        {
                            item.displayName = location + (string)App.Current.FindResource("外网");
                        }
                        item.currentSitePathId = p.sitePathId;
                        item.locationOfSiteCode = site.locationOfSiteCode;

                        mRouteItemList.Add(item);
                    }
                } else
                {
                    // A site without paths still appears once, with its site code but no
                    // currentSitePathId.
                    RouteItem item = new RouteItem();
                    item.displayName = site.displayName;
                    item.locationOfSiteCode = site.locationOfSiteCode;
                    mRouteItemList.Add(item);
                }

            }

            // 反向
            var UserOriginalList = new List<SiteItem>(value).FindAll(v => !v.enterpriseId.Equals("default"));
            if (UserOriginalList != null && UserOriginalList.Count > 0)
            {
                // As in NetTestList, walking the own sites backward while inserting at 0 keeps the
                // sites in input order ahead of the public routes.
                i = UserOriginalList.Count - 1;
                for (; i >= 0; i--)
                {
                    SiteItem value1 = UserOriginalList.ElementAt(i);
                    if (value1.enterpriseId.Equals("default")) continue;
                    // Unlike the public sites, an own site's displayName is not changed. The
                    // numbered name is built only in location, using the site's position in the
                    // filtered list plus one.
                    location = (string)App.Current.FindResource("自有线路") + string.Format("{0}:", i + 1) + value1.displayName;
                    if( value1.pathList.Count > 0)
                    {
                        // Each path is inserted at index 0, so the paths of one site end up
                        // reversed. Paths [p1, p2] appear as p2 then p1.
                        foreach (var p in value1.pathList)
                        {
                            RouteItem item = new RouteItem();
                            if (p.networkType.Equals("0"))
                            {
                                item.displayName = location + (string)App.Current.FindResource("内网");
                            } else
                            {
                                item.displayName = location + (string)App.Current.FindResource("外网");
                            }
                            item.currentSitePathId = p.sitePathId;
                            item.locationOfSiteCode = value1.locationOfSiteCode;
                            mRouteItemList.Insert(0, item);
                        }
                    } else
                    {
                        RouteItem item = new RouteItem();
                        item.displayName = location;
                        item.locationOfSiteCode = value1.locationOfSiteCode;
                        mRouteItemList.Insert(0, item);
                    }
                }
            }

            // The "default" route is always placed first, with empty path id and site code, to
            // mean that no specific route is chosen.
            mRouteItemList.Insert(0, new RouteItem() { displayName = (string)App.Current.FindResource("default"), currentSitePathId = "", locationOfSiteCode = "" });

        }
    }

    /// <summary>
    /// Rebuilds its three entries on every read from the current resources, so the language names
    /// follow the active UI language. This clears the same instance that any bound view is showing.
    /// </summary>
    public ObservableCollection<string> LanguageList
    {
        get
        {
            mLanguageList.Clear();
            mLanguageList.Add(App.Current.FindResource("l_ch") as string);
            mLanguageList.Add(App.Current.FindResource("l_tw") as string);
            mLanguageList.Add(App.Current.FindResource("l_en") as string);
            return mLanguageList;
        }
    }

    public bool mAnonymousLogin
    {
        get
        {
            return anonLogin;
        }
        set
        {
            anonLogin = value;
        }
    }

    /// <summary>
    /// Loaded lazily for the user name on the login view model, then cached. A later change of user
    /// name does not reload it until something assigns this property or its field.
    /// </summary>
    public LocalSetting mLocalSetting
    {
        get
        {
            string userinfo = ViewModelLocator.Instance.LoginVM.UserName;
            if (localSetting == null)
            {
              localSetting = StringDbManager.GetInstance().GetLocalSetting(userinfo);
            }
            return localSetting;
        }
        set
        {
           // value must not be null, because its camera and microphone flags are copied into
           // DataManager right away. These flags become the in-call mute defaults.
           localSetting = value;
           DataManager.GetInstance().InCallVideoMute = localSetting.isCallDisableCamera;
           DataManager.GetInstance().InCallMicMute = localSetting.isCallDisableMicrophone;
        }
    }

    /// <summary>
    /// Writes to the localSetting field directly, so mLocalSetting must have been read or set
    /// first. The setting is saved under the login response's identity, which is null if there is
    /// no login response.
    /// </summary>
    public void UpdatePwdWillExpireHintConfig(bool isHinted, bool isNotHintAgain)
    {
        localSetting.isPasswordWillExpireHinted = isHinted;
        localSetting.isNotHintPwdWillExpireChecked = isNotHintAgain;
        StringDbManager.GetInstance().UpdateLocalSetting(mLoginResponse?.indentity, localSetting);
    }

    /// <summary>
    /// Reading mLocalSetting forces the lazy load before the fields are used.
    /// </summary>
    public void UpdatePwdWillExpireHintForExit()
    {
        if (mLocalSetting != null)
        {
            // At exit, the "hinted" state is reset to the "do not hint again" choice. If the user
            // did not tick that box, the expiry hint shows again next session. The pending-expiry
            // flag is cleared as well.
            localSetting.isPasswordWillExpireHinted = localSetting.isNotHintPwdWillExpireChecked;
            localSetting.isNeedHandlePwdExpire = false;
            StringDbManager.GetInstance().UpdateLocalSetting(mLoginResponse?.indentity, localSetting);
        }
    }

    /// <summary>
    /// Setting the same route does nothing. On a real change, cleanup runs for the page being left
    /// before the new route is stored.
    /// </summary>
    public MainWindowRoute MainWindowLabel
    {
        get
        {
            return mMainWindowRoute;
        }
        set
        {
            if (value != mMainWindowRoute)
            {
                // The camera is released only when leaving Settings while its video sub-page was
                // active, because that sub-page is what uses the local camera.
                if (mMainWindowRoute == MainWindowRoute.SettingsPage && mSetPageRoute == SetPageRoute.SetVideoPage)
                    ReleaseLocalCamera();
                if (mMainWindowRoute == MainWindowRoute.FoldersPage)
                    CleanFolersWeb();
                mMainWindowRoute = value;
            }
        }
    }
    public ConfPageRoute ConfPageLabel
    {
        get
        {
            return mConfPageRoute;
        }
        set
        {
            if (value != mConfPageRoute)
            {
                mConfPageRoute = value;
            }
        }
    }

    public SetPageRoute SetPageLabel
    {
        get
        {
            return mSetPageRoute;
        }
        set
        {
            if (value != mSetPageRoute)
            {
                // Leaving the video settings sub-page releases the local camera. Moving to any
                // other sub-page from a non-video page does nothing extra.
                if (mSetPageRoute == SetPageRoute.SetVideoPage)
                    ReleaseLocalCamera();

                mSetPageRoute = value;
            }
        }
    }
    /// <summary>
    /// Null assignments are ignored, so once a device is selected the property cannot be cleared
    /// back to null.
    /// </summary>
    public DeviceInfo SelectedDevice
    {
        get
        {
            return mSelectDevice;
        }
        set
        {
            if (value != null)
            {
                mSelectDevice = value;
            }
        }
    }
    /// <summary>
    /// Each assignment, even of the same value, calls ConfReminderCallState with the new mode.
    /// </summary>
    public bool IsChairmanMode
    {
        get
        {
            return mIsChairmanMode;
        }
        set
        {
            mIsChairmanMode = value;
            ConfReminderCallState(mIsChairmanMode);
        }
    }

    public string ChairmanCallUri
    {
        get
        {
            return mChairmanCallUri;
        }

        set
        {
            mChairmanCallUri = value;
        }
    }

    public ViewModel.AppInfoManagedWrapped ShareAppSelectedItem
    {
        get => shareAppSelectedItem;
        set => shareAppSelectedItem = value;
    }

    /// <summary>
    /// Stores the layout first, then scans it. mLayoutInfo.layoutInfos must be non-null, because
    /// its Length is read right away.
    /// </summary>
    public UILayoutResultManaged LayoutInfo { get => mLayoutInfo;
        set {
            mLayoutInfo = value;
            if (mLayoutInfo.layoutInfos.Length != 0)
            {
                foreach (UILayoutResultElementManaged layoutInfo in mLayoutInfo.layoutInfos)
                {
                  // Broadcast entries are skipped. For every other entry whose call URI fails
                  // CheckUserHeaderUrl, a REST query is sent to fetch that user's image URL.
                  if (layoutInfo.layoutState != LayoutVideoStateManaged.VIDEO_STATE_BROADCAST)
                  {
                    if (!CheckUserHeaderUrl(layoutInfo?.callUri))
                    {
                      log.Info("Query LayoutInfo people pic:" + layoutInfo?.callUri);
                      NemoServiceFactory.getNemoService()?.restGetMeetingUserUrlInfo(layoutInfo?.callUri);
                    }
                 }
                }
            }
        }
    }

    public int CallIndex { get => mCallIndex; set => mCallIndex = value; }
        public UIDialType CallType { get => mCallType; set => mCallType = value; }
        public Html5Urls Html5Urls { get => mHtml5Urls; }
        public UIDualStreamSharingType UIDualStreamSharingType { get => mUIDualStreamSharingType;
            set {
                mUIDualStreamSharingType = value;
            }
        }
        /// <summary>
        /// This setter and many string setters below store string.Empty in place of null, so
        /// readers can use the value without null checks.
        /// </summary>
        public string SharingLocalCameraLink { get => mSharingLocalCameraLink;
            set {
                if (value == null)
                {
                    value = string.Empty;
                }
                mSharingLocalCameraLink = value;
            }
        }
        public string ContentOnlyConnectNum { get => mContentOnlyConnectNum;
            set {
                if (value == null)
                {
                    value = string.Empty;
                }
                mContentOnlyConnectNum = value;
            }
        }

        public string MediaSharingFileName { get => mMediaSharingFile;
        set {
            if (value == null)
            {
                value = string.Empty;
            }
            mMediaSharingFile = value;
        }
    }

    public string MediaSharingFilePath {
        get => mMediaSharingPath;
        set
        {
            if (value == null)
            {
                value = string.Empty;
            }
            mMediaSharingPath = value;
        }
    }

    public DualStreamModeManaged DualStreamMode { get => mDualStreamMode;
            set {
                mDualStreamMode = value;
            } }
        public string LiveInfoQuery { get => mLiveConfNo;
            set {
                if (value == null)
                {
                    value = string.Empty;
                }
                mLiveConfNo = value;
            }
        }
        public string HostLiveQuery { get => mHostLiveQuery;
            set {
                if (value == null)
                {
                    value = string.Empty;
                }
                mHostLiveQuery = value;
            }
        }
        /// <summary>
        /// NemoLiveId reads and writes mLiveNumber. LiveNumber just below reads and writes mLiveId.
        /// </summary>
        public string NemoLiveId { get => mLiveNumber;
            set {
                if (value == null)
                {
                    value = string.Empty;
                }
                mLiveNumber = value;
            }
        }
        public string LiveNumber { get => mLiveId;
            set {
                if (value == null)
                {
                    value = string.Empty;
                }
                mLiveId = value;
            }
        }
        public string ShareCenterUrl { get => mShareCenterUrl;
            set {
                if (value == null)
                {
                    value = string.Empty;
                }
                mShareCenterUrl = value;
            }
        }
        public string MeetingRoomDisplayName { get => mMeetingRoomDisplayName;
            set {
                if (value == null)
                {
                    value = string.Empty;
                }
                mMeetingRoomDisplayName = value;
            }
        }
        public string MeetingRoomNumber { get => mMeetingRoomNumber;
            set {
                if (value == null)
                {
                    value = string.Empty;
                }
                mMeetingRoomNumber = value;
            }
        }
        public string ScheduledMeeetingId { get => mScheduledMeeetingId;
            set {
                if (value == null)
                {
                    value = string.Empty;
                }
                mScheduledMeeetingId = value;
            }
        }
        public string ScheduledMeeetingTitle { get => mScheduledMeeetingTitle;
            set {
                if (value == null)
                {
                    value = string.Empty;
                }
                mScheduledMeeetingTitle = value;
            }
        }
        public string EditScheduledMeeetingUrl { get => mEditScheduledMeeetingUrl;
            set {
                if (value == null)
                {
                    value = string.Empty;
                }
                mEditScheduledMeeetingUrl = value;
            }
        }
        public bool IsScheduledMeeetingControl { get => mIsScheduledMeeetingControl;
            set {
                mIsScheduledMeeetingControl = value;
            }
        }

        public string SecurityKey { get => mSecurityKey;
            set {
                if (value == null)
                {
                    value = string.Empty;
                }
                mSecurityKey = value;
            }
        }

        public LoginResponse LoginResponse { get => mLoginResponse; }
        /// <summary>
        /// Along with the profile, the setter stores the number of days until the password expires
        /// in DataManager. The profile must not be null.
        /// </summary>
        public UserProfile UserProfile { get => mUserProfile;
            set {
                mUserProfile = value;
                // Milliseconds until expiry, divided by one day with integer division and then
                // plus one. Expiry 2.5 days ahead gives 2 + 1 = 3. Expiry half a day past gives 0
                // + 1 = 1, because division truncates toward zero. "Now" is measured with the
                // local clock from the parsed epoch string.
                DataManager.GetInstance().PasswordExpiredDays = (mUserProfile.passwordExpireTime - (Int64)DateTime.Now.Subtract(DateTime.Parse("1970-1-1")).TotalMilliseconds) / (24 * 60 * 60 * 1000L) + 1;
            }
        }

        public bool UserInEnterprise { get => mUserInEnterprise; }
        public List<UserDevice> UserDeviceList { get => mUserDeviceList; }

        public UICallSessionMode CallSessionMode { get => mCallSessionMode; set => mCallSessionMode = value; }

        public string LiveAction { get => mLiveAction; set => mLiveAction = value; }
        public string LoginPassword { get => mLoginPassword; set => mLoginPassword = value; }
        public string DisplayName { get => mDisplayName; set => mDisplayName = value; }
        public string HistoryDisplayname { get => oldDisplayname; set => oldDisplayname = value; }
        /// <summary>
        /// Defaults to false.
        /// </summary>
        public bool WhiteboardOpenBySelf { get; set; } = false;
        public UserLoginInfo LoginUserInfo { get => mLoginUserInfo; set => mLoginUserInfo = value; }
        public string LatestVersionUrl { get => latestVersionUrl;}
        public string LatestVersionName { get => latestVersionName;}
        public DBAddressInfo AddressInfo { get => mAddressinfo; set => mAddressinfo = value; }
        public UILayoutResultManaged StreamInfo => mStreamInfo;
        public ConfMgmtVoteSignature VoteSig { get; private set; }
        public ConfMgmtVoteSignatureUser VoteUser { get; private set; }

        public ConfMgmtAnswerPublish AnswerPublish { get; private set; }

        public DBAutoRecallInfo mAutoRecallInfo {
            get
            {
               return autoRecallInfo;
            }
            set
            {
              autoRecallInfo = value;
            }
        }
        /// <summary>
        /// Starts as an object built with a null argument rather than as a null reference.
        /// </summary>
        public WhiteboardStateInfoManaged WhiteBoardData { get; set; } = new WhiteboardStateInfoManaged(null);
        public RosterInfoManaged CurrentRosterinfo
        {
            get
            {
                return curRosterinfo;
            }
            set
            {
                curRosterinfo = value;
            }
        }
        public ConfInfoManaged CurConfInfo
        {
            get
            {
                return curConfInfo;
            }
            set
            {
                curConfInfo = value;
            }
        }

        public bool isAudioTesting
        {
            get
            {
                return _isAudioTesting;
            }
            set
            {
                _isAudioTesting = value;
            }
        }

        /// <summary>
        /// The getter recomputes the value on each read and overwrites the backing field. A value
        /// assigned through the setter therefore lasts only until the next read.
        /// </summary>
        public bool bEnableAnnotation
        {
            get
            {
                // Annotation is off while local media is being shared, and on for every other
                // sharing type.
                if (UIDualStreamSharingType == UIDualStreamSharingType.MediaLocal || UIDualStreamSharingType == UIDualStreamSharingType.MediaLocal)
                    _bEnableAnnotation = false;
                else
                    _bEnableAnnotation = true;

                // ForbidOthersAnnotateEnable overrides the sharing type and turns annotation off
                // in every case.
                if (ForbidOthersAnnotateEnable)
                {
                   _bEnableAnnotation = false;
                }

                log.Info(string.Format("_bEnableAnnotation :{0}", _bEnableAnnotation));
                return _bEnableAnnotation;
            }
            set
            {
                _bEnableAnnotation = value;
            }
        }

        /// <summary>
        /// True while a share-media window object is held in mShareMediaWindow.
        /// </summary>
        public bool hasShareMediaWindow { get => mShareMediaWindow != null; }

        /// <summary>
        /// 用户主动请求升级，忽略版本号
        /// </summary>
        public bool UserRequestUpgrade { get => isUserRequest; set => isUserRequest = value; }

        public string ReleaseNote { get; internal set; }

        public int CurrentAnnoWidth 
        {
            get => annowidth;
            set
            {
                // The log line reads the property before the assignment, so it records the width
                // being replaced, not the new one.
                log.Info(string.Format("CurrentAnnoWidth:{0}", CurrentAnnoWidth));
               annowidth = value;
            }
        }
        public NamedPipeProtocol OutlookMsgCache
        {
            get => outlookMsgCache;
            set
            {
                outlookMsgCache = value;
            }
        }

        public List<CloudMeetingRoom> cloudMeetingRooms { get; set; }

        /// <summary>
        /// Parsed lazily from the customer config JSON stored by the service. If parsing yields
        /// null, the next read tries again.
        /// </summary>
        public DBCustomerInfo CustomConfig
        {
            get
            {
                if (cusConfig == null)
                    cusConfig = JsonUtil.toObject(NemoServiceFactory.getNemoService()?.dbGetCustomerConfig(),
                         typeof(DBCustomerInfo)) as DBCustomerInfo;
                return cusConfig;
            }
            set
            {
                // A null assignment is replaced by a fresh empty DBCustomerInfo, so reads after
                // any assignment return an object.
                if (value ==null)
                {
                    value = new DBCustomerInfo();
                }
                cusConfig = value;
            }
        }

        public string Watermark
        {
            get => waterMark;
            set
            {
                // Assigning the same value raises no event.
                if (value != waterMark)
                {
                    // The event fires before the field is updated. A handler that reads Watermark
                    // during the event still sees the old value and must use the argument instead.
                    WatermarkChangedEvent?.Invoke(value);
                    waterMark = value;
                }
            }
        }

        public event WatermarkChanged WatermarkChangedEvent;

        public VoteQuizStatus voteQuizStatus { get; set; } = VoteQuizStatus.none;


        /// <summary>
        /// Created on first access and then reused. Every caller shares the one window instance.
        /// </summary>
        public View.CallWindows.CourseEvaluateWindow CourseEvaluateWindow {
            get
            {
                if (mCourseEvaluateWindow == null)
                    mCourseEvaluateWindow = new View.CallWindows.CourseEvaluateWindow();
                return mCourseEvaluateWindow;
            }
        }

        /// <summary>
        /// Created on first access and shared in the same way as CourseEvaluateWindow above.
        /// </summary>
        public View.CallWindows.WebCourseEvaluate WebCourseEvaluateWindow {
            get
            {
                if (mWebCourseEvaluateWindow == null)
                    mWebCourseEvaluateWindow = new View.CallWindows.WebCourseEvaluate();
                return mWebCourseEvaluateWindow;
            }
        }

        public MakeCallBaseInfo MakeCallBaseInfo { get; set; }

        public EOPCustomizedConfig EopCustomizedConfig { get; set; }

        public EnterpriseConfig EnterpriseConfig { get; set; }

    }
}
