namespace DorriVo.Entities.Messages
{
    /// <summary>
    /// Id of the thread to move to the top of the list.
    /// </summary>
    public class MoveChatThreadTopofListMessage
    {
        public string ThreadIdToMoveToTopList { get; set; }
    }
}
