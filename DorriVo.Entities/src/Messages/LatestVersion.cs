/*
 * Holds an update type, an optional message and a force-update flag; omitted arguments leave the
 * message null and the flag false.
 */
namespace DorriVo.Entities.Messages
{
    public class LatestVersion
    {
        public string Type { get; set; }
        public bool ForceUpdate { get; set; }
        public string Message { get; set; }

        public LatestVersion(string type, string message = null, bool forceUpdate = false)
        {
            Type = type;
            ForceUpdate = forceUpdate;
            Message = message;
        }
    }
}
