/*
 * Runs the call-session side of the view model: ending and resetting a call, join and leave
 * reminders, starting screen sharing, call and recording timers, and placing video cells in the
 * video grid. Call teardown goes through endCallExecute, which rejects the call through whichever
 * call index is available, closes the in-call windows and restores mic, camera and speaker state.
 * reset turns a disconnect reason into ErrorString and a failure state. Video cells reach
 * videoGrid and mLayoutCellList through AddLayoutCell, under keys such as cameraCellName and
 * videoCellN. Label-update ticks drive CheckLayoutChanged, which waits a number of ticks before
 * calling HandleLayoutChanged.
 */
using GalaSoft.MvvmLight.Command;
using log4net;
using NemoClient.View;
using NemoClient.View.PopupWindows;
using NemoClient.View.Utils;
using VellaLix.Module.Log;
using VellaLix.Module.RestAPI;
using VellaLix.Service;
using VellaLix.Utils.Common;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using WinXYSDK;
using Application = System.Windows.Application;
using Button = System.Windows.Controls.Button;
using MessageBoxButton = System.Windows.MessageBoxButton;
using MessageBoxImage = System.Windows.MessageBoxImage;
using MessageBoxResult = System.Windows.MessageBoxResult;

namespace NemoClient.ViewModel
{
	public partial class CallSessionViewModel : CommonViewModel
	{
		/// <summary>
		/// Hands the audio-enhancement dump to the upload service and shows the upload popup; it
		/// does nothing but log a warning while that popup is already open.
		/// </summary>
		private void UploadAEDumperData()
		{
			// Any file-system or service failure is only logged, so a half-moved dump directory
			// can be left behind.
			try
			{
				// An open popup means an upload is still running, so a second one is not started.
				if (AppUIState.getIntance().PopUploadUC.IsOpen == false)
				{
					// The old upload directory is removed first because Directory.Move throws when
					// the destination already exists.
					if (Directory.Exists(DataManager.GetInstance().AEDumperUploadPath))
					{
						// 删除日志上传目录
						Directory.Delete(DataManager.GetInstance().AEDumperUploadPath, true);
					}

					// 将日志目录改为日志上传目录
					Directory.Move(DataManager.GetInstance().AEDumperSavePath, DataManager.GetInstance().AEDumperUploadPath);
					// Runs after the move, so the save directory's contents now live under the
					// upload path before AEDumperPath is deleted recursively.
					Directory.Delete(DataManager.GetInstance().AEDumperPath, true);
					// The call is skipped when the service factory returns null, but the popup
					// below is still shown.
					NemoServiceFactory.getNemoService()?.restUploadAudioEnhancement(DataManager.GetInstance().AEDumperUploadPath, LogType.AUDIO_ENHANCEMENT.ToString());

					// The same localized text is written to the shared progress property and
					// passed to the popup.
					DataManager.GetInstance().LogUploadProgress = (string)Application.Current.FindResource("PrepareZipLog");
					NemoClient.Controls.PopupUpload popupUpload = AppUIState.getIntance().PopUploadUC;
					popupUpload.SetParameter(Application.Current.FindResource("PrepareZipLog").ToString(), AppUIState.getIntance().MainControlWindow, 250, 6 * 1000, null, 14, 0.8);
				}
				else
				{
					log.Warn("UploadAEDumperData, running upload AEdumper.");
				}
			}
			catch (Exception e)
			{
				log.Error("UploadAEDumperData, e: " + e);
			}
		}
		/// <summary>
		/// Creates the caption label once the native window exists, with zero size and centred; its
		/// real placement comes later from UpdateLabelPosition.
		/// </summary>
		private void CallSessionWindow_SourceInitialized(object sender, EventArgs e)
		{
			mCaptionVideoLabel = new VideoLabel(srcWin);
			mCaptionVideoLabel.SetPosition(0, 0, 0, 0, HorizontalAlignment.Center, VerticalAlignment.Center);
		}
		/// <summary>
		/// Init会议提醒
		/// </summary>
		private void InitConferenceReminder()
		{
			// Prefers srcWin as the owner and falls back to the window held by AppUIState when
			// srcWin is not set yet.
			if(srcWin!=null){
				mConferenceReminder = new ConferenceReminder(srcWin);
			}else{
				log.Warn("srcWin is Null.");
				var csWin = AppUIState.getIntance().mCallSessionWindow;
				if(csWin!=null){
					mConferenceReminder = new ConferenceReminder(csWin);
				}
			}

			// 没有初始化成功
			if (mConferenceReminder == null)
			{
				// With neither window available, no reminder is created and callers keep seeing
				// null, so onInOutReminder retries the init on its next call.
				return;
			}
			// Starts as a 288 by 144 box in the top-left corner, hidden until a reminder is added.
			mConferenceReminder?.SetPosition(0, 0, 288, 144, HorizontalAlignment.Left, VerticalAlignment.Top);
			mConferenceReminder?.Hide();
		}
		/// <summary>
		/// 会议提醒 位置更新
		/// </summary>
		public void ReminderUpdatePosition()
		{
			// Does nothing until InitConferenceReminder has created the reminder.
			mConferenceReminder?.UpdatePosition();
		}
		/// <summary>
		/// Shows the local user's own entry as an "in" reminder, using the localized reminderMe
		/// text as the name, only when reminder subscription is on.
		/// </summary>
		public void ReminderMe()
		{
			if (AppUIState.getIntance().issubscribeReminder)
			{
				InOutReminderManaged inOut = new InOutReminderManaged();
				ReminderInfo[] reminderUserList = new ReminderInfo[1];
				ReminderInfo reminder1 = new ReminderInfo();
				reminder1.remotename = (string)Application.Current.TryFindResource("reminderMe");
				reminder1.reminderType = "in";

				reminderUserList[0] = reminder1;
				inOut.reminderUserList = reminderUserList;

				// Going through onInOutReminder keeps the same call-type check and lazy init as
				// reminders for other participants.
				onInOutReminder(inOut);
			}
		}
		/// <summary>
		/// 显示用户进出会议
		/// </summary>
		/// <param name="inOutObj"></param>
		public void onInOutReminder(InOutReminderManaged inOutObj)
		{
			// Lazy init, so reminders arriving before the window setup still get a reminder
			// control when a window is available.
			if (mConferenceReminder == null)
			{
				InitConferenceReminder();
			}
			if (inOutObj == null)
			{
				log.Info("onInOutReminder:inOutObj is null");
				return;
			}
			// Reminders are shown only in audio-video calls; other call types just log and return.
			if ((AppUIState.getIntance().CallType != UIDialType.AudioVideo))
			{
				log.Warn(string.Format("onInOutReminder CallType:{0}", AppUIState.getIntance().CallType));
				return;
			}
			log.Info("onInOutReminder:" + JsonUtil.toJson(inOutObj));
			foreach (ReminderInfo info in inOutObj?.reminderUserList)
			{
				// Types are compared after ToLower, so "IN" and "In" match too; any type other
				// than in or out is ignored.
				if (info.reminderType.ToLower().Equals("in"))
				{
					mConferenceReminder?.AddConference(info.remotename);
				}
				else if (info.reminderType.ToLower().Equals("out"))
				{
					mConferenceReminder?.LeaveConference(info.remotename);
				}
			}
		}
		/// <summary>
		/// Ends the current call or call attempt, then tears down the in-call UI. The rejecting
		/// branch is chosen in order: a pending incoming session first, then the service's active
		/// call index, then AppUIState.CallIndex.
		/// </summary>
		public void endCallExecute(string endCallReason)
		{
			log.Info("endCall  State:" + State.ToString() + ", endCallReason: " + endCallReason);
			SendRequestInfomation(true);
			// In failure or password-prompt states there is no live call to reject, so only the
			// state is reset.
			if ((CallSessionState.eCallFailure == State) || (CallSessionState.eCallRequirePassword == State))
			{
				// 如果还在呼叫中
				State = CallSessionState.eCallInit;
			}
			else
			{
				//只有音视频模式才处理 DataManager.GetInstance().activeCallSession
				//解决由于推送导致来电，用户点击取消，同时会议自动结束而导致AppUIState.getIntance().CallIndex=-1依旧发起取消等问题
				if (DataManager.GetInstance().IncomingCallSession != null)
				{
					// The last argument is true only when the end-call dialog returned END; the
					// incoming session's own index and remote URI are used instead of CallIndex.
					AppUIState.getIntance().RejectCall(endCallReason, DataManager.GetInstance().IncomingCallSession.mCallIndex, DataManager.GetInstance().IncomingCallSession.mCallInfoManaged.remoteURI, "", true, EndCallWindowResult == NemoClient.View.PopupWindows.EndCallWindowResult.END);
					State = CallSessionState.eCallInit;
					// Cleared so a later end request cannot reject the same incoming call again.
					DataManager.GetInstance().IncomingCallSession = null;
				}
				else if (NemoServiceFactory.getNemoService()?.getActiveCallIndex() is int index && index >= 0)
				{
					// The pattern test fails when the service is null or returns a non-int, and
					// also for negative indexes, so those cases fall through to the last branch.
					AppUIState.getIntance().RejectCall(endCallReason, index, string.Empty, "", false, EndCallWindowResult == NemoClient.View.PopupWindows.EndCallWindowResult.END);
					// Unlike the other branches, this one leaves the state at eDropping rather
					// than eCallInit.
					State = CallSessionState.eDropping;
				}
				else
				{
					if (AppUIState.getIntance().CallIndex >= 0)
					{
						//有时候tbCallNumber获取的值为带有特殊字符的不规则账号，而该特殊字符导致挂断接口发卡死。
						AppUIState.getIntance().RejectCall(endCallReason, AppUIState.getIntance().CallIndex, string.Empty, "", false, EndCallWindowResult == NemoClient.View.PopupWindows.EndCallWindowResult.END);
					}
					// Reached even when CallIndex is negative, so the state is always reset here.
					State = CallSessionState.eCallInit;
				}
			}
			// The steps below run in every branch, before the IsMeeting check.
			RestRequestSpeakInfo();
			DataManager.GetInstance().InCallMicMute = false;
			DataManager.GetInstance().InCallVideoMute = false;
			AppUIState.getIntance().hostPwd = string.Empty;

			// Set before closing the whiteboard so the close is treated as manual.
			AppUIState.getIntance().bWhiteboardCloseByManuel = true;
			AppUIState.getIntance().CloseWhiteboardWindow();
			AppUIState.getIntance().CloseCallStatisticWindow();
			AppUIState.getIntance().CloseSettingWindow();
			AppUIState.getIntance().CloseSharingCameraSettingWindow();
			AppUIState.getIntance().CloseShareMediaWindow();
			AppUIState.getIntance().CloseMeetingManagerWindow();
			AppUIState.getIntance().CloseContentRecvWindow();
			AppUIState.getIntance().CloseContentSendWindow();
			// The call session window itself is closed after the feature windows it may host.
			AppUIState.getIntance().CloseCallSessionWindow();
			AppUIState.getIntance().CloseQuizTipWindow();
			AppUIState.getIntance().CloseQuizWindow(); 
			AppUIState.getIntance().CloseCourseEvaluateTipWin();
			AppUIState.getIntance().EnterMeetingtype = ParticipateMeetingEnum.None;

			// 入会显示界面
			if (AppUIState.getIntance().mAnonymousLogin)
			{
				// An anonymous session logs out instead of returning to the main window; a failed
				// login returns to neither.
				AppUIState.getIntance().Logout();
			}
			else
			{
				if (AppUIState.mIsLoginSuccessed)
				{
					AppUIState.getIntance().OpenMainControlWindow();
				}
			}
			DataManager.GetInstance().MeetingPeopleNumber = string.Empty;
			AppUIState.getIntance().CallSessionMode = UICallSessionMode.CallOnly;
			AppUIState.getIntance().ScheduledPassword = string.Empty;

			// Device resets and meeting-state cleanup below run only when a meeting was marked
			// active, so a second end request stops here.
			if (AppUIState.getIntance().IsMeeting == false)
			{
				return;
			}
			AppUIState.getIntance().IsMeeting = false;

            //退会关闭摄像头和静音
            NemoServiceFactory.getNemoService()?.StopCamera(VideoCaptureOrdinalManaged.eCameraOrdinal);
            // Speaker and mic are unmuted so the next call starts unmuted.
            NemoServiceFactory.getNemoService()?.SetSpeakerMute(false);
            // Mic unmute needs a call index, so it is skipped when no active session is recorded.
            if (DataManager.GetInstance().ActiveCallSession != null)
            {
                NemoServiceFactory.getNemoService()?.SetMicMute(DataManager.GetInstance().ActiveCallSession.mCallIndex, false);
            }
            CheckIsNeedShowCloseCameraMicHintWindow();
            lastCallModeReason = string.Empty;

			DataManager.GetInstance().InCallMicMute = false;
			DataManager.GetInstance().InCallVideoMute = false;
			AppUIState.getIntance().voteQuizStatus = VoteQuizStatus.none;
			DataManager.GetInstance().ContentRecvLayoutMode = UILayoutContentRecvMode.MULTI_PIC_CONTENT_HIGH_PRIORITY;
			DataManager.GetInstance().IsLocalParallelSession = false;
			AppUIState.getIntance().ForceID.Clear();
		}
		/// <summary>
		/// Only logs; the reject itself is handled elsewhere.
		/// </summary>
		public void onIncommingCallReject()
		{
			log.Info("callsession incoming reject");
		}
		/// <summary>
		/// Handles a new incoming call while this session exists: closes the incoming-call window
		/// if the meeting manager is active, then restores mic and speaker and hides the caption.
		/// </summary>
		public void onIncommingCall()
		{
			if (AppUIState.getIntance().MeetingManagerWindow.IsActive)
			{
				AppUIState.getIntance().CloseIncomingCallWindow();
			}
			if (srcWin != null)
			{
				Action_UnMuteMic();
				Action_openVolumeBtn_click();
				mCaptionVideoLabel?.Hide();
			}
		}
		/// <summary>
		/// 开始分享指定屏幕
		/// </summary>
		/// <param name="index">屏幕序号</param>
		public void shareContentExecute(int index)
		{
			// Starts content sharing of the display at index in ScreenList through the service.
			log.Info("shareContentExecute callIndex: " + AppUIState.getIntance().CallIndex + ", screen count: " + ScreenList.Count + ",index: " + index);
			// Requires a valid call index and an index from 0 to ScreenList.Count - 2, so the last
			// list entry is never accepted here.
			if (-1 != AppUIState.getIntance().CallIndex && index < ScreenList.Count - 1 && index >= 0)
			{
				System.Drawing.Rectangle rect = ScreenList[index].rect;
				AppUIState.getIntance().setContentSharingScreen(ScreenList[index].name);
				NemoServiceFactory.getNemoService()?.setSeleteScreenRect(rect);
				AppUIState.getIntance().UIDualStreamSharingType = UIDualStreamSharingType.Screen;
				DualStreamModeManaged mode = DualStreamModeManaged.DUALSTREAM_MODE_SCREEN;
				if (AppUIState.getIntance().EnableContentAudio)
				{
					// Content audio switches the mode to screen plus audio; annotation follows
					// bEnableAnnotation.
					mode = DualStreamModeManaged.DUALSTREAM_MODE_SCREEN_AUDIO;
				}
				NemoServiceFactory.getNemoService()?.dualStreamStart(AppUIState.getIntance().CallIndex, mode, DualStreamTypeManaged.DUALSTREAM_RDP, AppUIState.getIntance().bEnableAnnotation);
			}
			else
			{
				log.Warn("endCall invalid AppState.getIntance().CallIndex ");
			}
		}
		/// <summary>
		/// Creates the recording timer only once and wires it to RecordTimerEvent; it does not
		/// start it.
		/// </summary>
		private void initRecordTimer()
		{
			log.Info("initRecordTimer");
			if (mRecordTimer == null)
			{
				log.Info("initRecordTimer mRecordTimer is null start init");
				mRecordTimer = new DispatcherTimer();
				mRecordTimer.Tick += RecordTimerEvent;
				// TimeSpan(days, hours, minutes, seconds), so one tick per second, which
				// RecordTimerEvent counts as seconds.
				mRecordTimer.Interval = new TimeSpan(0,0,0,1);
			}
		}
		/// <summary>
		/// The overlay is always created, but it is shown only when a live info URL can be built.
		/// </summary>
		private void InitNemoLiveWeb()
		{
			mWebBrowserOverlay = new WebBrowserOverlay(bdNemoLive);
			string url = GetNemoLiveUrl();
			if (url.Length > 0)
			{
				mWebBrowserOverlay.Url = url;
				mWebBrowserOverlay.Show();
			}
		}
		/// <summary>
		/// Builds the live info page URL: liveInfoUrl is a format string whose {0} receives
		/// LiveInfoQuery, then random, locale and enterprise parameters are appended. Returns an
		/// empty string when either part is empty.
		/// </summary>
		private string GetNemoLiveUrl()
		{
			if (AppUIState.getIntance().LiveInfoQuery.Length > 0
				&& AppUIState.getIntance().Html5Urls.liveInfoUrl.Length > 0)
			{
				Random random = new Random();
				// Next(1000, 9999) excludes the upper bound, so the value is 1000 to 9998 and
				// changes on every call.
				int randNum = random.Next(1000, 9999);
				string strOtherUrlPart = string.Format("&random={0}&locale={1}&userInEnterprise={2}",
					randNum, AppUtils.sH5Locale, AppUIState.getIntance().UserInEnterprise);
				return string.Format(AppUIState.getIntance().Html5Urls.liveInfoUrl, AppUIState.getIntance().LiveInfoQuery) + strOtherUrlPart;
			}
			else
			{
				return string.Empty;
			}
		}
		/// <summary>
		/// 调出输入数字键盘
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void openBoard(object sender, RoutedEventArgs e)
		{
            // Closes the "more" popup before opening the DTMF keypad window.
            pop_more.IsOpen = false;
			AppUIState.getIntance().OpenDTMFBoardWindow();
		}

