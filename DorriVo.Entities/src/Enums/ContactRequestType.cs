/*
 * Responses to a contact request: accept, reject, or start a chat.
 */
namespace DorriVo.Entities.Enums
{
    public enum ContactRequestType
    {
        Accept,
        Reject,
        StartChat
    }
}
