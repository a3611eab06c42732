/*
 * Holds five share-related flags and a user name, each false or null until assigned.
 */
namespace DorriVo.Entities.Messages
{
    public class ShareLabel
    {
        public bool label { get; set; }
        public bool stop { get; set; }
        public string userName { get; set; }
        public bool isWhiteBoard { get; set; }
        public bool isOwner { get; set; }
        public bool isWhiteboardStopVisibleForHost { get; set; }
    }
}
