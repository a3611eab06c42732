/*
 * LogCollection keeps a list of LogModel entries plus file name, date pattern and folder strings
 * that stay null until set. Its constructor stores the given list itself, not a copy. Each
 * LogModel stores its date as text.
 */
using System;
using System.Collections.Generic;

namespace DorriVo.Entities.Messages
{
    public class LogCollection
    {
        public string LogFileName { get; set; }
        public string DatePattern { get; set; }
        public string LogFolder { get; set; }
        public List<LogModel> LogData { get; set; }

        public LogCollection(List<LogModel> loggingData)
        {
            this.LogData = loggingData;
        }
    }

    public class LogModel
    {
        public string EntityName { get; set; }
        public string DateTime { get; set; }
        public string LogLevel { get; set; }
        public string LogMessage { get; set; }
        public Exception LogException { get; set; }

    }
}
