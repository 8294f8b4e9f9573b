/*
 * Works out which remote video streams the client asks the media SDK to receive, and at what
 * resolution and quality, whenever the conference info, the conference-management URI order or a
 * layout setting changes. OnConfInfoChanged and UpdateLayoutList store their input and call
 * UpdateRequiredStream. That method picks one branch (forced target, remote chairman, local
 * sharing, received content, gallery or default) and fills a request list through
 * CreateLayoutReqElement and AddLayoutElementByCnt. CheckIfNeedSendUpdateLayout2Sdk then marks
 * face-detect entries, compares the list with CurLayoutRequestList, sends a requestLayout only
 * when it differs, and runs any pending callback. Most decisions also read the DataManager and
 * AppUIState singletons.
 */
using GalaSoft.MvvmLight;
using log4net;
using NemoClient.ViewModel;
using VellaLix.Service;
using VellaLix.Service.Types;
using VellaLix.Utils.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using WinXYSDK;

namespace NemoClient.View.Utils
{
    /// <summary>
    /// Keeps state between calls: mConfInfo, mLayoutList and CurLayoutRequestList persist, and each
    /// recompute is compared against CurLayoutRequestList before anything is sent.
    /// </summary>
    public class CustomLayoutMgr
    {
        private static ILog log = LogManager.GetLogger(typeof(CustomLayoutMgr).Name);

        /// <summary>
        /// A line count (90, 180, 360, 720, 1080 or 2160) used for main people streams and some
        /// content streams; ConvertToVideoResolution maps any other value to P360, so setting it to
        /// 480 would request P360.
        /// </summary>
        public static int maxRecvReslution = 720;

        /// <summary>
        /// Call URI order from conference management; the same list is copied into
        /// callUriOrderListByConfMgmt of each sent request when it has at least one entry.
        /// </summary>
        public List<string> OrderListFromConfMgmt
        {
            get
            {
                return mLayoutList.layoutUriList;
            }
        }

        public bool mIsNeedRelayoutForLayoutSort = false;

        /// <summary>
        /// Both counts are set to the entry count of the last request actually sent, and stay
        /// unchanged when a recompute finds nothing new.
        /// </summary>
        public int LastRequestStreamCnt { get; private set; } = 0;

        public int LastExpectStreamCnt { get; private set; } = 0;

        /// <summary>
        /// Latest conference info; null until OnConfInfoChanged runs, and while it is null
        /// UpdateRequiredStream returns at once.
        /// </summary>
        private ConfInfoManaged mConfInfo = null;
        private int mPrevRenderVideoStreamCount = 0;
        private bool mForceUpdate;

        /// <summary>
        /// Last list sent to the SDK, or null before the first send. Because each new list is
        /// compared against it, clearing or replacing it from outside changes whether the next
        /// recompute sends.
        /// </summary>
        public List<UIViewReqInfoManaged> CurLayoutRequestList { get; set; } = null;

        /// <summary>
        /// Cells whose width and height UpdateVedioStreamSize copies onto new layout elements with
        /// the same participantId.
        /// </summary>
        public Dictionary<string, CustomLayoutElementManaged>
            mPreLayoutCellList =
            new Dictionary<string, CustomLayoutElementManaged>();

        private int mUnMuteCount = 0;

        /// <summary>
        /// Callback passed to UpdateRequiredStream; it is run once at the end of the comparison,
        /// whether or not a request was sent, and then cleared.
        /// </summary>
        private Action mActionCb = null;

        /// <summary>
        /// Starts as an empty LayoutList so OrderListFromConfMgmt and the request builder have
        /// something to read before any update arrives.
        /// </summary>
        private LayoutList mLayoutList = new LayoutList();
        public CustomLayoutMgr()
        {
        }

        /// <summary>
        /// Only a different instance triggers a recompute; passing the same object after editing
        /// its layoutUriList in place is ignored, so a new LayoutList is needed to have the order
        /// resent.
        /// </summary>
        public void UpdateLayoutList(LayoutList list)
        {
            if (mLayoutList == list)
            {
                return;
            }

            mLayoutList = list;
            UpdateRequiredStream();
        }

