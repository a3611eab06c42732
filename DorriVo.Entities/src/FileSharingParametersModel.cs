/*
 * Parameters for one file-sharing call: the object key, request hash, owner id and timestamp, an
 * event category and action, the target URI and a payload, all as strings.
 */
using System;

namespace DorriVo.Entities
{
    public class FileSharingParametersModel
    {
        public string ObjectKey { get; set; }
        public string RequestHash { get; set; }
        public string DorrivoId { get; set; }
        public string TimeStamp { get; set; }
        public string EventCategory { get; set; }
        public string EventAction { get; set; }
        public string Uri { get; set; }
        public string PayLoad { get; set; }
    }
}
