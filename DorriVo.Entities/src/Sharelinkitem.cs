/*
 * Process-wide share-link values held in static properties, so every reader sees the last value
 * set; LoginFile and sharelink are fixed read-only values.
 */
namespace DorriVo.Entities
{
    public static class Sharelinkitem
    {
        public static string PIN { get; set; }
        public static string AttendeeURL { get; set; }
        public static string StreamingURL { get; set; }
        public static readonly string LoginFile = "LOGINDORRIVO";
        public static readonly bool sharelink = false;
    }

}