        /// <summary>
        /// Stores the new info first because IsContentSenderExist and UpdateRequiredStream read
        /// mConfInfo; info must not be null, since participantCount is logged straight away.
        /// </summary>
        public void OnConfInfoChanged(ConfInfoManaged info)
        {
            mConfInfo = info;
            log.Info(string.Format("CustomLayoutMgr onConfInfoChanged:{0}",
                info.participantCount));
            // Annotation stays available only while some content session has endpoints; with no
            // content sender it is forced off regardless of isAnnotationEnable.
            if (this.IsContentSenderExist())
            {
                DataManager.GetInstance().IsRosterEnableAnno =
                    mConfInfo.isAnnotationEnable;
            }
            else
            {
                DataManager.GetInstance().IsRosterEnableAnno = false;
            }
            UpdateRequiredStream();
        }

        /// <summary>
        /// True only when chairman mode is on, the chairman URI chosen locally matches the
        /// conference's chairman, and that chairman is not this client's own provisioned URI. The
        /// same test, plus not sharing local content, selects the chairman branch in
        /// UpdateRequiredStream.
        /// </summary>
        public bool IsChairManInMeeting()
        {
            bool isLocalChairMan = false;
            if (mConfInfo != null
                && AppUIState.getIntance().IsChairmanMode == true
                && AppUIState.getIntance().ChairmanCallUri.Equals(mConfInfo.chairManUrl)
                && !mConfInfo.chairManUrl.Equals(NemoServiceFactory.getNemoService()?.restGetProvision().uri)
            )
            {
                isLocalChairMan = true;
            }

            return isLocalChairMan;
        }

        /// <summary>
        /// Empties the stored list rather than nulling it, so the next recompute sends unless the
        /// new list is also empty (both counts 0).
        /// </summary>
        public void ResetRequest()
        {
            CurLayoutRequestList?.Clear();
        }

        /// <summary>
        /// Applies face-detect flags to newList, then decides whether it differs from
        /// CurLayoutRequestList, and returns true when it sent a new request. Entries are changed
        /// in place before the comparison, so the flags are part of what gets stored and compared.
        /// </summary>
        private bool CheckIfNeedSendUpdateLayout2Sdk(List<UIViewReqInfoManaged> newList)
        {
            bool needUpdateLayout2Sdk = false;

            if (DataManager.GetInstance().CallLayoutAiOn == true)
            {
                // In gallery mode with at most three entries, every people entry (sessionId 0)
                // asks for face detection, and with four or more none does; outside gallery mode
                // only the first people entry does.
                if (DataManager.GetInstance().IsLayoutIsGalleryMode == true)
                {
                    if (newList.Count <= 3)
                    {
                        foreach (UIViewReqInfoManaged item in newList)
                        {
                            if (item.sessionId == 0)
                            {
                                item.uiSubViewInfo.reqFaceDetect = true;
                            }
                        }
                    }
                }
                else
                {
                    foreach (UIViewReqInfoManaged item in newList)
                    {
                        if (item.sessionId == 0)
                        {
                            item.uiSubViewInfo.reqFaceDetect = true;
                            break;
                        }
                    }

                }
            }

            needUpdateLayout2Sdk = false;
            // When CurLayoutRequestList is null the right side is null and the test is false, so
            // the first list is always sent; two empty lists count as equal and nothing is sent.
            // Equal lengths are compared entry by entry with the != operator of
            // UIViewReqInfoManaged.
            if (newList.Count == CurLayoutRequestList?.Count)
            {
                for (int i = 0; i < newList.Count; i++)
                {
                    if (newList[i] != CurLayoutRequestList[i])
                    {
                        needUpdateLayout2Sdk = true;
                        break;
                    }
                }
            }
            else
            {
                needUpdateLayout2Sdk = true;
            }

            if (needUpdateLayout2Sdk == true)
            {
                // Updated only on a send, so these describe the last request the SDK was given,
                // not the last one computed.
                LastRequestStreamCnt = newList.Count;
                LastExpectStreamCnt = newList.Count;
                CurLayoutRequestList = newList;
                // Sent as non-realtime, layoutMode 0, page 0; reqList is an array copy of newList,
                // while CurLayoutRequestList keeps the list object itself.
                UILayoutReqManaged vs = new UILayoutReqManaged();
                vs.isRealtime = false;
                vs.layoutMode = 0;
                vs.pageIndex = 0;
                vs.commonReq = new UILayoutCommonReqManaged();
                vs.commonReq.reqList = newList.ToArray();
                if (mLayoutList != null
                    && mLayoutList.layoutUriList != null
                    && mLayoutList.layoutUriList.Count > 0)
                {
                    vs.commonReq.callUriOrderListByConfMgmt = mLayoutList.layoutUriList.ToArray();
                }

                // If the factory returns null nothing is sent, but CurLayoutRequestList has
                // already been replaced, so an identical list on the next recompute will not be
                // sent either.
                NemoServiceFactory.getNemoService()?.requestLayout(vs);

                // The pending callback runs in both branches, after the request is issued when
                // there is one.
                mActionCb?.Invoke();
                mActionCb = null;
            }
            else
            {
                mActionCb?.Invoke();
                mActionCb = null;
            }

            return needUpdateLayout2Sdk;
        }

