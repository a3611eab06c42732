/*
 * ParticipantRefresh pairs an optional Windows Forms timer with an event name and a data payload.
 * The payload carries source and device ids, an event time and a participant list.
 */
using DorriVo.Entities.Socket;
using DorriVo.Entities.Ui;
using System;
using System.Collections.Generic;

namespace DorriVo.Entities.Messages
{
    public class ParticipantRefresh
    {
        public System.Windows.Forms.Timer Timer { get; set; }
        /// <summary>
        /// The @ prefix lets the C# keyword event be used as the property name, which is simply
        /// event.
        /// </summary>
        public string @event { get; set; }
        public ParticipantRefreshData data { get; set; }
    }
    public class ParticipantRefreshData
    {
        public string dorrivoId { get; set; }
        public string actionType { get; set; }
        public DateTime eventTime { get; set; }
        public bool isPortal { get; set; }
        public string eventType { get; set; }
        public string deviceId { get; set; }
        public string sourceName { get; set; }
        public string sourceId { get; set; }
        public List<DorriVoGetParticipant> data { get; set; }
    }
}
