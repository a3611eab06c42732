/*
 * Groups a user's favourite contacts, groups and VC room nodes into one response.
 */
using System.Collections.Generic;

namespace DorriVo.Entities.ResponseModels
{
    public class AllFavouritesResponceViewModel
    {
        public List<UserNodeModel> contacts { get; set; }
        public List<UserGroupModel> groups { get; set; }
        public List<VCRoomNodesModel> vcs { get; set; }
    }
}
