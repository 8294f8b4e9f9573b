/*
 * Manages the client's top-level WPF windows from one shared state object. It opens dialogs and
 * popups with the right owner and position, closes them, and moves focus or z-order to whichever
 * call window remains. Most Close methods follow one pattern: check the field, call Close, then
 * set the field to null so the next Open builds a fresh instance. Hide methods keep the instance
 * so it can be shown again. init runs startup steps in a fixed order, ending with the tray icon,
 * whose menu and double click lead into NotifyIconShow and NotifyIconClose. Language switching
 * swaps merged resource dictionaries and passes the new language to the login view model and the
 * error-code table.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.Text;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Media;

using log4net;
using Microsoft.Win32;


using VellaLix.Service;
using VellaLix.Service.Types;

using WinXYSDK;

using NemoClient.View;
using NemoClient.ViewModel;
using NemoClient.Locator;
using NemoClient.Util;
using System.Drawing;
using System.Linq;
using System.Windows.Threading;
using VellaLix.Module.RestAPI;
using System.Windows.Media;
using VellaLix.Utils.Common;
using UICommons;
using UICommons.Base;

namespace NemoClient
{
	/// <summary>
	/// AppUIState
	/// </summary>
	partial class AppUIState : INemoServiceObserver, INativeMediaCallbacks, VellaLix.Module.Log.ILogUploaderCallbacks,
                        IRestAPICallBacks, VellaLix.Module.DataCenter.IDatabaseMgrCallbacks,
                        VellaLix.Module.WebSocket.IAccessMgrCallbacks, IWinXYSDKCallbacks,
                        VellaLix.Module.WebSocket.IWhiteboardMgrCallbacks, VellaLix.Module.WebSocket.IAnnotationMgrCallbacks,
                        IWinNetToolCallbacks
	{
        /// <summary>
        /// Builds the reminder window only on the first call. Later calls reuse the same instance
        /// and just Reset and Show it, without touching owner or position again.
        /// </summary>
        public void OpenScheduledMeetingReminderWindow(bool IsBottomRight = false, bool OpenDetail = false)
        {
            if (mScheduledMeetingReminderWindow == null)
            {
                mScheduledMeetingReminderWindow = new ScheduledMeetingReminderWindow();
                mScheduledMeetingReminderWindow.Reset(IsBottomRight);
                mScheduledMeetingReminderWindow.Owner = mMainCtlWindow;
                mScheduledMeetingReminderWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                // The centered variant is modal. The main window is dimmed and disabled first.
                // ShowDialog blocks until the reminder closes, so NotifyToClickDetailButton runs
                // only after the dialog has returned. The bottom-right variant is modeless and
                // returns at once.
                if (!IsBottomRight)
                {
                    SetMainWindowShadow(0.1);
                    mScheduledMeetingReminderWindow.ShowDialog();
                    if (OpenDetail)
                    {
                        mScheduledMeetingReminderWindow.NotifyToClickDetailButton();
                    }
                }
                else
                {
                    mScheduledMeetingReminderWindow.Show();
                }
            }
            else
            {
                mScheduledMeetingReminderWindow.Reset(IsBottomRight);
                mScheduledMeetingReminderWindow.Show();
            }
        }

        /// <summary>
        /// Creates a new debug window on every call and shows it modally, centered over the main
        /// control window. Nothing keeps a reference to it afterwards.
        /// </summary>
        public void OpenAecDebugWindow()
        {
            AecDebugWindow aecWin = new AecDebugWindow();
            aecWin.Owner = mMainCtlWindow;
            aecWin.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            aecWin.ShowDialog();
        }

        public void OpenWhiteboardWindow(int width, int height)
        {
            try
            {
                // The flag is cleared before each show, so a value left over from an earlier close
                // does not carry into this session.
                bWhiteboardCloseByManuel = false;
                WhiteboardWindow.Reset(width, height);
                WhiteboardWindow.Show();
            }
            catch (System.InvalidOperationException e)
            {
                log.Error(e.Message, e);
            }
        }

        public void OpenAnnotationWindow(int width, int height, bool isContentSending)
        {
            try
            {
                // Reset runs only when the window is not both visible and loaded. An annotation
                // window that is already on screen keeps its current size and sending mode, and is
                // only brought up again by Show.
                if (!(AnnotationWindow?.Visibility == Visibility.Visible) || !(AnnotationWindow?.IsLoaded ?? false))
                {
                    AnnotationWindow.Reset(width, height, isContentSending);
                }
                AnnotationWindow.Show();
            }
            catch (System.InvalidOperationException e)
            {
                log.Error(e.Message, e);
            }
            catch (System.Exception e)
            {
                log.Error(e.Message, e);
            }
        }

        public void OpenRegisterWindow(bool isForgot)
        {
            // The forgot-password flag is set before the modal ShowDialog, so the window opens in
            // the requested mode. The login window is its owner.
            RegisterWindow.SetForgotStatus(isForgot);
            mRegisterWindow.Owner = mLoginWindow;
            mRegisterWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            mRegisterWindow.ShowDialog();
        }

        public void OpenIncomingCallWindow(bool isCenter)
        {
            if (isCenter)
            {
                IncomingCallWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
            else
            {
                // Manual placement puts the window near the bottom-right of the work area. For a
                // 1920x1040 work area, Top is 840 and Left is 1540.
                IncomingCallWindow.WindowStartupLocation = WindowStartupLocation.Manual;
                IncomingCallWindow.Top = SystemParameters.WorkArea.Height - 200;
                IncomingCallWindow.Left = SystemParameters.WorkArea.Size.Width - 380;
            }
            IncomingCallWindow.Show();
        }

        public void CloseMainControlWindow()
        {
            if (mMainCtlWindow != null)
            {
                mMainCtlWindow.Close();
                mMainCtlWindow = null;
            }
        }

        public void CloseMeetingManagerWindow()
        {
            if (mMeetingManagerWindow != null)
            {
                // The embedded web content is shut down before the window itself closes.
                mMeetingManagerWindow.CloseMeettingMgrWeb();
                mMeetingManagerWindow.Close();
                mMeetingManagerWindow = null;
            }
            // When no call is running, the main control window is loaded, no loaded content-only
            // window exists, and the main window is visible, OpenMainControlWindow is called again
            // to refresh it.
            if (mCallSessionWindow == null)
            {
                if (mMainCtlWindow != null && mMainCtlWindow.IsLoaded && (mContentOnlyWindow == null || !mContentOnlyWindow.IsLoaded))
                {
                    if (mMainCtlWindow.Visibility == Visibility.Visible)
                    {
                        OpenMainControlWindow();
                    }
                }
            }
        }

        public void CloseShareCenterPlayWindow()
        {
            if (mShareCenterPlayWindow != null)
            {
                mShareCenterPlayWindow.Close();
                mShareCenterPlayWindow = null;
                if (mMainCtlWindow != null)
                {
                    // Setting Topmost to true and then false brings the main window to the front
                    // without pinning it above other windows.
                    mMainCtlWindow.Topmost = true;
                    mMainCtlWindow.Topmost = false;
                }
            }
        }

        public void CloseHostLiveWindow()
        {
            if (mHostLiveWindow != null)
            {
                // As with the meeting manager, the web content is closed first, then the window,
                // then the field is cleared.
                mHostLiveWindow.CloseHostLiveWeb();
                mHostLiveWindow.Close();
                mHostLiveWindow = null;
            }
        }

        public void CloseCallSessionWindow()
        {
            try
            {
                if (mCallSessionWindow != null)
                {
                    // The annotation window is closed before the call window it draws over.
                    if (mAnnotationWindow != null)
                    {
                        CloseAnnotationWindow();
                    }
                    // The layout is cleared before Close. Both notification popups are then shut
                    // and dropped, and the shared popup list is emptied, so nothing from the ended
                    // call stays on screen. Any exception along the way is logged, not thrown.
                    mCallSessionWindow?.InitClearLayout();
                    mCallSessionWindow?.Close();
                    mCallSessionWindow = null;
                    if (confnotifyPop != null)
                    {
                        confnotifyPop.IsOpen = false;
                        confnotifyPop = null;
                    }
                    if (reminderCallStatePop != null)
                    {
                        reminderCallStatePop.IsOpen = false;
                        reminderCallStatePop = null;
                    }
                   
                    NemoClient.View.Utils.PopupNotifyHelper.GetInstance().ClearPopupList();
                }
            }
            catch (Exception e)
            {
                log.Error(String.Format("CloseCallSessionWindow error:{0}", e));
            }
        }

        public void CloseCallStatisticWindow()
        {
            if (mCallStatisticWindow != null)
            {
                mCallStatisticWindow.Close();
                mCallStatisticWindow = null;
            }
        }

        public void CloseContentSendWindow()
        {
            // Holding ChildwindowlockObj keeps this close from interleaving with any other block
            // that locks the same object.
            lock (ChildwindowlockObj)
            {
                if (mContentSendWindow != null)
                {
                    mContentSendWindow.Close();
                    mContentSendWindow = null;
                    // Once the sending window is gone, focus returns to the call window. A
                    // content-only window is also restored from minimized and activated.
                    if (mCallSessionWindow != null)
                    {
                        mCallSessionWindow.Activate();
                    }
                    if (mContentOnlyWindow != null)
                    {
                        mContentOnlyWindow.WindowState = WindowState.Normal;
                        mContentOnlyWindow.Activate();
                    }
                }
            }
        }

        public void CloseContentRecvWindow()
        {
            if (mContentOnlyWindow != null)
            {
                // Annotation is closed first because it belongs to the received-content view.
                if (mAnnotationWindow != null)
                {
                    CloseAnnotationWindow();
                }
                mContentOnlyWindow.Close();
                mContentOnlyWindow = null;
            }
        }

        public void CloseUpgradeWindow()
        {
            if (mUpgradeWindow != null)
            {
                mUpgradeWindow.Close();
                mUpgradeWindow = null;
            }
        }

        public void CloseSettingWindow()
        {
            if (mSettingWindow != null)
            {
                mSettingWindow.Close();
                mSettingWindow = null;
            }
        }

        public void CloseDTMFWindow()
        {
            // The window is closed and the field cleared only when ShowActivated is true.
            // Otherwise the field keeps its instance.
            if (mDTMFWindow != null && mDTMFWindow.ShowActivated)
            {
                mDTMFWindow.Close();
                mDTMFWindow = null;
            }
        }

        public void CloseInviteCallWindow()
        {
            // Closing goes through the InviteCall accessor, and only when the backing field is set
            // and loaded. This method does not null the field.
            if (mInviteCallWindow != null && mInviteCallWindow.IsLoaded)
            {
                InviteCall?.Close();
            }
        }

        public void CloseShareContentWindow()
        {
            if (mShareContentWindow != null)
            {
                // The application lists in both the call session and content receive view models
                // are emptied before the picker window closes, so no stale entries remain for the
                // next share.
                ViewModelLocator.Instance.CallSessionVM.AppList.Clear();
                ViewModelLocator.Instance.ContentRecvVM.AppList.Clear();
                mShareContentWindow.Close();
                mShareContentWindow = null;
            }
        }

        public void CloseFECCWindow()
        {
            if (mFeccWindow != null)
            {
                mFeccWindow.Close();
                mFeccWindow = null;
            }
        }

        public void CloseSharingCameraSettingWindow()
        {
            if (mSharingCameraSettingWindow != null)
            {
                mSharingCameraSettingWindow.Close();
                mSharingCameraSettingWindow = null;
            }
        }

        public void CloseShareMediaWindow()
        {
            if (mShareMediaWindow != null)
            {
                mShareMediaWindow.Close();
                mShareMediaWindow = null;
            }
        }

        public void CloseShareCameraWindow()
        {
            if (mCameraShareWindow != null)
            {
                mCameraShareWindow.Close();
                mCameraShareWindow = null;
            }
        }

        public void CloseContentSendFailHintWindow()
        {
            if (mContentSendFailHintWindow != null)
            {
                mContentSendFailHintWindow.Close();
                mContentSendFailHintWindow = null;
            }
        }

        public void CloseScheduleMeetingWindow()
        {
            // The close is posted to the UI dispatcher, so this method can be called from any
            // thread. It returns before the window has actually closed. The field is checked when
            // the posted action runs.
            Application.Current.Dispatcher.BeginInvoke(new Action(()=>
            {
                if (mScheduleMeetingWindow != null)
                {
                    mScheduleMeetingWindow.Close();
                    mScheduleMeetingWindow = null;
                }
            }));
        }

        public void CloseWhiteboardWindow()
        {
            if (mWhiteboardWindow != null)
            {
                mWhiteboardWindow.Close();
                mWhiteboardWindow = null;
            }
        }

        //是否共享内容。
        public bool isSharing
        {
            get
            {
                // True only while a content-sending window exists and is loaded. A window that has
                // been created but not yet loaded does not count as sharing.
                return mContentSendWindow != null && mContentSendWindow.IsLoaded;
            }
        }

        public void CloseAnnotationWindow()
        {
            // A window that exists but is not loaded is left alone, and its field stays non-null.
            if (mAnnotationWindow != null && mAnnotationWindow.IsLoaded)
            {
                mAnnotationWindow.Close();
                mAnnotationWindow = null;
            }
        }

        public void CloseRegisterWindow()
        {
            if (mRegisterWindow != null)
            {
                mRegisterWindow.Close();
                mRegisterWindow = null;
            }
        }

        public void CloseRegistrationWindow()
        {
            if (mRegistrationWindow != null)
            {
                mRegistrationWindow.Close();
                mRegistrationWindow = null;
            }
        }

        public void CloseQuizTipWindow()
        {
            if (mQuizTipWindow != null)
            {
                mQuizTipWindow.Close();
                mQuizTipWindow = null;
            }
        }

        public void CloseQuizWindow()
        {

            if (mQuizWindow != null)
            {
                // The quiz web cache is cleared before the window closes.
                mQuizWindow.CleanWebCache();
                mQuizWindow.Close();
                mQuizWindow = null;
            }
        }

        public void HideQuizTipWindow()
        {
            // Hide, unlike Close, keeps the instance and its field, so the window can be shown
            // again without being rebuilt.
            if (mQuizTipWindow != null)
            {
                mQuizTipWindow.Hide();
            }
        }

        public void HideQuizWindow()
        {
            if (mQuizWindow != null)
            {
                mQuizWindow.Hide();
            }
        }
        public void HideVoteWindow()
        {
            if (mRegistrationWindow != null)
            {
                mRegistrationWindow.Hide();
            }
        }

        public void CloseIncomingCallWindow()
        {
            if (mIncomingCallWindow != null)
            {
                mIncomingCallWindow.Close();
                mIncomingCallWindow = null;
            }
        }
        public void OpenWebCourseEvaluateWin(string url = "")
        {
            // A window that is already loaded is simply shown again, and the url argument is
            // ignored.
            if (mWebCourseEvaluateWindow != null && mWebCourseEvaluateWindow.IsLoaded)
            {
                mWebCourseEvaluateWindow.Show();
            }
            else
            {
                // The vote/quiz status switches to rateStart before the url check, so it changes
                // even when an empty url makes the method return.
                getIntance().voteQuizStatus = VoteQuizStatus.rateStart;

                log.Info("OpenWebCourseEvaluateWin ,url is " + url);
                if (string.IsNullOrWhiteSpace(url))
                    return;

                if ((mWebCourseEvaluateWindow == null || !mWebCourseEvaluateWindow.IsLoaded))
                {
                    mWebCourseEvaluateWindow = new NemoClient.View.CallWindows.WebCourseEvaluate();
                }

                // Owner priority goes to the call session's tip popup window, then to the
                // content-only window. With neither present, the window has no owner.
                if (this.mCallSessionWindow != null)
                {
                    mWebCourseEvaluateWindow.Owner = NemoClient.Locator.ViewModelLocator.Instance.CallSessionVM.TipPopWin;
                }
                else if (this.mContentOnlyWindow != null)
                {
                    mWebCourseEvaluateWindow.Owner = this.mContentOnlyWindow;
                }

               
                // The small evaluation tip window is closed so it does not sit beside the full
                // evaluation page.
                CloseCourseEvaluateTipWin();

                // The window is shown first and only then given its url.
                mWebCourseEvaluateWindow.Show();
                mWebCourseEvaluateWindow.SetContentUrl(url);
            }
        }

        public void CloseWebCourseEvaluateWin()
        {
            if (mWebCourseEvaluateWindow != null && mWebCourseEvaluateWindow.IsLoaded)
            {
                // isNormalClosed is set before Close, so it already holds true while the window is
                // closing. The field is then cleared so the next Open creates a new instance.
                mWebCourseEvaluateWindow.CleanWebCache();
                mWebCourseEvaluateWindow.isNormalClosed = true;
                mWebCourseEvaluateWindow.Close();
                mWebCourseEvaluateWindow = null;
            }
        }
        public void HideWebCourseEvaluateWin()
        {
            if (mWebCourseEvaluateWindow != null && mWebCourseEvaluateWindow.IsLoaded)
            {
                mWebCourseEvaluateWindow.Hide();
            }
        }

        public void OpenCourseEvaluateTipWin()
        {
            // A new tip window is created when none exists or the previous one is no longer
            // loaded. Otherwise the existing one is shown again.
            if (mCourseEvaluateWindow == null || !mCourseEvaluateWindow.IsLoaded)
                mCourseEvaluateWindow = new NemoClient.View.CallWindows.CourseEvaluateWindow();
            mCourseEvaluateWindow.Show();
        }


        public void CloseCourseEvaluateTipWin()
        {
            if (mCourseEvaluateWindow != null && mCourseEvaluateWindow.IsLoaded)
            {
                // The same isNormalClosed-before-Close order is used here as in
                // CloseWebCourseEvaluateWin.
                mCourseEvaluateWindow.isNormalClosed = true;
                mCourseEvaluateWindow.Close();
                mCourseEvaluateWindow = null;
            }
        }
        public void ParentWindowBingaToTop()
        {
            // Content-only calls target the content-only window. Every other call type targets the
            // call session window. The Topmost toggle raises the window without leaving it always
            // on top.
            if (CallType == ViewModel.UIDialType.ContentOnly)
            {
                if (mContentOnlyWindow != null)
                {
                    mContentOnlyWindow.Topmost = true;
                    mContentOnlyWindow.Topmost = false;
                }
            }
            else
            {
                if (mCallSessionWindow != null)
                {
                    mCallSessionWindow.Topmost = true;
                    mCallSessionWindow.Topmost = false;
                }
            }
        }
        public void ParentWindowBtnDisable()
        {
            // Disables the sharing controls on whichever window currently hosts the call, chosen
            // by CallType as in the method above.
            if (CallType == ViewModel.UIDialType.ContentOnly)
            {
                if (mContentOnlyWindow != null)
                {
                    mContentOnlyWindow.DisableSharingStatus();
                }
            }
            else
            {
                if (mCallSessionWindow != null)
                {
                    mCallSessionWindow.DisableSharingStatus();
                }
            }
        }
        public void ParentWindowResume()
        {
            if (CallType == ViewModel.UIDialType.ContentOnly)
            {
                if (mContentOnlyWindow != null)
                {
                    mContentOnlyWindow.NormalWindow();
                    mContentOnlyWindow.EnableSharingStatus();
                }
            }
            else
            {
                // In a non-content-only call, the session window is restored only when the view
                // model reports normal-window mode. In any other mode, neither NormalWindow nor
                // EnableSharingStatus is called.
                if (ViewModelLocator.Instance.CallSessionVM.WindowShowMode == WindowMode.NormalWindow)
                {
                    if (mCallSessionWindow != null)
                    {
                        mCallSessionWindow.NormalWindow();
                        mCallSessionWindow.EnableSharingStatus();
                    }
                }
            }
        }

        public void SetCallWindowEnableStatus(bool isEnable)
        {
            if (mCallSessionWindow != null)
            {
                mCallSessionWindow.SetWindowEnableStatus(isEnable);
            }
        }

        public void SetCallWindowLayoutMode()
        {
            if (mCallSessionWindow != null)
            {
                mCallSessionWindow.LayoutModeChanged();
            }
        }

        //清除本地摄像头影像
        public void ReleaseLocalCamera()
        {
            // The work is posted to the UI dispatcher, and the null check runs when the action
            // executes, not when it is queued.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (mMainCtlWindow != null)
                    mMainCtlWindow.ReleaseLocalCamera();
            }));
        }

        public void CleanFolersWeb()
        {
            // Dispatched and null-checked the same way as ReleaseLocalCamera.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (mMainCtlWindow != null)
                    mMainCtlWindow.CleanFolersWeb();
            }));
        }

        public void SetMainWindowShadow(double value)
        {
            //设置主界面遮罩，用于开通遮罩
            //如果是登录成功前的maigwindow，出错了会导致主程序莫名其妙退出
            if (mLoginWindow != null && mLoginWindow.IsActive)
            {
                return; //非登录成功后的mainwindow
            }

            // Any value other than exactly 1 dims and disables the main window, for example 0.1
            // from the reminder dialog. A value of 1 re-enables it, restores it from minimized and
            // shows it. A main window already marked closed is skipped.
            if (mMainCtlWindow != null && !mMainCtlWindow.mIsClosed)
            {
                mMainCtlWindow.SetOpacity(value);
                if (value != 1)
                {
                    mMainCtlWindow.IsEnabled = false;
                }
                else
                {
                    mMainCtlWindow.IsEnabled = true;
                    mMainCtlWindow.WindowState = System.Windows.WindowState.Normal;
                    mMainCtlWindow.Show();
                }
            }
        }

        //获取摄像头静音状态
        public Boolean CameraMuteStatus()
        {
            // Returns false when there is no call session window.
            if (mCallSessionWindow != null)
            {
                return mCallSessionWindow.GetCameraStatus();
            }
            return false;
        }

        public void SetLoginWindowShadow(double value)
        {
            // Same rule as SetMainWindowShadow: only an opacity of exactly 1 leaves the login
            // window enabled.
            if (mLoginWindow != null)
            {
                mLoginWindow.Opacity = value;
                if (value != 1)
                    mLoginWindow.IsEnabled = false;
                else
                    mLoginWindow.IsEnabled = true;                    
            }
        }

        public void SetAnonymousCallErrorHint(bool isLoginFailed)
        {
            (mLoginWindow.DataContext as LoginViewModel).AnonCallFailed(false);
            mLoginWindow.Show();
        }

        private void CheckProxyConfig()
        {
            // An empty or missing stored string leaves ProxyInfo unchanged. A string that does not
            // parse is logged and replaced with a default DBProxyInfo.
            string proxyStr = NemoServiceFactory.getNemoService()?.dbGetProxyInfo();
            if (!string.IsNullOrEmpty(proxyStr))
            {
                ProxyInfo = JsonUtil.toObject(proxyStr, typeof(DBProxyInfo)) as DBProxyInfo;
                if (ProxyInfo != null)
                {
                    ////Web Proxy
                    if ((ProxyInfo.type == 1) && (ProxyInfo.host != null) && (ProxyInfo.host.Length > 0) && (ProxyInfo.port > 0))
                    {
                        NemoServiceFactory.getNemoService()?.setWebProxy(ProxyInfo.host, ProxyInfo.port, 1024);
                        // The web proxy goes to the service and also to the embedded browser, as a
                        // "host:port" string.
                        NemoClient.View.Utils.AppUtils.SetWebbrowserProxy(ProxyInfo.host + ":" + ProxyInfo.port.ToString());
                    }
                    //Media Proxy
                    if ((ProxyInfo.udpType == 1) && (ProxyInfo.udpHost != null) && (ProxyInfo.udpHost.Length > 0) && (ProxyInfo.udpPort > 0))
                        NemoServiceFactory.getNemoService()?.setMediaProxy(ProxyInfo.udpHost, ProxyInfo.udpPort);
                    //SOCKS5
                    if (ProxyInfo.socks5Type == 1 && (!string.IsNullOrEmpty(ProxyInfo.socks5Host) && !string.IsNullOrEmpty(ProxyInfo.socks5Port.ToString() ?? "")))
                    {
                        NemoServiceFactory.getNemoService()?.setSOCKS5ProxyParm(ProxyInfo.socks5Host, ProxyInfo.socks5Port, ProxyInfo.username, ProxyInfo.password); // For Socket5 system
                    }
                }
                else
                {
                    log.Error("The proxyStr from dbGetProxyInfo is invalid.");
                    ProxyInfo = new DBProxyInfo();
                }
            }
        }

        public bool AutoSetSystemProxy()
        {
            bool proxyEnabled = false;

            // The using block disposes the helper on every exit, including the early return below.
            using (SystemProxy proxyHelper = new SystemProxy())
            {
                string proxyStr = NemoServiceFactory.getNemoService()?.dbGetProxyInfo();
                // Starts from the stored proxy record, or from a default one when nothing usable
                // is stored. Only type, host and port are overwritten below, so the other stored
                // fields are saved back unchanged.
                DBProxyInfo cacheProxyInfo = JsonUtil.toObject<DBProxyInfo>(proxyStr);
                DBProxyInfo proxyInfo = null;
                if (string.IsNullOrEmpty(proxyStr) || cacheProxyInfo == null)
                    proxyInfo = new DBProxyInfo();
                else
                    proxyInfo = cacheProxyInfo;

                log.Info(string.Format("System proxy status:{0}.", proxyHelper.IsProxyEnabled));
                if (proxyHelper.IsProxyEnabled == true)
                {
                    SystemProxy.ProxyInfo systemProxy = proxyHelper.GetProxyInfo();
                    // An enabled system proxy with a missing host or a zero port returns false
                    // immediately, without saving anything or changing ProxyInfo.
                    if (systemProxy == null || string.IsNullOrEmpty(systemProxy.Host.Trim()) || systemProxy.Port == 0)
                    {
                        log.Error("System proxy information error.");
                        return proxyEnabled;
                    }
                    proxyInfo.type = 2;
                    proxyInfo.host = systemProxy.Host;
                    proxyInfo.port = systemProxy.Port;

                    NemoServiceFactory.getNemoService()?.setWebProxy(proxyInfo.host, proxyInfo.port, 1024);
                    proxyEnabled = true;
                }
                else
                {
                    proxyEnabled = false;
                }
                // Both the enabled and the disabled branch save the record and set ProxyInfo. When
                // the system proxy is off, the stored record is written back as it was.
                NemoServiceFactory.getNemoService()?.dbUpdateProxyInfo(proxyInfo.ToString());
                ProxyInfo = proxyInfo;
            }

            return proxyEnabled;
        }

        public string GetStringFromResource(string stringId)
        {
            return NemoClient.View.Utils.Res.GetString(stringId);
        }

        private string CheckCustomerKey()
        {
            // The customer key is given to the service first. The business name that is returned
            // becomes the tray icon text in init.
            NemoServiceFactory.getNemoService()?.setCustomerKey(VersionUtil.CustomerizedKey);
            return NemoClient.View.Utils.AppUIManager.GetManager().BusinessName;
        }

        public void init()
        {
            // The error-code table is loaded before anything else in startup can report errors.
            ErrorCode.GetInstance().Init(NemoClient.Common.AppPathUtils.GetAppDataPath());

            string strCompayName = CheckCustomerKey();

            // Stored proxy settings are applied first. AutoSetSystemProxy runs after them, so an
            // enabled system proxy replaces the web proxy set here and ends up as ProxyInfo.
            CheckProxyConfig();

            AutoSetSystemProxy();
            InitPrefixService();

            LoginWindow.InitLoginWindow();

            NemoServiceFactory.getNemoService()?.dbGetLoginUserList();

            mNNT = new WinNetTool(this);
            NemoClient.View.Common.ConfigHandle.DeleteAecDebugConfigFile();
            NemoClient.View.Common.ConfigHandle.CheckCommonDebugConfigFile();

            NemoServiceFactory.getNemoService()?.setAudioPeakMeterEnabled(true);
            
            mNotifyIcon = new System.Windows.Forms.NotifyIcon();
            mNotifyIcon.BalloonTipText = strCompayName;
            mNotifyIcon.ShowBalloonTip(2000);
            mNotifyIcon.Text = strCompayName;
            mNotifyIcon.Icon = System.Drawing.Icon.ExtractAssociatedIcon(global::System.Windows.Forms.Application.ExecutablePath);
            mNotifyIcon.Visible = true;

            // The tray menu has two items: one reopens a window through NotifyIconShow, the other
            // quits through NotifyIconClose. Both labels come from the current resource
            // dictionaries.
            System.Windows.Forms.MenuItem NotifyIconShowMenuItem = new System.Windows.Forms.MenuItem((String)System.Windows.Application.Current.FindResource("NotifyIconOpenTxt"));
            NotifyIconShowMenuItem.Click += new System.EventHandler(NotifyIconShow);

            System.Windows.Forms.MenuItem NotifyIconDeleteMenuItem = new System.Windows.Forms.MenuItem((String)System.Windows.Application.Current.FindResource("NotifyIconExitTxt"));
            NotifyIconDeleteMenuItem.Click += new System.EventHandler(NotifyIconClose);

            System.Windows.Forms.MenuItem[] MenuItemArray = { NotifyIconShowMenuItem, NotifyIconDeleteMenuItem };

            mNotifyIcon.ContextMenu = new System.Windows.Forms.ContextMenu(MenuItemArray);

            // Only a left-button double click on the tray icon opens a window.
            mNotifyIcon.MouseDoubleClick += delegate (object o, System.Windows.Forms.MouseEventArgs e) { if (e.Button == System.Windows.Forms.MouseButtons.Left) NotifyIconShow(o, e); };
        }
        public void SwitchLanguage(string desc)
        {
            if (string.IsNullOrEmpty(desc))
                return;

            // The old language and basic dictionaries are removed before the new ones are added,
            // so two languages never stay merged at once.
            if (Application.Current.Resources.MergedDictionaries.Contains(mLanguageDict))
            {
                Application.Current.Resources.MergedDictionaries.Remove(mLanguageDict);
            }
            if (Application.Current.Resources.MergedDictionaries.Contains(mAppBasicDict))
            {
                Application.Current.Resources.MergedDictionaries.Remove(mAppBasicDict);
            }

            ResourceDictionary strDict = new ResourceDictionary();
            ResourceDictionary basicDict = new ResourceDictionary();

            string dicKey = string.Empty;
            // "1" selects CN (zh-CN), "0" selects EN (en-US) and "2" selects TW (zh-TW). For any
            // other value neither dictionary gets a Source, dicKey stays empty, and slanguage
            // keeps its previous value.
            if (desc.Equals("1", StringComparison.OrdinalIgnoreCase))
            {
                dicKey = "1";
                strDict.Source = Common.LanguageUtil.GetDefaultStringUri("CN");
                basicDict.Source = Common.LanguageUtil.GetAppBasicUri("CN");
                NemoClient.View.Utils.AppUtils.slanguage = "CN";
                NemoClient.View.Utils.AppUtils.sH5Locale = "zh-CN";
            }
            else if (desc.Equals("0", StringComparison.OrdinalIgnoreCase))
            {
                dicKey = "0";
                strDict.Source = Common.LanguageUtil.GetDefaultStringUri("EN");
                basicDict.Source = Common.LanguageUtil.GetAppBasicUri("EN");
                NemoClient.View.Utils.AppUtils.slanguage = "EN";
                NemoClient.View.Utils.AppUtils.sH5Locale = "en-US";
            }
            else if (desc.Equals("2", StringComparison.OrdinalIgnoreCase))
            {
                dicKey = "2";
                strDict.Source = Common.LanguageUtil.GetDefaultStringUri("TW");
                basicDict.Source = Common.LanguageUtil.GetAppBasicUri("TW");
                NemoClient.View.Utils.AppUtils.slanguage = "TW";
                NemoClient.View.Utils.AppUtils.sH5Locale = "zh-TW";
            }
            // The new dictionaries are added last, and WPF resolves a key from the most recently
            // merged dictionary that defines it, so their strings take effect.
            Application.Current.Resources.MergedDictionaries.Add(strDict);
            Application.Current.Resources.MergedDictionaries.Add(basicDict);

            // The chosen key is written to the current user's registry, then the view models and
            // error table are updated for the new language.
            UICommons.Base.Utils.WriteRegedit(Registry.CurrentUser, "SOFTWARE\\Classes\\torrera", "Language", dicKey, RegistryValueKind.String);
            UpdataViewModelData(NemoClient.View.Utils.AppUtils.slanguage);
        }

        public void UpdataViewModelData(string slanguage)
        {
            ViewModelLocator.Instance.LoginVM.CurrentLanguage = slanguage;
            // The default error tip is looked up after the dictionaries are swapped, so it is
            // already in the new language. Example: "EN" maps to ENGLISH, "TW" to TERITORY, and
            // any other value, such as "CN", to CHINESE.
            string defaultTips = (String)Application.Current.FindResource("DefaultErrorTip");
            ErrorCode.GetInstance().SetLanguage(
                slanguage == "EN" ? ErrorCode.ErrorCodeLanguage.ENGLISH :
                (slanguage == "TW" ? ErrorCode.ErrorCodeLanguage.TERITORY : ErrorCode.ErrorCodeLanguage.CHINESE),
                defaultTips);
        }

        private void NotifyIconShow(object sender, EventArgs e)
        {
            System.Windows.Window wd = null;
            // During a call, only the call session window is restored, and only when it is
            // inactive and minimized. wd stays null, so the generic restore below is skipped. With
            // only a content-only window present, nothing is restored.
            if (mCallSessionWindow != null || mContentOnlyWindow != null)
            {
                
                if (mCallSessionWindow != null && !mCallSessionWindow.IsActive)
                {
                    WindowInteropHelper helper = new WindowInteropHelper(mCallSessionWindow);
                    IntPtr hwnd = helper.Handle;
                    if(Win32.IsIconic(hwnd))
                    {
                        Win32.ShowWindow(hwnd, 9);
                    }
                }
                
                log.Info("NotifyIconShow:mCallSessionWindow");
            }
            else if (mMainCtlWindow != null && !mAnonymousLogin && mIsLoginSuccessed)
            {
                ClientWindowStat = ClientWindowState.MainwindowShow;
                wd = MainControlWindow;
                log.Info("NotifyIconShow:mMainCtlWindow");
            }
            else
            {
                if(!isPrivacing)
                {
                    wd = LoginWindow;
                }            
                log.Info("NotifyIconShow:mLoginWindow,isPrivacing:" + isPrivacing);
            }

            if (wd != null)
            {
                // The chosen window is made visible, put back in the taskbar, and restored if it
                // is minimized. Any failure is logged instead of escaping the tray event handler.
                try {
                    wd.Visibility = Visibility.Visible;
                    wd.ShowInTaskbar = true;

                    WindowInteropHelper helper = new WindowInteropHelper(wd);
                    IntPtr hwnd = helper.Handle;
                    if (Win32.IsIconic(hwnd))
                    {
                        Win32.ShowWindow(hwnd, 9);
                    }
                }
                catch (Exception ex)
                {
                    log.Error("NotifyIconShow, window state is error!     "+ex.Message);
                }
                
            }
        }

        public void NotifyIconDelete()
        {
            if(mNotifyIcon!= null)
            {
                // Hiding the icon takes it out of the notification area before the reference is
                // dropped.
                mNotifyIcon.Visible = false;

                mNotifyIcon = null;
            }
            

        }
        public void NotifyIconClose(object sender, EventArgs e)
        {
            // The error-code download timer and the scheduler timer are stopped before the
            // application shuts down.
            if(downloadErrorCodeFileTimer != null)
            {
                downloadErrorCodeFileTimer.Stop();
            }

            if(runSchedulerTimer != null)
            {
                runSchedulerTimer.Dispose();
            }
            
            Application.Current.Shutdown();
        }

        public void onValidatePassword(DeviceInfo target, string callUrl)
        {
            // The meeting manager is closed and the main window hidden first. The window that
            // matches CallType is then opened and receives the target device and URL. For any
            // other call type, nothing is opened and the main window stays hidden.
            CloseMeetingManagerWindow();
            mMainCtlWindow.Hide();
            if (CallType == UIDialType.AudioVideo)
            {
                OpenCallSessionWindow();
                ViewModelLocator.Instance.CallSessionVM.onValidatPassword(target, callUrl);
            }
            else if (CallType == UIDialType.ContentOnly)
            {
                OpenContentRecvWindow(false);
                (mContentOnlyWindow.DataContext as ContentOnlyViewModel).onValidatPassword(target, callUrl);
            }
        }

        public void ResponseDoubleClickIcon()
        {
            log.Info("ResponseDoubleClickIcon ");
            // Posting to the dispatcher lets this be called from a non-UI thread. NotifyIconShow
            // then runs on the UI thread with null sender and args.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                NotifyIconShow(null, null);
            }));

        }

        private void RunOnUIThread(Action action)
        {
            // Queued asynchronously at Render priority, so the action runs ahead of lower-priority
            // dispatcher work such as input and background items.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Render, action);
        }
    }
}
