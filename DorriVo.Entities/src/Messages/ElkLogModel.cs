
/*
 * Describes one log record as nested objects. ElkLogModel holds user, meeting, timing and build
 * fields. It also holds an AgoraInfoLog with channel and uid, a DeviceInfoLog with device and OS
 * details, and an ErrorElk with message and stack text. Property names stay lower-case as written,
 * and timestamp is a string, not a date.
 */
namespace DorriVo.Entities.Messages
{
    public class ElkLogModel
    {
        public string lname { get; set; }
        public int level { get; set; }
        public string meetingId { get; set; }
        public string userId { get; set; }
        public string name { get; set; }
        public string identity { get; set; }
        public string timestamp { get; set; }
        public string clientType { get; set; }
        public AgoraInfoLog agoraInfo { get; set; }
        public DeviceInfoLog deviceInfo { get; set; }
        public string userAgent { get; set; }
        public string build_version { get; set; }
        public ErrorElk error { get; set; }
    }

    public class AgoraInfoLog
    {
        public string channel { get; set; }
        public int uid { get; set; }
    }

    public class DeviceInfoLog
    {
        public string deviceUid { get; set; }
        public string deviceType { get; set; }
        public string osVersion { get; set; }
    }

    public class ErrorElk
    {
        public string message { get; set; }
        public string stack { get; set; }
    }


}
