/*
 * Lists twenty calendar theme names, with implicit values from 0 in written order.
 */
namespace DorriVo.Entities.Enums
{
    /// <summary>
    /// Visual themes for the calendar.
    /// </summary>
    public enum CalendarThemes
    {
        /// <summary>
        /// Being 0, OfficeBlack is the value of any unassigned theme field.
        /// </summary>
        OfficeBlack,
        OfficeBlue,
        OfficeSilver,
        AeroNormal,
        Classic,
        LunaHomestead,
        LunaNormal,
        LunaMetallic,
        Royale,
        Zune,
        SCI,
        BLUEGRAY,
        BLUELIGHT,
        Default,
        DefaultTheme,
        DefaultThemewithMonthMode,
        PeKaBo,
        Red,
        Rounded,
        TaltalixTheme
    }
}
