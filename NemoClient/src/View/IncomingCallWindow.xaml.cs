using log4net;
using NemoClient.ViewModel;
using System.Windows;
using System.Windows.Input;

namespace NemoClient.View
{
    /// <summary>
    /// Incoming-call notice. It shows the caller that DataManager holds and answers or rejects the
    /// call through DataManager; either way AppUIState closes the window.
    /// </summary>
    public partial class IncomingCallWindow : Window
    {
        private static ILog log = LogManager.GetLogger(typeof(IncomingCallWindow).Name);

        public IncomingCallWindow()
        {
            InitializeComponent();
            DataContext = DataManager.GetInstance();
        }

        private void Answer_Click(object sender, RoutedEventArgs e)
        {
            log.Info("incoming call answered");
            DataManager.GetInstance().AnswerIncomingCall.Execute(null);
            AppUIState.getIntance().CloseIncomingCallWindow();
        }

        private void Reject_Click(object sender, RoutedEventArgs e)
        {
            log.Info("incoming call rejected");
            DataManager.GetInstance().DropIncomingCallExecute();
            AppUIState.getIntance().CloseIncomingCallWindow();
        }

        private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }
    }
}
