/*
 * An enum with no named members; its default value is zero.
 */
namespace VellaLix.Module.RestAPI
{
    public enum DeviceUpdateOp
    {
    }
}
