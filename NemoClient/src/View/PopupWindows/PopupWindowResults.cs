/*
 * Popup result codes and a password-reset mode; each enum's zero value (CANCEL, Normal) is its
 * default.
 */
namespace NemoClient.View.PopupWindows
{
    public enum EndCallWindowResult
    {
        CANCEL = 0,
        END = 1,
        LEAVE = 2,
    }

    public enum HintWindowResult
    {
        CANCEL = 0,
        GO_SETTING = 1,
    }

    public enum ResetPasswordMode
    {
        Normal = 0,
        Strong = 1,
    }
}
