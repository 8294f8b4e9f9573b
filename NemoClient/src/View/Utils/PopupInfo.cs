/*
 * Wraps one PopupNotify with the geometry a stacking helper needs. It turns the popup's Opened and
 * Closed events into a single StateChanged notification, raised only when the open state really
 * changes. Height comes from the popup's child when that child is a FrameworkElement, otherwise
 * from the constructor argument. ChangePosition moves the popup by adjusting its vertical offset.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace NemoClient.View.Utils
{
    internal class PopupInfo
    {
        #region 私有变量
        private UIElement parentWin = null;                      //父窗口(非坐标空间)
        private bool isEnable = false;                                       //是否显示
        private string code = string.Empty;                          //唯一标示
        private PopupNotify relatedElement = null;                   //所绑定的 PopupNotify.
        private double width = 0;                                          //popup 宽
        private double height = 0;                                         //popup 高
        private int space = 3;                                              //popup 间距
        #endregion

        #region 构造函数
        public PopupInfo(PopupNotify element, double theWidth = 100, int theHeight = 32, int theSpace = 3)
        {
            // With a null element the object keeps its defaults, has no related popup and never
            // raises StateChanged.
            if (element == null) return;
            
            RelatedElement = element;

            code = element.GetHashCode().ToString();
            ParentWin = element.PlacementTarget;
            Height = element.Child is FrameworkElement ? ((FrameworkElement)element.Child).Height : theHeight;
            Width = theWidth;
            Space = theSpace;

            // Both events go to CheckState, which compares against the cached flag. A duplicate
            // Opened or Closed therefore raises nothing.
            RelatedElement.Closed += CheckState;
            RelatedElement.Opened += CheckState;
        }
        #endregion


        #region 公共属性
        // 父窗口(非坐标空间)
        public UIElement ParentWin { get { return parentWin; } set { parentWin = value; } }
        // 是否显示
        public bool IsEnable { get { return isEnable; } }
        // 唯一标示
        public string Code { get { return code; } set { code = value; } }
        // 所绑定的 PopupNotify.
        public PopupNotify RelatedElement { get { return relatedElement; } set { relatedElement = value; } }
        // popup 宽
        public double Width { get { return width; } set { width = value; } }     
        // popup 高
        public double Height { get { return height; } set { height = value; } }      
        // popup 间距
        public int Space { get { return space; } set { space = value; } }           
        
        #endregion

        #region 公有事件
        public event StateChangedHandler StateChanged;
        #endregion


        #region 公有方法
        //改变位置
        public void ChangePosition(double offset)
        {
            // The move is relative: the offset is added to the current VerticalOffset. Callers
            // pass a positive amount to push the popup and the matching negative amount to pull it
            // back.
            relatedElement.VerticalOffset += offset;
        }
        #endregion

        #region 私有方法

        /// <summary>
        /// isEnable starts false, so the first open raises StateChanged, while a close before any
        /// open does not.
        /// </summary>
        private void CheckState(object sender, EventArgs e)
        {
            if(isEnable != RelatedElement.IsOpen)
            {
                isEnable = RelatedElement.IsOpen;

                if (StateChanged != null)
                    StateChanged(this);
            }                
        }
        #endregion


    }

}
