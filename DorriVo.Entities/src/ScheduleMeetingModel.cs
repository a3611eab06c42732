using DorriVo.Entities.RequestModels;
using DorriVo.Entities.Ui.Meetings;
using System;
using System.Collections.Generic;

namespace DorriVo.Entities
{
    /// <summary>
    /// Invited addresses sorted into invalid, registered and unregistered lists, with any error.
    /// </summary>
    public class ResolveParticipantList
    {
        /// <summary>
        /// customCode is an int here but a string in MultiLoginResponseModel.
        /// </summary>
        public int customCode { get; set; }
        public string errors { get; set; }
        public string message { get; set; }


        public List<string> invalid { get; set; }
        public List<Participant> registeredUsers { get; set; }
        public List<string> unregisteredUsers { get; set; }
    }

    /// <summary>
    /// Participants as one string.
    /// </summary>
    public class CopyParticipants
    {
        public string participants { get; set; }
    }

    /// <summary>
    /// Schedule meeting model
    /// </summary>
    public class ScheduleMeetingModel
    {
        /// <summary>
        /// Meeting UUID
        /// </summary>
        public string _id { get; set; }
        /// <summary>
        /// Meeting topic
        /// </summary>
        public string topic { get; set; }
        /// <summary>
        /// Start time
        /// </summary>
        public string startTime { get; set; }
        /// <summary>
        /// End time
        /// </summary>
        public string endTime { get; set; }
        /// <summary>
        /// Recurs
        /// </summary>
        public bool recur { get; set; }
        /// <summary>
        /// PIN enabled or not
        /// </summary>
        public bool isPinEnabled { get; set; }
        /// <summary>
        /// Room ID
        /// </summary>
        public string roomId { get; set; }
        /// <summary>
        /// Room key
        /// </summary>
        public string roomKey { get; set; }
        /// <summary>
        /// Room URL
        /// </summary>
        public string roomUrl { get; set; }
        /// <summary>
        /// Meeting extension
        /// </summary>
        public string extension { get; set; }
        /// <summary>
        /// Gateway IP
        /// </summary>
        public string gatewayIp { get; set; }
        /// <summary>
        /// Description
        /// </summary>
        public string description { get; set; }
        /// <summary>
        /// Advanced options
        /// </summary>
        public AdvancedOptions advancedOptions { get; set; }
        /// <summary>
        /// Is dynamic room?
        /// </summary>
        public bool isDynamicRoom { get; set; }
        /// <summary>
        /// Repeat options
        /// </summary>
        public RepeatOptions repeatOptions { get; set; }
        /// <summary>
        /// Invited participants
        /// </summary>
        public List<string> participants { get; set; }
        /// <summary>
        /// Co-hosts
        /// </summary>
        public List<string> cohosts { get; set; }
        /// <summary>
        /// Silently update
        /// </summary>
        public bool isSilentUpdate { get; set; }
        /// <summary>
        /// Meeting URL
        /// </summary>
        public string meetingUrl { get; set; }
        /// <summary>
        /// Event start date
        /// </summary>
        public string eventstartdate { get; set; }
        /// <summary>
        /// melrito
        /// </summary>
        public Meetings.MelriTo melriTo { get; set; }
    }

    /// <summary>
    /// Invite meeting model
    /// </summary>
    public class InviteMeetingModel
    {
        /// <summary>
        /// Invited participants
        /// </summary>
        public List<string> participants { get; set; }
    }

    /// <summary>
    /// Advanced Options model
    /// </summary>
    [Serializable]
    public class AdvancedOptions
    {
        /// <summary>
        /// Host audio
        /// </summary>
        public bool hostAudio { get; set; }
        /// <summary>
        /// Participant audio
        /// </summary>
        public bool participantAudio { get; set; }
        /// <summary>
        /// Enable audio Hard Mute for Participant
        /// </summary>
        public bool participantHardAudioMute { get; set; }
        /// <summary>
        /// Host video
        /// </summary>
        public bool hostVideo { get; set; }
        /// <summary>
        /// Participant video
        /// </summary>
        public bool participantVideo { get; set; }
        /// <summary>
        /// Waiting room
        /// </summary>
        public bool waitingRoom { get; set; }
        /// <summary>
        /// Join before host
        /// </summary>
        public bool joinBeforeHost { get; set; }
        /// <summary>
        /// Colleague only
        /// </summary>
        public bool colleagueOnly { get; set; }
        /// <summary>
        /// Logged in only
        /// </summary>
        public bool loggedInOnly { get; set; }
        /// <summary>
        /// Is restricted meeting
        /// </summary>
        public bool isRestrictedMeeting { get; set; }
        /// <summary>
        /// Enable classroom mode
        /// </summary>
        public bool isClassroomMode { get; set; }
    }

    /// <summary>
    /// Repeat options
    /// </summary>
    public class RepeatOptions
    {
        /// <summary>
        /// Variable to indicate the pattern of repeat options
        /// </summary>
        public string repeat { get; set; }
        /// <summary>
        /// List of bitwise set/unset to by true/false corresponding to selections of days
        /// </summary>
        public List<bool> daysOfWeek { get; set; }
        /// <summary>
        /// To indicate the n-th the date is to be repeated
        /// </summary>
        public int? dateInMonth { get; set; }
        /// <summary>
        /// List of bitwise set/unset to by true/false corresponding to selections in weeks
        /// </summary>
        public List<bool> weeksInMonth { get; set; }
        /// <summary>
        /// End date, at what date should the scheduled meetings stop repeating
        /// </summary>
        public string endDate { get; set; }
        /// <summary>
        /// Time zone in ISO standard.
        /// </summary>
        public string timeZone { get; set; }
        /// <summary>
        /// The repetition interval
        /// </summary>
        public int? Interval { get; set; } = 1;
    }

    /// <summary>
    /// Holds an Outlook appointment through the Office interop assembly.
    /// </summary>
    public class OutlookItem
    {
        public Microsoft.Office.Interop.Outlook.AppointmentItem AppointmentItem { get; set; }
    }
}