		/// <summary>
		/// 是否需要调整mLayoutCellList窗口大小
		/// </summary>
		private bool isLayoutCellPreferSizeChanged()
		{
			bool changed = false;

			if (mCustomLayoutMgr.mPreLayoutCellList.Count <= 0)
			{
				changed = true;
			}

			return changed;
		}
		/// <summary>
		/// Only empties mPreLayoutCellList; no cells are copied.
		/// </summary>
		private void copyLayoutCellList2Temp()
		{
			mCustomLayoutMgr.mPreLayoutCellList.Clear();
		}

		/// <summary>
		/// Subscribed to each stored cell's sizeChangedEvent in AddLayoutCell. When the previous
		/// list is empty it clears it and asks the layout manager to recompute the required
		/// streams.
		/// </summary>
		private void LayoutCellSizeChanged()
		{
			if (isLayoutCellPreferSizeChanged())
			{
				copyLayoutCellList2Temp();
				mCustomLayoutMgr.UpdateRequiredStream(true); //获取新的流布局信息
			}
		}
		/// <summary>
		/// 根据会议设置更新内容共享和白板按钮的显示状态
		/// </summary>
		/// <param name="mScreenList"></param>
		public void dealWithScreenList(ObservableCollection<ScreenInfo> mScreenList)
		{
			// Applies only in chairman mode with conference info; the parameter is not read.
			if (mConfInfo == null || mConfInfo.isChairmanMode == false)
			{
				return;
			}

            // Categories 0, 2, 3 and 4 follow contentIsDisabled; category 1 follows
            // whiteboardIsDisabled. IsVisible is set to "hide" or to an empty string.
            bool showScreenShare = false;
            bool showWhiteboard = false;
            if (mConfInfo.contentIsDisabled)
			{
                if (AppList?.Count > 0)
                {
                    foreach (AppInfoManagedWrapped item in AppList)
                    {
                        if ((item.category == 0) || (item.category == 2)
                            || (item.category == 3) || (item.category == 4))
                        {
                            item.IsVisible = "hide";
                        }
                    }
				}
            }
            else
            {
                showScreenShare = true;
                if (AppList?.Count > 0)
                {
                    foreach (AppInfoManagedWrapped item in AppList)
                    {
                        if ((item.category == 0) || (item.category == 2)
                            || (item.category == 3) || (item.category == 4))
                        {
                            item.IsVisible = "";
                        }
                    }
				}
            }
            if (mConfInfo.whiteboardIsDisabled)
            {
                if (AppList?.Count > 0)
                {
                    foreach (AppInfoManagedWrapped item in AppList)
                    {
                        if (item.category == 1)
                        {
                            item.IsVisible = "hide";
                        }
                    }
                }
            }
            else
            {
                showWhiteboard = true;
                if (AppList?.Count > 0)
                {
                    foreach (AppInfoManagedWrapped item in AppList)
                    {
                        if (item.category == 1)
                        {
                            item.IsVisible = "";
                        }
                    }
                }
            }
            // Both buttons are collapsed first so exactly one ends visible: normal when screen
            // share or whiteboard is allowed, forbidden when neither is.
            ContentNormalBtnVisible = Visibility.Collapsed;
            ContentForbiddenBtnVisible = Visibility.Collapsed;
            if (showScreenShare || showWhiteboard)
            {
                ContentNormalBtnVisible = Visibility.Visible;
            }
            else
            {
                ContentForbiddenBtnVisible = Visibility.Visible;
            }
        }

