namespace NemoClient.View.Windows
{
    /// <summary>
    /// The feature switches a build is made with, as constants (AppUIManager logs them at start).
    /// CustomServers is the JSON list of a customer build's preset servers; the standard build has none.
    /// </summary>
    public static class AppFunConfigData
    {
        public const string CustomServers = "";
    }
}
