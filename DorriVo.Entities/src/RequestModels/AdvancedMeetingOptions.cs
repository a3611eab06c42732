/*
 * Carries nine independent on/off meeting settings: host and participant audio and video, a hard
 * audio mute, a waiting room, joining before the host, and two attendee restrictions. Every flag
 * starts false.
 */
namespace DorriVo.Entities.RequestModels
{
    public class AdvancedMeetingOptions
    {
        public bool hostAudio { get; set; }
        public bool participantAudio { get; set; }
        public bool participantHardAudioMute { get; set; }
        public bool hostVideo { get; set; }
        public bool participantVideo { get; set; }
        public bool waitingRoom { get; set; }
        public bool joinBeforeHost { get; set; }
        public bool colleagueOnly { get; set; }
        public bool loggedInOnly { get; set; }
    }
}
