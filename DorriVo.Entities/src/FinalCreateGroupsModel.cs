/*
 * Pairs a UserGroupModel with flags that say whether it is being created, edited, deleted or
 * changed.
 */
namespace DorriVo.Entities
{
    public class FinalCreateGroupsModel
    {
        public UserGroupModel UserGroupModel { get; set; }
        public bool IsCreate { get; set; }
        public bool IsEdit { get; set; }
        public bool IsDelete { get; set; }
        public bool IsChanged { get; set; }
        /// <summary>
        /// The parameterless constructor leaves the group null and every flag false.
        /// </summary>
        public FinalCreateGroupsModel() { }

        /// <summary>
        /// IsDelete is not a parameter, so it stays false unless assigned afterwards; isChanged
        /// defaults to false.
        /// </summary>
        public FinalCreateGroupsModel(UserGroupModel userGroupModel, bool isCreate, bool isEdit, bool isChanged = false)
        {
            this.UserGroupModel = userGroupModel;
            this.IsCreate = isCreate;
            this.IsEdit = isEdit;
            this.IsChanged = isChanged;
        }
    }
}
