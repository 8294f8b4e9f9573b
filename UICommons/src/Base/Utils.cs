using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using log4net;
using Microsoft.Win32;

namespace UICommons.Base
{
    /// <summary>
    /// Registry, text and input rules shared by the windows. Nothing here touches WPF, so the
    /// rules also run outside a WPF application.
    /// </summary>
    public static class Utils
    {
        private static ILog log = LogManager.GetLogger(typeof(Utils).Name);

        /// <summary>
        /// Returns the value as a string, or an empty string when the key or the value is missing.
        /// </summary>
        public static string ReadRegedit(RegistryKey root, string subKey, string name)
        {
            try
            {
                using (RegistryKey key = root.OpenSubKey(subKey))
                {
                    return key?.GetValue(name)?.ToString() ?? string.Empty;
                }
            }
            catch (Exception ex)
            {
                log.Error("ReadRegedit, ex", ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// Creates the key when it is missing. Returns false when the value could not be written.
        /// </summary>
        public static bool WriteRegedit(RegistryKey root, string subKey, string name, object value, RegistryValueKind kind)
        {
            try
            {
                using (RegistryKey key = root.CreateSubKey(subKey))
                {
                    key.SetValue(name, value, kind);
                }
                return true;
            }
            catch (Exception ex)
            {
                log.Error("WriteRegedit, ex", ex);
                return false;
            }
        }

        /// <summary>
        /// A server address: two or more dot-separated labels of letters, digits and inner
        /// hyphens, each at most 63 long, so "meeting.example.com" and "10.0.0.1" pass while
        /// "localhost", "a..b" and "-a.com" fail.
        /// </summary>
        public static bool IsDomain(string address)
        {
            if (string.IsNullOrEmpty(address) || address.Length > 253)
            {
                return false;
            }
            return Regex.IsMatch(address, @"^([A-Za-z0-9]([A-Za-z0-9-]{0,61}[A-Za-z0-9])?\.)+[A-Za-z0-9]([A-Za-z0-9-]{0,61}[A-Za-z0-9])?$");
        }

        /// <summary>
        /// Remote names arrive base64-encoded UTF-8. A value that is not such text is returned as
        /// it came, so plain names still show.
        /// </summary>
        public static string DecodeBase64String(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            try
            {
                byte[] bytes = Convert.FromBase64String(value);
                return new UTF8Encoding(false, true).GetString(bytes);
            }
            catch (Exception)
            {
                return value;
            }
        }

        /// <summary>
        /// The normal rule asks for 6 to 16 characters with at least one letter and one digit.
        /// The strong rule asks for 8 to 16 characters with an upper-case letter, a lower-case
        /// letter, a digit and a special character. Only printable ASCII without spaces is
        /// accepted.
        /// </summary>
        public static bool CheckPasswordRules(string password, bool strong)
        {
            if (password == null || password.Length > 16 || password.Length < (strong ? 8 : 6))
            {
                return false;
            }
            if (password.Any(c => c <= ' ' || c > '~'))
            {
                return false;
            }
            bool hasDigit = password.Any(char.IsDigit);
            bool hasUpper = password.Any(c => c >= 'A' && c <= 'Z');
            bool hasLower = password.Any(c => c >= 'a' && c <= 'z');
            if (!strong)
            {
                return hasDigit && (hasUpper || hasLower);
            }
            bool hasSpecial = password.Any(c => !char.IsLetterOrDigit(c));
            return hasDigit && hasUpper && hasLower && hasSpecial;
        }

        /// <summary>
        /// Remaining seconds as "mm:ss", or "hh:mm:ss" from one hour on: 65 gives "01:05" and 3661
        /// gives "01:01:01". Values below zero show "00:00".
        /// </summary>
        public static string FormatPeroid(long seconds)
        {
            if (seconds < 0)
            {
                seconds = 0;
            }
            long hours = seconds / 3600;
            long minutes = seconds % 3600 / 60;
            long secs = seconds % 60;
            if (hours > 0)
            {
                return string.Format("{0:00}:{1:00}:{2:00}", hours, minutes, secs);
            }
            return string.Format("{0:00}:{1:00}", minutes, secs);
        }

        /// <summary>
        /// Picture check code of the login page: a random code and a noisy image of it that the
        /// user types back.
        /// </summary>
        public class ValidCode
        {
            public enum CodeType
            {
                /// <summary>Upper-case letters A to Z.</summary>
                Alphas,
            }

            private static readonly Random random = new Random();

            public string CheckCode { get; private set; }

            public ValidCode(int length, CodeType type)
            {
                StringBuilder sb = new StringBuilder(length);
                lock (random)
                {
                    for (int i = 0; i < length; i++)
                    {
                        sb.Append((char)('A' + random.Next(26)));
                    }
                }
                CheckCode = sb.ToString();
            }

            /// <summary>
            /// A PNG of the code with a few noise lines, in a stream positioned at its start.
            /// </summary>
            public Stream CreateCheckCodeImage()
            {
                int width = CheckCode.Length * 18 + 10;
                int height = 30;
                MemoryStream stream = new MemoryStream();
                using (Bitmap image = new Bitmap(width, height))
                using (Graphics g = Graphics.FromImage(image))
                using (Font font = new Font("Arial", 16, FontStyle.Bold | FontStyle.Italic))
                {
                    g.Clear(Color.White);
                    lock (random)
                    {
                        for (int i = 0; i < 6; i++)
                        {
                            g.DrawLine(Pens.Silver, random.Next(width), random.Next(height), random.Next(width), random.Next(height));
                        }
                        for (int i = 0; i < CheckCode.Length; i++)
                        {
                            g.DrawString(CheckCode[i].ToString(), font, Brushes.DarkBlue, 5 + i * 18, random.Next(3));
                        }
                    }
                    image.Save(stream, ImageFormat.Png);
                }
                stream.Position = 0;
                return stream;
            }
        }
    }
}
