/*
 * Models a page of chat-thread messages together with related member data.
 * ChatThreadMessageResponse wraps one page: the thread's totalCount and unreadCount, moreAvailable
 * to signal further pages, and the messages themselves. Each Message combines content and system
 * parts with per-recipient read state, creator names and timestamps. MemberThreadInfo pairs a
 * member id with its thread and member details, and MemberInfo can be copied through ICloneable.
 */
using DorriVo.Entities.RequestModels;
using DorriVo.Entities.Ui;
using System;
using System.Collections.Generic;

namespace DorriVo.Entities.ResponseModels
{
    public class ChatThreadMessageResponse
    {
        public int totalCount { get; set; }
        public int unreadCount { get; set; }
        public bool moreAvailable { get; set; }
        public List<Message> messages { get; set; }
    }

    public class Recipient
    {
        public bool unread { get; set; }
        public string userId { get; set; }
    }

    public class Message
    {
        public MessageComponent messageComponent { get; set; }
        public SystemComponent systemComponent { get; set; }
        public string[] messageIdsToBeUpdated { get; set; }
        public string action { get; set; }
        public string status { get; set; }
        public string dorrivoId { get; set; }
        public string type { get; set; }
        public string _id { get; set; }
        public string createdBy { get; set; }
        public string threadId { get; set; }
        public string tenantId { get; set; }
        /// <summary>
        /// Tracks read state per recipient, with one unread flag for each userId.
        /// </summary>
        public List<Recipient> recipients { get; set; }
        /// <summary>
        /// cOn and mOn are non-nullable DateTime values, so an unassigned one holds
        /// DateTime.MinValue.
        /// </summary>
        public DateTime cOn { get; set; }
        public DateTime mOn { get; set; }
        public int __v { get; set; }

        /// <summary>
        /// This unreadCount is text, unlike the int unreadCount on ChatThreadMessageResponse, so
        /// numeric use needs parsing.
        /// </summary>
        public string unreadCount { get; set; }

        public string journalId { get; set; }

        public string creatorsName { get; set; }
        public string creatorsLName { get; set; }

        public string context { get; set; }
        public ImageMeta imageMeta { get; set; }
    }

    public class MemberThreadInfo
    {
        public string member { get; set; }
        public ThreadInfo threadInfo { get; set; }
        public MemberInfo memberInfo { get; set; }
    }

    public class MemberInfo : ICloneable
    {
        public string _id { get; set; }
        public string participantName { get; set; }
        public string lname { get; set; }
        public string name { get; set; }
        public string phoneNo { get; set; }
        public bool IsNewMessage { get; set; }
        public bool IsTick { get; set; }
        public bool isOTT { get; set; }
        public bool isDataProtection { get; set; }
        public string tenantId { get; set; }

        /// <summary>
        /// MemberwiseClone makes a shallow copy, but every field is a string or a bool, so setting
        /// a property on the copy leaves the original unchanged.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }

    public class ImageMetaInfo
    {
        public string baseurl { get; set; }
        public string filePath { get; set; }
        public string mOn { get; set; }
        public string path { get; set; }
    }
}
