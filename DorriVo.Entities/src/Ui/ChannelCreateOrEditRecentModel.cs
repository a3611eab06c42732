/*
 * Carries a UserGroupModel plus flags describing a channel request that can come from the recents
 * view. The second constructor sets the group and four flags, and its optional flags default to
 * false.
 */
using GalaSoft.MvvmLight;
using DorriVo.Entities;

namespace DorriVo.Entities.Ui
{
    public class ChannelCreateOrEditRecentModel
    {
        // Region : Constructor
        public ChannelCreateOrEditRecentModel()
        {

        }
        public ChannelCreateOrEditRecentModel(UserGroupModel groupDetails, bool isChannelCreate, bool isShowUserDetails = false, bool isFromRecentsPage = false,bool isChannelCreateAndChat=false)
        {
            GroupDetails = groupDetails;
            IsChannelCreate = isChannelCreate;
            IsShowUserDetails = isShowUserDetails;
            IsFromRecentsPage = isFromRecentsPage;
            IsChannelCreateAndChat = isChannelCreateAndChat;
        }
        #region Public Properties

        public UserGroupModel GroupDetails { get; set; }
        /// <summary>
        /// Neither constructor sets IsChannelEdit, IsChatInviteOthers or IsNewChat, so callers must
        /// assign them after construction when needed.
        /// </summary>
        public bool IsChannelEdit { get; set; }
        public bool IsChannelCreate { get; set; }
        public bool IsChannelCreateAndChat { get; set; }
        public bool IsShowUserDetails { get; set; }
        public bool IsFromRecentsPage { get; set; }
        public bool IsChatInviteOthers { get; set; }
        public bool IsNewChat { get; set; }
        #endregion

    }
}
