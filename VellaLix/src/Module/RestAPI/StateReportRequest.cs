/*
 * Declares no members, so onAccessServerStateReport receives an instance with no values.
 */
namespace VellaLix.Module.RestAPI
{
    public class StateReportRequest
    {
    }
}
