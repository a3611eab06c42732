/*
 * Models one page of recent call history. totalCount and moreAvailable describe paging, and each
 * CallHistory entry holds the room, user, creation time, call type, missed-call flag and member
 * list.
 */
using System;
using System.Collections.Generic;

namespace DorriVo.Entities.ResponseModels
{
    public class RecentCallHistoryDataModel
    {
        public int totalCount { get; set; }
        public bool moreAvailable { get; set; }
        public List<CallHistory> callHistory { get; set; }
    }

    public class CallHistory
    {
        public string _id { get; set; }

        public string roomId { get; set; }
        public string userId { get; set; }
        public DateTime cOn { get; set; }

        public string dorrivoId { get; set; }

        public bool isOneToOne { get; set; }

        public string ownerName { get; set; }
        public ImageMeta imageMeta { get; set; }

        public bool isMissedCall { get; set; }
        public string typeOfCall { get; set; }

        public string title { get; set; }
        public string groupId { get; set; }
        public List<CallMembers> members { get; set; }
    }

    public class CallMembers
    {
        public string userId { get; set; }

        public string name { get; set; }

        public string lname { get; set; }
        public ImageMeta imageMeta { get; set; }

        public string callRole { get; set; }

        public string status { get; set; }

        /// <summary>
        /// isFavourite and inAnActiveCall are strings, not bools, so any check on them must compare
        /// text.
        /// </summary>
        public string isFavourite { get; set; }
        public string fabId { get; set; }
        public string inAnActiveCall { get; set; }

    }
}
