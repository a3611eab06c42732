/*
 * Plain data shapes for chat threads. ChatThreadResponse holds one page of ChatThread records,
 * with a total count and a more-available flag. ThreadInfo is a separate thread shape whose
 * members and unread count use different types. ChatThread can be shallow-copied through Clone and
 * builds a display name from name and lname.
 */
using System;
using System.Collections.Generic;

namespace DorriVo.Entities.ResponseModels
{

    public class ThreadInfo
    {
        public string _id { get; set; }
        public List<MemberInfo> members { get; set; }
        public List<string> admins { get; set; }
        public string status { get; set; }
        public string name { get; set; }
        public string context { get; set; }
        public string createdBy { get; set; }
        public DateTime cOn { get; set; }
        public DateTime mOn { get; set; }
        public int __v { get; set; }
        /// <summary>
        /// Held as a string here, while ChatThread.unreadCount is an int.
        /// </summary>
        public string unreadCount { get; set; }
    }

    public class ChatThreadResponse
    {
        public int totalCount { get; set; }
        public bool moreAvailable { get; set; }
        public List<ChatThread> threads { get; set; }
    }
    public class ChatThread : ICloneable
    {
        /// <summary>
        /// MemberwiseClone makes a shallow copy, so the members and admins lists are shared: adding
        /// to the clone's list also changes the original's. The caller must cast the returned
        /// object back to ChatThread.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }

        public List<Member> members { get; set; }
        public List<string> admins { get; set; }
        public string status { get; set; }
        public string name { get; set; }
        public string _id { get; set; }
        public string context { get; set; }
        public string createdBy { get; set; }
        public string tenantId { get; set; }
        public DateTime cOn { get; set; }
        public DateTime mOn { get; set; }
        public int __v { get; set; }
        public int unreadCount { get; set; }

        public string FullName
        {
            get
            {
                if (!string.IsNullOrEmpty(lname))
                    return name + " " + lname;
                return name;
            }
        }

        public string lname { get; set; }
        public string dorrivoId { get; set; }
        public string lastMessageId { get; set; }
        public string meetingTopic { get; set; }
        public bool isRestrictedChat { get; set; }

    }
}
