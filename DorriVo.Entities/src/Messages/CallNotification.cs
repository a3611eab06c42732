/*
 * Carries notification text, a type, a duration and an optional user id and name; the constructor
 * sets the first three and leaves the user fields null.
 */
using DorriVo.Constant;
using System;
using System.Web.UI;

namespace DorriVo.Entities.Messages
{
    public class CallNotification
    {
        public string Message { get; set; }
        public string Type { get; set; }
        public int Duration { get; set; }
        public string userId { get; set; }
        public string userName { get; set; }
        public CallNotification(string message, string type = "Message", int duration = 3000)
        {
            Message = message;
            Type = type;
            Duration = duration;
        }
    }
}
