/*
 * Holds a guest's details for joining the room identified by dorrivoId, room ID and PIN, together
 * with contact and device fields.
 */
namespace DorriVo.Entities.RequestModels.Conference
{
    public class GuestLogin
    {
        public string dorrivoId { get; set; }
        public string roomID { get; set; }
        public string roomPin { get; set; }
        public string name { get; set; }
        public string phoneNo { get; set; }
        public string emailId { get; set; }
        /// <summary>
        /// Starts as "windows", so the endpoint type has a value even when no caller assigns it.
        /// </summary>
        public string participantEndPointType { get; set; } = "windows";
        public string participantEndPointName { get; set; }
        public string machineIp { get; set; }
        public string deviceId { get; set; }
    }
}
