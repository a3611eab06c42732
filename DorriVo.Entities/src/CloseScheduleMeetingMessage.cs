/*
 * Holds one settable string, Type, and no other state.
 */
using System;

namespace DorriVo.Entities
{
    public class CloseScheduleMeetingMessage
    {
        public string Type { get; set; }
    }
}
