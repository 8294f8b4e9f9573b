/*
 * A type with no members; its instances carry no data.
 */
namespace VellaLix.Service.Types
{
    public class DBScheduleInfo
    {
    }
}