        /// <summary>
        /// 更新屏幕列表
        /// </summary>
        /// <param name="scs">屏幕</param>
        public void onUpdateScreenList(Dictionary<string, System.Drawing.Rectangle> scs)
		{
			// Rebuilds the list from scratch: one entry per display in dictionary order, then
			// media-file and other-camera entries, then a whiteboard entry only when both the
			// client config and ShowWhiteboard allow it.
			ScreenList.Clear();
			foreach (var sc in scs)
			{
				ScreenInfo screen = new ScreenInfo();
				// Display entries carry the screen layer tag and their rectangle, which
				// shareContentExecute passes to setSeleteScreenRect.
				screen.Tag = (uint)ScreenLayerType.UI_SCREEN_LAYER_TYPE_SCREEN;
				screen.name = sc.Key;
				screen.rect = sc.Value;
				screen.IsOriginal = "1";
				ScreenList.Add(screen);
			}
			// Media, other-camera and whiteboard entries have no rectangle, so their rect keeps
			// its default value.
			var mediaScreen = new ScreenInfo() { IsOriginal = "1" };
			mediaScreen.name = (string)Application.Current.FindResource("MEDIA_SHARING_FILE");
			mediaScreen.Tag = (uint)ScreenLayerType.UI_SCREEN_LAYER_TYPE_MEDIA;
			ScreenList.Add(mediaScreen);
			var othercamClientScreen = new ScreenInfo() { IsOriginal = "1" };
			othercamClientScreen.name = (string)Application.Current.FindResource("OTHER_SHARING_VIDEO");
			othercamClientScreen.Tag = (uint)ScreenLayerType.UI_SCREEN_LAYER_TYPE_OTHERCAMCLIENT;
			ScreenList.Add(othercamClientScreen);

            if (DataManager.GetInstance().ClientConfigs.enableWhiteboard && DataManager.GetInstance().ShowWhiteboard)
            {
                ScreenInfo whiteboardScreen = new ScreenInfo();
                whiteboardScreen.Tag = (uint)ScreenLayerType.UI_SCREEN_LAYER_TYPE_WHITEBOARD;
                whiteboardScreen.name = (string)Application.Current.FindResource("WHITE_BOARD");
                ScreenList.Add(whiteboardScreen);
            }

        }

