/*
 * Empty class; an instance holds no data, only its type.
 */
namespace DorriVo.Entities.Messages
{
    public class UnSignedInRestrictedMeetingMessage
    {
    }
}
