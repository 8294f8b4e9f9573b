/*
 * Declares no members, so the smContent that onAccessServerScheduleMeetingNotify receives carries
 * no values.
 */
namespace VellaLix.Module.RestAPI
{
    public class ScheduleMeetingContent
    {
    }
}
