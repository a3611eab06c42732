/*
 * Carries a UserGroupModel plus flags describing a channel create or edit request. The second
 * constructor sets the group and three flags, with isShowUserDetails and isFromRecentsPage
 * defaulting to false.
 */
using GalaSoft.MvvmLight;
using DorriVo.Entities;

namespace DorriVo.Entities.Ui
{
    public class ChannelCreateOrEditModel
    {
        // Region : Constructor
        public ChannelCreateOrEditModel()
        {

        }

        public ChannelCreateOrEditModel(UserGroupModel groupDetails, bool isChannelCreate, bool isShowUserDetails = false, bool isFromRecentsPage = false)
        {
            GroupDetails = groupDetails;
            IsChannelCreate = isChannelCreate;
            IsShowUserDetails = isShowUserDetails;
            IsFromRecentsPage = isFromRecentsPage;
        }
        #region Public Properties

        public UserGroupModel GroupDetails { get; set; }
        public bool IsChannelCreate { get; set; }
        public bool IsShowUserDetails { get; set; }
        public bool IsFromRecentsPage { get; set; }
        /// <summary>
        /// Neither constructor sets IsChatInviteOthers or IsChannelEdit, so both stay false unless
        /// they are assigned after construction.
        /// </summary>
        public bool IsChatInviteOthers { get; set; }
        public bool IsChannelEdit { get; set; }
        #endregion

    }
}
