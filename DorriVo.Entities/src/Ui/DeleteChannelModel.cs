/*
 * Pairs a UserGroupModel with an IsChannelForDelete flag. The parameterless constructor leaves the
 * group null and the flag false, while the other constructor sets both.
 */
using GalaSoft.MvvmLight;
using DorriVo.Entities;

namespace DorriVo.Entities.Ui
{
    public class DeleteChannelModel
    {
        // Region : Constructor
        public DeleteChannelModel()
        {

        }

        public DeleteChannelModel(UserGroupModel groupDetails, bool isChannelForDelete)
        {
            GroupDetails = groupDetails;
            IsChannelForDelete = isChannelForDelete;
        }
        #region Public Properties

        public UserGroupModel GroupDetails { get; set; }
        public bool IsChannelForDelete { get; set; }

        #endregion

    }
}
