/*
 * Static helpers that scan the layoutInfos elements of a WinXYSDK layout result. They answer
 * whether a content-stream element exists and which one it is, whether any element is in the
 * ILLEGAL layout state, and whether any element has a nonzero feccOri. A null layout result gives
 * false or null, and each loop stops at the first match. layoutInfos itself is iterated without a
 * null check.
 */
using WinXYSDK;

namespace NemoClient
{
    /// <summary>
    /// Nemo.LayoutStreamInfo组网数据判断内容
    /// </summary>
    public class LayoutResultHelper
    {
        /// <summary>
        /// 判断是否存在内容流
        /// </summary>
        /// <returns></returns>
        public static bool IsContentExist(UILayoutResultManaged mStreamInfo)
        {
            bool isContent = false;
            if (mStreamInfo != null)
            {
                // Gives the same answer as GetContentElement(mStreamInfo) != null.
                foreach (UILayoutResultElementManaged item in mStreamInfo.layoutInfos)
                {
                    if (item.sessionType == AVSessionTypeManaged.content)
                    {
                        isContent = true;
                        break;
                    }
                }
            }
            return isContent;
        }

        /// <summary>
        /// 获取内容流布局元素
        /// </summary>
        /// <returns></returns>
        public static UILayoutResultElementManaged GetContentElement(UILayoutResultManaged mStreamInfo)
        {
            // Returns the first content element in list order; any later content elements are
            // never returned.
            if (mStreamInfo != null)
            {
                foreach (UILayoutResultElementManaged item in mStreamInfo.layoutInfos)
                {
                    if (item.sessionType == AVSessionTypeManaged.content)
                    {
                        return item;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 判断是否存在无解码条目
        /// </summary>
        /// <returns></returns>
        public static bool IsNoDecoderElementExist(UILayoutResultManaged mStreamInfo)
        {
            bool isNoDecoderElement = false;
            if (mStreamInfo != null)
            {
                foreach (UILayoutResultElementManaged item in mStreamInfo.layoutInfos)
                {
                    // A single element in the ILLEGAL state is enough to return true.
                    if (item.layoutState == LayoutVideoStateManaged.ILLEGAL)
                    {
                        isNoDecoderElement = true;
                        break;
                    }
                }
            }
            return isNoDecoderElement;
        }

        /// <summary>
        /// 判断是否含有云台控制条目
        /// </summary>
        /// <returns></returns>
        public static bool IsFeccEnable(UILayoutResultManaged mStreamInfo)
        {
            bool isFeccEnable = false;
            if (mStreamInfo != null)
            {
                foreach (UILayoutResultElementManaged item in mStreamInfo.layoutInfos)
                {
                    // Any nonzero feccOri value counts, whatever its sign or size.
                    if (item.feccOri != 0)
                    {
                        isFeccEnable = true;
                        break;
                    }
                }
            }
            return isFeccEnable;
        }

        /// <summary>
        /// 判断布局条目是否为内容流元素
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static bool IsContent(UILayoutResultElementManaged element)
        {
            // A null element counts as not content rather than throwing.
            if (element != null)
            {
                return element.sessionType == AVSessionTypeManaged.content;
            }
            else
                return false;
        }
    }
}
