/*
 * The type parameter of onAccessServerScheduleEventNotify. Json.NET reads a name or a number (0 is
 * SEVT_CREATE, 3 is SEVT_REMINDER), and a message without one gives SEVT_CREATE.
 */
namespace VellaLix.Module.RestAPI
{
    public enum ScheduledEventType
    {
        SEVT_CREATE,
        SEVT_UPDATE,
        SEVT_CANCEL,
        SEVT_REMINDER
    }
}
