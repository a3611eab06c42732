/*
 * Response shapes for joining and running a meeting. They cover the result of decoding a meeting
 * URL, with room, owner, breakout and streaming details; webinar and live-stream options; event
 * envelopes that pair an @event name with a typed data object; and replies for room lookup, user
 * rooms, captcha and whiteboard access. The types hold only data and defaults, and nothing here
 * validates or links them. Stream settings in room details share StreamBase's enabled, streaming
 * and callId fields.
 */
using System;
using System.Collections.Generic;
using DorriVo.Entities.Ui.Meetings;

namespace DorriVo.Entities.ResponseModels
{
    /// <summary>
    /// enabled and partial are independent bools. The two lists hold the string entries for partial
    /// and automatic recording and start null until assigned.
    /// </summary>
    public class RecordingConfig
    {
        public bool enabled { get; set; }
        public bool partial { get; set; }
        public List<string> partialList { get; set; }
        public List<string> autoRecordingList { get; set; }
    }

    public class UrlDecodeResponse
    {
        /// <summary>
        /// Nullable, so an unset value reads as null rather than false, and readers must handle all
        /// three states.
        /// </summary>
        public bool? waitingroom { get; set; }
        public bool isCoHost { get; set; }
        public string waitingroomId { get; set; }
        public string userId { get; set; }
        public CallRoomDetails2 roomDetails { get; set; }
        public CallUser ownerDetails { get; set; }
        public string topic { get; set; }
        public string meetingUrl { get; set; }
        public BreakoutDetail breakoutDetail { get; set; }
        public string dorrivoId { get; set; }
        public List<string> deviceIds { get; set; }
        public string agoraToken { get; set; }
        public string agoraRtmToken { get; set; }
        /// <summary>
        /// An int, so an unset uid reads as 0.
        /// </summary>
        public int agoraUid { get; set; }
        /// <summary>
        /// Starts at 30 and keeps that value until another is assigned, so an unset cap gives 30
        /// rather than 0.
        /// </summary>
        public int agoraMaxParticipants { get; set; } = 30;
        public AgoraScreenShareDetails agoraScreenShareInfo { get; set; }
        public int speakerCount { get; set; }
        public bool forBetaTesting { get; set; }
        public BrRoom brRoom { get; set; }
        public string mediaEngine { get; set; }
    }

    //Room
    public class CallRoomDetails2
    {
        /// <summary>
        /// roomid and roomID are separate properties, so a value on one is not seen through the
        /// other. roomkey and roomurl below likewise stand apart from room_key and room_url.
        /// </summary>
        public string topic { get; set; }
        public string roomid { get; set; }
        public string roomID { get; set; }
        public string room_key { get; set; }
        public string dorrivoId { get; set; }
        public string room_url { get; set; }
        public string extension { get; set; }
        public string gateway_ip { get; set; }
        public string private_ip { get; set; }
        public string dial_in_no { get; set; }
        public string historyId { get; set; }
        public string urlFor { get; set; }
        public string meetingId { get; set; }
        public bool isPinEnabled { get; set; }
        public string roomPin { get; set; }
        public string vpin { get; set; }
        public bool isWebinar { get; set; }
        public bool isDynamic { get; set; }
        public AdvancedOptions advancedOptions { get; set; }
        public WebinarOptions webinarOptions { get; set; }
        public Broadcasting webinar { get; set; }
        public PortalStream ytlivestream { get; set; }
        public PortalStream fblivestream { get; set; }
        public PortalStream customlivestream{ get; set; }
        /// <summary>
        /// The ByDorrivoId variants are separate objects from the plain stream settings, so both
        /// sets must be read when looking for an active stream.
        /// </summary>
        public PortalStream ytlivestreamByDorrivoId { get; set; }
        public PortalStream fblivestreamByDorrivoId { get; set; }
        public PortalStream customlivestreamByDorrivoId { get; set; }
        public string roomkey { get; set; }
        public string roomurl { get; set; }
        /// <summary>
        /// These are kept apart from this room's own dorrivoId and roomPin and may hold different
        /// values.
        /// </summary>
        public string mainRoomDorrivoId { get; set; }
        public string mainRoomPIN { get; set; }
        public WebinarTimer webinarTimer { get; set; }
        /// <summary>
        /// legacyConnect and mainRoomLegacyConnect are two separate LegacyConnect objects, filled
        /// independently.
        /// </summary>
        public LegacyConnect legacyConnect { get; set; }
        public LegacyConnect mainRoomLegacyConnect { get; set; }
        /// <summary>
        /// Nullable, so "no value given" stays distinct from a limit of 0.
        /// </summary>
        public int? qnaTimeLimit { get; set; }
        public string mediaEngine { get; set; }
    }

