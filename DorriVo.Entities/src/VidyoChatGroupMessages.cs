/*
 * Holds constant marker strings for group chat control messages, most made of a fixed token, an @
 * and an action word such as START or STOP. Related messages share the token before the @, so a
 * start and stop pair differs only in the suffix. As const fields, these values are copied into
 * every assembly that references them at compile time, so changing one means rebuilding those
 * assemblies.
 */
namespace DorriVo.Entities
{
    public static class VidyoChatGroupMessages
    {
        public const string HOSTSTARTVIDEOMSG = "ASDBSAHJDKDMNASBMASHWQEQWOECBEIWURGEWFBDSN@START";
        public const string HOSTSTOPVIDEOMSG = "ASDBSAHJDKDMNASBMASHWQEQWOECBEIWURGEWFBDSN@STOP";
        public const string HOSTSTARTAUDIOMSG = "CVXVFGRGKMWQEWQIEJUIIOIQWEJOIQWJEOIJQWIEJQ@START";
        public const string HOSTSTOPAUDIOMSG = "CVXVFGRGKMWQEWQIEJUIIOIQWEJOIQWJEOIJQWIEJQ@STOP";
        public const string HOSTDISCONNECTCALLMSG = "QWEJKQKWEBKJCBXFCJDFKJSDSFDSFDSFDSFDS@ENDCALL";
        public const string LOCKROOMMSG = "ASFSDFASIJOIIKIJINBNMBLESIFJDBHHJRBMBNXXZC@LOCK";
        public const string UNLOCKROOMMSG = "POIYGNSGJLEGTBSKDBPEBHFTEKSSALND@UNLOCK";
        // REcording
        public const string HOST_START_RECORDING = "RECSTAHJDKDMNASBMASHWQEQWOECBEIWURGEWFBDSN@START";

        /// <summary>
        /// Shares its token with HOST_START_RECORDING above; only the START or STOP suffix tells
        /// them apart.
        /// </summary>
        public const string HOST_STOP_RECORDING = "RECSTAHJDKDMNASBMASHWQEQWOECBEIWURGEWFBDSN@STOP";

        public const string HOST_START_CALL = "CONSTAHJDKDMNASBMASHWQEQWOECBEIWURGEWFBDSN@STARTCALL";

        public const string HOST_START_WHITEBOARD = "WHHEGUYGTUYGJHGBMABJIHJKJANRD@START_WHITEBOARD";

        public const string HOST_STOP_WHITEBOARD = "WHHEGUYGTUYGJHGBMABJIHJKJANRD@STOP_WHITEBOARD";

        /// <summary>
        /// Same text as VidyoChatPrivateMessages.FORCE_HARD_MUTE, so a string equal to one equals
        /// the other.
        /// </summary>
        public const string FORCE_HARD_MUTE = "SAGHKGHJAGJHGAYWTYDTDUY@FORCE_HARD_MUTE";

        public const string FORCE_HARD_UNMUTE = "SAGHKGHJAGJHGAYWTYDTDUY@FORCE_HARD_UNMUTE";

        /// <summary>
        /// The four hand-raise constants share one token and differ only after the @.
        /// </summary>
        public const string HAND_RAISE = "QSGXVGHSVXHSGVGVSDJHBSOUYIUY@HAND_RAISE";
        public const string HOST_LOWER_ALL_HANDS = "QSGXVGHSVXHSGVGVSDJHBSOUYIUY@LOWER_ALL_HANDS";
        public const string HOST_LOWER_HAND = "QSGXVGHSVXHSGVGVSDJHBSOUYIUY@HOST_LOWER_HAND";
        public const string PARTICIPANT_LOWER_HAND = "QSGXVGHSVXHSGVGVSDJHBSOUYIUY@PARTICIPANT_LOWER_HAND";
        /// <summary>
        /// Shares its token with the private COHOST_GRANT and COHOST_GUEST_GRANT messages.
        /// </summary>
        public const string COHOST_REVOKE = "COHEGUYGTUYGJHGBMABJIHJKJANMB@COHOST_REVOKE";
        public const string COHOST_URI = "COHOSTURIEWBUBBWBWEFWEJBJKBBHJKJANRD @COHOST_URI";
        public const string START_SHARE = "KJHEGUYGTUYGJHGBMABJIHJKJANMB@START_SHARE";
        public const string HOST_PARTICIPANT_REACTION_SHARE = "PEERVGHSVXHSGVGPQRJHBSOUYSDQ@REACTION_SHARE";

        /// <summary>
        /// Uses the same token as START_SHARE and the private HOST_COHOST_STOP_SHARE; only the
        /// suffix differs.
        /// </summary>
        public const string OVERRIDESHARE = "KJHEGUYGTUYGJHGBMABJIHJKJANMB@OVERRIDE";
    }
}
