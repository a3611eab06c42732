namespace NORVITRO.ModelLayer.Interfaces
{
    using DorriVo.Entities;
    using DorriVo.Entities.DTOs;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Threading.Tasks;
    /// <summary>
    /// GlobalSearchModel Instance
    /// </summary>
    public interface IGlobalSearchModel
    {
        /// <summary>
        /// GlobalSearch Async
        /// </summary>
        /// <param name="searchString"></param>
        /// <param name="type"></param>
        /// <param name="currentPage"></param>
        /// <returns></returns>
        Task<GlobalSearchDto> GlobalSearch(string searchString = null,
            string type = null, int currentPage = 0);

        /// <summary>
        /// Load User Node Method
        /// </summary>
        /// <param name="userSearchText"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        Task<ObservableCollection<GlobalSearchDisplayDto>> SearchUserNodeMethod(string userSearchText, string type = null);

        /// <summary>
        /// ConvertToUserViewModel
        /// </summary>
        /// <param name="list"></param>
        /// <param name="usersList"></param>
        /// <param name="contactType"></param>
        /// <returns></returns>
        List<UserNodeDto> ConvertToUserViewModel(List<UserNodeModel> list,
            List<UserNodeDto> usersList, string contactType = null);

        /// <summary>
        /// ConvertVCToVCRoomViewModel
        /// </summary>
        /// <param name="vcRoom"></param>
        /// <returns></returns>
        VcRoomNodesDto ConvertVCToVCRoomViewModel(VCRoomNodesModel vcRoom);

        /// <summary>
        /// ConvertContactToContactViewModel
        /// </summary>
        /// <param name="people"></param>
        /// <param name="contactType"></param>
        /// <returns></returns>
        UserNodeDto ConvertContactToContactViewModel(UserNodeModel people,
            string contactType = null);

        /// <summary>
        /// ConvertGroupToGroupViewModel
        /// </summary>
        /// <param name="groupModel"></param>
        /// <returns></returns>
        UserGroupDto ConvertGroupToGroupViewModel(UserGroupModel groupModel);


        /// <summary>
        /// Stores the chosen nodes so a later search can be served from the cache.
        /// </summary>
        void SaveSearchResult(List<GlobalSearchDisplayDto> selectedNodes);

        /// <summary>
        /// Returns the cached nodes as a bindable collection; check IsSearchCachePresent first.
        /// </summary>
        ObservableCollection<GlobalSearchDisplayDto> GetCachedSearchNodeList(List<GlobalSearchDisplayDto> selectedNodes);

        /// <summary>
        /// True when SaveSearchResult has stored results that GetCachedSearchNodeList can return.
        /// </summary>
        bool IsSearchCachePresent();
    }
}
