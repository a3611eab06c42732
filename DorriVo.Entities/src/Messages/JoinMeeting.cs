/*
 * Holds a single type string passed to its constructor.
 */
namespace DorriVo.Entities.Messages
{
    public class JoinMeeting
    {
        public string Type { get; set; }
        public JoinMeeting(string type)
        {
            Type = type;
        }
    }
}
