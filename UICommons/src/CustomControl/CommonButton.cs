using System.Windows.Controls;

namespace UICommons.CustomControl
{
    /// <summary>
    /// Button of the call toolbar and the call windows.
    /// </summary>
    public class CommonButton : Button
    {
    }
}
