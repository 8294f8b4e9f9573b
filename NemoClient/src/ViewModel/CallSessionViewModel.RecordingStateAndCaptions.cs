/*
 * Reacts to call-session events for in-call recording, caption overlays, IM hints and conference
 * info changes. Recording events change shared flags (mIsOtherOperateRecord, mIsOtherStartRecord,
 * IsRecording), drive the record timer and refresh the record buttons, while the storage and
 * authorization REST results decide whether RequestStartRecord runs and whether permission is
 * stored. OnCaptionNotify either reuses the OutlineTextView already inside mCaptionVideoLabel or
 * builds a new one. It styles the text through GetSplitCount, UpdateCaptionFontSize,
 * UpdateCaptionBackground and updateCaptionForeground, then positions it and, for scrolling
 * captions, animates its margin. Empty captions and non-push actions close the label, and the next
 * push creates a fresh one.
 */
using GalaSoft.MvvmLight.Command;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using log4net;
using NemoClient.View.Utils;
using VellaLix.Module.RestAPI;
using VellaLix.Utils.Common;
using UICommons.Base;
using WinXYSDK;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Diagnostics;
using NemoClient.View.Common;
using System.Windows.Threading;

namespace NemoClient.ViewModel
{
	public partial class CallSessionViewModel : CommonViewModel
	{
		/// <summary>
		/// When isStart is true, the recording is marked as operated by another party and the timer
		/// is paused or started depending on status. When isStart is false, all state is reset
		/// through StopRecord. hinMsg starts as the uri plus a space and gets one resource string
		/// appended.
		/// </summary>
		public void onRecordingStateNotification(RecordStateNotifyManaged info)
		{
			log.Info("onRecordingStateNotification isStart: " + info.isStart + " uri: " + info.uri);

			string hinMsg = info.uri + " ";
			if (info.isStart)
			{
				// A null status is turned into an empty string, and any status other than the
				// paused constant, including empty, goes through the start branch.
				if (info.status == null)
				{
					info.status = String.Empty;
				}
				mIsOtherOperateRecord = true;
				if (info.status == "RECORDING_STATE_PAUSED")
				{
					PauseRecordTimer();
					hinMsg += (string)Application.Current.FindResource("recordPause");
				}
				else
				{
					// The start is credited to another party only when this client was not already
					// recording.
					if (!IsRecording)
					{
						mIsOtherStartRecord = true;
					}
					StartRecordTimer();
					hinMsg += (string)Application.Current.FindResource("recordStart");
				}
				AdjustRecordBtnVisibility();
			}
			else
			{
				hinMsg = StopRecord(hinMsg);
			}
		}

		/// <summary>
		/// Both other-party flags are cleared before the timer stops and the buttons refresh. The
		/// stop text is appended to the given prefix, so "uri " yields "uri " followed by the stop
		/// text, and the default empty prefix yields the stop text alone.
		/// </summary>
		private string StopRecord(string hinMsg = "")
		{
			mIsOtherOperateRecord = false;
			mIsOtherStartRecord = false;
			StopRecordTimer();
			AdjustRecordBtnVisibility();
			hinMsg += (string)Application.Current.FindResource("recordStop");
			return hinMsg;
		}

		/// <summary>
		/// Only the stopped and recording states change anything; every other state is just logged.
		/// </summary>
		public void onRecordingStateChanged(RecordStateChangedManaged info)
		{
			log.Info("onRecordingStateChanged isRecorded: " + info.isRecorded + " state: " + info.state + " reason: " + info.reason);
			switch (info.state)
			{
				case RecordingStateManaged.RECORDING_STATE_RECORD_STOPED:
					{
						Tb_RecordTimer_Text = string.Empty;
						StopRecordTimer();
						IsRecording = false;
						AdjustRecordBtnVisibility();
						mIsOtherOperateRecord = false;
						mIsOtherStartRecord = false;
						// Any reason lacking "200" is shown verbatim as an error hint (last
						// argument true). A reason such as "200 OK" instead picks a save-location
						// hint.
						if (!info.reason.Contains("200"))
						{
							HintMessageShow(info.reason, MsgIncallShowState.MsgIncallShow, "", true);
						}
						else
						{
							// The save-location key depends on whether the cloud meeting room
							// number equals this user's number (own folder) or not (admin folder).
							if (AppUIState.getIntance().CloudMeetingRoom.meetingNumber.Equals(this.UserNumber))
								HintMessageShow("recordSaveInMyFolder", MsgIncallShowState.MsgIncallShow, "", false);
							else
								HintMessageShow("recordSaveInAdminFolder", MsgIncallShowState.MsgIncallShow, "", false);
						}
						break;
					}
				case RecordingStateManaged.RECORDING_STATE_RECORDING:
					{
						StartRecordTimer();
						IsRecording = true;
						AdjustRecordBtnVisibility();
						break;
					}
				default:
					break;
			}
		}

