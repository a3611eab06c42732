/*
 * Calendar view spans, from week up to decade, numbered 0 to 3.
 */
namespace DorriVo.Entities.Enums
{
    public enum DisplayType
    {
        Week,
        Month,
        Year,
        Decade
    }
}
