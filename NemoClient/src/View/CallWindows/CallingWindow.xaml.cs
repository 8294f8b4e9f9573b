/*
 * Code-behind for the calling window; the constructor only loads the XAML-defined layout through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace NemoClient.View.CallWindows
{
    /// <summary>
    /// CallingWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CallingWindow : Window
    {
        public CallingWindow()
        {
            InitializeComponent();
        }
    }
}