		/// <summary>
		/// Acks carrying another call's index are ignored. A pause ack shows the resume button and
		/// pauses the timer, a resume ack does the reverse, and any other operType changes nothing.
		/// </summary>
		public void onOperateRecordAck(OperateRecordAck ack)
		{
			if (ack.callIndex == AppUIState.getIntance().CallIndex)
			{
				if (ack.operType == "PAUSE_RECORD")
				{
					PauseRecordBtnVisibility = Visibility.Collapsed;
					ResumeRecordBtnVisibility = Visibility.Visible;
					PauseRecordTimer();
				}
				if (ack.operType == "RESUME_RECORD")
				{
					PauseRecordBtnVisibility = Visibility.Visible;
					ResumeRecordBtnVisibility = Visibility.Collapsed;
					ResumeRecordTimer();
				}
			}
		}

		/// <summary>
		/// On success, recording is requested only when storage is available, and unavailable
		/// storage leaves everything unchanged here. On failure, the buttons are refreshed and the
		/// error code is shown as a "CHARGE:" hint key, so an error code of 5 becomes "CHARGE:5".
		/// </summary>
		public void onRestChargeStorageResult(ChargeStorage chargeStorage, RestAPIResults result)
		{
			log.Info("onChargeStorageResult result: " + result + " available: " + chargeStorage.available + "ChargeStorage:" + JsonUtil.toJson(chargeStorage));
			// 判断 剩余空间 是否可以录制
			if (result == RestAPIResults.NoError)
			{
				if (chargeStorage.available)
				{
					RequestStartRecord();
				}
			}
			else
			{
				AdjustRecordBtnVisibility();

				RestAPIExecptionResponse apiExecption = chargeStorage?.APIExecption;
				if (apiExecption != null)
				{
					string erroCode = apiExecption?.errorCode.ToString();
					erroCode = string.Format("CHARGE:{0}", erroCode);
					HintMessageShow(erroCode, MsgIncallShowState.MsgIncallShow, "", false);
				}
				else
				{
					log.Error("apiexecption is null");
				}


			}
		}

		/// <summary>
		/// Permission is stored only when the server authorizes and the ShowRecordInCall setting is
		/// on. The button refresh is skipped while another party is operating the recording.
		/// </summary>
		public void onRestRecordAuthResult(RecordAuthor recordAuthor, RestAPIResults result)
		{
			log.Info("onRecordAuthorResult result: " + result + " authorize: " + recordAuthor.authorize);
			if (recordAuthor.authorize && DataManager.GetInstance().ShowRecordInCall)
			{
				mRecordingUrl = recordAuthor.recordingUrl;
				mIsHasPermissionToRecord = true;
				if (!mIsOtherOperateRecord)
				{
					AdjustRecordBtnVisibility();
				}
			}
		}

