/*
 * Five playback modes numbered 0 to 4; an unset PlayMode holds PLAY_MODE_DEFAULT.
 */
namespace NemoClient.View
{
    /// <summary>
    /// 播放模式
    /// </summary>
    public enum PlayMode
    {
        PLAY_MODE_DEFAULT = 0,
        PLAY_MODE_SINGLE = 1,
        PLAY_MODE_LOOP = 2,
        PLAY_MODE_RANDOM = 3,
        PLAY_MODE_ORDER = 4,
    }
}
