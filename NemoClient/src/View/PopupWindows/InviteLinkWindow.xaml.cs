/*
 * Copies the invite link shown in the window to the clipboard and reports success through the
 * inherited Prompt delegate if one is set. On failure it logs the error and shows a popup
 * notification over the main control window.
 */
using log4net;
using System;
using System.Windows;
using System.Windows.Controls;
using NemoClient.View.Utils;
using NemoClient.ViewModel;


namespace NemoClient.View.PopupWindows
{
    /// <summary>
    /// Interaction logic for InviteLinkWindow.xaml
    /// </summary>
    public partial class InviteLinkWindow : OShareWindow
    {

        private static ILog log = LogManager.GetLogger(typeof(InviteLinkWindow).Name);

        public InviteLinkWindow()
        {
            InitializeComponent();
            this.DataContext = DataManager.GetInstance().SharedConfInfo;
        }
        private void copyLink_Click(object sender, RoutedEventArgs e)
        {

            try
            {
                // Clipboard calls can throw when another process holds the clipboard, which the
                // catch below handles.
                Clipboard.Clear();
                Clipboard.SetData(DataFormats.Text, link.Text);
             
                string sucMsg = (string)Application.Current.TryFindResource("InviteLinkCopySuceess");
                this.Prompt?.Invoke(sucMsg);
            }
            catch (Exception ex)
            {
                log.Error("clip url to board failed ex:" + ex.Message);
                //提示用户邀请链接已经丢失，但仍要返回上一级菜单
                PopupNotify pn = new PopupNotify();
                pn.SetParameter(Application.Current.FindResource("Copy2ClipboardFail") as string,
                    AppUIState.getIntance().MainControlWindow, 180, 6000, null, 14, 0.9, false);
            }
            finally 
            {
                // Runs whether the copy succeeded or failed, so the window always closes through
                // the shadow-restoring Close.
                Close();
            }
            
        }

        private void BtnMainClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }


    }

}