		#region 字幕相关
		/// <summary>
		/// PreviousCapNotify is cleared on every call and set again only for a valid push caption.
		/// </summary>
		public void OnCaptionNotify(CaptionNotify caption)
		{
			PreviousCapNotify = null;

			// The source window is taken lazily from AppUIState. If none exists yet, the caption
			// is dropped without closing any open label.
			if (srcWin == null)
			{
				if (AppUIState.getIntance().mCallSessionWindow != null)
					srcWin = AppUIState.getIntance().mCallSessionWindow;
				else
					return;
			}
			// A missing or empty action or content is treated as a request to close the caption.
			if (caption == null || caption.action == null || caption.action.Length <= 0 ||
				caption.content == null || caption.content.Length <= 0)
			{
				//关闭对应的字幕窗口
				CloseCaptionNotifyPopWin();
			}
			else
			{
				log.Info("---caption---: cation: " + caption.action + ", content: " + caption.content + ", location: " + caption.location + ", scroll: " + caption.scroll);

				// Only "push" displays a caption; any other action clears the stored notify and
				// closes the label.
				if (caption.action.Equals("push"))
				{
					PreviousCapNotify = caption;

					UICommons.CustomControl.OutlineTextView captionContent = null;
					if (mCaptionVideoLabel != null)
					{
						// On the reuse path, the label's content is a Grid whose first child is
						// the caption text view set by SetChild below.
						if (((Grid)mCaptionVideoLabel.Content).Children != null && ((Grid)mCaptionVideoLabel.Content).Children.Count > 0)
						{
							captionContent = ((Grid)mCaptionVideoLabel.Content).Children[0] as UICommons.CustomControl.OutlineTextView;

							if (captionContent != null)
							{
								log.Info("captioContent !=NULL,return");
								// The existing view is updated in place only when action, location
								// and scroll all match. Otherwise execution falls through and a
								// new text view replaces it on the same label.
								if (captionContent.action == caption.action && captionContent.location == caption.location && captionContent.scroll == caption.scroll)
								{
									// 字体
									captionContent.Text = caption.content;
									captionContent.SetOutlinedText(caption.action, caption.content, caption.location, caption.scroll);

									int splitCount = GetSplitCount(caption);

									// 字体大小
									UpdateCaptionFontSize(caption, captionContent, splitCount);
									// 背景颜色
									UpdateCaptionBackground(caption, captionContent, mCaptionVideoLabel);

									// 字体颜色
									updateCaptionForeground(caption, captionContent);
									// The size and scroll animation are reset only when the label
									// width no longer matches layoutGrid, for example after the
									// layout is resized.
									if (mCaptionVideoLabel.ActualWidth != layoutGrid?.ActualWidth)
									{
										mCaptionVideoLabel?.SetSize((int)(layoutGrid?.ActualWidth).Value, (int)captionContent.MaxTextHeight, layoutGrid);
										if (caption.scroll > 0)
										{
											// Passing null removes the running margin animation so
											// that the new one does not stack on it.
											captionContent?.BeginAnimation(UICommons.CustomControl.OutlineTextView.MarginProperty, null);
											ThicknessAnimation ta = new ThicknessAnimation();
											ta.From = new Thickness(mCaptionVideoLabel.ActualWidth, 0.0, 0.0, 0.0);
											ta.To = new Thickness(-captionContent.MinWidth, 0.0, 0.0, 0.0);
											ta.RepeatBehavior = RepeatBehavior.Forever;
											// The duration grows with the distance travelled, 30
											// seconds per 900 pixels. A 1200-pixel label and
											// 600-pixel text give 1800 / 900 * 30 = 60 seconds per
											// pass.
											double s = Math.Abs(mCaptionVideoLabel.ActualWidth + captionContent.MinWidth) / 900 * 30;
											ta.Duration = new Duration(TimeSpan.FromSeconds(s));
											Timeline.SetDesiredFrameRate(ta, 50);//加载帧频改为50
											captionContent?.BeginAnimation(UICommons.CustomControl.OutlineTextView.MarginProperty, ta);
										}
									}

									if (WindowShowMode == WindowMode.NormalWindow)
									{
										mCaptionVideoLabel.Show();
									}
                                    else
                                    {
										mCaptionVideoLabel.Hide();
                                    }
									return;
								}
							}
						}
					}
					else
					{
						// No label exists yet, so one is created on the source window before the
						// new text view is built.
						mCaptionVideoLabel = new VideoLabel(srcWin);
					}

					captionContent = new UICommons.CustomControl.OutlineTextView();

					captionContent.SetOutlinedText(caption.action, caption.content, caption.location, caption.scroll);
					// The text stays hidden until its position and animation are set up, and it
					// becomes visible further down.
					captionContent.Visibility = Visibility.Hidden;

					int count = GetSplitCount(caption);
					// 字体
					captionContent.Text = caption.content;
					captionContent.Font = new FontFamily("Microsoft YaHei Bold");

					// 字体大小
					UpdateCaptionFontSize(caption, captionContent, count);
					// 背景颜色
					UpdateCaptionBackground(caption, captionContent, mCaptionVideoLabel);
					// 字体颜色
					updateCaptionForeground(caption, captionContent);


					log.Info(string.Format("captioContent.MaxTextWidth:{0},And this.Width:{1}", captionContent.MaxTextWidth, Width));
					// 水平锯齿和文字粗细
					captionContent.Bold = true;
					captionContent.VerticalAlignment = VerticalAlignment.Center;
					captionContent.HorizontalAlignment = HorizontalAlignment.Center;
					// Scrolling captions are left-aligned so the margin animation moves them from
					// the left edge; static captions stay centered.
					if (caption.scroll > 0)
					{
						captionContent.HorizontalAlignment = HorizontalAlignment.Left;
					}
					else
					{
						captionContent.HorizontalAlignment = HorizontalAlignment.Center;
					}


					mCaptionVideoLabel.Background = Brushes.Transparent;
					mCaptionVideoLabel.Opacity = 1;

					mCaptionVideoLabel.SetChild(captionContent);
					// A label whose text is empty is hidden rather than shown as an empty strip.
					if (!string.IsNullOrEmpty(captionContent.Text))
					{
						mCaptionVideoLabel.Show();
					}
                    else
                    {
						mCaptionVideoLabel.Hide();
                    }

					// "top" and "bottom" anchor the label to those edges, and any other location
					// centers it vertically. The bottom case offsets y by minus the text height.
					if (caption.location == "top")
					{
						mCaptionVideoLabel.SetPosition(0, 0, (int)(layoutGrid?.ActualWidth).Value, (int)captionContent.MaxTextHeight, HorizontalAlignment.Center, VerticalAlignment.Top, layoutGrid);
					}
					else if (caption.location == "bottom")
					{
						mCaptionVideoLabel.SetPosition(
							0,
							-(int)captionContent.MaxTextHeight,
							(int)(layoutGrid?.ActualWidth).Value,
							(int)captionContent.MaxTextHeight, HorizontalAlignment.Center, VerticalAlignment.Bottom, layoutGrid);
					}
					else
					{
						mCaptionVideoLabel.SetPosition(0, 0, (int)(layoutGrid?.ActualWidth).Value, (int)captionContent.MaxTextHeight, HorizontalAlignment.Center, VerticalAlignment.Center, layoutGrid);

					}

					log.Info("OnCaptionNotify");
					try
					{
						log.Info("OnCaptionNotifyBeginInvoke ");

						// The label is aligned to the source window's left edge, and then the same
						// endless margin scroll as on the reuse path starts.
						if (caption.scroll > 0)
						{
							captionContent.HorizontalAlignment = HorizontalAlignment.Left;
							mCaptionVideoLabel.Left = srcWin.Left;
							ThicknessAnimation ta = new ThicknessAnimation();
							ta.From = new Thickness(mCaptionVideoLabel.ActualWidth, 0.0, 0.0, 0.0);
							ta.To = new Thickness(-captionContent.MinWidth, 0.0, 0.0, 0.0);
							ta.RepeatBehavior = RepeatBehavior.Forever;
							double s = Math.Abs(mCaptionVideoLabel.ActualWidth + captionContent.MinWidth) / 900 * 30;
							ta.Duration = new Duration(TimeSpan.FromSeconds(s));
							Timeline.SetDesiredFrameRate(ta, 50);//加载帧频改为50

							captionContent?.BeginAnimation(UICommons.CustomControl.OutlineTextView.MarginProperty, ta);
						}
						else
						{
							// Static captions end any label scroll and wrap at 80% of the owner
							// width, so a 1000-pixel owner allows 800-pixel lines.
							mCaptionVideoLabel?.EndThicknessScroll();
							captionContent.MaxTextWidth = mCaptionVideoLabel.Owner.Width * 0.8;
							captionContent.HorizontalAlignment = HorizontalAlignment.Center;
						}
						captionContent.Visibility = Visibility.Visible;
						mCaptionVideoLabel?.SetParentFullScreenState(mFullScreenState);
						mCaptionVideoLabel?.UpdatePosition();

						// The label is collapsed whenever the window is not in normal mode, for
						// example full screen.
						mCaptionVideoLabel.Visibility = WindowShowMode == WindowMode.NormalWindow ? Visibility.Visible : Visibility.Collapsed;
						log.Info("mCaptionVideoLabel " + mCaptionVideoLabel.Visibility + ",WindowShowMode:" + WindowShowMode);
					}
					catch (Exception ex)
					{
						// Exceptions while positioning or animating are only logged, which leaves
						// the label in whatever state it reached.
						log.Error("Error in Dispatcher.begininvoke,error is: " + ex);
					}
				}
				else
				{
					PreviousCapNotify = null;
					CloseCaptionNotifyPopWin();
				}
			}

		}



