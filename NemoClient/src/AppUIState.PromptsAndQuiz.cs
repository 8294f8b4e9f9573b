/*
 * Handles a group of prompts and callbacks on the partial AppUIState class. Outlook plugin pipe
 * messages are queued onto the WPF dispatcher, where they either open the schedule-meeting window
 * or switch to the conference page and forward the message over TCP. InitPrefixService loads the
 * server address from the local database, rewrites it once, and hands it back to the service. The
 * sign-in, quiz and course-evaluation popup is built from the voteQuizStatus field; each of its
 * button handlers closes and clears the shared signAnswerPop before opening the matching window.
 * Annotation state reports and schedule REST results also arrive here and update the annotation
 * window and DataManager.
 */
using GalaSoft.MvvmLight;
using log4net;
using NemoClient.Locator;
using NemoClient.View;
using NemoClient.View.CallWindows;
using NemoClient.View.PopupWindows;
using NemoClient.View.Utils;
using NemoClient.ViewModel;
using VellaLix.Module.DataCenter;
using VellaLix.Module.Log;
using VellaLix.Module.RestAPI;
using VellaLix.Module.WebSocket;
using VellaLix.Service;
using VellaLix.Service.Types;
using VellaLix.Utils;
using VellaLix.Utils.Common;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Web;
using System.Windows;
using System.Windows.Interop;
using UICommons.Base;
using WinXYSDK;
using MenuItem = System.Windows.Controls.MenuItem;
using Task = System.Threading.Tasks.Task;

