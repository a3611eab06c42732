/*
 * Lists breakout rooms by name; each BreakoutRoom carries only its name string.
 */
using System.Collections.Generic;

namespace DorriVo.Entities.RequestModels
{
    public class BreakOutRoomModel
    {
        public List<BreakoutRoom> breakoutRooms { get; set; }
    }

    public class BreakoutRoom
    {
        public string name { get; set; }
    }
}
