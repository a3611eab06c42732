/*
 * Bundles a selected meeting item with audio and video choices, a source string and two
 * transfer-call flags for joining a call.
 */
using DorriVo.Entities.Meetings;

namespace DorriVo.Entities.RequestModels
{
    public class JoinOngoingCall
    {
        public BindableMeetingDto selectedMeetingItem { get; set; }
        public bool isVideo { get; set; }
        public string source { get; set; }
        public bool isAudio { get; set; }
        public bool isOnAddTransferScreen { get; set; }
        public bool transferCall { get; set; }
    }
}
