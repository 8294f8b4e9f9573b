/*
 * Reasons a connection failed or ended; NONE is the first and default value and means no error.
 */
namespace VellaLix.Service.Types
{
    public enum WSError
    {
        NONE,
        HANDSHAKE_TIMEOUT,
        HB_TIMER_EXPIRED,
        CLIENT_INVALID_SK,
        CLIENT_KICKOUT
    }
}
