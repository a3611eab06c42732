/*
 * Pairs a selected meeting item with audio, video and transfer flags. sourcePage starts as "Home"
 * and every flag starts false.
 */
using DorriVo.Entities.Meetings;

namespace DorriVo.Entities.RequestModels
{
        public class RequestNewJoinMeeting
        {
            public BindableMeetingDto selectedMeetingItem { get; set; }
            public string sourcePage {get; set; } = "Home";
            public bool audio { get; set; } 
            public bool video { get; set; }
            public bool isOnAddTransferScreen { get; set; }
            public bool transferCall { get; set; }
    }
}
