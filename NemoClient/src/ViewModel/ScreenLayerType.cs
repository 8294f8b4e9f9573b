namespace NemoClient.ViewModel
{
    /// <summary>
    /// What an entry of the share list (ScreenInfo.Tag) shares.
    /// </summary>
    public enum ScreenLayerType : uint
    {
        UI_SCREEN_LAYER_TYPE_SCREEN = 0,
        UI_SCREEN_LAYER_TYPE_MEDIA = 1,
        UI_SCREEN_LAYER_TYPE_WHITEBOARD = 2,
        UI_SCREEN_LAYER_TYPE_OTHERCAMCLIENT = 3,
    }
}
