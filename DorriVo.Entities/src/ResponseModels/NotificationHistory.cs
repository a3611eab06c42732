/*
 * Notification history page. NotificaionResponseModel wraps an array of NotificationHistory
 * entries, each referring to a meeting, its creator and a call initiator as nested objects.
 * DeviceData is a separate shape holding a device token, id and type.
 */
using System;

namespace DorriVo.Entities.ResponseModels
{
    public class NotificaionResponseModel
    {
        /// <summary>
        /// Both values arrive as strings, so callers must parse them before using them as a flag or
        /// a number.
        /// </summary>
        public string moreAvailable { get; set; }
        public string unreadCount { get; set; }
        public NotificationHistory[] notificationHistory { get; set; }
    }

    public class NotificationHistory
    {
        public string _id { get; set; }
        public bool unread { get; set; }
        public string whetherExpired { get; set; }
        public string template { get; set; }
        /// <summary>
        /// Holds the nested meeting object with its times, topic and status, not just an id.
        /// </summary>
        public MeetingId meetingId { get; set; }
        public CreatedBy createdBy { get; set; }
        public string recipientId { get; set; }
        /// <summary>
        /// cOn and mOn are kept as strings while calledAt is a DateTime, so only calledAt is parsed
        /// into a date during deserialization.
        /// </summary>
        public string cOn { get; set; }
        public string mOn { get; set; }
        public string __v { get; set; }
        public CallInitiator callInitiator { get; set; }
        public string templateType { get; set; }
        public DateTime calledAt { get; set; }
    }
     public class MeetingId
    {
        public string _id { get; set; }    
        public DateTime startTime { get; set; }
        public DateTime endTime { get; set; }
        public string topic { get; set; }
        public string description { get; set; }
        public string status { get; set; }
    }
    public class CreatedBy
    {
        public string _id { get; set; }
        public string name { get; set; }

    }

    public class CallInitiator
    {
        public string userId { get; set; }
        public string userName { get; set; }
        public string email { get; set; }
        public string phoneNo { get; set; }
    }


    public class DeviceData
    {
        public string _id { get; set; }
      

        public string deviceToken { get; set; }
        public string deviceId { get; set; }
        public string deviceType { get; set; }
      
        
    }

}
