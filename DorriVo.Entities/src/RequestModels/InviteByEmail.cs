/*
 * Wraps invitee addresses in one request, with one InviteByEmail object per email string.
 */
using System.Collections.Generic;

namespace DorriVo.Entities.RequestModels
{
    public class InviteByEmail
    {
        public string email { get; set; }
    }

    public class InviteByEmailRequest
    {
        public List<InviteByEmail> emails { get; set; }
    }
}
