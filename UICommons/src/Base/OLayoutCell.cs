using System;
using System.Windows;
using System.Windows.Controls;
using log4net;

namespace UICommons.Base
{
    /// <summary>
    /// One cell of the video layout grid: a border that holds the rendered element of one
    /// participant and sits at a row and column of the layout grid.
    /// </summary>
    public abstract class OLayoutCell : Border
    {
        private ILog log = LogManager.GetLogger(typeof(OLayoutCell).Name);

        public virtual void UpdateCellPosition(int row, int column, int rSpan, int cSpan)
        {
            Grid.SetRow(this, row);
            Grid.SetColumn(this, column);
            Grid.SetRowSpan(this, rSpan);
            Grid.SetColumnSpan(this, cSpan);
        }

        /// <summary>
        /// Brings the cell's pop-up windows back over the cell after it moved.
        /// </summary>
        public abstract void ValidatePopWinPostion();

        /// <summary>
        /// Shows one entry of the layout result; the subclass knows its type.
        /// </summary>
        public abstract void UpdateLayoutCell(Object layoutInfo,
            bool hidePopWin = false, bool delayPopWin = false, bool isPIP = false, bool displayNameLeftTop = false);

        /// <summary>
        /// Puts element into the cell. An element can have one parent only, so it is first taken
        /// out of the cell or panel that still holds it. A null element empties the cell and logs
        /// nullLog. The other values are for the subclasses that draw name, mute state and
        /// watermark.
        /// </summary>
        protected virtual void UpdateFrameworkElement(FrameworkElement element, string displayname, string nullLog,
            bool isAudioMute, bool isAS = false, bool localView = false,
            bool delayPopWin = false, bool hidePopWin = false, bool isPIP = false, bool displayNameLeftTop = false, string watermarkText = "")
        {
            if (element == null)
            {
                log.Warn(nullLog);
                this.Child = null;
                return;
            }
            if (this.Child == element)
            {
                return;
            }
            DependencyObject parent = element.Parent;
            if (parent is Decorator)
            {
                ((Decorator)parent).Child = null;
            }
            else if (parent is Panel)
            {
                ((Panel)parent).Children.Remove(element);
            }
            else if (parent is ContentControl)
            {
                ((ContentControl)parent).Content = null;
            }
            this.Child = element;
        }

        /// <summary>
        /// Releases the element the cell shows.
        /// </summary>
        public virtual void Dispose()
        {
            this.Child = null;
        }
    }
}
