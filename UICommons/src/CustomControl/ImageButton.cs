using System.Windows.Controls;

namespace UICommons.CustomControl
{
    /// <summary>
    /// Button that shows an image.
    /// </summary>
    public class ImageButton : Button
    {
    }
}
