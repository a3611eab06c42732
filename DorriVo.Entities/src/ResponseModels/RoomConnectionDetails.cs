/*
 * Flat record of room access details (ID, PIN, key), the user's contact and status fields, and one
 * participant's name, URI, id and endpoint name and type. Every property is a string, so any
 * numeric value arrives as text.
 */
namespace DorriVo.Entities.ResponseModels
{
    public class RoomConnectionDetails
    {
        public string roomID { get; set; }
        public string roomPin { get; set; }
        public string roomkey { get; set; }
        public string name { get; set; }
        public string phoneNo { get; set; }
        public string dorrivoId { get; set; }
        public string status { get; set; }
        public string emailId { get; set; }
        public string machineIp { get; set; }
        public string participantName { get; set; }
        public string participantUri { get; set; }
        public string participantId { get; set; }
        public string participantEndPointName { get; set; }
        public string participantEndPointType { get; set; }
    }
}
