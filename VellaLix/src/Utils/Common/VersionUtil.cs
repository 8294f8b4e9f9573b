using System.Reflection;

namespace VellaLix.Utils.Common
{
    /// <summary>
    /// What this build is: its version, its customer key and its cloud flavour. The flavour and
    /// the customer key are fixed when the build is made (symbols PRIVATE_CLOUD,
    /// PASSWORD_ENHANCEMENT); a standard build has an empty key.
    /// </summary>
    public class VersionUtil
    {
        /// <summary>
        /// Key of the customer build ("zylink", "ouc", ...); empty for the standard build.
        /// </summary>
        public static readonly string CustomerizedKey = string.Empty;

#if PASSWORD_ENHANCEMENT
        public static readonly bool PasswordEnhancementMode = true;
#else
        public static readonly bool PasswordEnhancementMode = false;
#endif

        public static bool IsPrivateCloudVersion()
        {
#if PRIVATE_CLOUD
            return true;
#else
            return false;
#endif
        }

        /// <summary>
        /// The program's four-part version, e.g. "3.2.1.100".
        /// </summary>
        public static string getSoftwareVersion()
        {
            Assembly assembly = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
            return assembly.GetName().Version.ToString();
        }

        /// <summary>
        /// The version shown to the user: the first three parts, e.g. "3.2.1".
        /// </summary>
        public static string GetDisplayVersion()
        {
            Assembly assembly = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
            return assembly.GetName().Version.ToString(3);
        }
    }
}
