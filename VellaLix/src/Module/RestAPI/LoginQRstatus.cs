/*
 * Carries only an int code, handed on by onRestLoginQRCodeStatus.
 */
namespace VellaLix.Module.RestAPI
{
    public class LoginQRstatus
    {
        public int code { get; set; }
    }
}