		//处理呼叫结束后的操作
		//note:endCallExecute和reset
		public bool reset(string disconnectReason)
		{
			// Cleared first, so later end requests in endCallExecute cannot reuse this call index.
			AppUIState.getIntance().CallIndex = -1;
			log.Info("reset disconnect reason: " + disconnectReason + " State: " + State.ToString());
			// Maps a disconnect reason to ErrorString and a failure state when the call was in a
			// calling, connected or incoming state, returning false; otherwise it returns true and
			// leaves State as it was.
			CloseCallingPopWin();

			//如果在呼叫中并且没有下线
			if (((CallSessionState.eCalling == State)
				|| (CallSessionState.eCallConnected == State)
				|| (CallSessionState.eAudioCalling == State))
				|| (CallSessionState.eIncomingCall == State))
			{
				// disconnectReason must be non-null in these states, since it is compared before
				// the null test further down.
				string error = string.Empty;
				try
				{
					// These three codes use the notify text as a format string whose {0} receives
					// the dialed number.
					if (disconnectReason.Equals("CHARGE:636") || disconnectReason.Equals("CHARGE:637") || disconnectReason.Equals("CHARGE:638"))
					{
						error = string.Format(ErrorCode.GetInstance().GetErrorCodeNotifyText(disconnectReason), AppUIState.getIntance().mCurrentCallNumber);
					}
					else if (disconnectReason.Equals("STATE:200"))
					{
						error = (string)Application.Current.FindResource("STATUS_OK");
					}
					else if (disconnectReason.Equals("SIG:491"))
					{
						error = (string)Application.Current.FindResource("AnsweredOnAnotherDevice");
                    }
					else
					{
						error = ErrorCode.GetInstance().GetErrorCodeNotifyText(disconnectReason);
					}
					// For this code the dialed number is put into a literal {Number} placeholder
					// after the text is built.
					if (disconnectReason.Equals("CHARGE:633"))
					{
						error = error.Replace("{Number}", AppUIState.getIntance().mCurrentCallNumber);
					}
				}
				catch (ResourceReferenceKeyNotFoundException e)
				{
					log.Error("reset Resource: " + disconnectReason + " Not Found, Use Default" + e);
					error = ErrorCode.GetInstance().GetErrorCodeNotifyText(disconnectReason);
				}
				ErrorString = error;
				// This fixed list of codes selects eCallLongInfoFailure; any other reason,
				// including null, selects eCallFailure.
				if (disconnectReason != null && (disconnectReason.Equals("CHARGE:452") || disconnectReason.Equals("CHARGE:453")
					|| disconnectReason.Equals("CHARGE:457") || disconnectReason.Equals("CHARGE:458")
					|| disconnectReason.Equals("CHARGE:459")
					|| disconnectReason.Equals("CHARGE:473") || disconnectReason.Equals("CHARGE:474")
					|| disconnectReason.Equals("CHARGE:476") || disconnectReason.Equals("CHARGE:477")
					|| disconnectReason.Equals("CHARGE:601") || disconnectReason.Equals("CHARGE:475")
					|| disconnectReason.Equals("CHARGE:603") || disconnectReason.Equals("CHARGE:606")
					|| disconnectReason.Equals("CHARGE:609") || disconnectReason.Equals("CHARGE:608")
					|| disconnectReason.Equals("CHARGE:628") || disconnectReason.Equals("CHARGE:627")
					|| disconnectReason.Equals("CHARGE:630") || disconnectReason.Equals("CHARGE:629")
					|| disconnectReason.Equals("CHARGE:631") || disconnectReason.Equals("CHARGE:632")
					|| disconnectReason.Equals("CHARGE:633") || disconnectReason.Equals("CHARGE:644")))
				{
					State = CallSessionState.eCallLongInfoFailure;
				}
				else
				{
					State = CallSessionState.eCallFailure;
				}
				return false;
			}
			return true;
		}

