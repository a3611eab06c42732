/*
 * Outcome of sending invites: each SendInviteModel reports success, a message, a type and the
 * entity invited, and SentInvites collects them in a list.
 */
using System.Collections.Generic;

namespace DorriVo.Entities
{
    public class SendInviteModel
    {
        public bool success { get; set; }
        public string message { get; set; }
        public string type { get; set; }
        public string entity { get; set; }
    }

    public class SentInvites
    {
        public List<SendInviteModel> invites { get; set; }
    }
}