        /// <summary>
        /// Builds one request entry: people maps to sessionId 0 and content to 1, and any other
        /// type keeps the sessionId UIViewReqInfoManaged starts with. Enum ordinals are sent as
        /// uint, so P720 becomes 3 and High becomes 2. Callers pass callUri only for chairman
        /// entries, and forced entries overwrite it afterwards.
        /// </summary>
        private UIViewReqInfoManaged CreateLayoutReqElement(AVSessionTypeManaged sessionType, VideoResolution resolution, VideoQuality quality, string callUri="")
        {
            UIViewReqInfoManaged vs = new UIViewReqInfoManaged();
            vs.uiSubViewInfo = new UIViewBasicInfoManaged();
            vs.callUri = callUri;
            if (sessionType == AVSessionTypeManaged.AV_SESSION_TYPE_PEOPLE)
            {
                vs.sessionId = 0;
            }
            else if (sessionType == AVSessionTypeManaged.AV_SESSION_TYPE_CONTENT)
            {
                vs.sessionId = 1;
            }
            vs.uiSubViewInfo.quality = (uint)quality;
            vs.uiSubViewInfo.renderDeviceId = "";
            vs.uiSubViewInfo.reqFaceDetect = false;
            vs.uiSubViewInfo.uiDefineData = "";
            vs.uiSubViewInfo.resolution = (uint)resolution;
            return vs;
        }

        /// <summary>
        /// Upper bound on requested streams: 3 while sharing local content and 7 outside gallery
        /// mode. In gallery mode it is 7 when content is present, or MaxDisplayVideo minus one
        /// otherwise. UpdateRequiredStream caps the result again by the total endpoint count.
        /// </summary>
        private int GetLayoutStreamCount()
        {
            if (DataManager.GetInstance().SharingLocalContent ==true)
            {
                return 3;
            }
            else if (DataManager.GetInstance().IsLayoutIsGalleryMode == true)
            {
                // SharingLocalContent is already known to be false here, because the first branch
                // returns when it is true.
                if (ConfInfoHelper.IsContentExist(mConfInfo) && !DataManager.GetInstance().SharingLocalContent)
                {
                    return 7;
                }
                else
                {
                    return CallSessionViewModel.MaxDisplayVideo - 1;
                }
            }
            else
            {
                return 7;
            }
        }

        /// <summary>
        /// Appends cnt plain people entries with an empty callUri. Nothing is added when there is
        /// no conference info, no participants or cnt is zero; a negative cnt, possible after
        /// callers subtract fixed entries, also adds nothing because the loop does not run.
        /// </summary>
        private void AddLayoutElementByCnt(int cnt, VideoResolution res, VideoQuality quality, ref List<UIViewReqInfoManaged> newList)
        {
            int i = 0;
            if (mConfInfo == null || mConfInfo.participantCount == 0 || cnt == 0)
            {
                return;
            }
            for (i = 0; i < cnt; i++)
            {
                newList.Add(CreateLayoutReqElement(AVSessionTypeManaged.AV_SESSION_TYPE_PEOPLE,
                    res, quality));
            }
        }

        /// <summary>
        /// Sums endpointCount over every session, people and content alike: sessions of 4 and 1
        /// endpoints give 5. An empty sessionInfos gives 0, which makes cnt 0 in
        /// UpdateRequiredStream.
        /// </summary>
        private int GetStreamCount(ConfInfoManaged confInfo)
        {
            int result = 0;
            foreach (var item in confInfo.sessionInfos)
            {
                //  不是content会议直接取得.endpointCount计算
                result += (int)item.endpointCount;
            }

            return result;
        }

