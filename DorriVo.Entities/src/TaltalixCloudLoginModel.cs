/*
 * Login and logout request bodies. The login carries a device type, user id and a DeviceInfoModel
 * with device key and app name; the logout carries revokeAll and forceLogout as strings with the
 * same device info.
 */
namespace DorriVo.Entities
{
    public class TaltalixCloudLoginModel
    {
        public string deviceType { get; set; }
        public string userId { get; set; }
        public DeviceInfoModel deviceInfo { get; set; }
    }
    public class DeviceInfoModel
    {
        public string deviceKey { get; set; }
        public string appName { get; set; }
    }

    public class TaltalixCloudLoggOutModel
    {
        public string revokeAll { get; set; }
        public string forceLogout { get; set; }
        public DeviceInfoModel devices { get; set; }
    }

}