    /// <summary>
    /// cOn and mOn are non-nullable DateTime values, so when unset they read as DateTime.MinValue
    /// rather than null.
    /// </summary>
    public class BreakoutDetail
    {
        public string _id { get; set; }
        public string status { get; set; }
        public bool isDeleted { get; set; }
        public string historyId { get; set; }
        public string tenantId { get; set; }
        public string userId { get; set; }
        public string name { get; set; }
        public List<Participant> participants {get;set;}
        public string roomId { get; set; }
        public DateTime cOn { get; set; }
        public DateTime mOn { get; set; }
        public int __v { get; set; }
    }

    /// <summary>
    /// Each switch is a plain bool starting false. The ticker starts null and must be checked
    /// before its fields are read.
    /// </summary>
    public class WebinarOptions
    {
        public Ticker ticker { get; set; }
        public bool quesAns { get; set; }
        public bool practiceSession { get; set; }
        public bool allowGuests { get; set; }
        public bool onDemand { get; set; }
        public bool record { get; set; }
        public bool comments { get; set; }
    }

    /// <summary>
    /// activation and registration share the Activation type, which carries only a url string.
    /// </summary>
    public class Broadcasting
    {
       public string logoUrl { get; set; }
        public bool broadcasting { get; set; }
        public Activation activation { get; set; }
        public Activation registration { get; set; }
    }

    public class Activation
    {
        public string url { get; set; }
    }

    public class Captcha
    {
        public string captchaId { get; set; }
        public string captcha { get; set; }
        public bool success { get; set; }
    }

    /// <summary>
    /// Shared base for PortalStream and CustomStream. Both inherit enabled, streaming and callId,
    /// so these three can be read through StreamBase without knowing the concrete type.
    /// </summary>
    public class StreamBase
    {
        public bool enabled { get; set; }
        public bool streaming { get; set; }
        public string callId { get; set; }
    }

    public class PortalStream : StreamBase
    {
        public string serverUrl { get; set; }
        public string streamKey { get; set; }
        public string streamPageUrl { get; set; }
        public string dorrivoId { get; set; }
    }

    /// <summary>
    /// Same fields as PortalStream except dorrivoId; the two types can't be swapped while that
    /// field is in use.
    /// </summary>
    public class CustomStream : StreamBase
    {
        public string serverUrl { get; set; }
        public string streamKey { get; set; }
        public string streamPageUrl { get; set; }
    }

    /// <summary>
    /// tickerText and text are separate strings, and setting one does not change the other.
    /// </summary>
    public class Ticker
    {
        public bool enabled { get; set; }
        public string tickerText { get; set; }
        public string text { get; set; }
    }

    /// <summary>
    /// setTime and state are strings, so any time or state format is carried as text without
    /// parsing.
    /// </summary>
    public class WebinarTimer
    {
        public string setTime { get; set; }
        public string state { get; set; }
        public bool refresh { get; set; }
        public string userId { get; set; }
    }

    public class AttendeeRegisteredResponse
    {
      public string @event { get; set; }
      public AttendeeRegistered data { get; set; }
    }

    /// <summary>
    /// approved and registered are bools that stand apart from the status string; nothing here
    /// keeps them consistent.
    /// </summary>
    public class AttendeeRegistered
    {
      public string firstName { get; set; } 
      public string lastName { get; set; }  
      public string emailId { get; set; }  
      public string phoneNo { get; set; }   
      public bool approved { get; set; }   
      public string status { get; set; }   
      public bool registered { get; set; }  
      public string meetingId { get; set; } 
      public string userId { get; set; }    
      public string userAgent { get; set; } 
      public string ip { get; set; }  
    }
    public class AttendeeParticipated
    {
      public string journalId { get; set; }  
    }

