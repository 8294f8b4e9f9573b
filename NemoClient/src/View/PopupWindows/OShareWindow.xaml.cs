/*
 * Base window for share popups. On load it requests share conference data for the user's cloud
 * meeting number. Its Close restores the main window shadow to 1 before closing and logs any
 * exception instead of throwing.
 */
using log4net;
using NemoClient.View.Utils;
using NemoClient.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;
using VellaLix.Service;

namespace NemoClient.View.PopupWindows
{
    public class OShareWindow : Window
    {

        public WebBrowserLaunchNativeConfPage.PromptPopupNotify Prompt;
        private static ILog log = LogManager.GetLogger(typeof(OShareWindow).Name);
      
        private void CloseRestore()
        {
            AppUIState.getIntance().SetMainWindowShadow(1d);
        }

        public OShareWindow()
        {
            Loaded += OShareWindow_Loaded;
        }

        private void OShareWindow_Loaded(object sender, RoutedEventArgs e)
        {
            NemoServiceFactory.getNemoService()?.restGetShareConference(DataManager.GetInstance().MyCloudMeetingNumber);
        }

        /// <summary>
        /// 分享窗口关闭时调用
        /// </summary>
        public virtual new void Close()
        {
            // Because Close hides Window.Close rather than overriding it, a call through a Window
            // reference skips the shadow restore.
            try
            {
                CloseRestore();
                base.Close();
            }
            catch (Exception e)
            {
                log.Error($"Close window: {Name} type: {GetType()}, e: {e}");
            }
        }
    }
}
