/*
 * Declares no values, and AccessMgr passes 0 when a message lacks the type parameter of
 * onAccessServerScheduleMeetingNotify.
 */
namespace VellaLix.Module.RestAPI
{
    public enum ScheduledMeetingMsgType
    {
    }
}
