namespace NemoClient.ViewModel
{
    /// <summary>
    /// Category of the content being shared (AppInfoManagedWrapped.category,
    /// AppUIState.currentShareCategory): 0 screen, 1 whiteboard, 2 camera, 3 local media file,
    /// 4 application window.
    /// </summary>
    public enum NemoDualStreamShareCategory
    {
        CATEGORY_APP = 4,
    }
}
