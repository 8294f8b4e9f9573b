/*
 * Drives a call window's state: hold and resume, the avatars shown while on hold or for a remote
 * party, and the vote, quiz and registration events that are routed to the windows AppUIState
 * exposes. It also runs the meeting chat window and the video grid layout. Each layout result
 * passes through PreSortLayoutInfos first. That method resets and then sets the content flags in
 * DataManager, and AnalyzeContentAnnotationSize, FeccCapProc, UpdateCameraVideoLayout and
 * CacuLayoutElemsPos read those flags afterwards. Cells are addressed by name: "videoCell" plus a
 * zero-based remote index, and "cameraCellName" for the local camera. All the clearing helpers
 * delete cells by those names.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Newtonsoft.Json;
using NemoClient.Common;
using VellaLix.Module.RestAPI;
using VellaLix.Service;
using VellaLix.Utils.Common;
using NemoClient.View.Utils;
using System;
using System.Security.Cryptography;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Remoting.Proxies;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using UICommons.Base;
using WinXYSDK;
using NemoClient.View.CallWindows;
using NemoClient.View.Common;
using log4net;
using Microsoft.Win32;

namespace NemoClient.ViewModel
{
    public partial class CallSessionViewModel : CommonViewModel
    {
        /// <summary>
        /// Switches the session between hold and active. In both directions the whiteboard is
        /// closed first. Going on hold hides the call content, shows the hold grid, removes every
        /// layout cell and asks the service for HOLD mode. Resuming picks the media mode from the
        /// call type, shows the content again and asks the layout manager for streams so that the
        /// cells cleared at hold can be rebuilt.
        /// </summary>
        public void onHoldMedia(int callIndex, bool onHold)
        {
            // Stored before any UI change so that the updateSmallVideo call below passes the new
            // state.
            this.mIsOnholdState = onHold;
            // Set before CloseWhiteboardWindow runs, so the flag is already true during that
            // close.
            AppUIState.getIntance().bWhiteboardCloseByManuel = true;
            AppUIState.getIntance().CloseWhiteboardWindow();
            if (onHold)
            {
                this.CallSessionContent.Visibility = Visibility.Hidden;
                this.OnholdGrid.Visibility = Visibility.Visible;
                if (AppUIState.getIntance().FECCWindow.IsEnabled == true)
                {
                    AppUIState.getIntance().FECCWindow.Close();
                }
                // Deletes videoCell0 to videoCell(MaxDisplayVideo-1) and the camera cell, so no
                // stale video stays behind the hold grid.
                ClearLayout();
                var user = AppUIState.getIntance().UserProfile;
                if (user != null)
                {
                    // The hold avatar and the small-video notice are both skipped when there is no
                    // user profile.
                    SetHoldHeaderImage(user.profilePicture);
                    if (!mFullScreenState)
                    {
                        // The small-video listener is told about the hold only outside full
                        // screen. It gets a null sender and the hold flag as the second argument.
                        updateSmallVideo?.Invoke(null, this.mIsOnholdState);
                    }
                }
                // When no service is returned, the mode change is skipped without error, while the
                // UI already shows the hold grid.
                NemoServiceFactory.getNemoService()?.changeCallMode(callIndex, CallModeManaged.HOLD, false, false);
            }
            else
            {
                // Every call type other than AudioVideo resumes as AUDIO; only AudioVideo resumes
                // as VIDEO.
                CallModeManaged mgrMode = CallModeManaged.VIDEO;
                if (AppUIState.getIntance().CallType == UIDialType.AudioVideo)
                    mgrMode = CallModeManaged.VIDEO;
                else
                {
                    mgrMode = CallModeManaged.AUDIO;
                }
                NemoServiceFactory.getNemoService()?.changeCallMode(callIndex, mgrMode, false, false);
                this.CallSessionContent.Visibility = Visibility.Visible;
                this.OnholdGrid.Visibility = Visibility.Hidden;
                // ConstructLayout is passed as the callback that rebuilds the cells once the
                // required streams are updated.
                mCustomLayoutMgr.UpdateRequiredStream(false, ConstructLayout);
            }
            
        }


        /// <summary>
        /// A null or empty url leaves holdStateIconImg as it was. getPortait may first hand back a
        /// default image and call onUserIamgeDownloadCompleted later. The default image is never
        /// assigned, so the previous icon stays until the download callback replaces it.
        /// </summary>
        public void SetHoldHeaderImage(string avtUrl)
        {
            log.Info("onHoldMedia---->SetHoldHeaderImage,avtUrl:" + avtUrl);
            if(avtUrl != null && avtUrl.Length > 0)
            {
                 var image = PortraitMgr.getInstance().getPortait(avtUrl, onUserIamgeDownloadCompleted, true);
                 if(!PortraitMgr.getInstance().isDefaultUserImage(image))
                 {
                     holdStateIconImg = image;
                 }
            }
        }

        /// <summary>
        /// BeginInvoke queues the decode and the property assignment on the application dispatcher.
        /// The bound image is therefore set on the UI thread, whatever thread raises the callback.
        /// </summary>
        private void onUserIamgeDownloadCompleted(string url, string localFileName)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                BitmapImage loadImage = decodeImage(localFileName);
                this.holdStateIconImg = loadImage;
            }));
        }

        /// <summary>
        /// Builds a BitmapImage from an absolute file path. Any exception, such as a relative path
        /// being rejected by UriKind.Absolute, is logged, and the imageDefaulContact104 resource is
        /// returned instead. That result is null if the resource is not a BitmapImage.
        /// </summary>
        private BitmapImage decodeImage(string fileName)
        {
            BitmapImage Img = null;
            try
            {
                Img = new BitmapImage();
                Img.BeginInit();
                Img.UriSource = new Uri(fileName, UriKind.Absolute);
                Img.EndInit();
            }
            catch (Exception ex)
            {
                log.Warn("fail to decode image after download " + fileName, ex);
                Img = Application.Current.FindResource("imageDefaulContact104") as BitmapImage;
            }
            return Img;
        }

        /// <summary>
        /// Maps a device type to its large default avatar. EDTAPP and every type not listed both
        /// get imgDefaultContactBig.
        /// </summary>
        public void SetDefaultRemoteHeaderImage(EDeviceType type = EDeviceType.EDTAPP)
        {
            switch (type)
            {
                case EDeviceType.EDTNemo:
                    this.RemoteHeaderImage = Application.Current.FindResource("imgDefaultNEBig") as BitmapImage;
                    break;
                case EDeviceType.EDTCloudMeetingRoom:
                    this.RemoteHeaderImage = Application.Current.FindResource("imgDefaultCloudBig") as BitmapImage;
                    break;
                case EDeviceType.EDTGroup:
                    this.RemoteHeaderImage = Application.Current.FindResource("imgDefaultGroupBig") as BitmapImage;
                     break;
                case EDeviceType.EDTH323:
                    this.RemoteHeaderImage = Application.Current.FindResource("imgDefaultH323Big") as BitmapImage;
                     break;
                case EDeviceType.EDTBRUCE:
                    this.RemoteHeaderImage = Application.Current.FindResource("imgDefaultMEBig") as BitmapImage;
                     break;
                case EDeviceType.EDTTVBOX:
                    this.RemoteHeaderImage = Application.Current.FindResource("imgDefaultCEBig") as BitmapImage;
                     break;
                case EDeviceType.EDTAPP:
                    this.RemoteHeaderImage = Application.Current.FindResource("imgDefaultContactBig") as BitmapImage;
                    break;
                default:
                    this.RemoteHeaderImage = Application.Current.FindResource("imgDefaultContactBig") as BitmapImage;
                    break;
            }
        }
        /// <summary>
        /// String form of the mapping above. The comparisons are exact and case-sensitive, so
        /// "nemo", null or any unknown value falls through to imgDefaultContactBig.
        /// </summary>
        public void SetDefaultRemoteHeaderImage(string numberType = "APP")
        {
            if ("NEMO".Equals(numberType))
            {
                this.RemoteHeaderImage = Application.Current.FindResource("imgDefaultNEBig") as BitmapImage;
            }
            else if ("CONFERENCE".Equals(numberType))
            {
                this.RemoteHeaderImage = Application.Current.FindResource("imgDefaultCloudBig") as BitmapImage;
            }
            else if ("H323".Equals(numberType))
            {
                this.RemoteHeaderImage = Application.Current.FindResource("imgDefaultH323Big") as BitmapImage;
            }
            else if ("BRUCE".Equals(numberType))
            {
                this.RemoteHeaderImage = Application.Current.FindResource("imgDefaultMEBig") as BitmapImage;
            }
            else if ("TVBOX".Equals(numberType))
            {
                this.RemoteHeaderImage = Application.Current.FindResource("imgDefaultCEBig") as BitmapImage;
            }
            else if ("APP".Equals(numberType))
            {
                this.RemoteHeaderImage = Application.Current.FindResource("imgDefaultContactBig") as BitmapImage;
            }
            else
            {
                this.RemoteHeaderImage = Application.Current.FindResource("imgDefaultContactBig") as BitmapImage;
            }
            
        }

        /// <summary>
        /// Nulls the bound content frame image.
        /// </summary>
        public void ClearContentFrame()
        {
            this.ContentImage = null;
        }

        /// <summary>
        /// Returns true when there is no current call, so events are accepted then. It returns
        /// false only when callUrl differs from conferenceNo under ordinal, case-sensitive Equals;
        /// for example "100" against "100 " is rejected.
        /// </summary>
        public bool IsCurrentConference(string conferenceNo)
        {
            log.Info("get in IsCurrentConference, conferenceNo="+ conferenceNo);
            if(mCurrentCallInfo == null)
            {
                return true;
            }
            else if(!mCurrentCallInfo.callUrl.Equals(conferenceNo))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Events for another conference are dropped. voteType 0 and any value not listed do
        /// nothing. Types 1, 2 and 3 close the matching window, open it again and pass the
        /// signature to SetVo after the open. Type 3 also closes the quiz window, so only the quiz
        /// tip window remains.
        /// </summary>
        public void StartVote(ConfMgmtVoteSignature vo)
        {
            if (!IsCurrentConference(vo.conferenceNo))
                return;

            switch(vo.voteType)
            {
                case 0://vote
                    break;
                case 1:
                    AppUIState.getIntance().CloseCourseEvaluateTipWin();
                    AppUIState.getIntance().OpenCourseEvaluateTipWin();
                    AppUIState.getIntance().CourseEvaluateWindow.SetVo(vo);
                    break;
                case 2:
                    AppUIState.getIntance().CloseRegistrationWindow();
                    AppUIState.getIntance().OpenRegistrationWindow();
                    AppUIState.getIntance().RegistrationWindow.SetVo(vo);
                    break;
                case 3:
                    AppUIState.getIntance().CloseQuizTipWindow();
                    AppUIState.getIntance().CloseQuizWindow();
                    AppUIState.getIntance().OpenQuizTipWindow();
                    AppUIState.getIntance().QuizTipWindow.SetVo(vo);
                   break;
            }
        }
        /// <summary>
        /// Uses the same routing as StartVote inside a try block, so an exception from any window
        /// call is logged and not passed on. Types 1 and 2 also show the sign/answer pop with
        /// startQuiz. Type 3 sets voteQuizStatus to noAnswer and then shows the pop with none.
        /// </summary>
        public void StopVote(ConfMgmtVoteSignature vo)
        {
            try
            {
                if (!IsCurrentConference(vo.conferenceNo))
                    return;

                switch (vo.voteType)
                {
                    case 0://vote
                        break;
                    case 1:
                        AppUIState.getIntance().CloseCourseEvaluateTipWin();
                        AppUIState.getIntance().OpenCourseEvaluateTipWin();
                        AppUIState.getIntance().ShowSignAnswerPop(VoteQuizStatus.startQuiz);
                        AppUIState.getIntance().CourseEvaluateWindow.SetVo(vo);
                        break;
                    case 2:
                        AppUIState.getIntance().CloseRegistrationWindow();
                        AppUIState.getIntance().OpenRegistrationWindow();
                        AppUIState.getIntance().ShowSignAnswerPop(VoteQuizStatus.startQuiz);
                        AppUIState.getIntance().RegistrationWindow.SetVo(vo);
                        break;
                    case 3:
                        AppUIState.getIntance().CloseQuizTipWindow();
                        AppUIState.getIntance().CloseQuizWindow();
                        AppUIState.getIntance().OpenQuizTipWindow();
                        AppUIState.getIntance().QuizTipWindow.SetVo(vo);
                        // Set before ShowSignAnswerPop so the status is already noAnswer when the
                        // pop is shown.
                        AppUIState.getIntance().voteQuizStatus = VoteQuizStatus.noAnswer;
                        AppUIState.getIntance().ShowSignAnswerPop(VoteQuizStatus.none);
                        break;
                }
            }catch(Exception ex)
            {
                log.Error(ex);
            }
        }
        /// <summary>
        /// Shows a per-user signature result. Any quiz or quiz tip window is replaced by a fresh
        /// tip window before SetVo receives the user record.
        /// </summary>
        public void VoteSignatureUser(ConfMgmtVoteSignatureUser user)
        {
            if (!IsCurrentConference(user.conferenceNo))
                return;

            AppUIState.getIntance().CloseQuizTipWindow();
            AppUIState.getIntance().CloseQuizWindow();
            AppUIState.getIntance().OpenQuizTipWindow();
            AppUIState.getIntance().QuizTipWindow.SetVo(user);
        }
        /// <summary>
        /// Same replace-then-fill order as VoteSignatureUser, but passes the published answer to
        /// AnswerPublish on the tip window.
        /// </summary>
        public void AnswerPublish(ConfMgmtAnswerPublish result)
        {
            if (!IsCurrentConference(result.conferenceNo))
                return;

            AppUIState.getIntance().CloseQuizTipWindow();
            AppUIState.getIntance().CloseQuizWindow();
            AppUIState.getIntance().OpenQuizTipWindow();
            AppUIState.getIntance().QuizTipWindow.AnswerPublish(result);
        }

        /// <summary>
        /// Makes a new chat window when there is none, or when the old one has no
        /// PresentationSource, which is the case for a window that has been closed. The event
        /// handlers for new messages and for Closed are attached only to a window created here.
        /// With showWin true the window is not shown; only IsAlive is set to true. With false it is
        /// shown and IsAlive is set to false.
        /// </summary>
        public void OpenMeetingChatWindow(bool showWin = false)
        {
            log.Info("Open MeetingChatWindow");

            if (meetchat_Window == null || PresentationSource.FromVisual(meetchat_Window) == null)
            {
                meetchat_Window = null;
                meetchat_Window = new View.CallWindows.MeetingChatWindow();
                
                // A message event changes nothing while IsAlive is true. Otherwise the sender,
                // receiver, content and count are stored first, and a count of 0 stops there. The
                // badge depends on the count: below 10 (including negative values) shows the small
                // canvas, 10 to 99 shows the button, and 100 or more shows the max path. For
                // example, a count of 42 makes only Btn_msgCountHVisible visible.
                meetchat_Window.ShowMsgInfo += (from, to, content, count) =>
                {
                    if (meetchat_Window.IsAlive)
                        return;

                    this.Sender = from;
                    this.Receiver = to;
                    this.Content = content;
                    this.MsgCount = count;
                    if (count == 0)
                    {
                        return;
                    }
                    if (count < 10)
                    {
                        Canvas_msgCountLVisible = Visibility.Visible;
                        Path_msgCountMaxVisible = Visibility.Collapsed;
                        Btn_msgCountHVisible = Visibility.Collapsed;
                    }
                    else if (count < 100)
                    {
                        Canvas_msgCountLVisible = Visibility.Collapsed;
                        Path_msgCountMaxVisible = Visibility.Collapsed;
                        Btn_msgCountHVisible = Visibility.Visible;
                    }
                    else
                    {
                        Canvas_msgCountLVisible = Visibility.Collapsed;
                        Path_msgCountMaxVisible = Visibility.Visible;
                        Btn_msgCountHVisible = Visibility.Collapsed;
                    }

                    // The toolbar is brought up for a new message only when the call window is not
                    // minimized and the toolbar is not already visible.
                    if (WindowState != WindowState.Minimized && callSessionGToolBar.Visibility != Visibility.Visible)
                        ShowToolbarTrigger();
                };
                // Resets the count and the mirrored visibility and state, so bound controls show a
                // closed chat after any close.
                meetchat_Window.Closed += (s, e) =>
                {
                    this.MsgCount = 0;
                    this.MeetChatWinVisibility = Visibility.Hidden;
                    this.MeetChatWinWindowState = WindowState.Normal;
                };
            }

            if (showWin)
            {
                meetchat_Window.IsAlive = true;
            }
            else
            {
                meetchat_Window.Show();
                meetchat_Window.IsAlive = false;
            }

            // These two handlers mirror the chat window's visibility and window state into bound
            // properties. They are attached after the branch above, whether the window is new or
            // reused.
            meetchat_Window.IsVisibleChanged += (s, e) =>
            {
                this.MeetChatWinVisibility = meetchat_Window.Visibility;
            };

            meetchat_Window.StateChanged += (s, e) =>
            {
                this.MeetChatWinWindowState = meetchat_Window.WindowState;
            };
        }

        /// <summary>
        /// Zeroes the count, closes any window and drops the reference, so the next
        /// OpenMeetingChatWindow builds a new window.
        /// </summary>
        public void CloseMeetingChatWindow()
        {
            log.Info("--CloseMeetingChatWindow--");
            MsgCount = 0;
            meetchat_Window?.Close();
            meetchat_Window = null;
        }

        /// <summary>
        /// A null or blank status is ignored. Matching is by substring, and "on" is tested first,
        /// so a status containing both words, such as "on,off", counts as on. Going on enables the
        /// chat button and, when no loaded window exists, opens one with showWin false, which shows
        /// it. Going off shows the ForbidChat tip only if a loaded window has IsAlive set, then
        /// disables the button and closes the window.
        /// </summary>
        public void onIMStatusChanged(string status)
        {
            if (string.IsNullOrWhiteSpace(status))
                return ;
            
            log.Info(string.Format("--onIMStatusChanged-- meetchat_Window is null: {0};meetchat_Window is loaded: {1}",
                meetchat_Window == null, meetchat_Window?.IsLoaded));
            if (status.Contains("on"))
            {
                    BtnChatIsEnable = true;
                    if (meetchat_Window == null || !meetchat_Window.IsLoaded)
                    {
                        OpenMeetingChatWindow(false);
                    }
            }
            else if (status.Contains("off"))
            {
                if (meetchat_Window != null && meetchat_Window.IsLoaded && meetchat_Window.IsAlive)
                {
                    string strTips = (string)Application.Current.FindResource("ForbidChat");
                    AppUIState.getIntance().popupNotify(strTips, this.srcWin, 224, 3000);
                }
                BtnChatIsEnable = false;
                CloseMeetingChatWindow();
            }
        }

        /// <summary>
        /// Runs once per layout result to rebuild the content flags. All three DataManager values
        /// are reset first, and ActiveLayoutInfo stays null here. With null info or a null array,
        /// the lifted comparison in the loop condition is false, so the loop never runs and the
        /// flags stay false.
        /// </summary>
        private void PreSortLayoutInfos(UILayoutResultManaged info)
        {
            DataManager.GetInstance().IsCVStatEnableAnno = false;
            DataManager.GetInstance().IsContentRecv = false;
            DataManager.GetInstance().ActiveLayoutInfo = null;

            for (int cnt = 0; cnt < info?.layoutInfos?.Length; cnt++)
            {
                // IsContentRecv becomes true if any element is content. IsCVStatEnableAnno
                // additionally needs a content element in state CV_STAT_ENABLE.
                if (LayoutResultHelper.IsContent(info.layoutInfos[cnt]))
                {
                    DataManager.GetInstance().IsContentRecv = true;
                    if (info.layoutInfos[cnt].layoutState == LayoutVideoStateManaged.CV_STAT_ENABLE)
                    {
                        DataManager.GetInstance().IsCVStatEnableAnno = true;
                    }
                }
            }
        }

        /// <summary>
        /// Acts only when PreSortLayoutInfos has flagged received content and the result contains a
        /// content element. If the stored original width and height already match that element, it
        /// returns early, so UpdateAnnotationRect runs only when the original size changes. The
        /// displayed size is taken from the video size and the original size from the ori fields.
        /// </summary>
        private void AnalyzeContentAnnotationSize(UILayoutResultManaged info)
        {
            if (DataManager.GetInstance().IsContentRecv && LayoutResultHelper.IsContentExist(info))
            {
                var layoutElem = LayoutResultHelper.GetContentElement(info);
                if (AppUIState.getIntance().mAnnotationInfo != null
                    && AppUIState.getIntance().mAnnotationInfo.originalWidth == layoutElem.oriWidth
                    && AppUIState.getIntance().mAnnotationInfo.originalHeight == layoutElem.oriHeight)
                    return;

                AppUIState.getIntance().mAnnotationInfo.width = (ushort)layoutElem.videoWidth;
                AppUIState.getIntance().mAnnotationInfo.height = (ushort)layoutElem.videoHeight;
                AppUIState.getIntance().mAnnotationInfo.originalWidth = (ushort)layoutElem.oriWidth;
                AppUIState.getIntance().mAnnotationInfo.originalHeight = (ushort)layoutElem.oriHeight;
                UpdateAnnotationRect();
            }
        }

        /// <summary>
        /// Derives IsFeccEnable and the largest-cell details from a layout result; a null result
        /// changes nothing. The first element supplies MaxCell, its ori value and its mute flag. A
        /// valid ForceID also copies the mute flag of the element with the same session id and a
        /// call uri that matches ignoring case. The value computed from the first cell can then be
        /// overridden by the content and chairman checks below.
        /// </summary>
        private void FeccCapProc(UILayoutResultManaged info)
        {
            //FECC Capable
            if (info == null)
            {
                return;
            }

            if (info != null && info.layoutInfos.Length > 0)
            {
                AppUIState.getIntance().MaxCell = info.layoutInfos[0].callUri;
                AppUIState.getIntance().MaxCellOri = info.layoutInfos[0].feccOri;
                AppUIState.getIntance().MaxCellIsVideoMute = info.layoutInfos[0].isVideoMute;
                if (AppUIState.getIntance().ForceID.IsValid())
                {
                    List<UILayoutResultElementManaged> ui_list = info.layoutInfos.ToList();
                    UILayoutResultElementManaged ui_ele = ui_list.Find(item => (item.sessionId == AppUIState.getIntance().ForceID.SessionId && item.callUri.Equals(AppUIState.getIntance().ForceID.CallUri, StringComparison.InvariantCultureIgnoreCase)));
                    if(ui_ele != null)
                    {
                        AppUIState.getIntance().ForceLayoutIsVideoMute = ui_ele.isVideoMute;
                    }
                }

                // A first cell with a nonzero feccOri takes the conference-level flag; a zero
                // value disables.
                if (info.layoutInfos[0].feccOri != 0)
                {
                    IsFeccEnable = mConfMgFeccEnable; //First cell is FECC enable
                }
                else
                {
                    IsFeccEnable = false;
                }
            }
            else
            {
                // An empty array clears MaxCell to "" and its ori value to 0. IsFeccEnable keeps
                // its previous value here.
                AppUIState.getIntance().MaxCell = "";
                AppUIState.getIntance().MaxCellOri = 0;
            }


            // Refreshes the capability state of the window after MaxCell and MaxCellOri are set,
            // so it sees the new values.
            AppUIState.getIntance().FECCWindow.updatePidDevCapability();

            // Received content that is present in this result always disables, overriding the
            // value above.
            if (DataManager.GetInstance().IsContentRecv && LayoutResultHelper.IsContentExist(info))
            {
                IsFeccEnable = false;
            }
            else
            {
                // Outside chairman mode, with no content and no forced cell, the flag is
                // recomputed from all elements and mConfMgFeccEnable is ignored. For example,
                // three elements with feccOri 0, 0 and 5 give true even though the first cell is
                // 0. The two size branches below scan in the same way, and an empty array leaves
                // the earlier value.
                if (!AppUIState.getIntance().IsChairmanMode && !LayoutResultHelper.IsContentExist(info)
                    && !AppUIState.getIntance().ForceID.IsValid())
                {
                    if (info != null && info.layoutInfos.Length > 1)
                    {   
                            IsFeccEnable = false;
                            foreach (var num in info.layoutInfos)
                            {
                                if (num.feccOri != 0)
                                {
                                    IsFeccEnable = true;
                                }
                            }
                        
                    }
                    if (info != null && info.layoutInfos.Length == 1)
                    {
                        IsFeccEnable = false;
                        foreach (var num in info.layoutInfos)
                        {
                            if (num.feccOri != 0)
                            {
                                IsFeccEnable = true;
                            }
                        }   
                    }
                }
            }
        }

        /// <summary>
        /// Removes the local camera cell in two cases: when content is received and the mode is
        /// CONTENT_ONLY, or when it is TWO_PIC_SYMMETRIC with more than 2 layout cells. The cell is
        /// also removed whenever the mode is TWO_PIC_PIP, even with no content. In every other case
        /// the camera cell is drawn again.
        /// </summary>
        public void UpdateCameraVideoLayout()
        {
            if((DataManager.GetInstance().IsContentRecv && ( DataManager.GetInstance().ContentRecvLayoutMode == UILayoutContentRecvMode.CONTENT_ONLY || (DataManager.GetInstance().ContentRecvLayoutMode == UILayoutContentRecvMode.TWO_PIC_SYMMETRIC && mLayoutNumber > 2))) || DataManager.GetInstance().ContentRecvLayoutMode == UILayoutContentRecvMode.TWO_PIC_PIP)
            {
                DeleteLayoutImageItem("cameraCellName");
            }
            else
                DrawCameraVideoLayout(false);
        }

        /// <summary>
        /// Forwards to the custom layout manager when one exists.
        /// </summary>
        public void ResetRequest()
        {
            this.mCustomLayoutMgr?.ResetRequest();
        }

        /// <summary>
        /// Computes the cell count and the layout mode, then recomputes cell positions only when
        /// the mode name (compared ignoring case) or the count differs from the last call, or on
        /// the first call. mPreLayoutNumber is saved at the end so the next call can compare
        /// against it.
        /// </summary>
        private void CacuLayoutElemsPos()
        {
            mLayoutNumber = GetLayoutNumber(mCurrentStreamInfo);

            bool bNeedChange = false;
            // In chairman mode, a participant whose provisioned uri differs from ChairmanCallUri
            // has the count capped when it is above 2 and no content is being sent. The cap is 3
            // while content is received, otherwise 2. If no service is available, Equals(null) is
            // false, so the user is treated as not the chairman.
            if (AppUIState.getIntance().IsChairmanMode && AppUIState.getIntance().ChairmanCallUri.Equals(NemoServiceFactory.getNemoService()?.restGetProvision().uri) == false
                && this.mLayoutNumber > 2 && DataManager.GetInstance().IsContentSnd == false) //not chairman
            {
                bNeedChange = true;
                this.mLayoutNumber = DataManager.GetInstance().IsContentRecv ? 3 : 2;
            }

            string layoutMode;
            if (bNeedChange) //clear last remove models
            {
                // When the count is capped, the remote cells past the cap are deleted. For example,
                // a full count of 5 capped to 2 keeps videoCell0 and clears videoCell1 to videoCell4.
                int nLayoutCount = GetLayoutNumber(mCurrentStreamInfo);
                for (int j = mLayoutNumber - 1; j < nLayoutCount; j++)
                {
                    ClearRemoteElem(j);
                }
            }

            layoutMode = GetLayoutMode(mLayoutNumber);

            // Modes starting with "lecture" hide the active speaker border, except those starting
            // with "LecturerMode_C". All other modes show it.
            if (layoutMode.StartsWith("lecture", StringComparison.OrdinalIgnoreCase))
            {
                CommonLayoutCell.DrawActiveSpeakerBorder = false;
                if (layoutMode.StartsWith("LecturerMode_C", StringComparison.OrdinalIgnoreCase))
                {
                    CommonLayoutCell.DrawActiveSpeakerBorder = true;
                }
            }
            else
            {
                CommonLayoutCell.DrawActiveSpeakerBorder = true;
            }

            if (this.mLayoutMode != null)
            {
                if (!this.mLayoutMode.Equals(layoutMode, StringComparison.OrdinalIgnoreCase)
                    || this.mPreLayoutNumber != mLayoutNumber)
                {
                    this.mLayoutMode = layoutMode;
                    GetLayoutElemsPos();
                }
            }
            else
            {
                this.mLayoutMode = layoutMode;
                GetLayoutElemsPos();
            }
            log.Debug("End CacuLayoutElemsPos,mlayoutAreaList:" + JsonUtil.toJson(mlayoutAreaList));
            this.mPreLayoutNumber = mLayoutNumber;
        }

        /// <summary>
        /// Besides deleting the cells, empties the area list that GetLayoutElemsPos fills.
        /// </summary>
        public void InitClearLayout()
        {
            ClearLayout();
            this.mlayoutAreaList.Clear();
        }

        /// <summary>
        /// Counts the remote elements plus one for the local camera cell; for example, 4 remote
        /// elements give 5. A null result or a null array gives 1, and so does an empty array.
        /// </summary>
        private int GetLayoutNumber(UILayoutResultManaged info)
        {
            if (info == null || info.layoutInfos == null)
            {
                log.Info("GetMultPicMode info is null or info.layoutInfos is null");
                return 1; //no remote and no postLayoutInfo 
            }

            return (info.layoutInfos.Length + 1);
        }

        /// <summary>
        /// Refits the grid only when the ratio changes, using an exact float comparison.
        /// </summary>
        private void UpdateVideoGridLayout(float ratio)
        {
            if (mRatioTemplate != ratio)
            {
                SetLayoutRatio(ratio);
                ReCalcVideoGridRatio();
            }
        }

        /// <summary>
        /// Refreshes the audio volume of every cell, skipping null entries.
        /// </summary>
        public void UpdateLayoutAudioVolume()
        {
             foreach (KeyValuePair<string, LayoutCell> item in mLayoutCellList)
            {
                if (item.Value != null)
                {
                    LayoutCell tempCell = item.Value;
                    tempCell.UpdateAudioVolume();
                }
             }
        }

        /// <summary>
        /// Pushes a volume value to the local camera cell only, if it exists.
        /// </summary>
        private void UpdateLocalLayoutAudioVolume(double dVolume)
        {
            LayoutCell tempCell = GetBorderFromList("cameraCellName");
            if (tempCell != null)
            {
                tempCell.UpdateAudioVolume(dVolume);
            }
        }

        /// <summary>
        /// Sizes videoGrid to the largest rectangle with the ratio mRatioTemplate that fits the
        /// available area. In NemoLive with a normal window, 380 is taken off the width first. For
        /// a 1600x800 area and a ratio of about 1.778, the area ratio 2.0 is larger, so the width
        /// becomes 800*1.778=1422 and the height stays 800. For 1000x800 the height becomes
        /// 1000/1.778=562.5. A zero height makes the area ratio infinite, which gives a width of 0.
        /// </summary>
        private void ReCalcVideoGridRatio()
        {
            double height = layoutVideoGrid.ActualHeight;
            double width = srcWin.ActualWidth;
            if (AppUIState.getIntance().CallSessionMode == UICallSessionMode.NemoLive && WindowState == WindowState.Normal)
                width = srcWin.ActualWidth - 380;
            float ratioBorderGrid = (float)width / (float)height;

            float videoWidth = (float)width;
            float videoHeight = (float)height;

            if (ratioBorderGrid > mRatioTemplate)
                videoWidth = (float)height * (float)mRatioTemplate;
            else
                videoHeight = (float)width / (float)mRatioTemplate;

            videoGrid.Width = videoWidth;
            videoGrid.Height = videoHeight;
        }

        private void SetLayoutRatio(float ratio)
        {
            mRatioTemplate = ratio;
        }
        /// <summary>
        /// With no content sent or received, the receive mode returns to
        /// MULTI_PIC_CONTENT_HIGH_PRIORITY. Otherwise a remote-cell limit is chosen: 4 while
        /// sending, else 7, 7, 2 or 1 depending on the receive mode, with 2 for any other mode.
        /// When the remote count exceeds the limit, cells from that index upward are cleared, along
        /// with the camera cell. For example, CONTENT_ONLY with 3 remotes gives a layout number of
        /// 4, so videoCell1 to videoCell3 and the camera cell are cleared.
        /// </summary>
        private void ContentLayoutInfoAdjust()
        {
            if (!DataManager.GetInstance().IsContentSnd && !DataManager.GetInstance().IsContentRecv)
            {
                DataManager.GetInstance().ContentRecvLayoutMode = UILayoutContentRecvMode.MULTI_PIC_CONTENT_HIGH_PRIORITY;
            }
            else
            {
                int nMaxLayoutAccordingRecvMode = 0;
                if (DataManager.GetInstance().IsContentSnd)
                {
                    nMaxLayoutAccordingRecvMode = 4;
                }
                else
                {
                    switch (DataManager.GetInstance().ContentRecvLayoutMode)
                    {
                        case UILayoutContentRecvMode.MULTI_PIC_ACTIVE_HIGH_PRIORITY:
                            nMaxLayoutAccordingRecvMode = 7;
                            break;
                        case UILayoutContentRecvMode.MULTI_PIC_CONTENT_HIGH_PRIORITY:
                            nMaxLayoutAccordingRecvMode = 7;
                            break;
                        case UILayoutContentRecvMode.TWO_PIC_PIP:
                            nMaxLayoutAccordingRecvMode = 2;
                            break;
                        case UILayoutContentRecvMode.CONTENT_ONLY:
                            nMaxLayoutAccordingRecvMode = 1;
                            break;
                        default:
                            nMaxLayoutAccordingRecvMode = 2;
                            break;
                    }
                }

                if (nMaxLayoutAccordingRecvMode < GetLayoutNumber(mCurrentStreamInfo) - 1)
                {
                    for (int i = nMaxLayoutAccordingRecvMode; i < GetLayoutNumber(mCurrentStreamInfo); i++)
                    {
                        ClearRemoteElem(i);
                    }
                    string name = "cameraCellName";
                    DeleteLayoutImageItem(name);
                }
            }
        }

        /// <summary>
        /// Deletes the remote cell at zero-based index i by its name, for example "videoCell2" for
        /// i=2.
        /// </summary>
        private void ClearRemoteElem(int i)
        {
            string name = "videoCell" + i.ToString();
            DeleteLayoutImageItem(name);
        }

        private void ClearLayout()
        {
            for (int i = 0; i < MaxDisplayVideo; ++i)
            {
                ClearRemoteElem(i);
            }
            string name = "cameraCellName";
            DeleteLayoutImageItem(name);
        }

        /// <summary>
        /// A name not found in mVideoLabList is ignored, because TryGetValue leaves the label null.
        /// A label that is found is set to a zero-sized, centered position with null as the last
        /// argument.
        /// </summary>
        private void ResetVideoLabItem(string labName)
        {
             VideoLabel videoLab = null;
             mVideoLabList.TryGetValue(labName, out videoLab);
             if (videoLab != null)
             {
                 videoLab.SetPosition(0, 0, 0, 0, System.Windows.HorizontalAlignment.Center, System.Windows.VerticalAlignment.Center, null);
             }
        }
    }
}