		/// <summary>
		/// Returns 1 plus the number of pieces after splitting on CRLF, so "a" gives 2 and "a\r\nb"
		/// gives 3. When that yields 2, the text is split again on bare LF, so "a\nb" also gives 3.
		/// </summary>
		private static int GetSplitCount(CaptionNotify caption)
		{
			// 换行
			string[] split = caption.content.Split(new string[] { "\r\n" }, StringSplitOptions.None);
			int wrapCount = 1 + (split != null ? split.Length : 0);// 换行个数 + 1
			if (wrapCount == 2)
			{
				if (caption.content.Contains('\n'))
				{
					split = caption.content.Split(new string[] { "\n" }, StringSplitOptions.None);
					wrapCount = 1 + (split != null ? split.Length : 0);// 换行个数 + 1
				}
			}
			return wrapCount;
		}

		/// <summary>
		/// "big", "middle" and "small" map to 26, 22 and 18, and any other non-empty value maps to
		/// 22. Line height is the font size times the font's line spacing, rounded up. A splitCount
		/// of 2 (one line) gets one line plus 18; otherwise height is line height times splitCount,
		/// so a 30-pixel line gives 48 for one line or 90 for splitCount 3.
		/// </summary>
		private void UpdateCaptionFontSize(CaptionNotify caption, UICommons.CustomControl.OutlineTextView captioContent, int splitCount)
		{
			if (!string.IsNullOrEmpty(caption.fontSize))
			{
				captioContent.MaxTextWidth = this.Width;
				if (string.CompareOrdinal(caption.fontSize, "big") == 0)
				{
					captioContent.FontSize = 26;

				}
				else if (string.CompareOrdinal(caption.fontSize, "middle") == 0)
				{
					captioContent.FontSize = 22;
				}
				else if (string.CompareOrdinal(caption.fontSize, "small") == 0)
				{
					captioContent.FontSize = 18;
				}
				else
				{
					captioContent.FontSize = 22;
				}

				double singeHeb = Math.Ceiling(captioContent.FontSize * new FontFamily("Microsoft YaHei Bold").LineSpacing);

				captioContent.MaxTextHeight = splitCount == 2 ? singeHeb + 18 : singeHeb * splitCount;
			}
			else
			{
				// With no fontSize, only the size becomes 36, and MaxTextWidth and MaxTextHeight
				// keep their previous values.
				log.Warn("parse caption fontsize failed " + caption.fontSize + " , user default fontsize");
				captioContent.FontSize = 36;
			}
		}

