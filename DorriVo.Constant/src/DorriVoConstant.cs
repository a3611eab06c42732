/*
 * Holds process-wide session and settings values as static auto-properties that any code can read
 * or overwrite, with no validation or locking between them.
 */
using System;
using System.Collections.Generic;

namespace DorriVo.Constant
{
    public static class DorriVoConstant
    {
        public static string ShareLink { get; set; }
        public static string AddToDorrivoLink { get; set; }
        public static string Uid { get; set; }
        public static int ParticipantCount { get; set; }
        public static string Email { get; set; }
        public static string DisplayName { get; set; }
        public static string Refreshtoken { get; set; }
        public static string Accesstoken { get; set; }
        public static string GuestUserId { get; set; }
        public static bool JiocloudTokenRefreshed { get; set; }
        /// <summary>
        /// Both lists start as null because they have no initializer, so a list must be assigned
        /// before anything is added to it.
        /// </summary>
        public static List<string> DisconnectedUserlst { get; set; }
        public static List<string> UserActiveNamelst { get; set; }
        /// <summary>
        /// Both expiry values stay null until assigned.
        /// </summary>
        public static DateTime? AccesstokenExpiry { get; set; }
        public static DateTime? RefreshtokenExpiry { get; set; }
        public static string Vesrion { get; set; }
        /// <summary>
        /// This is the only property with a starting value; the rest begin as null, zero or false.
        /// </summary>
        public static int NotifyTimer { get; set; } = 5000;
    }
}