		/// <summary>
		/// Closes the calling popup only when it is visible; a hidden popup is left open.
		/// </summary>
		private void CloseCallingPopWin()
		{
			if (CallingPopWin != null && CallingPopWin.IsVisible)
			{
				// Detaches the border's child first so that WPF element can be given a new parent
				// after the window closes.
				if (OutgoingCallBd != null)
				{
					OutgoingCallBd.Child = null;
				}
				CallingPopWin.Close();
				CallingPopWin = null;
			}
		}
		/// <summary>
		/// One-shot: when a restart was requested, it clears the flag and restarts sharing with the
		/// stored DualStreamMode, returning true; otherwise returns false.
		/// </summary>
		public bool CheckRestartDualStream()
		{
			if (mWaitRestartDualStream)
			{
				mWaitRestartDualStream = false;
				NemoServiceFactory.getNemoService()?.dualStreamStart(AppUIState.getIntance().CallIndex, AppUIState.getIntance().DualStreamMode, DualStreamTypeManaged.DUALSTREAM_RDP, AppUIState.getIntance().bEnableAnnotation); //resume content sharing
				return true;
			}
			return false;
		}
		/// <summary>
		/// Draws the local camera cell. When no layout areas exist yet, it builds a 16:9 grid and
		/// one area at row 0, column 0 spanning CommonMultiple rows and columns, then places the
		/// cell in the first area.
		/// </summary>
		private void drawDefaultCameraVideoLayout()
		{
			string CELLNAME = "cameraCellName";
			log.Info("---video elemt--- DrawDefaultCameraVideoLayout");
			NemoClient.View.Utils.LayoutCell camCell = null;
			camCell = GetBorderFromList(CELLNAME);
			if (mlayoutAreaList.Count <= 0)
			{
				UpdateVideoGridLayout(16.0f / 9);
				CallSessionViewModel.LayoutElemArea area = new CallSessionViewModel.LayoutElemArea(0, 0, CommonMultiple, CommonMultiple);//默认本地图像展示位置
				mlayoutAreaList.Add(area);
			}
			UpdateLayoutImageItem(camCell, CELLNAME, mlayoutAreaList[0]);
			//正常显示
			bool isChairman = (uint)WindowShowMode != 0;
			// With video muted, a null element is passed with the display name instead of the
			// camera's video element.
			if (mVideoMuteState == true)
			{
				camCell.UpdateLocalPreview(null, AppUIState.getIntance().DisplayName, mAudioMuteState, true, isChairman);
			}
			else
			{
				FrameworkElement bUser = NemoServiceFactory.getNemoService()?.getVideoElement4Camera(VideoCaptureOrdinalManaged.eCameraOrdinal);
				camCell.UpdateLocalPreview(bUser, AppUIState.getIntance().DisplayName, mAudioMuteState, false, isChairman);
			}
		}
		/// <summary>
		/// 移除父容器内的cell引用
		/// </summary>
		/// <param name="cell"></param>
		private void RmvCellParentRef(LayoutCell cell)
		{
			// Detaches the cell only from a Grid other than videoGrid, so AddLayoutCell can add it
			// to videoGrid; a non-Grid parent is left in place.
			if (cell == null) return;
			if (cell.Parent != null
				&& !cell.Parent.Equals(videoGrid))
			{
				(cell.Parent as Grid)?.Children.Remove(cell);
			}
		}
		/// <summary>
		/// 更新布局
		/// </summary>
		/// <param name="cell"></param>
		/// <param name="imgName"></param>
		/// <param name="elemArea"></param>
		private void UpdateLayoutImageItem(LayoutCell cell, string imgName, LayoutElemArea elemArea)
		{
			// Order matters: position and show, detach from any other grid, tag camera cells, then
			// register. A null cell or area is logged and skipped.
			if ((cell == null) || (elemArea == null))
			{
				string err = (cell == null && elemArea == null) ? "cell elemArea ALL NULL" : cell == null ? "cell is NULL" : "elemArea is NULL";
				log.Error("UpdateLayoutImageItem," + err);
				return;
			}
			UpdateUIElementArea(cell, elemArea);
			RmvCellParentRef(cell);
			if (imgName.Equals("cameraCellName"))
			{
				// The camera cell is marked as local preview with session 0, the same tags
				// InitMaxLayoutCellResource gives cell 0.
				cell.sessionId = 0;
				cell.callUri = "LocalPreview";
			}
			AddLayoutCell(imgName, cell);
		}

