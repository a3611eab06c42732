/*
 * Holds a date-reset flag; ResetWebinarCalendar has no members at all.
 */
namespace DorriVo.Entities.Messages
{
    public class ResetMeetingCalendar
    {
        public bool DateReset { get; set; }
        public ResetMeetingCalendar()
        {

        }
    }
    public class ResetWebinarCalendar
    {
    }
}
