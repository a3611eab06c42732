/*
 * Presence event wrapper pairing an event name with one user's online flag and status; the @
 * prefix lets the keyword event serve as a property name.
 */
namespace DorriVo.Entities.ResponseModels
{
    public class IsOnlineDetails
    {
        public string @event { get; set; }

        public IsOnline data { get; set; }
      
    }

    public class IsOnline
    {
        public string userId { get; set; }
        public string tenantId { get; set; }
        public string email { get; set; }
        public bool isonline { get; set; }

        public string status { get; set; }
    }
}
