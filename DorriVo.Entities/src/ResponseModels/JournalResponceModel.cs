/*
 * Journal list reply: each JournalModel wraps JournalData, whose MetaData pairs an event name with
 * a data payload.
 */
using System;
using System.Collections.Generic;

namespace DorriVo.Entities.ResponseModels
{
    public class JournalResponceModel
    {
        public List<JournalModel> journals { get; set; }
    }

    public class JournalModel
    {
        public string unread { get; set; }
        public bool status { get; set; }
        public string _id { get; set; }
        public string userId { get; set; }
        public JournalData journalData { get; set; }
        public DateTime cOn { get; set; }
        public DateTime mOn { get; set; }
        public int __v { get; set; }
    }

    public class MetaData
    {
        public string @event { get; set; }
        /// <summary>
        /// Typed object, so the payload shape can vary by event. Newtonsoft fills it with a JSON
        /// token, which the caller then converts.
        /// </summary>
        public object data { get; set; }
    }

    public class JournalData
    {
        public MetaData metaData { get; set; }
    }
}
