/*
 * Wraps a PostRoomDetailsModel in CallDetails, set through the second constructor or the setter;
 * StopIncomingCallWindow has no members.
 */
namespace DorriVo.Entities
{
    public class IncomingModel
    {
        /// <summary>
        /// CallDetails stays null when this constructor is used.
        /// </summary>
        public IncomingModel() { }
        public IncomingModel(PostRoomDetailsModel callDetails)
        {
            CallDetails = callDetails;
        }
        public PostRoomDetailsModel CallDetails { get; set; }
    }

    /// <summary>
    /// Close incoming window
    /// </summary>
    public class StopIncomingCallWindow
    {
    }
}
