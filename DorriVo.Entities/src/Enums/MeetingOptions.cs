/*
 * Meeting kinds, with None at 0: meeting, webinar and custom webinar.
 */
namespace DorriVo.Entities.Enums
{
    public enum MeetingOptions
    {
        None,
        Meeting,
        Webinar,
        CustomWebinar
    }
}
