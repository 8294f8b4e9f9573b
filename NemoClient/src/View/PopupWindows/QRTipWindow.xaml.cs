/*
 * Places a small tip popup next to a screen point. When its button is clicked, it records in the
 * stored customer configuration that the tip has been shown, then closes.
 */
using System.Windows;
using VellaLix.Service.Types;
using VellaLix.Service;
using VellaLix.Utils.Common;
using NemoClient.View.Utils;

namespace NemoClient.View.PopupWindows
{
    /// <summary>
    /// QRTipWindow.xaml 的交互逻辑
    /// </summary>
    public partial class QRTipWindow : Window
    {
        public QRTipWindow(Point p)
        {
            InitializeComponent();
            this.SetWindowLocation(p);
        }

        public void SetWindowLocation(Point p)
        {
            var hAdjust = 10;
            var vAdjust = 12.5;
            // The point is divided by the value from AppUtils.GetSystemScale() before the fixed
            // offsets are added; for X = 500 and scale 1.25, Left = 400 + 25 − 10 = 415.
            this.Left = p.X / AppUtils.GetSystemScale() + 25 - hAdjust;
            this.Top = p.Y / AppUtils.GetSystemScale() - 80 + vAdjust;
        }

        public void Button_Click(object sender, RoutedEventArgs e)
        {
            DBCustomerInfo customerInfo = (JsonUtil.toObject(NemoServiceFactory.getNemoService()?.dbGetCustomerConfig(), typeof(DBCustomerInfo)) as DBCustomerInfo);
            // If no config comes back as a DBCustomerInfo, a new default object is saved instead,
            // so the shown flag is still stored.
            if (customerInfo == null)
                customerInfo = new DBCustomerInfo();
            customerInfo.haveShowQR = true;
            NemoServiceFactory.getNemoService()?.dbUpdateCustomerConfig(customerInfo);
            Close();
        }
    }
}