		private void UpdateCaptionBackground(CaptionNotify caption, UICommons.CustomControl.OutlineTextView captioContent, VideoLabel win)
		{

			// Without a background color, the text gets a 1-pixel outline from the theme resource,
			// and both the label and its grid become transparent.
			if (string.IsNullOrEmpty(caption.backgroundRGB))
			{
				captioContent.Stroke = (Brush)Application.Current.FindResource("WindowContentFontColor");
				captioContent.StrokeThickness = 1;
				log.Warn("parse caption background rgb:" + caption.backgroundRGB);
				win.Background = Brushes.Transparent;
				((Grid)win.Content).Background = Brushes.Transparent;
			}
			else
			{
				// With a background color, the outline is removed. A color string that cannot be
				// parsed leaves the background unchanged and is only logged.
				captioContent.StrokeThickness = 0;
				object background = null;
				try
				{
					background = ColorConverter.ConvertFromString(caption.backgroundRGB);
				}
				catch (FormatException)
				{
				}
				if (background == null)
				{
					log.Warn("parse caption background rgb:" + caption.backgroundRGB);
				}
				else
				{
					SolidColorBrush brush = new SolidColorBrush((System.Windows.Media.Color)background);
					((Grid)win.Content).Background = brush;
					double alpha;
					// Alpha is a percentage from 0 to 100 mapped to opacity and formatted to two
					// decimals, so "45" becomes 0.45. Non-numeric or out-of-range values keep the
					// brush fully opaque.
					if (double.TryParse(caption.backgroundAlpha, out alpha) && alpha >= 0 && alpha <= 100)
					{
						brush.Opacity = Convert.ToDouble((Convert.ToDouble(caption.backgroundAlpha) / 100).ToString("0.00"));
					}
					else
					{
						log.Warn("parse caption background  alpha:" + caption.backgroundAlpha);
					}

				}
			}
		}