        /// <summary>
        /// Rebuilds the request list for the current state and hands it to
        /// CheckIfNeedSendUpdateLayout2Sdk, returning whether a request was sent. It returns true
        /// without doing anything when there is no conference info, or when the call is voice-only
        /// with no content.
        /// </summary>
        public bool UpdateRequiredStream(Boolean isVedioSizeChanged = false, Action action = null)
        {

            if (mConfInfo == null)
            {
                return true;

            }

            // In both early returns, action is neither stored nor run, and CurLayoutRequestList
            // stays as it was.
            if (AppUIState.getIntance().CallType == UIConstants.VOICE_CALL && !ConfInfoHelper.IsContentExist(mConfInfo))
            {
                return true;
            }

            // Stored only after the early returns, so it always reaches
            // CheckIfNeedSendUpdateLayout2Sdk in this same call and runs there.
            if (action != null)
            {
                mActionCb = action;
            }

            List<UIViewReqInfoManaged> newList = new List<UIViewReqInfoManaged>();
            // Example: outside gallery mode the cap is 7; with 4 people endpoints and 1 content
            // endpoint the sum is 5, so cnt is 5.
            int cnt = Math.Min(GetLayoutStreamCount(), GetStreamCount(mConfInfo));
            log.Info("GetLayoutStreamCount: " + cnt);
            log.Info("mConfInfo:" + JsonUtil.toJson(mConfInfo));
            // With zero participants or zero cnt newList stays empty, and that empty list is still
            // compared and sent if it differs from the last one.
            if (mConfInfo != null && mConfInfo.participantCount > 0 && cnt > 0)
            {
                log.Info(string.Format("UpdateRequiredStream calc parameter mConfInfo.Count:{0},count{1},mForceId:sid={2} calluri={3}",
                    mConfInfo.participantCount,
                    cnt,
                    AppUIState.getIntance().ForceID.SessionId,
                    AppUIState.getIntance().ForceID.CallUri));
                // A valid force target takes precedence over every other branch and requests at
                // most one stream.
                if (AppUIState.getIntance().ForceID.IsValid())
                {
                    // Forcing the local endpoint requests nothing, leaving newList empty.
                    if (AppUIState.getIntance().ForceID.CallUri == ForceTarget.SELF_URL)
                    {
                        newList.Clear();
                    }
                    else
                    {
                        if (AppUIState.getIntance().ForceID.SessionType == AVSessionTypeManaged.AV_SESSION_TYPE_PEOPLE)
                        {

                            // The forced call URI and session id overwrite the defaults from
                            // CreateLayoutReqElement, so a forced people stream can carry a
                            // sessionId other than 0.
                            UIViewReqInfoManaged elementPeopleSession = this.CreateLayoutReqElement(AVSessionTypeManaged.AV_SESSION_TYPE_PEOPLE,
                                this.ConvertToVideoResolution(CustomLayoutMgr.maxRecvReslution),
                                VideoQuality.High);
                            elementPeopleSession.callUri = AppUIState.getIntance().ForceID.CallUri;
                            elementPeopleSession.sessionId = AppUIState.getIntance().ForceID.SessionId;
                            newList.Add(elementPeopleSession);
                        }
                        else if (AppUIState.getIntance().ForceID.SessionType == AVSessionTypeManaged.AV_SESSION_TYPE_CONTENT)
                        {
                            // Forced content is always requested at P1080 High, independent of
                            // maxRecvReslution.
                            UIViewReqInfoManaged elementContentSession = this.CreateLayoutReqElement(AVSessionTypeManaged.AV_SESSION_TYPE_CONTENT,
                                VideoResolution.P1080,
                                VideoQuality.High);
                            elementContentSession.callUri = AppUIState.getIntance().ForceID.CallUri;
                            elementContentSession.sessionId = AppUIState.getIntance().ForceID.SessionId;
                            newList.Add(elementContentSession);
                        }
                    }
                }
                else if (AppUIState.getIntance().IsChairmanMode == true
                    && !AppUIState.getIntance().ChairmanCallUri.Equals(NemoServiceFactory.getNemoService()?.restGetProvision().uri)
                    && DataManager.GetInstance().SharingLocalContent == false
                    && AppUIState.getIntance().ChairmanCallUri.Equals(mConfInfo.chairManUrl) //    当前是chairman
                    ) //  显示UI跟随会控变化，在会控界面中mIsChairman参数只有在会议开始时开始做了判断，手动切换monitor的时候 mIsChairman=true表示的是monitor成员（因为没有更新），而不是chairman
                {
                    //  前传带布局序列设置参数
                    log.Info("UpdateRequiredStream: IsLocalParallelSession && not SharingLocalContent");
                    // In this remote-chairman branch every people entry carries the chairman's
                    // URI, so only the chairman's video is requested, plus content when a content
                    // session has endpoints; cnt is not used. Content is P720 only in
                    // active-high-priority mode. Chairman video is P180 in content-high-priority
                    // and two-picture PiP, maxRecvReslution otherwise, and absent in content-only.
                    if (ConfInfoHelper.IsContentExist(mConfInfo))
                    {
                        log.Info(string.Format("UpdateRequiredStream: recvingVideoContent,ContentRecvLayoutMode:{0}", DataManager.GetInstance().ContentRecvLayoutMode));
                        if (DataManager.GetInstance().ContentRecvLayoutMode == UILayoutContentRecvMode.MULTI_PIC_CONTENT_HIGH_PRIORITY)
                        {
                            if (IsContentSenderExist())
                            {
                                newList.Add(CreateLayoutReqElement(AVSessionTypeManaged.AV_SESSION_TYPE_CONTENT,
                                    VideoResolution.P1080,
                                    VideoQuality.High));                               
                            }
                            newList.Add(CreateLayoutReqElement(AVSessionTypeManaged.AV_SESSION_TYPE_PEOPLE,
                                VideoResolution.P180,
                                VideoQuality.High, callUri:mConfInfo.chairManUrl));
                        }
                        else if (DataManager.GetInstance().ContentRecvLayoutMode == UILayoutContentRecvMode.MULTI_PIC_ACTIVE_HIGH_PRIORITY)
                        {
                            if (IsContentSenderExist())
                            {
                                newList.Add(CreateLayoutReqElement(AVSessionTypeManaged.AV_SESSION_TYPE_CONTENT,
                                    VideoResolution.P720,
                                    VideoQuality.High));
                            }
                            newList.Add(CreateLayoutReqElement(AVSessionTypeManaged.AV_SESSION_TYPE_PEOPLE,
                                 ConvertToVideoResolution(CustomLayoutMgr.maxRecvReslution),
                                 VideoQuality.High, callUri: mConfInfo.chairManUrl));
                        }
                        else if (DataManager.GetInstance().ContentRecvLayoutMode == UILayoutContentRecvMode.CONTENT_ONLY)
                        {
                            if (IsContentSenderExist())
                            {
                                newList.Add(CreateLayoutReqElement(AVSessionTypeManaged.AV_SESSION_TYPE_CONTENT,
                                    VideoResolution.P1080,
                                    VideoQuality.High));
                            }
                        }
                        else if (DataManager.GetInstance().ContentRecvLayoutMode == UILayoutContentRecvMode.TWO_PIC_PIP)
                        {
                            if (IsContentSenderExist())
                            {
                                newList.Add(CreateLayoutReqElement(AVSessionTypeManaged.AV_SESSION_TYPE_CONTENT,
                                    VideoResolution.P1080,
                                    VideoQuality.High));
                            }
                            newList.Add(CreateLayoutReqElement(AVSessionTypeManaged.AV_SESSION_TYPE_PEOPLE,
                                VideoResolution.P180,
                                VideoQuality.High, callUri:mConfInfo.chairManUrl));
                        }
                        else
                        {
                            //  default
                            if (IsContentSenderExist())
                            {
                                newList.Add(CreateLayoutReqElement(AVSessionTypeManaged.AV_SESSION_TYPE_CONTENT,
                                    VideoResolution.P1080,
                                    VideoQuality.High));
                            }
                            newList.Add(CreateLayoutReqElement(AVSessionTypeManaged.AV_SESSION_TYPE_PEOPLE,
                                     ConvertToVideoResolution(CustomLayoutMgr.maxRecvReslution), VideoQuality.High,
                                    callUri: mConfInfo.chairManUrl));
                        }
                    }
                    else
                    {
                        newList.Add(CreateLayoutReqElement(AVSessionTypeManaged.AV_SESSION_TYPE_PEOPLE,
                                       ConvertToVideoResolution(CustomLayoutMgr.maxRecvReslution), VideoQuality.High,
                                     callUri: mConfInfo.chairManUrl));
                    }
                }
                else if (DataManager.GetInstance().SharingLocalContent == true)
                {
                    // While sharing local content only small people streams are requested: cnt
                    // entries at P360 Low, where cnt is at most 3 from GetLayoutStreamCount.
                    AddLayoutElementByCnt(cnt, VideoResolution.P360, VideoQuality.Low, ref newList);
                }
                else if (ConfInfoHelper.IsContentExist(mConfInfo))
                {
                    // In the received-content modes, each fixed entry lowers cnt so that
                    // AddLayoutElementByCnt fills only the remaining slots with thumbnails, in the
                    // modes that call it.
                    log.Info(string.Format("UpdateRequiredStream: recvingVideoContent,ContentRecvLayoutMode:{0}", DataManager.GetInstance().ContentRecvLayoutMode));
                    // Example: cnt 5 with a content sender gives one P1080 High content entry and
                    // four P180 Normal people entries; on a voice call only the content entry is
                    // requested.
                    if (DataManager.GetInstance().ContentRecvLayoutMode == UILayoutContentRecvMode.MULTI_PIC_CONTENT_HIGH_PRIORITY)
                    {
                        if (IsContentSenderExist())
                        {
                            newList.Add(CreateLayoutReqElement(AVSessionTypeManaged.AV_SESSION_TYPE_CONTENT,
                                VideoResolution.P1080,
                                VideoQuality.High));
                            cnt -= 1;
                        }
                        if (AppUIState.getIntance().CallType != UIConstants.VOICE_CALL)
                        {
                            AddLayoutElementByCnt(cnt,
                            VideoResolution.P180,
                            VideoQuality.Normal, ref newList);
                        }
                        else
                        {
                            cnt = 0;
                        }
                    }
                    else if (DataManager.GetInstance().ContentRecvLayoutMode == UILayoutContentRecvMode.MULTI_PIC_ACTIVE_HIGH_PRIORITY)
                    {
                        // Active-speaker priority: a main people stream at maxRecvReslution High,
                        // content at the same resolution but Low quality, then P180 Normal
                        // thumbnails. With people and content both present and cnt 5, three
                        // thumbnails follow.
                        if (IsPeopleExist())
                        {
                            newList.Add(CreateLayoutReqElement(AVSessionTypeManaged.AV_SESSION_TYPE_PEOPLE,
                                ConvertToVideoResolution(CustomLayoutMgr.maxRecvReslution),
                                VideoQuality.High));
                            cnt -= 1;
                        }
                        if (IsContentSenderExist())
                        {
                            newList.Add(CreateLayoutReqElement(AVSessionTypeManaged.AV_SESSION_TYPE_CONTENT,
                                ConvertToVideoResolution(CustomLayoutMgr.maxRecvReslution),
                                VideoQuality.Low));
                            cnt -= 1;
                        }
                        AddLayoutElementByCnt(cnt, VideoResolution.P180, VideoQuality.Normal, ref newList);
                    }
                    else if (DataManager.GetInstance().ContentRecvLayoutMode == UILayoutContentRecvMode.TWO_PIC_PIP)
                    {
                        // Two-picture modes request at most one content and one people entry and
                        // add no thumbnails; PiP asks for people at P180 Low, while
                        // TWO_PIC_SYMMETRIC asks for it at maxRecvReslution High.
                        if (IsContentSenderExist())
                        {
                            newList.Add(CreateLayoutReqElement(AVSessionTypeManaged.AV_SESSION_TYPE_CONTENT,
                                VideoResolution.P1080,
                                VideoQuality.High));
                            cnt -= 1;
                        }
                        if (IsPeopleExist())
                        {
                            newList.Add(CreateLayoutReqElement(AVSessionTypeManaged.AV_SESSION_TYPE_PEOPLE,
                                VideoResolution.P180,
                                VideoQuality.Low));
                            cnt -= 1;
                        }
                    }
                    else if (DataManager.GetInstance().ContentRecvLayoutMode == UILayoutContentRecvMode.CONTENT_ONLY)
                    {
                        // Content only requests no people stream at all, and nothing when no
                        // content session has endpoints.
                        if (IsContentSenderExist())
                        {
                            newList.Add(CreateLayoutReqElement(AVSessionTypeManaged.AV_SESSION_TYPE_CONTENT,
                                VideoResolution.P1080,
                                VideoQuality.High));
                            cnt -= 1;
                        }
                    }
                    else if (DataManager.GetInstance().ContentRecvLayoutMode == UILayoutContentRecvMode.TWO_PIC_SYMMETRIC)
                    {
                        if (IsContentSenderExist())
                        {
                            newList.Add(CreateLayoutReqElement(AVSessionTypeManaged.AV_SESSION_TYPE_CONTENT,
                                VideoResolution.P1080,
                                VideoQuality.High));
                            cnt -= 1;
                        }
                        if (IsPeopleExist())
                        {
                            newList.Add(CreateLayoutReqElement(AVSessionTypeManaged.AV_SESSION_TYPE_PEOPLE,
                                ConvertToVideoResolution(CustomLayoutMgr.maxRecvReslution),
                                VideoQuality.High));
                            cnt -= 1;
                        }
                    }
                }
                else if (DataManager.GetInstance().IsLayoutIsGalleryMode == true)
                {
                    log.Info("UpdateRequiredStream: IsLayoutIsGalleryMode");
                    // Gallery tiers by participantCount: 1 gets a single stream at
                    // maxRecvReslution, content preferred over people; 2–3 get P360 High tiles;
                    // 4–8 get P360 Normal; more than 8 get P180 Normal. In every tier from 2 up, a
                    // content sender takes one slot at P720 Low.
                    if (mConfInfo.participantCount == 1)
                    {
                        if (IsContentSenderExist())
                        {
                            newList.Add(CreateLayoutReqElement(AVSessionTypeManaged.AV_SESSION_TYPE_CONTENT,
                                ConvertToVideoResolution(CustomLayoutMgr.maxRecvReslution),
                                VideoQuality.High));
                        }
                        else
                        {
                            newList.Add(CreateLayoutReqElement(AVSessionTypeManaged.AV_SESSION_TYPE_PEOPLE,
                                ConvertToVideoResolution(CustomLayoutMgr.maxRecvReslution),
                                VideoQuality.High));
                        }
                    }
                    else if (mConfInfo.participantCount <= 3)
                    {
                        if (IsContentSenderExist())
                        {
                            newList.Add(CreateLayoutReqElement(AVSessionTypeManaged.AV_SESSION_TYPE_CONTENT,
                                VideoResolution.P720,
                                VideoQuality.Low));
                            cnt -= 1;
                        }

                        AddLayoutElementByCnt(cnt, VideoResolution.P360, VideoQuality.High, ref newList);

                    }
                    else if (mConfInfo.participantCount > 3 && mConfInfo.participantCount <= 8)
                    {
                        if (IsContentSenderExist())
                        {
                            newList.Add(CreateLayoutReqElement(AVSessionTypeManaged.AV_SESSION_TYPE_CONTENT,
                                VideoResolution.P720,
                                VideoQuality.Low));

                            cnt -= 1;
                        }

                        AddLayoutElementByCnt(cnt, VideoResolution.P360, VideoQuality.Normal, ref newList);
                    }
                    else
                    {
                        if (IsContentSenderExist())
                        {
                            newList.Add(CreateLayoutReqElement(AVSessionTypeManaged.AV_SESSION_TYPE_CONTENT,
                                VideoResolution.P720,
                                VideoQuality.Low));
                            cnt -= 1;
                        }

                        AddLayoutElementByCnt(cnt, VideoResolution.P180, VideoQuality.Normal, ref newList);
                    }
                }
                else
                {
                    // Default layout: one main stream at maxRecvReslution Normal, content
                    // preferred over people, then cnt - 1 P180 Low thumbnails. cnt 1 gives the
                    // main stream alone, and cnt 5 gives one main stream plus four thumbnails.
                    if (IsContentSenderExist())
                    {
                        newList.Add(CreateLayoutReqElement(AVSessionTypeManaged.AV_SESSION_TYPE_CONTENT,
                            ConvertToVideoResolution(CustomLayoutMgr.maxRecvReslution),
                            VideoQuality.Normal));

                    }
                    else
                    {
                        newList.Add(CreateLayoutReqElement(AVSessionTypeManaged.AV_SESSION_TYPE_PEOPLE,
                            ConvertToVideoResolution(CustomLayoutMgr.maxRecvReslution),
                            VideoQuality.Normal));
                    }

                    AddLayoutElementByCnt(cnt - 1, VideoResolution.P180, VideoQuality.Low, ref newList);
                }
            }

            // Logged before the comparison step sets face-detect flags, so those flags still show
            // as false in this output.
            log.Debug("UpdateRequiredStream newList:" + VellaLix.Utils.Common.JsonUtil.toJson(newList));
            return this.CheckIfNeedSendUpdateLayout2Sdk(newList);
        }

