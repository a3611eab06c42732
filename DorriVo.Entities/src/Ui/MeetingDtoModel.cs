/*
 * JoinMeetingDto carries a Type string that defaults to null, and SharePmiMeeting has no members.
 */
namespace DorriVo.Entities.Ui
{
    public class JoinMeetingDto
    {
        public string Type { get; set; }

        public JoinMeetingDto(string type = null)
        {
            Type= type;
        }
    }

    public class SharePmiMeeting
    {

    }
}
