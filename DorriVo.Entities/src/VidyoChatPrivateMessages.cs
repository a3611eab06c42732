/*
 * Holds constant marker strings for private chat control messages sent to or from single
 * participants, covering video and audio start and stop, self mute, declines, cohost grants, role
 * changes and DTMF. Most pair a fixed token with an @ and an action suffix, and start and stop
 * messages share a token. Being const, the values are compiled into each referencing assembly.
 */
namespace DorriVo.Entities
{
    public static class VidyoChatPrivateMessages
    {
        /// <summary>
        /// PARTICIPANTSTARTVIDEOMSG and PARTICIPANTSTOPVIDEOMSG share a token and differ only in
        /// the START or STOP suffix.
        /// </summary>
        public const string PARTICIPANTSTARTVIDEOMSG = "MOKMJBNJDCBDSNFBSDFMNDSBFNMASDEIWEHDSA@START";
        public const string PARTICIPANTSTOPVIDEOMSG = "MOKMJBNJDCBDSNFBSDFMNDSBFNMASDEIWEHDSA@STOP";
        public const string PARTICIPANTSTARTAUDIOMSG = "ZFDSRTTOERJJDFBNDJKSFBNDFMNSDBBGNAERQW@START";
        public const string PARTICIPANTSTOPAUDIOMSG = "ZFDSRTTOERJJDFBNDJKSFBNDFMNSDBBGNAERQW@STOP";
        public const string PARTICIPANTENDCALLMSG = "BODSRTTOERJJDFBNDJKSFBNDFMNSDBBGNBRYERQW@END";
        /// <summary>
        /// These four self mute and unmute values contain no @; the action words are joined
        /// directly onto the token.
        /// </summary>
        public const string PARTICIPANTVIDEOUMMUTEMSG = "ASMJHJKHDKZQOWICSKJXZSELF_VIDEO_UMMUTE";
        public const string PARTICIPANTVIDEMUTEMSG = "AQWZJHJKHLZXQOWICSKJNBSELF_VIDEO_MUTE";
        public const string PARTICIPANTAUDIOUNMUTEMSG = "ACFJHJKHKYTQOWICSKJZXQSELF_AUDIO_UNMUTE";
        public const string PARTICIPANTAUDIOMUTEMSG = "ASPJHJKHAXZQOWICSKJRTSELF_AUDIO_MUTE";


        public const string PARTICIPANT_DECLINED_START_VIDEO = "ZFDSRTTOERJJDFBNDNDFMNSDBBG@VIDEO_DECLINE";

        /// <summary>
        /// Same text as the group FORCE_HARD_MUTE constant.
        /// </summary>
        public const string FORCE_HARD_MUTE = "SAGHKGHJAGJHGAYWTYDTDUY@FORCE_HARD_MUTE";

        // CoHost Changes
        public const string COHOST_GRANT = "COHEGUYGTUYGJHGBMABJIHJKJANMB@COHOST_GRANT";
        /// <summary>
        /// Shares its token with the group COHOST_REVOKE message and with COHOST_GRANT above.
        /// </summary>
        public const string COHOST_GUEST_GRANT = "COHEGUYGTUYGJHGBMABJIHJKJANMB@COHOST_GUEST_GRANT";
        /// <summary>
        /// Shares its token with PARTICIPANT_DECLINED_START_VIDEO; only the suffix differs.
        /// </summary>
        public const string PARTICIPANT_DECLINED_START_MIC = "ZFDSRTTOERJJDFBNDNDFMNSDBBG@MIC_DECLINE";
        /// <summary>
        /// Uses the same token as the group START_SHARE and OVERRIDESHARE messages.
        /// </summary>
        public const string HOST_COHOST_STOP_SHARE = "KJHEGUYGTUYGJHGBMABJIHJKJANMB@STOP_SHARE";
        public const string DOWNGRADE_PARTICIPANT = "HOSTSTASDDAHJDKDMNASBMADASHW@DOWNGRADE_PARTICIPANT";
        public const string UPGRADE_AUDIENCE = "HOSTSTASDDAHJDKDMNASBMADASHWE@UPGRADE_AUDIENCE";

        public const string DTMFMSG = "CAKASNKADNIHIHDAKNKAKDKSOWYURWGTWEBMHVB@DTMF";
    }
}
