/*
 * Holds the room link, extension, display name, PIN, audio and video choices, captcha visibility
 * and text, and transfer and URL flags used for a room lookup.
 */
namespace DorriVo.Entities.RequestModels
{
    public class RequestRoomDetails
    {
        public string link { get; set; }
        public string displayName { get; set; }
        public string pin { get; set; }
        public bool audio { get; set; }
        public bool video { get; set; }
        public bool isCaptchaVisible { get; set; }
        public string captureText { get; set; }
        public bool isOnAddTransferScreen { get; set; }
        public bool transferCall { get; set; }
        public bool isUrl { get; set; }
        public string extension { get; set; }
    }
}
