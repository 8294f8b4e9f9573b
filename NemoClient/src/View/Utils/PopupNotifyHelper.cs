/*
 * Keeps popups that share one placement target and placement mode stacked without overlapping.
 * AddItem wraps each popup in a PopupInfo and listens to its StateChanged event. When a popup
 * opens, ReCalculate shifts every popup added before it by that popup's height plus spacing; when
 * it closes, they are shifted back and it is dropped from the list. The first accepted popup fixes
 * the container and placement mode until the list empties, at which point reNew clears them so
 * another target can be used. IsShow hides or reveals all popup contents at once.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using log4net;

namespace NemoClient.View.Utils
{
    internal class PopupNotifyHelper
    {
        #region 私有变量
        private static ILog log = LogManager.GetLogger(typeof(PopupNotifyHelper).Name);
        private static object lockObj = new object();
        private static PopupNotifyHelper mInstance = null;
        private List<PopupInfo> popupList = new List<PopupInfo>();
        private bool isShow = true;                                                           //是否显示窗口
        private PopupFlowDirection flowDirection = PopupFlowDirection.TopToBottom;          //提示窗口排列方式
        private UIElement container = null;                                            //作为主窗口
        private string PlaceMode = string.Empty;
        #endregion


        #region 构造函数
        private PopupNotifyHelper()
        {
        }
        #endregion


        #region 公共属性
        // 窗口排列方式
        public PopupFlowDirection FlowDirection { get { return flowDirection; } set { flowDirection = value; } }
        //主容器
        public UIElement Container { get { return container; } set { container = value; } }
        //显示或隐藏
        public bool IsShow
        { 
            get { return isShow; }
            set
            {
                // Hiding collapses each popup's child but leaves the popup open. Showing makes the
                // children visible and reopens any closed popups, which raises Opened and can
                // restack them.
                isShow = value;
                popupList.ForEach(s =>
                {
                    if (s.RelatedElement != null && s.RelatedElement.Child != null)
                    {
                        s.RelatedElement.Child.Visibility = value ? Visibility.Visible : Visibility.Collapsed;

                        if (value && !s.RelatedElement.IsOpen)
                            s.RelatedElement.IsOpen = true;

                    }
                });
            }
        }
        #endregion


        #region 公有方法
        // 获取单例
        public static PopupNotifyHelper GetInstance()
        {
            // Double-checked locking. The outer test skips the lock once the instance exists; the
            // inner test stops two threads that both saw null from each creating an instance.
            if (mInstance == null)
            {
                lock (lockObj)
                {
                    if (mInstance == null)
                        mInstance = new PopupNotifyHelper();
                }
            }
            return mInstance;
        }

        // 列表中添加一个提示信息
        public bool AddItem(PopupNotify element)
        {
            if (element == null) return false;

            int index = popupList.FindIndex(s =>
            {
                if (s.RelatedElement == element) return true;
                return false;
            }
            );

            // A popup already in the list is rejected, so one element is never tracked twice.
            if (index >= 0)
            {
                return false;
            }


            if (Container == null)
                Container = element.PlacementTarget;

            if (Container != element.PlacementTarget)
            {
                return false;
            }
            // The first popup fixes the placement mode, stored as text. Later popups with a
            // different Placement are rejected until the list is emptied.
            if(0 == popupList.Count)
                PlaceMode = element.Placement.ToString();            
            if (PlaceMode != element.Placement.ToString())
            {
                return false;
            }

            PopupInfo info = new PopupInfo(element, 100, 32, 3);
            popupList.Add(info);
            // The popup is not shifted when added; positioning happens only when it opens or
            // closes. Adding it to the list before it opens lets ReCalculate find its index then.
            info.StateChanged += ReCalculate;


            // A popup added while the helper is hidden has its child collapsed immediately, so it
            // matches the others.
            if (!isShow && info.RelatedElement.Child != null) info.RelatedElement.Child.Visibility = Visibility.Collapsed;


            return true;
        }

        // 移除列表中某个提示信息
        public void RemoveItem(PopupNotify element)
        {
            if (element == null) return;

            int index = popupList.FindIndex(s =>
            {
                if (s.RelatedElement == element) return true;
                return false;
            }
            );

            if (index >= 0 && index < popupList.Count)
            {
                // Earlier popups are pulled back by this popup's height plus spacing before it is
                // removed. For example, height 32 and space 3 give an offset of -35.
                RePlacePopup(index, -(popupList[index].Height + popupList[index].Space));

                popupList?.Remove(popupList[index]);
            }

        }

        // 清除提示信息
        public void ClearPopupList()
        {
            // Only the list is cleared; the popups keep their current offsets.
            popupList.Clear();

            // 复位容器
            reNew();
        }
        #endregion


        #region 私有方法
        //重新排列提示窗口
        private void ReCalculate(PopupInfo info)
        {

            // Only popups added before this one, at lower indexes, move. For example, with three
            // open popups of height 32 and space 3, opening a fourth shifts the first three by 35
            // each.
            if (info.IsEnable)
            {
                // 显示
                int ReCalculateIndex = popupList.FindIndex(s =>
                {
                    if (s == info) return true;
                    return false;
                }
                );

                RePlacePopup(ReCalculateIndex, info.Height + info.Space);
            }
            else
            {
                // 隐藏
                int ReCalculateIndex = popupList.FindIndex(s =>
                {
                    if (s == info) return true;
                    return false;
                }
                );

                RePlacePopup(ReCalculateIndex, -(info.Height + info.Space));

                // A closed popup leaves the list. Reopening it later will not restack anything
                // unless it goes through AddItem again.
                popupList.Remove(info);

                if (popupList.Count == 0)
                    reNew();
            }



        }

        // 上升
        private void RePlacePopup(int index, double offset)
        {
            // An index of -1 from a failed FindIndex, or any other out-of-range value, leaves
            // every popup where it is.
            if (index < 0 || index >= popupList.Count) return;

            for (int i = 0; i < index; i++)
            {
                popupList[i].ChangePosition(offset);
            }
        }

        // 复位容器
        private void reNew()
        {
            // Resets the state that AddItem locks in from the first popup.
            container = null;
            PlaceMode = string.Empty;
            flowDirection = PopupFlowDirection.TopToBottom;
        }

        // 强制消息弹出置顶
        public void ResetTopState()
        {
            popupList.ForEach(s =>
            {
                if (s.RelatedElement != null && s.RelatedElement.Child != null)
                {
                    // Every popup that has content is passed false through SetTopmostState.
                    s.RelatedElement.SetTopmostState(false);
                }
            });
        }
        #endregion

    }
}
