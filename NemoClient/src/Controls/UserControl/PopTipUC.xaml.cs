namespace NemoClient.Controls.UserControl
{
    /// <summary>
    /// Tip shown beside the microphone test while it runs.
    /// </summary>
    public partial class PopTipUC : System.Windows.Controls.UserControl
    {
        public PopTipUC()
        {
            InitializeComponent();
        }
    }
}
