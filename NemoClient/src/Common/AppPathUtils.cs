/*
 * Builds the per-user data folder once, when the class is first used, and returns it or a
 * subfolder of it. The path is the roaming application-data folder, then the entry assembly's
 * company attribute, then its assembly name, giving <AppData>\<Company>\<AssemblyName>.
 */
using System;
using System.IO;

namespace  NemoClient.Common
{
    public class AppPathUtils
    {
        /// <summary>
        /// Filled by the static initializer before any getter runs, so every call returns the same
        /// cached string.
        /// </summary>
        static private string gUserAppDataPath = GetUserAppDataPath();

        private const string DevPostfix   = "Dev";
        private const string portraitPath = "portrait";
        private const string logPath      = "log";

        static private string GetUserAppDataPath()
        {
            string path = string.Empty;

            // 获取CompanyName
            var assemlby = System.Reflection.Assembly.GetEntryAssembly();
            var assemblyAttr = typeof(System.Reflection.AssemblyCompanyAttribute);
            object[] attributes = assemlby.GetCustomAttributes(assemblyAttr, false);
            System.Reflection.AssemblyCompanyAttribute obj
                = (System.Reflection.AssemblyCompanyAttribute)attributes[0];


            // 获取路径
            path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

            // 拼接公司名称
            path = Path.Combine(path, obj.Company);

            // 拼接程序集名称
            path = Path.Combine(path, assemlby.GetName().Name.ToString());

            return path;
        }

        static public string GetAppDataPath()
        {
            return gUserAppDataPath;
        }
        
        static public string GetPortraitDir()
        {
            // Appends a fixed folder name with a backslash. The result is, for example,
            // <AppData>\<Company>\<AssemblyName>\portrait.
            return gUserAppDataPath + "\\" + portraitPath;
        }

        static public string GetLogDir()
        {
            return gUserAppDataPath + "\\" + logPath;
        }
    }
}
