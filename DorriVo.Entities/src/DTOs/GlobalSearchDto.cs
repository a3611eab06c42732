/*
 * Groups one global search response into contacts, groups, VC rooms and invitable contacts; each
 * list stays null until assigned.
 */
using System.Collections.Generic;

namespace DorriVo.Entities.DTOs
{
    public class GlobalSearchDto
    {
        public List<UserNodeDto> Contacts { get; set; }
        public List<UserGroupDto> Groups { get; set; }
        public List<VcRoomNodesDto> VCS { get; set; }
        public List<UserNodeDto> InviteContacts { get; set; }       
    }
}
