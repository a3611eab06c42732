/*
 * Basic room record: id, admin, extension, gateway address, room and operator keys, and replay and
 * tenant URLs.
 */
namespace DorriVo.Entities
{
    public class RoomDetailsModel
    {
        public string id { get; set; }
        public string admin { get; set; }
        public string extension { get; set; }
        public string gatewayIP { get; set; }
        public string key { get; set; }
        public string operatorKey { get; set; }
        public string replayURL { get; set; }
        public string tenantURL { get; set; }
    }
}
