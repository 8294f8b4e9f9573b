using NemoClient.View.Utils;

namespace NemoClient.Controls
{
    /// <summary>
    /// The notice that follows a diagnostic upload: it shows the upload's progress and stays open
    /// until the upload finishes. Once closed it is not reused.
    /// </summary>
    public class PopupUpload : PopupNotify
    {
        private const int FinishedTimeout = 2000;
        private string mContent = null;

        public PopupUpload()
        {
            Closed += (s, e) => IsClosed = true;
        }

        public bool IsClosed { get; private set; }

        /// <summary>
        /// Shows the percentage sent so far after the notice's text, and keeps the notice open
        /// while the upload runs.
        /// </summary>
        public void setProgress(int progress)
        {
            if (mText != null)
            {
                mContent = mContent ?? mText.Text;
                mText.Text = string.Format("{0} {1}%", mContent, progress);
            }
            UpdateTimeout(-1);
        }

        /// <summary>
        /// Shows 100% and closes the notice shortly after.
        /// </summary>
        public void setFinished()
        {
            setProgress(100);
            UpdateTimeout(FinishedTimeout);
        }
    }
}