        /// <summary>
        /// Copies width and height from mPreLayoutCellList onto each new element whose
        /// participantId matches, then sends the whole list as a custom layout with an empty
        /// layoutMode. If several cells share a participantId, the last one enumerated wins.
        /// Nothing is sent when either collection is null.
        /// </summary>
        private void UpdateVedioStreamSize(ref List<CustomLayoutElementManaged> newList)
        {
            if (mPreLayoutCellList != null && newList != null)
            {
                //  冒泡查找
                foreach (var kv in mPreLayoutCellList)
                {
                    foreach (var newItem in newList)
                    {
                        if (newItem.participantId == kv.Value.participantId)
                        {
                            newItem.width = kv.Value.width;
                            newItem.height = kv.Value.height;
                        }
                    }
                }

                CustomLayoutInfoManaged customLayout = new CustomLayoutInfoManaged();
                customLayout.layoutMode = string.Empty;
                customLayout.layoutElements = newList.ToArray();
                NemoServiceFactory.getNemoService()?.customLayout(customLayout);

                log.Info("UpdateVedioStreamSize -- " + JsonUtil.toJson(customLayout));
            }
        }

        /// <summary>
        /// 设置窗口播放清晰度
        /// </summary>
        public static VedioSize GetVedioSizeByWH(double width, double height)
        {
            // P180: 0 <= w <= 320 0 <= h <= 180
            // P360: 320 < w <= 640   180 < h <= 360
            // P720: 640 < w <= 1280  360 < h <= 720
            // P1080 :      w >= 1280 && h >=720

            if (width <= 320 || height <= 180)
            {
                // Reached when either side is small, because the tests use || rather than both
                // bounds: a 1920x150 window still gets P180, and 1920x300 falls to P360.
                return VedioSize.P180;
            }
            else if (width <= 640 || height <= 360)
            {
                return VedioSize.P360;
            }
            else if (width <= 1280 || height <= 720)
            {
                return VedioSize.P720;
            }
            else
            {
                // Reached only when width exceeds 1280 and height exceeds 720, e.g. 1920x1080;
                // 1280x1080 stops at P720 because the width equals 1280.
                return VedioSize.P1080;
            }
        }