namespace NemoClient
{
    partial class AppUIState : INemoServiceObserver, INativeMediaCallbacks, ILogUploaderCallbacks, IRestAPICallBacks, IDatabaseMgrCallbacks,
        IAccessMgrCallbacks, IWinXYSDKCallbacks, IWhiteboardMgrCallbacks, IAnnotationMgrCallbacks, IWinNetToolCallbacks
    {
        /// <summary>
        /// One logger shared by every instance, named with the class's simple name rather than its
        /// full name.
        /// </summary>
        private static ILog log = LogManager.GetLogger(typeof(AppUIState).Name);

        private static volatile object lockObj = new object();
        private static volatile object ChildwindowlockObj = new object();

        public static bool mIsLoginSuccessed = false;

        /// <summary>
        /// Holds 10 * 1000 = 10000.
        /// </summary>
        private static readonly int CALLING_TIP_INTERVAL = 10 * 1000;

        public delegate void WatermarkChanged(string newType);

        public static bool isPrivacing { get; set; } = false;
        /// <summary>
        /// May be called from outside the UI thread. The work is queued with BeginInvoke, so it
        /// runs later on the dispatcher and the caller does not wait for it. Any subtype other than
        /// the four checked below is only logged.
        /// </summary>
        public void OutlookPluginMessageProc(NamedPipeProtocol msg)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() => 
            {
                log.Info($"MessageType:{msg.subtype}");
                // These three subtypes share one path, and the schedule window receives the whole
                // message.
                if (msg.subtype.Equals(MessageType.GetShareInfo) || msg.subtype.Equals(MessageType.CreateMeeting) || msg.subtype.Equals(MessageType.CancelMeeting))
                {
                    OpenScheduleMeetingWindow(msg);
                }
                else if (msg.subtype.Equals(MessageType.StartMeeting))
                {
                    // Calls the tray-icon show handler directly with null sender and args. It then
                    // switches to the conference page before the same message is serialized to
                    // JSON and sent over the TCP socket.
                    NotifyIconShow(null, null);
                    MainControlWindow.Switch2ConferencePage(true);
                    TcpSocket.GetInstance().SendData(JsonUtil.toJson(msg));
                }
            }));
        }
        
        /// <summary>
        /// [多方通话开启时主席模式状态提示]
        /// </summary>
        public void ConfReminderCallState(bool isChairmanMode)
        {
            // When chairman mode is on, the popup is created only if absent and is otherwise
            // reused, so repeated calls reconfigure and reopen one instance anchored to
            // CallSessionWindow. When it is off and no popup exists, nothing happens. Otherwise
            // the popup is closed and the field is cleared, so the next call with true builds a
            // fresh one.
            if (isChairmanMode)
            {
                if (null == reminderCallStatePop)
                {
                    reminderCallStatePop = new PopupNotify();
                }
                string reminderCallState = (String)Application.Current.FindResource("ReminderCallState");
                reminderCallStatePop.SetParameterConf(reminderCallState,
                    CallSessionWindow, // location
                    -1, null, false);
                // Each call with true registers the popup with PopupNotifyHelper again before
                // opening it.
                PopupNotifyHelper.GetInstance().AddItem(reminderCallStatePop);
                reminderCallStatePop.Open();
            }
            else
            {
                if (null == reminderCallStatePop)
                    return;
                reminderCallStatePop.IsOpen = false;
                reminderCallStatePop.Close();
                reminderCallStatePop = null;
            }
        }

        #region 打开预约会议窗口

        /// <summary>
        /// 用户首次体验引导
        /// </summary>
        public void OpenFirstExperienceGuideWindow()
        {
            // Shows the guide only when all of these hold: the login window exists, its view
            // model's RealLoginMode is not anonymous verify-code login, and AddressInfo is in the
            // default partition. AddressInfo is dereferenced without a null check, so
            // InitPrefixService must already have set it. The guide opens modeless and centered on
            // the main control window after the main window shadow is set to 0.1.
            if(mLoginWindow!=null)
            {
                if (((LoginViewModel)mLoginWindow.DataContext).RealLoginMode == LoginType.AnonymousVerifyCodeLogin) return;

                if (AddressInfo.isInDefaultPartition)
                {
                    FirstExperenceGuidWindows window = new FirstExperenceGuidWindows();
                    SetMainWindowShadow(0.1);
                    window.Owner = mMainCtlWindow;
                    window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    window.Show();
                }
            }
        }
        #endregion
        #region 服务器地址逻辑处理

        /// <summary>
        /// If the service is absent or returns no stored address, a new DBAddressInfo is used, so
        /// every later step can dereference AddressInfo.
        /// </summary>
        public void InitPrefixService()
        {
            AddressInfo = NemoServiceFactory.getNemoService()?.dbGetServerAddress();
            log.Debug("InitPrefixService The server address is: " + JsonUtil.toJson(AddressInfo) + " ");

            if (AddressInfo == null)
                AddressInfo = new DBAddressInfo();

            // The rewrite is guarded by hadReplaceDomain, so it happens once per stored record
            // once that flag is saved. An empty address, or the built-in cloud host compared in
            // lowercase, is replaced by ServerManager's business host and HTTP/HTTPS ports. Any
            // other address is kept, copied to the display address, and marked as user-assigned.
            if (!AddressInfo.hadReplaceDomain)
            {
                if (String.IsNullOrEmpty(AddressInfo.mServerAddress) ||
                    AddressInfo.mServerAddress.ToLower().Equals("cloud.torrera.com"))
                {
                    AddressInfo.mServerAddress = ServerManager.GetManager().GetBusinessHost();
                    AddressInfo.mDisplayAddress = ServerManager.GetManager().GetBusinessHost();
                    AddressInfo.mHttpPort = ServerManager.GetManager().GetHttpPort();
                    AddressInfo.mHttpsPort = ServerManager.GetManager().GetHttpsPort();
                }
                else
                {
                    AddressInfo.mDisplayAddress = AddressInfo.mServerAddress;
                    AddressInfo.mServerAddress = AddressInfo.mServerAddress;
                    AddressInfo.isUserAssignDomain = true;
                }
                AddressInfo.hadReplaceDomain = true;
            }

            // Outside the default partition, the custom-service visibility is collapsed. This runs
            // through the dispatcher, so the DataManager property is changed on the UI thread.
            if (!AddressInfo.isInDefaultPartition)
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    DataManager.GetInstance().CustomServiceNemoSP = Visibility.Collapsed;
                }));
            }

            // A pending anonymous address overrides the server and display address. It is consumed
            // by resetting it to empty, and it is given to the service but not written to the
            // database. For example, the next call without it reloads the stored address, and any
            // hadReplaceDomain change made in this call was not saved either.
            if (!String.IsNullOrEmpty(AnonymousServerAddress))
            {
                AddressInfo.mServerAddress = AnonymousServerAddress;
                AddressInfo.mDisplayAddress = AnonymousServerAddress;
                AnonymousServerAddress = string.Empty;
                NemoServiceFactory.getNemoService()?.setServerAddress(AddressInfo);
            }
            else
            {
                NemoServiceFactory.getNemoService()?.setServerAddress(AddressInfo);
                NemoServiceFactory.getNemoService()?.dbUpdateServerAddress(AddressInfo);
            }
            // The final address is logged as JSON passed through LogUtil.Base64Log.
            log.Info("The server address is: " + LogUtil.Base64Log(JsonUtil.toJson(AddressInfo)) + " ");
        }

        /// <summary>
        /// Sends the Windows device type and the account name as the request parameters. The
        /// caller's flag is stored in isInit before the request is issued.
        /// </summary>
        public void GetRestZoneDomain(string username, bool bisInit = false)
        {
            var dic = new Dictionary<string, object>();
            dic.Add("Type",WinDeviceType.NEMO_WIN);
            dic.Add("Account", username);
            isInit = bisInit;
            NemoServiceFactory.getNemoService()?.restGetZoneDomain(null, dic);
        }
        #endregion
        #region 提示出页面

        /// <summary>
        /// Forwards the info only when the call session window exists and is loaded; otherwise the
        /// info is dropped.
        /// </summary>
        private void OpenNotifyWindow(CallModeInfoManaged info)
        {
            if (mCallSessionWindow?.IsLoaded == true)
            {
                mCallSessionWindow.OpenNotifyWindow(info);
            }
        }

        /// <summary>
        /// Creates a new dialog on every call and keeps it in privacyWindow. The login window owns
        /// it only when that window is loaded; otherwise an error is logged and the dialog is
        /// centered on screen. ShowDialog blocks until the dialog closes.
        /// </summary>
        private void OpenPrivacyServiceAgreementWindow(string para)
        {
            privacyWindow = new PrivacyServiceAgreementWindow(para);

            if (LoginWindow?.IsLoaded == true)
            {
                privacyWindow.Owner = LoginWindow;
            }
            else
            {
                log.Error("LoginWindow is not loaded");
                privacyWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }

            privacyWindow.ShowDialog();
        }

        /// <summary>
        /// 更改presets；
        /// </summary>
        public void UpdateCustomerConfig()
        {
            //更改是否展示祖私保护协议的状态
            if (!(CustomConfig?.haveShowedPrivacyPolicy ?? false))
            {
                // Reached only when the flag is not already true. A null CustomConfig counts as
                // unset and is replaced by a new record, so the flag is set and saved through
                // dbUpdateCustomerConfig at most once per stored state.
                if (CustomConfig == null)
                {
                    log.Error("CustomConfig is null,new a CustomConfig");
                    CustomConfig = new DBCustomerInfo();
                }

                CustomConfig.haveShowedPrivacyPolicy = true;
                NemoServiceFactory.getNemoService()?.dbUpdateCustomerConfig(CustomConfig);
            }

        }

        /// <summary>
        /// The default argument is -1 cast to VoteQuizStatus. The parameter is compared only with
        /// none, which closes the popup, removes it from PopupNotifyHelper and clears it. Every
        /// other branch is chosen from the voteQuizStatus field. For example, ShowSignAnswerPop()
        /// with voteQuizStatus set to sign shows the signing text with a button that opens the
        /// registration window.
        /// </summary>
        public void ShowSignAnswerPop(VoteQuizStatus  vqStatus = (VoteQuizStatus)(-1))
        {
            if (vqStatus == VoteQuizStatus.none)
            {
                signAnswerPop?.Close();
                PopupNotifyHelper.GetInstance().RemoveItem(signAnswerPop);
                signAnswerPop = null;
                return;
            }
            // The popup is created only when missing; otherwise the existing instance is
            // reconfigured by SetParameter below.
            if (null == signAnswerPop)
            {
                signAnswerPop = new PopupNotify();

            }

            string demo = string.Empty;
            string buttonText = string.Empty;

            Action action = null;
            bool isButtonNeedTobDisplayed = true;
            // Each case chooses the hint text, the button label, the click action and whether the
            // button is shown. TryFindResource returns null for a missing key, so demo or
            // buttonText can end up null.
            switch (voteQuizStatus)
            {
                case VoteQuizStatus.sign:
                    {
                        demo = (string)Application.Current.TryFindResource("signing");
                        buttonText = (string)Application.Current.TryFindResource("voting");
                        action = Action_ToShowSign_Click;
                        isButtonNeedTobDisplayed = true;
                    }
                    break;
                case VoteQuizStatus.signed:
                    {
                        demo = (string)Application.Current.TryFindResource("signsuccess");
                        action = null;
                        isButtonNeedTobDisplayed = false;
                    }
                    break;
                //可答题
                case VoteQuizStatus.startQuiz:
                    {
                        demo = (string)Application.Current.TryFindResource("quizing");
                        buttonText = (string)Application.Current.TryFindResource("viewquiz");
                        action = Action_ToViewQuiz_Click;
                        isButtonNeedTobDisplayed = true;
                    }
                    break;
                // A committed quiz shows the same text and action as startQuiz, so the quiz can be
                // reopened.
                case VoteQuizStatus.commitQuiz:
                    {
                        demo = (string)Application.Current.TryFindResource("quizing");
                        buttonText = (string)Application.Current.TryFindResource("viewquiz");
                        action = Action_ToViewQuiz_Click;
                        isButtonNeedTobDisplayed = true;
                    }
                    break;
                //不可答题
                case VoteQuizStatus.noAnswer:
                    {
                        // Closes and clears the popup and returns before SetParameter, so the
                        // values set here are never shown. The popup is not removed from
                        // PopupNotifyHelper on this path.
                        demo = (string)Application.Current.TryFindResource("quizing");
                        buttonText = (string)Application.Current.TryFindResource("viewquiz");
                        isButtonNeedTobDisplayed = false;
                        action = null;
                        signAnswerPop?.Close();
                        signAnswerPop = null;
                        return;
                    }
                //发布答题
                case VoteQuizStatus.quizPublish:
                    {
                        demo = (string)Application.Current.TryFindResource("publishingQuiz");
                        buttonText = (string)Application.Current.TryFindResource("viewquiz");
                        action = Action_ToViewQuizResult_Click;
                        isButtonNeedTobDisplayed = true;
                    }
                    break;
                //会议结束
                case VoteQuizStatus.rateEnd:
                // Both rating states show the evaluation hint with a button that opens the course
                // evaluation window.
                case VoteQuizStatus.rateStart:
                    {
                        demo = (string)Application.Current.TryFindResource("courseEvaluateHint");
                        buttonText = (string)Application.Current.TryFindResource("viewquiz");
                        action = Action_ToWebCourseEvaluateWin_click;
                        isButtonNeedTobDisplayed = true;
                    }
                    break;
                //会议结束后已评价
                case VoteQuizStatus.rateCommitted:
                    {
                        demo = (string)Application.Current.TryFindResource("courseEvaluateHint");
                        buttonText = (string)Application.Current.TryFindResource("evaluated");
                        // The "evaluated" label is appended to the hint text itself, and no button
                        // is shown.
                        demo += buttonText;
                        action = null;
                        isButtonNeedTobDisplayed = false;
                    }
                    break;
                // Any other status returns without opening anything. A popup created just above
                // stays stored but unopened.
                default:
                    return;
            }

            // The popup is anchored to CallSessionWindow on the getIntance() instance, then
            // registered with PopupNotifyHelper and opened.
            signAnswerPop.SetParameter(demo, getIntance().CallSessionWindow, action, isButtonNeedTobDisplayed, buttonText, -1);
            PopupNotifyHelper.GetInstance().AddItem(signAnswerPop);
            signAnswerPop?.Open();

        }
        /// <summary>
        /// Every click handler first closes and clears signAnswerPop, so a later ShowSignAnswerPop
        /// call builds a new popup.
        /// </summary>
        private void Action_ToShowSign_Click()
        {
            signAnswerPop?.Close();
            signAnswerPop = null;

            //直接打开弹框
            OpenRegistrationWindow();
        }

        /// <summary>
        /// The tip window is opened first, and only then is VoteSig passed to it through SetVo.
        /// </summary>
        private void Action_ToViewQuizTip_Click()
        {
            signAnswerPop?.Close();
            signAnswerPop = null;
            //打开答题框的提示框；
            OpenQuizTipWindow();
            QuizTipWindow.SetVo(VoteSig);
        }
        /// <summary>
        /// The quiz URL is built from VoteSig only when the quiz window is missing or not loaded,
        /// so a loaded quiz window keeps its current page.
        /// </summary>
        private void Action_ToViewQuiz_Click()
        {
            signAnswerPop?.Close();
            signAnswerPop = null;

            //直接打开弹框
            if (null == mQuizWindow || false == mQuizWindow.IsLoaded)
                QuizWindow.SetContentUrl(QuizTipWindow.makeUrl(VoteSig.newWebViewUrl, VoteSig.questionnaireId));
                             
            OpenQuizWindow();
        }
        /// <summary>
        /// The window is opened before the URL is set. In the quizPublish state the URL comes from
        /// answerPublish rather than VoteSig.
        /// </summary>
        private void Action_ToViewQuizResult_Click()
        {
            signAnswerPop?.Close();
            signAnswerPop = null;

            //直接打开弹框
            OpenQuizWindow();
            //只有发布状态，才重新加载答题内容；因为答题状态是由第一次弹框加载触发的。
            if(voteQuizStatus == VoteQuizStatus.quizPublish)
            {
                QuizWindow.SetContentUrl(QuizTipWindow.makeUrl(answerPublish.newWebViewUrl, answerPublish.questionnaireId));
            }

            
        }

        /// <summary>
        /// Opens the evaluation window only if the status is still rateStart or rateEnd when the
        /// button is clicked. Because VoteSig is accessed null-conditionally, makeUrl can receive
        /// null values.
        /// </summary>
        private void Action_ToWebCourseEvaluateWin_click()
        {
            signAnswerPop?.Close();
            signAnswerPop = null;
            if(voteQuizStatus == VoteQuizStatus.rateStart || voteQuizStatus == VoteQuizStatus.rateEnd)
            {
                OpenWebCourseEvaluateWin(CourseEvaluateWindow.makeUrl(VoteSig?.newWebViewUrl, VoteSig?.questionnaireId));
            }
            
        }
        #endregion
        /// <summary>
        /// A report is acted on only if this client opened the annotation itself or the
        /// content-send window is visible; otherwise it is ignored. The state is first forwarded to
        /// the service together with the self-opened flag. A start in edit mode enters annotation
        /// state or opens the annotation window. A start in any other mode starts annotation only
        /// while the content-send window is visible. Any report that is not a start closes the
        /// annotation window.
        /// </summary>
        void IWinXYSDKCallbacks.onAnnotationStateChanged(AnnotationStateInfoManaged info)
        {
            //接收到状态变更通知，如果当前窗口打开说明是云端作出的状态变更上报
            log.Debug($"onAnnotationStateChanged,mIsAnnotationOpenBySelf:{this.mIsAnnotationOpenBySelf},mContentSendWindow?.Visibility:{mContentSendWindow?.Visibility.ToString()}");
            if (this.mIsAnnotationOpenBySelf == true || mContentSendWindow?.Visibility == Visibility.Visible)
            {
                //将状态通知底层
                NemoServiceFactory.getNemoService()?.updateAnnotation(info, mIsAnnotationOpenBySelf);

                //根据状态变更通知重启标注
                if (info.isStart)
                {
                    if(info.annotationState == AnnotationStateManaged.edit)
                    {
                        // Both branches skip the call when the annotation window is already
                        // visible, so repeated start reports do not reopen it.
                        if(mContentSendWindow?.Visibility == Visibility.Visible)//edit状态端侧下，开启时，显示向底层请求buffer
                        {
                            if (AnnotationWindow.Visibility != Visibility.Visible)
                            {
                                this.EnterAnnotationState();
                            }
                        }
                        else//大窗口中条目来控制
                        {
                            if (AnnotationWindow.Visibility != Visibility.Visible)
                            {
                                Rect contentWinMaxRect = ViewModelLocator.Instance.CallSessionVM.GetContentWindowRect();
                                // A zero width or height leaves the window closed. For example, a
                                // 0x720 rect is skipped, while a 1280x720 rect opens the window at
                                // 1280 by 720 with the last argument false.
                                if (contentWinMaxRect.Width != 0 && contentWinMaxRect.Height != 0)
                                {
                                    AnnotationWindow.SetWindowSize(contentWinMaxRect);
                                    this.OpenAnnotationWindow((int)contentWinMaxRect.Width, (int)contentWinMaxRect.Height, false);
                                }
                            }
                        }
                    }
                    else
                    {
                        if (mContentSendWindow?.Visibility == Visibility.Visible)
                        {
                            //打断点可看到端侧的标注原始数据
                            this.StartAnnotation();
                        }
                    }                    
                }
                else//暂停和结束
                {
                    this.CloseAnnotationWindow();
                }
            }
        }

        #region 异步数据

        /// <summary>
        /// Only NoError results are handled; any error leaves ScheduledData unchanged. A null
        /// response or null data clears ScheduledData. String fields are copied null-conditionally,
        /// value fields only after data is known to be non-null, and extras is always set to null.
        /// </summary>
        private void GetScheduleSuccessed(RestAPIResults result, ScheduleResponse scheduleData)
        {
            if (result == RestAPIResults.NoError)
            {
                if (scheduleData != null)
                {
                    ScheduledEvent data = new ScheduledEvent();
                    data.address = scheduleData?.data?.address;
                    data.conferenceNumber = scheduleData?.data?.conferenceNumber;
                    data.details = scheduleData?.data?.details;
                    data.id = scheduleData?.data?.id;
                    data.title = scheduleData?.data?.title;
                    data.extras = null;
                    data.ownerAvatar = scheduleData?.data?.ownerAvatar;
                    data.ownerName = scheduleData?.data?.ownerName;
                    data.password = scheduleData?.data?.password;
                    data.periodDetail = scheduleData?.data?.periodDetail;

                    if (scheduleData?.data != null)
                    {
                        data.owner = scheduleData.data.owner;
                        data.meetingType = scheduleData.data.meetingType;
                        data.startTime = scheduleData.data.startTime;
                        data.endTime = scheduleData.data.endTime;
                        data.periodIndex = scheduleData.data.periodIndex;
                        data.type = scheduleData.data.type;
                        data.week = scheduleData.data.week;

                        // && binds tighter than ||, so the condition reads (stored != null &&
                        // !stored.Equals(data)) || stored == null. A new object that Equals the
                        // stored one is therefore not assigned.
                        if (DataManager.GetInstance().ScheduledData != null && !DataManager.GetInstance().ScheduledData.Equals(data) || DataManager.GetInstance().ScheduledData == null)
                        {
                            log.Info($"set new ScheduledData");
                            DataManager.GetInstance().ScheduledData = data;
                        }
                    }
                    else
                    {
                        log.Info($"set ScheduledData null");
                        DataManager.GetInstance().ScheduledData = null;
                    }
                }
                else
                {
                    log.Info($"set ScheduledData null");
                    DataManager.GetInstance().ScheduledData = null;
                }
            }
        }
        #endregion
    }
}
