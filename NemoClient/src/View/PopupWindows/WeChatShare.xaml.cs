/*
 * Share popup bound to the DataManager singleton; the code here only sets up bindings and closes
 * the window when its close button is clicked.
 */
using GalaSoft.MvvmLight.Messaging;
using NemoClient.ViewModel;
using System.Windows;

namespace NemoClient.View.PopupWindows
{
    /// <summary>
    /// WeChatShare.xaml 的交互逻辑
    /// </summary>
    public partial class WeChatShare : OShareWindow
    {
        public WeChatShare()
        {
            InitializeComponent();
            this.DataContext = DataManager.GetInstance();
        }

        private void BtnMainClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
