/*
 * A draggable window that shows the network test results held by the shared NetTestData instance,
 * sized to the number of results.
 */
using NemoClient.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace NemoClient.View
{
    /// <summary>
    /// NetTestDetailWindow.xaml 的交互逻辑
    /// </summary>
    public partial class NetTestDetailWindow : Window
    {
        public NetTestDetailWindow()
        {
            InitializeComponent();
            DataContext = NetTestData.GetInstance();
            // Grows by 32 per result above a base of 250. For example, 3 results give a height of
            // 346. The height is computed once, so results added later do not resize the window.
            this.Height = 250 + NetTestData.GetInstance().NetTestResultCount * 32;
        }

       
        #region 窗口事件
        private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }
        /*
		 * 关闭窗口
		 */
        private void Window_Closed(object sender, EventArgs e)
        {
            Close();
        }

        /* 关闭窗口
         * 主窗口 标题栏的关闭按钮逻辑
         */
        private void BtnMainClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        #endregion
    }
}