		private void updateCaptionForeground(CaptionNotify caption, UICommons.CustomControl.OutlineTextView captioContent)
		{
			Brush foreground = null;
			// 使用正则表达式验证颜色值格式
			if (!string.IsNullOrEmpty(caption.fontRGB) && Regex.IsMatch(caption.fontRGB, @"^#([0-9a-fA-F]{6}|[0-9a-fA-F]{3})$"))
			{
				object fontRGB = ColorConverter.ConvertFromString(caption.fontRGB);
				if (fontRGB is System.Windows.Media.Color)
				{
					foreground = new SolidColorBrush((System.Windows.Media.Color)fontRGB);
				}
			}

			if (foreground != null)
			{
				captioContent.Fill = foreground;
			}
			else
			{
				captioContent.Fill = Brushes.White;
			}
		}

		/// <summary>
		/// Any existing label is closed and a fresh one is created on the source window. Exceptions
		/// are only logged with their stack trace.
		/// </summary>
		public void RestCaptionNotifyPopWin()
		{
			try
			{
				if (mCaptionVideoLabel != null)
				{
					mCaptionVideoLabel.Close();

				}


				if (srcWin != null)
				{
					mCaptionVideoLabel = new VideoLabel(srcWin);
				}

			}
			catch (Exception e)
			{
				log.Error(e.StackTrace);
			}
		}
		/// <summary>
		/// The field is set to null so the next push caption builds a new label instead of reusing
		/// a closed one.
		/// </summary>
		public void CloseCaptionNotifyPopWin()
		{
			if (mCaptionVideoLabel != null)
			{
				mCaptionVideoLabel.Close();
				mCaptionVideoLabel = null;

			}

		}
        #endregion

        /// <summary>
        /// The hint defaults to ImCssTransfer. When the payload parses and lists ccs, the first
        /// entry is placed between the two wait resource strings. A parse exception is logged and
        /// no hint is shown.
        /// </summary>
        public void onIMNotification(IMNotificationManaged info)
		{
			string hintMsg = (string)Application.Current.FindResource("ImCssTransfer");
			try
			{
				IMNotifyInfo notifyInfo = (IMNotifyInfo)JsonUtil.toObject(info.msg, typeof(IMNotifyInfo));
				if (notifyInfo != null)
				{
					if (notifyInfo.ccs != null && notifyInfo.ccs.Length != 0)
					{
						hintMsg = (string)Application.Current.FindResource("ImCssWait1");
						hintMsg += notifyInfo.ccs[0].ToString();
						hintMsg += (string)Application.Current.FindResource("ImCssWait2");
					}
				}
			}
			catch (Exception e)
			{
				log.Warn("onIMNotification, e: " + e?.ToString());
				return;
			}

			HintResourceStringShow(hintMsg, MsgIncallShowState.MsgIncallShow);
		}

		/// <summary>
		/// The layout manager sees every change first. ringEnteringTone remembers whether the last
		/// count exceeded 1, so the tone plays only when the count goes from 1 or less to more than
		/// 1. Counts 1, 2, 3 play once at 2, and 3, 1, 2 plays again at 2.
		/// </summary>
		public void OnConfInfoChanged(ConfInfoManaged info)
		{
			mCustomLayoutMgr.OnConfInfoChanged(info);

			//入会提示音只在参会人数>1时（不包括自己）
			if (info.participantCount > 1 && DataManager.GetInstance().EnableEnteringTone)
			{
				if (ringEnteringTone == (info.participantCount > 1))
					return;
				StartEnteringPlay();
			}
			ringEnteringTone = info.participantCount > 1;
		}
	}
}
