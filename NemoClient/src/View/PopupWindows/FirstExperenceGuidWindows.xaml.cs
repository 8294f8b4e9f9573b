/*
 * Offers a first trial call. Clicking the use button sets the shared dial state for a plain
 * audio-video call to a fixed number, joins the meeting with the GB2312 URL-encoded form of that
 * number, and closes the popup. On load it marks the user as logged in and reports the first
 * experience for the current user id. The window can be dragged by its grid.
 */
using Newtonsoft.Json;
using VellaLix.Module.RestAPI;
using VellaLix.Service;
using NemoClient.ViewModel;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace NemoClient.View.PopupWindows
{
    /// <summary>
    /// FirstExperenceGuidWindows.xaml 的交互逻辑
    /// </summary>
    public partial class FirstExperenceGuidWindows :OShareWindow
    {
      

        public FirstExperenceGuidWindows()
        {
            InitializeComponent();
        }
        private void BtnMainClose_Click(object sender, RoutedEventArgs e)
        {
          
            Close();
        }

        private void btn_UseIt_Click(object sender, RoutedEventArgs e)
        {
            string phoneNumber = "188188";
            // The dial state is set before JoinMeeting is called; DataManager keeps the raw number
            // while JoinMeeting gets the encoded one.
            string encode = SetDefaultCallValue(phoneNumber);
            DataManager.GetInstance().JoinMeeting(encode);
            Close();
        }

     

        private void Grid_MouseMove(object sender, MouseEventArgs e)
        {
            // DragMove only works while the left mouse button is down, so mouse moves without it
            // are ignored.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        private void OShareWindow_Loaded(object sender, RoutedEventArgs e)
        {
            AppUIState.getIntance().IsUserLogined = true;
            NemoServiceFactory.getNemoService()?.AddUserFirstExperience(AppUIState.getIntance().UserProfile.userId);

        }


        /// <summary>
        /// 设置主界面呼叫号码
        /// </summary>
        /// <param name="callNumber"></param>
        private string SetDefaultCallValue(string callNumber)
        {
            // Digits pass through URL encoding unchanged, so "188188" encodes to "188188"; any
            // other character would become %XX bytes of its GB2312 form.
            string encode = System.Web.HttpUtility.UrlEncode(callNumber, Encoding.GetEncoding("GB2312"));
            DataManager.GetInstance().callNumber = callNumber;
            AppUIState.getIntance().CallType = UIDialType.AudioVideo;
            AppUIState.getIntance().IsScheduledMeeetingControl = false;
            AppUIState.getIntance().CallSessionMode = UICallSessionMode.CallOnly;
            AppUIState.getIntance().mAnonymousCall = false;
            return encode;
        }
    }

 
}
