/*
 * Holds a transfer type, an optional message and a room-unlock flag; the constructor defaults the
 * message to null and the flag to true.
 */
namespace DorriVo.Entities.Messages
{
    public class CallTransferred
    {
        public string Type { get; set; }
        public string Message { get; set; }
        public bool IsUnlockRoomRequired { get; set; }
        public CallTransferred(string type, string message=null,bool isUnlockRoomRequired = true)
        {
            Type = type;
            Message = message;
            IsUnlockRoomRequired = isUnlockRoomRequired;
        }
    }

}
