/*
 * Month names numbered 1 to 12, matching DateTime.Month, so a value maps straight to a month
 * number.
 */
namespace DorriVo.Entities.Enums
{
    public enum MonthList
    {
        January = 1,
        February,
        March,
        April,
        May,
        June,
        July,
        August,
        September,
        October,
        November,
        December
    }
}
