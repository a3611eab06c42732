/*
 * Declares group management: creating or editing a group, loading the group list with optional
 * search and paging, loading groups in the background, resetting state and deleting a group node.
 */
namespace NORVITRO.ModelLayer.Interfaces
{
    using DorriVo.Entities;
    using DorriVo.Entities.DTOs;
    using NORVITRO.Services.Models;
    using System.Collections.ObjectModel;
    using System.Threading.Tasks;
    /// <summary>
    /// GroupsModel Instance
    /// </summary>
    public interface IGroupsModel
    {
        /// <summary>
        /// CreateOrEditGroupDetails
        /// </summary>
        /// <param name="userGroupViewModel"></param>
        /// <param name="isShowUserDetails"></param>
        /// <returns></returns>
        Task<ServiceResult<UserGroupModel>> CreateOrEditGroupDetails(UserGroupDto userGroupViewModel, bool isShowUserDetails);
        /// <summary>
        /// searchString defaults to null and nextSet to false.
        /// </summary>
        Task<ObservableCollection<UserGroupDto>> LoadGroupsList(string searchString = null, bool nextSet = false);

        void LoadGroupsInBackground();

        void ResetValues();
        /// <summary>
        /// Takes raw content and url strings plus event category and action, and reports success as
        /// ServiceResult&lt;bool&gt;.
        /// </summary>
        Task<ServiceResult<bool>> DeleteGroupNodeAPI(string content, string url, string eventCategory, string eventAction);
    }
}