        /// <summary>
        /// Recomputes the request so the face-detect flags are reapplied to a freshly built list;
        /// mForceUpdate is true only while that synchronous call runs.
        /// </summary>
        public void TriggerFaceDetectRequest()
        {
            mForceUpdate = true;
            UpdateRequiredStream();
            mForceUpdate = false;
        }

        /// <summary>
        /// The ordinal values are what the SDK receives (P90 is 0 through P2160 at 5), so
        /// reordering or inserting members would change the numbers sent.
        /// </summary>
        protected enum VideoResolution : int
        {
            P90,
            P180,
            P360,
            P720,
            P1080,
            P2160,
        }
        /// <summary>
        /// Sent as uint in uiSubViewInfo.quality: Low 0, Normal 1, High 2.
        /// </summary>
        protected enum VideoQuality : int
        {
            Low,
            Normal,
            High,
        }

        /// <summary>
        /// Maps a line count to the enum; any value outside the six listed, such as 480 or 0,
        /// becomes P360.
        /// </summary>
        private VideoResolution ConvertToVideoResolution(int resolution)
        {
            VideoResolution vr = VideoResolution.P360;
            switch (resolution)
            {
                case 90:
                    vr = VideoResolution.P90;
                    break;
                case 180:
                    vr = VideoResolution.P180;
                    break;
                case 360:
                    vr = VideoResolution.P360;
                    break;
                case 720:
                    vr = VideoResolution.P720;
                    break;
                case 1080:
                    vr = VideoResolution.P1080;
                    break;
                case 2160:
                    vr = VideoResolution.P2160;
                    break;
                default:
                    break;
            }
            return vr;
        }

        /// <summary>
        /// True when any content session has a nonzero endpointCount. It reads mConfInfo without a
        /// null check, so callers rely on it being set; UpdateRequiredStream returns early when it
        /// is null, and OnConfInfoChanged assigns it first.
        /// </summary>
        private bool IsContentSenderExist()
        {
            bool isExit = false;
            foreach(var session in mConfInfo.sessionInfos)
            {
                if (session.sessionType == AVSessionTypeManaged.AV_SESSION_TYPE_CONTENT)
                {
                    if (session.endpointCount != 0)
                    {
                        isExit = true;
                        break;
                    }
                }
            }
            return isExit;
        }

        /// <summary>
        /// Same scan for people sessions; the received-content modes use it to decide whether a
        /// people stream takes one of the cnt slots.
        /// </summary>
        private bool IsPeopleExist()
        {
            bool isExit = false;
            foreach (var session in mConfInfo.sessionInfos)
            {
                if (session.sessionType == AVSessionTypeManaged.AV_SESSION_TYPE_PEOPLE)
                {
                    if (session.endpointCount != 0)
                    {
                        isExit = true;
                        break;
                    }
                }
            }
            return isExit;
        }
    }
}
