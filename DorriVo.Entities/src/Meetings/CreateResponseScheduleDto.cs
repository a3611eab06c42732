namespace DorriVo.Entities.Meetings
{
    /// <summary>
    /// Data Contract response model for Create schedule/instant meeting API
    /// </summary>
    public class CreateResponseScheduleDto
    {
        /// <summary>
        /// Property names match the payload keys exactly, so renaming one breaks deserialization.
        /// </summary>
        public MeetingDetailDto meetingDetails { get; set; }

        public string errors { get; set; }

    }
}