    public class AttendeeParticipatedResponse
    {
      public string @event { get; set; } 
      public AttendeeParticipated data { get; set; }
    }

    /// <summary>
    /// eventTime is a non-nullable DateTime, so an unset time reads as DateTime.MinValue.
    /// </summary>
    public class LiveStreamStatus   
    {
      public string userId { get; set; }    
      public bool streaming { get; set; }   
      public string type { get; set; }      
      public System.DateTime eventTime { get; set; }  
      public string dorrivoId { get; set; } 
    }

    public class LiveStreamResponse
    {
      public string @event { get; set; }      
      public LiveStreamStatus data { get; set; }
    }
    public class BrRoom
    {
        public bool isCurrentlyActive { get; set; }
    }

    /// <summary>
    /// Unlike PortalStream, this type has no StreamBase parent, callId, page URL or dorrivoId; it
    /// carries only these four fields.
    /// </summary>
    public class Livestream
    {
        public bool enabled { get; set; }
        public bool streaming { get; set; }
        public string serverUrl { get; set; }
        public string streamKey { get; set; }
    }


    /// <summary>
    /// Groups the three Livestream settings with a modification time and meeting id; any of the
    /// three may be null.
    /// </summary>
    public class PortalStreamUpdateDetails
    {
        public Livestream ytlivestream { get; set; }
        public Livestream fblivestream { get; set; }
        public Livestream customlivestream { get; set; }
        public DateTime modifiedOn { get; set; }
        public string meetingId { get; set; }
    }

    public class ConfigUpdate
    {
        public string platform { get; set; }
    }

    /// <summary>
    /// Event envelope whose data names only the platform, as a string.
    /// </summary>
    public class NotifyUsersAboutConfigUpdate
    {
        public string @event { get; set; }
        public ConfigUpdate data { get; set; }
    }

    /// <summary>
    /// Flat reply combining the room hash, PIN, extension, call choices, waiting-room state, user
    /// id and topic.
    /// </summary>
    public class RoomDetailsResponse
    {
        public string hash { get; set; }
        public string pin { get; set; }
        public string extension { get; set; }
        public string displayName { get; set; }
        public bool audio { get; set; }
        public bool video { get; set; }

        public bool transferCall { get; set; }
        public bool isWaitingEnabled { get; set; }
        public string userId { get; set; }
        public string waitingroomId { get; set; }
        public string topic { get; set; }
    }

    public class UserRoomDetails
    {
        /// <summary>
        /// An int here, while CallRoomDetails2.roomID is a string, so moving values between the two
        /// needs a conversion.
        /// </summary>
        public int roomID { get; set; }
        public string room_key { get; set; }
        public string room_url { get; set; }
        public string extension { get; set; }
        public string dorrivoId { get; set; }
        public string gateway_ip { get; set; }
        public string private_ip { get; set; }
        public string dial_in_no { get; set; }
        public string historyId { get; set; }
        public CallUser ownerDetails { get; set; }
        public string roomPin { get; set; }
        public string vpin { get; set; }
        public AdvancedOptions advancedOptions { get; set; }
    }

    /// <summary>
    /// Carries a token string, the whiteboard id and the host's identity and contact fields.
    /// </summary>
    public class WhiteBoardResponse
    {
        public string jwt { get; set; }
        public string whiteboardId { get; set; }
        public HostInfo hostInfo { get; set; }
    }
    public class HostInfo
    {
        public string _id { get; set; }
        public string name { get; set; }
        public string lname { get; set; }
        public string email { get; set; }
        public string phoneNo { get; set; }
    }

    /// <summary>
    /// Pairs a participant name with a whiteboard reply.
    /// </summary>
    public class ParticipantInfo
    {
        public string ParticipantName { get; set; }
        public WhiteBoardResponse Response { get; set; }
    }

    /// <summary>
    /// The stop flags are independent bools; nothing here requires exactly one of IsHostStop and
    /// IsSelfStop to be set.
    /// </summary>
    public class StopRequestModel
    {
        public bool IsHostStop { get; set; }
        public bool IsSelfStop { get; set; }
        public string HostName { get; set; }
        public bool IsWhiteBoard   { get; set; }
    }
}