		/// <summary>
		/// When cells already exist, their mouse handlers are removed and added again so each cell
		/// has exactly one. Otherwise it creates MaxDisplayVideo cells.
		/// </summary>
		private void InitMaxLayoutCellResource()
		{
			if(mLayoutCellList.Count > 0 ){
				foreach(var cell in mLayoutCellList){
					cell.Value.RemoveHandler(UIElement.MouseDownEvent, MouseDownEventHandle);
					// The final true means the handler also receives mouse-down events already
					// marked handled.
					cell.Value.AddHandler(UIElement.MouseDownEvent, MouseDownEventHandle, true);
				}
			}else{
				for (int i = 0; i < MaxDisplayVideo; i ++ )
				{
					LayoutCell cell = new LayoutCell();
					cell.Name = "borderIndex" + i;
					cell.AddHandler(UIElement.MouseDownEvent, MouseDownEventHandle, true); //订阅视频面板点击放大事件
					string videoName;
					if (i == 0)//摄像头占用第0号资源块
					{
						videoName = "cameraCellName";
						cell.sessionId = 0;
						cell.callUri = "LocalPreview";
					}
					else
					{
						// Remote cells are named from videoCell0; with MaxDisplayVideo 4 the keys
						// are cameraCellName, videoCell0, videoCell1 and videoCell2.
						videoName = "videoCell" + (i - 1);//其他人视频占用 1-maxDispalyVideo 资源块
					}
					AddLayoutCell(videoName, cell);
				}
			}
		}

