/*
 * Pairs an ID and a display Value with a TimeZoneInfo, and ToString returns Value, so string
 * conversion shows that text.
 */
using System;

namespace DorriVo.Entities
{
    public class TimeZones
    {
        public int ID { get; set; }
        public string Value { get; set; }
        public TimeZoneInfo TZInfo { get; set; }
        public override string ToString() => Value;
    }
}
