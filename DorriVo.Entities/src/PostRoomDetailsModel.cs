/*
 * Event envelope that sends a CallDataModel under an event name; [Serializable] like its payload.
 */
using System;

namespace DorriVo.Entities
{
    [Serializable]
    public class PostRoomDetailsModel
    {
        public string @event { get; set; }
        public CallDataModel data { get; set; }
    }
}
