/*
 * Pairs an event name with a UserListModel; @event escapes the C# keyword.
 */
namespace DorriVo.Entities
{
    public class UserStatusModel
    {
        public string @event { get; set; }
        public UserListModel data { get; set; }
    }
}
