/*
 * Holds the bindable state of the relogin prompt: title, message, the two button texts and the
 * left button's visibility. Each setter stores the value and then raises PropertyChanged, even
 * when the value is unchanged, so any binding refreshes. ReLoginWindow fills these properties from
 * resource strings in its constructor.
 */
using System.Windows;
using GalaSoft.MvvmLight;

namespace NemoClient.View.PopupWindows
{
    public class ReloginViewModel : ViewModelBase
    {
        public string HintTitle
        {
            get { return hintTitle; }
            set
            {
                hintTitle = value;
                // The name passed must match the property name exactly, or bound controls will not
                // update.
                RaisePropertyChanged("HintTitle");
            }
        }

        public string Message
        {
            get { return message; }
            set
            {
                message = value;
                RaisePropertyChanged("Message");
            }
        }


        /// <summary>
        /// Until it is set, this holds the enum default, Visibility.Visible.
        /// </summary>
        private Visibility leftBtnVisible;
        public Visibility LeftBtnVisible
        {
            get { return leftBtnVisible; }
            set
            {
                leftBtnVisible = value;
                RaisePropertyChanged("LeftBtnVisible");
            }
        }

        private string leftBtnText;
        public string LeftBtnText
        {
            get { return leftBtnText; }
            set
            {
                leftBtnText = value;
                RaisePropertyChanged("LeftBtnText");
            }
        }

        private string rightBtnText;
        public string RightBtnText
        {
            get { return rightBtnText; }
            set
            {
                rightBtnText = value;
                RaisePropertyChanged("RightBtnText");
            }
        }

        private string hintTitle;
        private string message;
    }
}
