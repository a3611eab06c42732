/*
 * Holds one call-history entry as plain settable properties with no logic of its own. The members
 * list holds CallUser items and manualIps holds ManualIps items, and both start as null rather
 * than empty.
 */
using DorriVo.Entities.RequestModels;
using System;
using System.Collections.Generic;

namespace DorriVo.Entities
{
    public class CallHistoryModel
    {
        
        public List<CallUser> members { get; set; }
        public string _id { get; set; }
        public bool groupModified { get; set; }
        public string room { get; set; }
        public string roomId { get; set; }
        public string roomUrl { get; set; }
        public string extension { get; set; }
        public string userId { get; set; }
        public string ownerName { get; set; }
        public string ownerPhoneNo { get; set; }
        public string ownerEmailId { get; set; }
        public string tenantId { get; set; }
        public string groupId { get; set; }
        public bool isActive { get; set; }
        public bool inAnActiveCall { get; set; }
        public List<ManualIps> manualIps { get; set; }
        /// <summary>
        /// The DateTime properties here read as DateTime.MinValue until they are assigned.
        /// </summary>
        public DateTime cOn { get; set; }
        public DateTime mOn { get; set; }
        public int __v { get; set; }

        /// <summary>
        /// isMissedCall starts false, and __v starts at zero until set.
        /// </summary>
        public bool isMissedCall { get; set; }

        public string meetingId { get; set; }

        public DateTime endMeeting { get; set; }

        public DateTime startMeeting { get; set; }

        public string ownerTenantId { get; set; }
        public string dorrivoId { get; set; }
        /// <summary>
        /// title starts as an empty string, so a fresh instance returns no null here, while every
        /// other string property starts null.
        /// </summary>
        public string title { get; set; } = string.Empty;
    }
}
