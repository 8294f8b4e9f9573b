using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Media.Imaging;
using log4net;
using NemoClient.Common;

namespace NemoClient.View.Utils
{
    /// <summary>
    /// Pictures fetched by url (profile pictures, enterprise logos), kept in the portrait folder
    /// under a name made from the url. A picture already there is returned at once; otherwise it
    /// is downloaded, and the callback gets the url and the local file when it is done (on a
    /// worker thread).
    /// </summary>
    public class PortraitMgr
    {
        private static ILog log = LogManager.GetLogger(typeof(PortraitMgr).Name);
        private static readonly PortraitMgr mInstance = new PortraitMgr();
        private const string DefaultImageKey = "imageDefaulContact104";

        public static PortraitMgr getInstance()
        {
            return mInstance;
        }

        /// <summary>
        /// The cached picture, else the default contact picture (null when useDefault is false)
        /// while the download runs.
        /// </summary>
        public BitmapImage getPortait(string url, Action<string, string> onDownloaded, bool useDefault)
        {
            return GetImage(url, onDownloaded, useDefault, false);
        }

        /// <summary>
        /// Like getPortait, for customer logos: the file is fetched again each time, so a logo
        /// replaced on the server at the same url shows up.
        /// </summary>
        public BitmapImage getPortaitCustomization(string url, Action<string, string> onDownloaded, bool useDefault)
        {
            return GetImage(url, onDownloaded, useDefault, true);
        }

        public bool isDefaultUserImage(BitmapImage image)
        {
            return image == null || ReferenceEquals(image, Application.Current.TryFindResource(DefaultImageKey));
        }

        private BitmapImage GetImage(string url, Action<string, string> onDownloaded, bool useDefault, bool refresh)
        {
            BitmapImage image = useDefault ? Application.Current.TryFindResource(DefaultImageKey) as BitmapImage : null;
            if (string.IsNullOrEmpty(url))
            {
                return image;
            }
            string localFile = Path.Combine(AppPathUtils.GetPortraitDir(), FileNameOf(url));
            if (File.Exists(localFile) && new FileInfo(localFile).Length > 0)
            {
                image = Load(localFile) ?? image;
                if (!refresh)
                {
                    return image;
                }
            }
            Download(url, localFile, onDownloaded);
            return image;
        }

        private static BitmapImage Load(string localFile)
        {
            try
            {
                BitmapImage image = new BitmapImage();
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.UriSource = new Uri(localFile, UriKind.Absolute);
                image.EndInit();
                return image;
            }
            catch (Exception e)
            {
                log.Warn("fail to decode image " + localFile + ": " + e.Message);
                return null;
            }
        }

        private static void Download(string url, string localFile, Action<string, string> onDownloaded)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(localFile));
                string tempFile = localFile + "." + Guid.NewGuid().ToString("N");
                WebClient client = new WebClient();
                client.DownloadFileCompleted += (s, e) =>
                {
                    client.Dispose();
                    if (e.Error != null)
                    {
                        log.Warn("download failed " + url + ": " + e.Error.Message);
                        File.Delete(tempFile);
                        return;
                    }
                    try
                    {
                        File.Copy(tempFile, localFile, true);
                        File.Delete(tempFile);
                    }
                    catch (IOException ex)
                    {
                        log.Warn("fail to store " + localFile + ": " + ex.Message);
                        return;
                    }
                    onDownloaded?.Invoke(url, localFile);
                };
                client.DownloadFileAsync(new Uri(url), tempFile);
            }
            catch (Exception e)
            {
                log.Warn("fail to start download " + url + ": " + e.Message);
            }
        }

        private static string FileNameOf(string url)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(url));
                StringBuilder sb = new StringBuilder();
                foreach (byte b in hash)
                {
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }
    }
}
