using System.Windows.Controls.Primitives;

namespace UICommons.CustomControl
{
    /// <summary>
    /// Toggle button of the call toolbar.
    /// </summary>
    public class CommonToggle : ToggleButton
    {
    }
}
