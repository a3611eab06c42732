/*
 * Collects, in one serializable object, the state of a call or meeting: media and mute flags, host
 * and co-host roles, breakout and main-room identifiers, streaming options and invited
 * participants. InvitedParticipantList wraps a participant list under a single property. No
 * property here validates or links to another, so callers must keep related values consistent
 * themselves, for example IsHost with HostDetails or IsUserInBreakout with the main-room fields.
 */
using DorriVo.Entities.RequestModels;
using DorriVo.Entities.Ui;
using DorriVo.Entities.Ui.Meetings;
using System;
using System.Collections.Generic;

namespace DorriVo.Entities
{
    [Serializable]
    public class ConferenceModel
    {
        public string Topic { get; set; }
        
        public CallDataModel callData { get; set; }
        public bool IsAudio { get; set; }
        /// <summary>
        /// Both defaults restate bool's default of false, so a new model starts as a non-caller
        /// without auto-disconnect.
        /// </summary>
        public bool IsCaller { get; set; } = false;
        public bool AutoDisconnect { get; set; } = false;
        public string EndType { get; set; }

        /// <summary>
        /// These are nullable, so null stays a third state separate from muted or unmuted.
        /// </summary>
        public bool? MuteMicrophone { get; set; }
        public bool? MuteCamera { get; set; }

        public bool ForceMute { get; set; }
        public bool SoftMute { get; set; }
        public VCInviteDtl VcInviteDtl { get; set; }
        public string HostName { get; set; }
        public bool IsHost { get; set; }
        public string SourcePage { get; set; }
        public bool ShareScreen { get; set; }
        /// <summary>
        /// Kept as a string, while StartTime below is a nullable DateTime; nothing here parses or
        /// compares them.
        /// </summary>
        public string EndTime { get; set; }
        public bool IsCoHost { get; set; }
        public bool IsPMI { get; set; }
        public bool HostTransferVisible { get; set; }
        public UserProfileResponseNodeModel Owner { get; set; }
        public RoomParticipant HostDetails { get; set; }
        public bool IsUserInBreakout { get; set; }
        public string ParticipantsRoomName { get; set; }
        public string RoomId { get; set; }
        public string MainRoomDorriVoID { get; set; }
        public string MainRoomPIN { get; set; }
        public bool IsRestrictedMeeting { get; set; }
        public DateTime? StartTime { get; set; }
        public LegacyConnect MainRoomLegacyConnect { get; set; }
        public bool IsClassroomMode { get; set; }
        public bool IsScheduledMeeting { get; set; }
        public Calling.StreamingOptionsModel GeneralStreamingOptions { get; set; }
        public bool IsSpeaker { get; set; }
        public DorriVoParticipants roomConnectionStatusInfo { get; set; }
        public bool IsIncomingCall { get; set; }
        /// <summary>
        /// Not initialised, so it stays null until assigned and must be null-checked before
        /// enumerating.
        /// </summary>
        public List<Participant> InvitedParticipants { get; set; }
    }

    public class InvitedParticipantList
    {
        public List<Participant> participants { get; set; }
    }
}
