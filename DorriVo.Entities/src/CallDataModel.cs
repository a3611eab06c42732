/*
 * Holds what one call carries between the client and its callers: the room and its access codes,
 * the owner and participants, media-engine tokens and ids, webinar and live-stream settings, and
 * the per-user mute and role flags. It is marked [Serializable] for serializer-based copying, and
 * PostRoomDetailsModel and DirectCallDataModel wrap it. It has no logic; agoraMaxParticipants is
 * the only property that starts at something other than its type default, namely 30.
 */
using System;
using System.Collections.Generic;
using DorriVo.Entities.ResponseModels;
using DorriVo.Entities.Ui.Meetings;
using DorriVo.Entities.RequestModels;

namespace DorriVo.Entities
{
    [Serializable]
    public class CallDataModel
    {
        /// <summary>
        /// Full participant records; userIds beside it holds ids only, and nothing here keeps the
        /// two lists in step.
        /// </summary>
        public List<CallUser> users { get; set; }
        public List<string> userIds { get; set; }

        public string userId { get; set; }

        public string callurl { get; set; }

        public string room { get; set; }

        public string owner { get; set; }

        public string owner_id { get; set; }

        public string title { get; set; }

        public string owner_name { get; set; }
        public string is_disconnect { get; set; }


        public string room_id { get; set; }

        public string owner_phoneNo { get; set; }

        public string owner_emailId { get; set; }
        public string group_id { get; set; }

        public string token { get; set; }


        public string extension { get; set; }

        public string gateway_ip { get; set; }
        public string historyId { get; set; }

        public string meetingId { get; set; }

        public string dorrivoId { get; set; }
        public List<CallVc> vcs { get; set; }

        public List<ManualIps> manualIps { get; set; }

        public string tenantId { get; set; }

        public string owner_tenantId { get; set; }

        /// <summary>
        /// room_pin and roomPIN are separate properties; a value set in one is not copied to the
        /// other.
        /// </summary>
        public string room_pin { get; set; }

        public string vpin { get; set; }
        public string participantEndPointType { get; set; }
        public string participantEndPointName { get; set; }
        public string machineIp { get; set; }

        public long time { get; set; }

        public string roomPIN { get; set; }

        /// <summary>
        /// Nullable so an absent start time stays null rather than becoming DateTime.MinValue.
        /// </summary>
        public DateTime? startTime { get; set; }

        public bool isRestrictedMeeting { get; set; }

        /// <summary>
        /// Nullable: null means no value was supplied, which is distinct from false.
        /// </summary>
        public bool? isWebinar { get; set; }

        public WebinarOptions webinarOptions { get; set; }

        public Webinar webinar { get; set; }

        /// <summary>
        /// Three stream targets here and three keyed by dorrivoId below, each an independent
        /// PortalStream that may be null.
        /// </summary>
        public PortalStream ytlivestream { get; set; }

        public PortalStream fblivestream { get; set; }

        public PortalStream rtmplivestream { get; set; }

        public PortalStream ytlivestreamByDorrivoId { get; set; }

        public PortalStream fblivestreamByDorrivoId { get; set; }

        public PortalStream customlivestreamByDorrivoId { get; set; }

        public LegacyConnect legacyConnect { get; set; }

        public bool transferCall { get; set; }

        public int? qnaTimeLimit { get; set; }

        public bool isClassroomMode { get; set; }

        public string agoraToken { get; set; }

        public string agoraRtmToken { get; set; }
        
        public int agoraUid { get; set; }

        public AgoraScreenShareDetails agoraScreenShareInfo { get; set; }

        public string mediaEngine { get; set; }

        public string host { get; set; }

        public string hostId { get; set; }

        public string scheduleMeetingId { get; set; }

        public bool isScheduledMeeting { get; set; }

        public bool isCoHost { get; set; }

        public int speakerCount { get; set; }

        /// <summary>
        /// Soft and hard mute for video and audio are four independent flags; nothing here ties a
        /// hard mute to the matching soft one.
        /// </summary>
        public bool isSoftVideoMute { get; set; }

        public bool isHardVideoMute { get; set; }

        public bool isHardMute { get; set; }

        public bool isSoftMute { get; set; }

        public string topic { get; set; }
        public bool forBetaTesting { get; set; }
        public string eventTime { get; set; }
        public bool isOneToOneCall { get; set; }

        public ImageMeta owner_imageMeta { get; set; }

        public bool isRecordingAllowedForRoom { get; set; }

        /// <summary>
        /// Any instance built through the constructor starts with a limit of 30 rather than 0.
        /// </summary>
        public int agoraMaxParticipants { get; set; } = 30;
    }
}
