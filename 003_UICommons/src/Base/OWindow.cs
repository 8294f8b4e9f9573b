using System.Windows;

namespace UICommons.Base
{
    /// <summary>
    /// Base window of the client's main windows.
    /// </summary>
    public class OWindow : Window
    {
    }
}