		/// <summary>
		/// 将UI控件添加到video grid
		/// </summary>
		/// <param name="key">布局资源块名称</param>
		/// <param name="cell">更新后的布局</param>

		private void AddLayoutCell(string key, LayoutCell cell)
		{
			//srcWin child
			if (videoGrid != null
					&& !videoGrid.Children.Contains(cell))
			{
				// The cell is added to videoGrid before the list is checked, so an early return
				// below still leaves it in the grid.
				videoGrid.Children.Add(cell);
			}
			//LayoutCell列表
			if (mLayoutCellList.ContainsKey(key))
			{
				// Same key and same cell returns early without touching its size-change handler.
				if (mLayoutCellList[key] == cell)
				{ //key-cell已存在于列表中
					return;
				}
				// A different cell already under this key is removed from its parent and disposed
				// before being replaced.
				if (mLayoutCellList[key] != null)
				{
					if (mLayoutCellList[key].Parent != null)
					{
						(mLayoutCellList[key].Parent as Grid).Children.Remove(mLayoutCellList[key]);
					}
					mLayoutCellList[key].Dispose();
				}
			}
			// Unsubscribe then subscribe so repeated calls leave exactly one LayoutCellSizeChanged
			// handler on the cell.
			cell.sizeChangedEvent -= LayoutCellSizeChanged;
			cell.sizeChangedEvent += LayoutCellSizeChanged;
			mLayoutCellList[key] = cell; //保存新的布局到布局列表
		}
		/// <summary>
		/// 更新标签位置
		/// </summary>
		private void UpdateLabelPosition(bool parentIsInFullScreen)
		{
			log.Debug("UpdateLabelPosition");
			// The work is posted to srcWin's dispatcher at Render priority, so labels are moved
			// after the pending layout pass rather than inline.
			System.Action callback = () =>
			{
				// Holds the lock on mVideoLabList while updating the caption label and each
				// non-null video label with the full-screen flag and new position.
				lock (mVideoLabList)
				{
					log.Debug("UpdateLabelPosition0");
					if (mCaptionVideoLabel != null)
					{
						mCaptionVideoLabel.SetParentFullScreenState(parentIsInFullScreen);
						mCaptionVideoLabel.UpdatePosition();
					}
					foreach (KeyValuePair<string, VideoLabel> item in mVideoLabList)
					{
						if (item.Value != null)
						{
							item.Value.SetParentFullScreenState(parentIsInFullScreen);
							item.Value.UpdatePosition();
						}
					}
				}
			};
			srcWin.Dispatcher.BeginInvoke(DispatcherPriority.Render, callback);
		}
		/// <summary>
		/// 移除布局
		/// </summary>
		/// <param name="elemName">布局块名称</param>
		private void DeleteLayoutImageItem(string elemName)
		{
			// Only hides the cell; it stays in mLayoutCellList and videoGrid so it can be shown
			// again.
			LayoutCell mLayoutCell;
			mLayoutCellList.TryGetValue(elemName, out mLayoutCell);
			if (mLayoutCell != null)
			{
				log.Info("---video elemt--- DeleteLayoutImageItem elemtNam: " + elemName);
				if (videoGrid != null && videoGrid.Children.Contains(mLayoutCell))
				{
					mLayoutCell.Hide();
				}
			}
		}

