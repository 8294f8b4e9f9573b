using NemoClient.ViewModel;
using System.Windows;

namespace NemoClient.View
{
    /// <summary>
    /// Statistics of the running call, one table for each set the statistics view model holds;
    /// an empty set is not shown.
    /// </summary>
    public partial class CallStatisticWindow : Window
    {
        public CallStatisticWindow()
        {
            InitializeComponent();
            DataContext = new CallStatisticViewModel();
        }
    }
}
