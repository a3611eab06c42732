/*
 * Validation errors shared by scheduling checks, covering duration, interval, day, participant,
 * topic and date problems.
 */
namespace DorriVo.Entities.Enums
{
    public enum CommonValidationErrors
    {
        /// <summary>
        /// None is 0, so a default value means no error.
        /// </summary>
        None,
        InvalidDuration,
        Schedule1MinuteFromNow,
        MaxInterval,
        LeastInterval,
        EmptyOnDay,
        InvalidParticipants,
        RecurringEndDate,
        InvalidMeetingTopic,
        RestrictedMeeting,
        NoMeetingForRecurring,
        NoWeekDaySelected,
        NoOnDaySelected,
        InvalidStartDate
    }
}
