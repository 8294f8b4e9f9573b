/*
 * Shows and saves the server address and HTTP/HTTPS ports used for login. The window code reads
 * the text boxes and writes them into AppUIState's AddressInfo, stores that in the local DB
 * through the Nemo service, applies it to the service, and then re-initialises the login window. A
 * restore action rebuilds the address from ServerManager's defaults. ServerViewModel supplies the
 * bound values: either a drop-down of configured custom servers or free text fields, depending on
 * ServerManager's settings. Focus handlers on the address box and a button validate the text as a
 * domain and can keep the window open after the next confirm.
 */
using GalaSoft.MvvmLight;
using NemoClient.Locator;
using NemoClient.View.Utils;
using NemoClient.ViewModel;
using VellaLix.Service;
using VellaLix.Utils;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using UICommons.Base;

namespace NemoClient.View
{
    /// <summary>
    /// ServerSetWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ServerSetWindow : Window
    {
        public ServerSetWindow()
        {
            InitializeComponent();
            DataContext = new ServerViewModel();
            // Records the version spec in DataManager before it is checked below. The "private"
            // spec shows no hint text and hides the reset-to-default button.
            DataManager.GetInstance().SoftWareVersion = AppUtils.getVersionSpec();
            if (AppUtils.getVersionSpec().Equals("private"))
            {
                tbServerHint.Text = "";
                btn_reset_default.Visibility = Visibility.Collapsed;
            }
            else
            {
                // Other specs show the business host as the hint for the address box.
                tbServerHint.Text = ServerManager.GetManager().GetBusinessHost();
            }
        }
        /// <summary>
        /// Address text captured when the address box gains focus, and put back when the button
        /// focus check finds the text is not a domain.
        /// </summary>
        string oldServerAddress = string.Empty;
        /// <summary>
        /// Cleared by Button_GotFocus when the address is not a domain. The next confirm then saves
        /// but keeps the window open, and sets the flag back to true.
        /// </summary>
        bool userHasSeeClearlyHit = true;
        // 窗口事件
        private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }
        /*
         * 确定
         */
        private void EnsureBtn_click(object sender, RoutedEventArgs e)
        {
            string inputAddress = tbServerAddress.Text.Trim();
            var businessHost = ServerManager.GetManager().GetBusinessHost();
            if (string.IsNullOrEmpty(AppUIState.getIntance().AddressInfo.mServerAddress))
            {
                AppUIState.getIntance().AddressInfo.mServerAddress = AppUtils.s_IsPub ? businessHost : System.Configuration.ConfigurationManager.AppSettings["DefaultServerUrl"];
            }
            // Port text that is not a valid integer falls back to 80 for HTTP and 443 for HTTPS.
            // For example, "abc" becomes 80, and an empty box behaves the same.
            if (!Int32.TryParse(tbHTTPport.Text, out int http_port))
            {
                http_port = 80;
            }

            if (!Int32.TryParse(tbHTTPsport.Text, out int https_port))
            {
                https_port = 443;
            }

            // The comparison ignores case, so "Host.Example" matches "host.example". A match
            // always displays the business host. Only the two listed hosts keep the typed text as
            // the server address and count as user-assigned.
            if (inputAddress.ToLower().Equals(businessHost.ToLower()))
            {
                //如果输入的地址和businesshost相同做三种类别的判断
                if (inputAddress.ToLower().Equals("testdev.videoconf.example") || inputAddress.ToLower().Equals("dev.videoconf.example"))
                {
                    AppUIState.getIntance().AddressInfo.isUserAssignDomain = true;
                    AppUIState.getIntance().AddressInfo.mServerAddress = inputAddress;

                }
                else
                {
                    AppUIState.getIntance().AddressInfo.isUserAssignDomain = false;
                    AppUIState.getIntance().AddressInfo.mServerAddress = businessHost;
                }

                AppUIState.getIntance().AddressInfo.mDisplayAddress = businessHost;
            }
            else
            {
                // Any other input is used as both server and display address and is marked as
                // user-assigned.
                AppUIState.getIntance().AddressInfo.mServerAddress = inputAddress;
                AppUIState.getIntance().AddressInfo.mDisplayAddress = inputAddress;
                AppUIState.getIntance().AddressInfo.isUserAssignDomain = true;
            }

            //自定义服务器
            AppUIState.getIntance().AddressInfo.mHttpPort = http_port;
            AppUIState.getIntance().AddressInfo.mHttpsPort = https_port;
            //更新本地DB的服务器端口信息...............
            NemoServiceFactory.getNemoService()?.dbUpdateServerAddress(AppUIState.getIntance().AddressInfo);

            NemoServiceFactory.getNemoService()?.setServerAddress(AppUIState.getIntance().AddressInfo);
            AppUIState.getIntance().LoginWindow.InitLoginWindow();
            //如果没有点过小眼睛，不关闭窗口
            if (!userHasSeeClearlyHit)
            {
                userHasSeeClearlyHit = true;
                return;
            }
            this.Close();
        }
        /// <summary>
        /// Resets the address to ServerManager's business host and default ports, and marks it as
        /// not user-assigned. It carries over hadReplaceDomain from the current address.
        /// </summary>
        private void RestoreBtn_Click(object sender, RoutedEventArgs e)
        {
            {
                var addressInfoDefault = new VellaLix.Service.Types.DBAddressInfo();
                string businessHost = ServerManager.GetManager().GetBusinessHost();
                addressInfoDefault.mHttpPort = ServerManager.GetManager().GetHttpPort();
                addressInfoDefault.mHttpsPort = ServerManager.GetManager().GetHttpsPort();
                addressInfoDefault.mDisplayAddress = businessHost;
                addressInfoDefault.isUserAssignDomain = false;
                addressInfoDefault.hadReplaceDomain = AppUIState.getIntance().AddressInfo.hadReplaceDomain;

                // These hosts, or a custom app on a custom server other than the zone host, keep
                // the business host as server address; otherwise the business host is applied
                // first, so the zone domain for the current login user name is asked of it and its
                // reply lands in the new address.
                if (businessHost.Equals("dev.videoconf.example")
                    || businessHost.Equals("testdev.videoconf.example")
                    //客户端使用服务器地址显示，企业版 使用异或平台地址显示
                    || ((ServerManager.IsCustomApp()) && ServerManager.GetManager().IsCustomServer && businessHost != "zone.videoconf.example")
                    )
                {
                    addressInfoDefault.mServerAddress = businessHost;
                }
                else
                {
                    addressInfoDefault.mServerAddress = businessHost;
                    AppUIState.getIntance().AddressInfo = addressInfoDefault;
                    NemoServiceFactory.getNemoService()?.setServerAddress(addressInfoDefault);
                    AppUIState.getIntance().GetRestZoneDomain(ViewModelLocator.Instance.LoginVM.UserName,false);
                }

                // Reached on both branches, so AddressInfo ends up as the default object in either
                // case. The text boxes are then refilled from it so they show what was saved.
                AppUIState.getIntance().AddressInfo = addressInfoDefault;
                tbServerAddress.Text = addressInfoDefault.mDisplayAddress;
                tbHTTPport.Text = addressInfoDefault.mHttpPort.ToString();
                tbHTTPsport.Text = addressInfoDefault.mHttpsPort.ToString();

                //更新本地DB的服务器端口信息...............
                NemoServiceFactory.getNemoService()?.dbUpdateServerAddress(AppUIState.getIntance().AddressInfo);

                // As in the confirm handler, the DB is updated first and the service is given the
                // address second.
                NemoServiceFactory.getNemoService()?.setServerAddress(AppUIState.getIntance().AddressInfo);
            }



        }
        /*
		 * 取消
		 */
        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        /*
		 * 关闭
		 */
        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /*边框触发高亮事件*/
        private void bg_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Only Border senders are recoloured. The colour comes from the shared resource key,
            // and other senders are ignored.
            Border border = sender as Border;
            if (border != null)
                border.BorderBrush = Res.GetBrushColor("DefaultBorderOverColor");
        }
        /*离开地址输入框边框恢复*/
        private void bd_server_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Border border = sender as Border;
            if (border != null)
                border.BorderBrush = Res.GetBrushColor("defaultBorderBrush");
        }
        private void tbServerAddress_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        private void tbServerAddress_GotFocus(object sender, RoutedEventArgs e)
        {
            // Records the text as it was before editing, so an invalid edit can be rolled back.
            oldServerAddress = tbServerAddress.Text;   //获取聚焦事件，并记录焦点在textbox上的文本
        }

        private void Button_GotFocus(object sender, RoutedEventArgs e)
        {
            // When the address text is not a domain, this shows the validation hint, restores the
            // text recorded on focus, and flags the next confirm to keep the window open. A valid
            // domain clears that flag.
            if (!UICommons.Base.Utils.IsDomain(tbServerAddress.Text))
            {
                tbServerValidate.Visibility = Visibility.Visible;
                tbServerAddress.Text = oldServerAddress;
                userHasSeeClearlyHit = false;
            }
            else
            {
                userHasSeeClearlyHit = true;
            }
        }

        private void Button_LostFocus(object sender, RoutedEventArgs e)
        {
            // Hides the validation hint again once the button loses focus.
            tbServerValidate.Visibility = Visibility.Hidden;
        }
    }
    /// <summary>
    /// 服务器设置页面数据
    /// </summary>
    public class ServerViewModel : ViewModelBase
    {

        /// <summary>
        /// Backing fields for the bound properties. Setting them through the properties raises
        /// change notifications, while direct writes in the constructor do not.
        /// </summary>
        private string serverName;
        private string serverHost;
        private string serverHttpPort;
        private string serverHttpsPort;

        private CustomServer selectedCustomServer = null;
        private string serversDisplayPath;
        private ObservableCollection<CustomServer> availableServers;

        private System.Windows.Visibility editableHostVisibility;

        private System.Windows.Visibility selectHostVisibility;

        private bool isServerPortReadOnly;


        /// <summary>
        /// With custom servers enabled and more than one configured, the host is chosen from a
        /// drop-down and port editing follows ServerManager. Otherwise the host and ports are free
        /// text filled from the current AddressInfo, and the ports are editable.
        /// </summary>
        public ServerViewModel()
        {
            serversDisplayPath = "Name";
            availableServers = new ObservableCollection<CustomServer>();
            editableHostVisibility = System.Windows.Visibility.Collapsed;
            selectHostVisibility = System.Windows.Visibility.Visible;
            if (ServerManager.GetManager().IsCustomServer && ServerManager.GetManager().CustomServers.Count > 1)
            {
                EditableHostVisibility = System.Windows.Visibility.Collapsed;
                SelectHostVisibility = System.Windows.Visibility.Visible;
                // This local collection shadows the field. It is filled from ServerManager and
                // then assigned through AvailableServers, so the bound list is notified.
                ObservableCollection<CustomServer> availableServers = new ObservableCollection<CustomServer>();
                foreach (var server in ServerManager.GetManager().CustomServers)
                {
                    availableServers.Add(server);
                }
                // Names the CustomServer property the list displays: "Name" when ServerManager
                // shows custom server names, otherwise "Host".
                ServersDisplayPath = ServerManager.GetManager().IsShowCustomServerName ? "Name" : "Host";
                AvailableServers = availableServers;

                foreach (var item in AvailableServers)
                {
                    // The match against the current server address is exact and case-sensitive,
                    // and the first matching entry wins.
                    if (item.Host == AppUIState.getIntance().AddressInfo?.mServerAddress)
                    {
                        SelectedCustomServer = item;
                        ServerHost = item.Host;
                        ServerHttpPort = item.HttpPort.ToString();
                        ServerHttpsPort = item.HttpsPort.ToString();
                        ServerName = item.Name;
                        break;
                    }
                }
                if (SelectedCustomServer == null)
                {
                    // Runs when no entry matches. The count check above guarantees at least two
                    // entries, so index 0 exists, and the setter fills host, name and ports from
                    // it.
                    SelectedCustomServer = AvailableServers[0];
                }
                IsServerPortReadOnly = !ServerManager.GetManager().ServerPortEditable;
            }
            else
            {
                EditableHostVisibility = System.Windows.Visibility.Visible;
                SelectHostVisibility = System.Windows.Visibility.Collapsed;
                // If AddressInfo is null, these fields become null rather than throwing.
                ServerHost = AppUIState.getIntance().AddressInfo?.mDisplayAddress;
                ServerHttpPort = AppUIState.getIntance().AddressInfo?.mHttpPort.ToString();
                ServerHttpsPort = AppUIState.getIntance().AddressInfo?.mHttpsPort.ToString();
                IsServerPortReadOnly = false;
            }
        }

        public string ServerName
        {
            get
            {
                return serverName;
            }
            set
            {
                serverName = value;
                RaisePropertyChanged("ServerName");
            }
        }

        // 只有tb_server_address改变的时候才更新UI，其它会引起UI重新刷新的问题
        public string ServerHost
        {
            get
            {
                return serverHost;
            }
            set
            {
                serverHost = value;
                RaisePropertyChanged("ServerHost");
            }
        }

        public string ServerHttpPort
        {
            get
            {
                return serverHttpPort;
            }
            set
            {
                serverHttpPort = value;
                RaisePropertyChanged("ServerHttpPort");
            }
        }
        public string ServerHttpsPort
        {
            get
            {
                return serverHttpsPort;
            }
            set
            {
                serverHttpsPort = value;
                RaisePropertyChanged("ServerHttpsPort");
            }
        }

        /// <summary>
        /// 选择的服务器数据，用于下拉列表框
        /// </summary>
        public CustomServer SelectedCustomServer
        {
            get
            {
                return selectedCustomServer;
            }
            set
            {
                // A null selection is ignored, so the previous server and its fields stay in
                // place. A non-null one copies its host, name and ports into the text properties
                // before announcing the selection change.
                if (value != null)
                {
                    selectedCustomServer = value;
                    ServerHost = value.Host;
                    ServerName = value.Name;
                    ServerHttpPort = value.HttpPort.ToString();
                    ServerHttpsPort = value.HttpsPort.ToString();
                    RaisePropertyChanged("SelectedCustomServer");
                }
            }
        }
        /// <summary>
        /// 服务器列表显示Host还是Name
        /// </summary>
        public string ServersDisplayPath
        {
            get
            {
                return serversDisplayPath;
            }
            set
            {
                serversDisplayPath = value;
                RaisePropertyChanged("ServersDisplayPath");
            }
        }
        /// <summary>
        /// 服务器列表数据
        /// </summary>
        public ObservableCollection<CustomServer> AvailableServers
        {
            get
            {
                return availableServers;
            }
            set
            {
                availableServers = value;
                RaisePropertyChanged("AvailableServers");
            }
        }
        /// <summary>
        /// 可编辑的host框可见性：默认可见
        /// </summary>
        public System.Windows.Visibility EditableHostVisibility
        {
            get
            {
                return editableHostVisibility;
            }
            set
            {
                editableHostVisibility = value;
                RaisePropertyChanged("EditableHostVisibility");
            }
        }
        /// <summary>
        /// 可选的host框的可见性：默认不可见
        /// </summary>
        public System.Windows.Visibility SelectHostVisibility
        {
            get
            {
                return selectHostVisibility;
            }
            set
            {
                selectHostVisibility = value;
                RaisePropertyChanged("SelectHostVisibility");
            }
        }

        /// <summary>
        /// Inverse of ServerManager's ServerPortEditable in drop-down mode; in free-text mode it is
        /// always false.
        /// </summary>
        public bool IsServerPortReadOnly
        {
            get
            {
                return isServerPortReadOnly;
            }
            set
            {
                isServerPortReadOnly = value;
                RaisePropertyChanged("IsServerPortReadOnly");
            }
        }
    }
}
