/*
 * Reply shape for a direct call: a history id, topic, start time, a per-user status list and room
 * connection info. UserStatusArr builds FullName by joining name and lname with a space only when
 * lname is non-empty, so "A" and "B" give "A B" and an empty lname gives "A".
 */
using DorriVo.Entities.Ui;
using System;
using System.Collections.Generic;

namespace DorriVo.Entities.ResponseModels
{
    public class DirectCallResponseModel
    {
        public string historyId { get; set; }
        public string topic { get; set; }

        public List<UserStatusArr> userStatusArr { get; set; }

        public DateTime startTime { get; set; }
        /// <summary>
        /// Type comes from DorriVo.Entities.Ui, so this reply model depends on the UI entities
        /// namespace.
        /// </summary>
        public DorriVoParticipants roomConnectionStatusInfo { get; set; }
    }

    public class UserStatusArr
    {
        public string _id { get; set; }

        public string lname { get; set; }
        public string name { get; set; }

        public string status { get; set; }

        public string FullName
        {
            get
            {

                if (!string.IsNullOrEmpty(lname))
                    return name + " " + lname;
                return name;
            }
        }
    }
}
