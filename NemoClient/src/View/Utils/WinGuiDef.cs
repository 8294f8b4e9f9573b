namespace NemoClient.View.Utils
{
    /// <summary>
    /// Window messages the windows hook.
    /// </summary>
    public static class WinGuiDef
    {
        public const int WM_WINDOWPOSCHANGING = 0x0046;
        public const int WM_WINDOWPOSCHANGED = 0x0047;
    }
}
