/*
 * Recurrence periods for repeating schedules: daily, weekly and monthly.
 */
namespace DorriVo.Entities.Enums
{
    public enum RecurringTypes
    {
        Daily,
        Weekly,
        Monthly
    }
}
