/*
 * Groups one search result set by kind: contacts, groups, VC rooms and users, plus the extra
 * contacts_ex and users_un lists, which share the UserNodeModel type.
 */
using System.Collections.Generic;

namespace DorriVo.Entities.ResponseModels
{
    public class GlobalSearchResponseModel
    {
        public List<UserNodeModel> contacts { get; set; }

        public List<UserGroupModel> groups { get; set; }

        public List<VCRoomNodesModel> vcs { get; set; }

        public List<UserNodeModel> users { get; set; }

        public List<UserNodeModel> contacts_ex { get; set; }
        public List<UserNodeModel> users_un { get; set; }
    }
}
