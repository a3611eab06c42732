/*
 * Creates, deletes and lists groups; create and delete send a raw content string.
 */
using DorriVo.Entities;
using NORVITRO.Services.Models;
using System.Threading.Tasks;

namespace NORVITRO.Services.Interfaces
{
    public interface IGroupsService
    {
        Task<ServiceResult<UserGroupModel>> CreateGroupNodeAPI(string content, string selectedGroupId, string eventCategory, string eventAction);

        /// <summary>
        /// The caller picks the delete endpoint through url.
        /// </summary>
        Task<ServiceResult<bool>> DeleteGroupNodeAPI(string content, string url, string eventCategory, string eventAction);

        Task<ServiceResult<AvailableGroupsResponseModel>> GetGroupsDetailsFromNodeAPI(string searchText = null, int page = 0, string eventCategory = null, string eventAction = null);
    }
}
