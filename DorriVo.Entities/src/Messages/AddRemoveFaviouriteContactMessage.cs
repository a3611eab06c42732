/*
 * Pairs a user id with an add-or-remove flag and the screen value it came from.
 */
namespace DorriVo.Entities.Messages
{
    public class AddRemoveFaviouriteContactMessage
    {
        public bool IsAdd { get; set; }
        public string UserId { get; set; }
        public ScreenNames CallingScreen { get; set; }
    }
}
