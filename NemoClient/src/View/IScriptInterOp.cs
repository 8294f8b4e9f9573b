/*
 * Methods exposed to script code for logging, scheduling results and messages.
 */
namespace NemoClient.View
{
    public interface IScriptInterOp
    {
        void PrintLog(object logStr);

        void ScheduleMeetingResult(string dataStr);

        void messageFromH5(string msg);
    }
}
