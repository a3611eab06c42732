/*
 * Declares an empty class and a second one holding a single exception.
 */
using System;

namespace DorriVo.Entities.Messages
{
    public class ConnectorTimeOutMessage
    {
    }

    public class ConnectorTimerExceptionMessage
    {
        public Exception ExceptionDetail { get; set; }
    }
}
