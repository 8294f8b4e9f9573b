using System.Windows.Controls;

namespace UICommons.CustomControl
{
    /// <summary>
    /// Loading indicator.
    /// </summary>
    public class LoadingUC : UserControl
    {
    }
}
