using System;
using Microsoft.Win32;

namespace NemoClient.Util
{
    /// <summary>
    /// Reads the proxy the user set in the system's internet settings.
    /// </summary>
    public class SystemProxy : IDisposable
    {
        private const string SettingsKey = @"Software\Microsoft\Windows\CurrentVersion\Internet Settings";

        private RegistryKey mKey;

        public class ProxyInfo
        {
            public string Host { get; set; }
            public int Port { get; set; }
        }

        public SystemProxy()
        {
            mKey = Registry.CurrentUser.OpenSubKey(SettingsKey, false);
        }

        public bool IsProxyEnabled
        {
            get
            {
                object value = mKey?.GetValue("ProxyEnable");
                return value is int && (int)value != 0;
            }
        }

        /// <summary>
        /// The proxy's host and port; null when none is set. From a per-protocol setting such as
        /// "http=h:80;https=h:443" the http entry is taken, else the first.
        /// </summary>
        public ProxyInfo GetProxyInfo()
        {
            string server = mKey?.GetValue("ProxyServer") as string;
            if (string.IsNullOrEmpty(server))
            {
                return null;
            }
            string entry = server.Split(';')[0];
            foreach (string part in server.Split(';'))
            {
                if (part.StartsWith("http=", StringComparison.OrdinalIgnoreCase))
                {
                    entry = part;
                    break;
                }
            }
            entry = entry.Substring(entry.IndexOf('=') + 1);
            int colon = entry.LastIndexOf(':');
            int port = 0;
            if (colon < 0 || !int.TryParse(entry.Substring(colon + 1), out port))
            {
                return new ProxyInfo { Host = entry, Port = 80 };
            }
            return new ProxyInfo { Host = entry.Substring(0, colon), Port = port };
        }

        public void Dispose()
        {
            mKey?.Dispose();
            mKey = null;
        }
    }
}