		/// <summary>
		/// 设置控件属性大小及显示位置
		/// </summary>
		/// <param name="cell"></param>
		/// <param name="elemArea">布局参数：吸附占比</param>
		private void UpdateUIElementArea(LayoutCell cell, LayoutElemArea elemArea)
		{
			// Makes the cell visible and places it by row, column and their spans; a null cell or
			// area is ignored and exceptions are only logged.
			if ((cell == null) || (elemArea == null))
			{
				return;
			}
			try
			{
				cell.Visibility = Visibility.Visible;
				cell.UpdateCellPosition(elemArea.row, elemArea.column, elemArea.rSpan, elemArea.cSpan);
			}
			catch (Exception e)
			{
				log.Error("UpdateUIElementArea, e: " + e);
			}
		}

		/// <summary>
		/// Updates the call duration text and checks AI parameter expiry, both on the UI thread.
		/// </summary>
		private void DateAndTimerEvent(object sender, EventArgs e)
		{
			AppUtils.RunOnUIThread(() => {
				string timetext = string.Empty;
				TimeSpan ts = DateTime.Now - mCallConnectedTime;
				// Hours are added only after an hour: 3725 seconds gives "1:" plus "02:05", while
				// 125 seconds gives "02:05".
				if (ts.TotalSeconds > 3600)
				{
					timetext = ((long)ts.TotalSeconds / 3600) + ":";
				}
				timetext += ts.ToString(@"mm\:ss");
				Tb_Timer_Text = timetext;

				//定时检查AI参数失效。降噪、回声消除，处于开启状态，定时检查AI参数是否失效
				DataManager.GetInstance().CheckAiParamExpire();
			});
		}

		/// <summary>
		/// 视频面板LabelUpdate事件
		/// </summary>
		private void videoLabelUpdateEvent(object sender, EventArgs e)
		{
			// Counts down by 100 per event and hides the toolbar once the counter reaches zero or
			// below.
			if (interval_hide_toolbar_time > 0)
			{
				interval_hide_toolbar_time -= 100;
			}
			else
			{
				ToolbarAction(false);
			}

			// Layout checks are queued on the application dispatcher, not run inside this handler.
			Application.Current.Dispatcher.BeginInvoke(new Action(() =>
			{
				CheckLayoutChanged();
			}));
		}

		/// <summary>
		/// Counts ticks since new layout info arrived and calls HandleLayoutChanged once a
		/// threshold is met, then resets the counter.
		/// </summary>
		private void CheckLayoutChanged()
		{
			if (mNewLayoutInfo != null && mNewLayoutInfo.layoutInfos != null)
			{
				mRefreshLayoutT++;
				// Threshold is 0 without current stream info, 2 when the new layout count is
				// within one of the last expected count, and 20 otherwise. Example: 4 layouts
				// against 3 expected gives 2.
				var t = mCurrentStreamInfo == null ? 0 : (
					Math.Abs(mNewLayoutInfo.layoutInfos.Length
					- mCustomLayoutMgr.LastExpectStreamCnt) <= 1 ? 2 : 20);
				log.Debug($"CheckLayoutChanged,mRefreshLayoutT:{mRefreshLayoutT},layoutT:{t}" +
					$", {mNewLayoutInfo.layoutInfos.Length}, {mCustomLayoutMgr.LastExpectStreamCnt}");
				// Also waits for the previous layout to be handled, unless 20 ticks have passed;
				// with threshold 2 and no handled flag, it waits until tick 20.
				if (mRefreshLayoutT >= t && (mPreLayoutHandled || mRefreshLayoutT >= 20))
				{
					mPreLayoutHandled = false;
					mRefreshLayoutT = 0;
					HandleLayoutChanged();
				}
			}
		}

		/// <summary>
		/// Formats recording time; each tick adds one to mRecordTimerCounter after the text is
		/// built.
		/// </summary>
		private void RecordTimerEvent(object sender, EventArgs e)
		{
			AppUtils.RunOnUIThread(() => {
				string timetext = string.Empty;
				// One DateTime tick is 100 ns, so counter * 10,000,000 ticks is the counter in
				// seconds; 3725 gives minutes 02 and seconds 05.
				var date = new DateTime(mRecordTimerCounter * 10000 * 1000);
				if (mRecordTimerCounter > 3600)
				{
					// Past 3600 seconds the hour count is prefixed, so 3725 shows "1:02:05".
					timetext = (mRecordTimerCounter / 3600) + ":";
				}
				timetext += date.ToString(@"mm:ss");

				// When someone else started the recording, only the label is shown, without a
				// duration.
				if (mIsOtherOperateRecord)
				{//本人未操作录制
					Tb_RecordTimer_Text = recording + " ";
				}
				else
				{
					Tb_RecordTimer_Text = recording + " " + timetext;
				}
				mRecordTimerCounter++;
			});
		}

	}
}
