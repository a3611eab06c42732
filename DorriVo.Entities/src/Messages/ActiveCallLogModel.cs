/*
 * Wraps a list of log entries, each carrying one ElkLogModel, so a batch of log records travels as
 * one object.
 */
using System.Collections.Generic;

namespace DorriVo.Entities.Messages
{
    public class ElkLogs {
        public ElkLogs(List<ElkLogEntry> elkLogData)
        {
            ElkLogData = elkLogData;
        }
        public List<ElkLogEntry> ElkLogData { get; set; }

    }
    public class ElkLogEntry
    {
        public ElkLogModel   LogData { get; set; }
    }

}
